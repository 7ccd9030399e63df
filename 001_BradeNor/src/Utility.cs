using System.ServiceProcess;
using System.Net.NetworkInformation;

namespace BradeNor
{
	/// <summary>
	/// Summary description for Utility.
	/// </summary>
	public sealed class Utility
	{
		// constructors ///////////////////////////////////////////////////////////////
		/// <summary>
		/// Class constructor.
		/// </summary>
		private Utility()
		{
		}
	}
}
