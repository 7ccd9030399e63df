/*
 * Event data for CRC failures that adds nothing to ExceptionEventArgs; each constructor passes its
 * arguments straight to the matching base constructor.
 */
using System;

namespace BradeNor.IO.Zip
{
	/// <summary>
	/// Summary description for CrcExceptionEventArgs.
	/// </summary>
	public class CrcExceptionEventArgs : ExceptionEventArgs
	{

		// Constructors
		public CrcExceptionEventArgs() : base()
		{
		}

		public CrcExceptionEventArgs(Exception exceptionCaught) : base(exceptionCaught)
		{
		}

		public CrcExceptionEventArgs(string source) : base(source)
		{
		}

		public CrcExceptionEventArgs(string source, System.Exception exceptionCaught) : base(source, exceptionCaught)
		{
		}
	}
}
