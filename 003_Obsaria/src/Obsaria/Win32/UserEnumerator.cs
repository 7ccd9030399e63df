#region Using Directives


#endregion

namespace Obsaria.Win32
{
	///<summary>
	///This class enumerates the actual paths to the users stuff that
	///isn't visible in the Shell namespace besides in a moronic novice
	///format.
	///</summary>
	// REFERENCE:
	// http://support.microsoft.com/default.aspx?scid=http://support.microsoft.com:80/support/kb/articles/Q241/2/74.ASP&NoWebContent=1
	public sealed class UserEnumerator
	{
		//Part of the Registry Path Key for 'Shell Folders' used for the moronic global user crap
		private static string PATH_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";

		//Specific Global Path Info
		private static string PATH_CACHE = @"Cache";

		/// <summary>
		/// Value names are matched as written, including the space in Local Settings.
		/// </summary>
		private static string PATH_COOKIES = @"Cookies";
		private static string PATH_HISTORY = @"History";
		private static string PATH_LOCALSETTINGS = @"Local Settings";
		private static string PATH_RECENT = @"Recent";

		private UserEnumerator()
		{
		}
	}
}
