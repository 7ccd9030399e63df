using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Obsaria.Win32
{
	public sealed partial class IconHelper
	{
		/// <summary>
		/// Extracts an icon of shell32.dll.
		/// </summary>
		/// <param name="iconType">the icon's index in shell32.dll</param>
		/// <param name="large">if TRUE will retrieve the icon in 32X32, else it will be 16X16</param>
		/// <returns>the icon, or null when it could not be extracted</returns>
		public static Icon GetShellIcon ( IconType iconType, bool large )
		{
			Icon result = null ;
			IntPtr largeIcon = IntPtr.Zero ;
			IntPtr smallIcon = IntPtr.Zero ;
			if ( large )
				ExtractIconEx ( "shell32.dll", (int) iconType, out largeIcon, IntPtr.Zero, 1 ) ;
			else
				ExtractIconEx ( "shell32.dll", (int) iconType, IntPtr.Zero, out smallIcon, 1 ) ;
			IntPtr iconHandle = large ? largeIcon : smallIcon ;
			if ( iconHandle != IntPtr.Zero )
			{
				// The clone owns a copy, so the extracted handle is destroyed here.
				result = (Icon) Icon.FromHandle ( iconHandle ).Clone () ;
				DestroyIcon ( iconHandle ) ;
			}
			return result ;
		}

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern uint ExtractIconEx ( string fileName, int iconIndex, out IntPtr largeIcon, IntPtr smallIcons, uint iconCount ) ;

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern uint ExtractIconEx ( string fileName, int iconIndex, IntPtr largeIcons, out IntPtr smallIcon, uint iconCount ) ;

		[DllImport("user32.dll")]
		private static extern bool DestroyIcon ( IntPtr icon ) ;
	}
}
