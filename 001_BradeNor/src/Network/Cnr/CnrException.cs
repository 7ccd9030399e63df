using System;

namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// An error raised by a command-and-response exchange.
	/// </summary>
	public class CnrException : Exception
	{
		public CnrException(string message) : base(message)
		{
		}

		public CnrException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
