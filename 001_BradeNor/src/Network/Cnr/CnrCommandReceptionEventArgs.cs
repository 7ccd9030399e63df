using System;

namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Defines the event arguments that are raised when a CNR-based
	/// protocol command request is received.
	/// </summary>
	public class CnrCommandReceptionEventArgs : System.EventArgs
	{
		#region Private Fields
		private CnrCommandBase _command;
		private string _rawData;
		#endregion
		#region Constructors/Destructors

		/// <summary>
		/// Initializes a new instance of the CnrCommandReceptionArgs class.
		/// </summary>
		public CnrCommandReceptionEventArgs()
		{
			// RawData starts empty rather than null, and Command stays null, so this instance
			// carries no request at all.
			_rawData = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the CnrCommandReceptionArgs class.
		/// </summary>
		/// <param name="command">The  instance that encapsulates the command's request data.</param>
		public CnrCommandReceptionEventArgs(CnrCommandBase command)
		{
			_command = command;
			_rawData = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the CnrCommandReceptionArgs class.
		/// </summary>
		/// <param name="rawData">A string containing the raw unparsed CNR request data.</param>
		public CnrCommandReceptionEventArgs(string rawData)
		{
			// Only the unparsed text is known here. Command stays null, so handlers must check it
			// before use.
			_command = null;
			_rawData = rawData;
		}

		/// <summary>
		/// Initializes a new instance of the CnrCommandReceptionArgs class.
		/// </summary>
		/// <param name="command">The  instance that encapsulates the command's request data.</param>
		/// <param name="rawData">A string containing the raw unparsed CNR request data.</param>
		public CnrCommandReceptionEventArgs(CnrCommandBase command, string rawData)
		{
			// Both values are stored exactly as given, and either may be null.
			_command = command;
			_rawData = rawData;
		}

		/// <summary>
		/// Finalizes the CnrCommandReceptionArgs instance.
		/// </summary>
		~CnrCommandReceptionEventArgs()
		{
			_command = null;
			_rawData = null;
		}
		#endregion
		#region Public Properties

		/// <summary>
		/// Gets the  object associated with the command request.
		/// </summary>
		public CnrCommandBase Command
		{
			get { return _command; }
		}

		/// <summary>
		/// Gets the raw, unparsed CNR request data as a string.
		/// </summary>
		public string RawData
		{
			get { return _rawData; }
		}
		#endregion
	}
}
