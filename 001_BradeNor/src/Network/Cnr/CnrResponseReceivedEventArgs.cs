/*
 * Carries a received reply to event handlers as a parsed response object, the raw text, or both.
 * Constructors that take no raw string set it to empty rather than null.
 */
using System;

namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Event data for a received command-and-response reply.
	/// </summary>
	public class CnrResponseReceivedEventArgs : EventArgs
	{
		CnrResponseBase _response;
		string _rawData;

		public CnrResponseReceivedEventArgs()
		{	
			_rawData = String.Empty;
		}

		public CnrResponseReceivedEventArgs(CnrResponseBase response)
		{	
			_response = response;
			_rawData = String.Empty;
		}

		public CnrResponseReceivedEventArgs(string rawData)
		{	
			_response = null;
			_rawData = rawData;
		}

		public CnrResponseReceivedEventArgs(CnrResponseBase response, string rawData)
		{	
			_response = response;
			_rawData = rawData;
		}

		~CnrResponseReceivedEventArgs()
		{	
			_response = null;
			_rawData = null;
		}

		/// <summary>
		/// Returns the parsed response, which is null when built from raw text alone or with no
		/// arguments.
		/// </summary>
		public CnrResponseBase Command
		{
			get
			{
				return _response;
			}
		}

		public string RawData
		{
			get
			{
				return _rawData;
			}
		}
	}
}
