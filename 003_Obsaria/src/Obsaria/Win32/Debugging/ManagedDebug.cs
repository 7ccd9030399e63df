using System.Diagnostics; 
using Microsoft.Win32;

namespace Obsaria.Win32.Debugging
{
	/// <summary>
	/// Wraps the Debug functionality into a nice bubble of joy.
	/// </summary>
	public sealed class ManagedDebug
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ManagedDebug()
		{
		}
	}
}
