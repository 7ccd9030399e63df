#region Using Directives

#region System Namespace Directives

using System;

#endregion

#endregion

namespace BradeNor.Data
{
	/// <summary>
	/// This class defines an event used to raise an exception event.
	/// </summary>
	public class DataExceptionEventArgs : ExceptionEventArgs
	{ 		
		/// <summary>
		/// Declare constructor.
		/// </summary>
		/// <param name="newException">The new Exception object.</param>
		public DataExceptionEventArgs(Exception newException):base(newException)
		{
		}
    }
}
