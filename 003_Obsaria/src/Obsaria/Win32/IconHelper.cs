using System.Drawing;
using System.Drawing.Imaging; 


namespace Obsaria.Win32
{
	/// <summary>
	/// Represents the icons stored in the shell
	/// </summary>
	public sealed partial class IconHelper
	{
		/// <summary>
		/// Prevents instances of this helper
		/// </summary>
		private IconHelper ()
		{
		}

		/// <summary>
		/// Retrieves the icon for the desktop
		/// </summary>
		/// <returns></returns>
		static public Icon DesktopIcon ()
		{
			// get the icon.
			return GetShellIcon ( IconType.DESKTOP, false ) ; 
		}
		#region Utility Methods
		/// <summary>
		/// Converts an icon to a bitmap
		/// </summary>
		/// <param name="iconToTranslate"></param>
		/// <returns></returns>
		static public Bitmap IconToBitmap ( Icon iconToTranslate ) 
		{
			// the return value
			Bitmap returnValue = null ;
			// The graphics object is declared outside the try so the finally block can release it
			// even if drawing throws; the bitmap itself is returned to the caller, who owns it.
			Graphics graphicArea = null ; 
			try
			{
				// check the argument
				if ( iconToTranslate != null ) 
				{
					// created a bitmap
					returnValue = new Bitmap ( iconToTranslate.Size.Width, iconToTranslate.Size.Height ); 
					// create the graphics type for the bitmap for drawing
					graphicArea = Graphics.FromImage (returnValue); 
					// draw the image
					graphicArea.DrawIcon (iconToTranslate, 0, 0);
				}
			}
			finally
			{
				// free resources
				if ( graphicArea != null ) 
				{
					// Only the graphics surface is disposed here, never the bitmap, because the
					// bitmap is the result handed back.
					graphicArea.Dispose() ; 
					graphicArea = null ; 
				} 
			}
			// return the value
			return returnValue ; 
		}
		#endregion 
		/// <summary>
		/// Gets the icon for a shell folder type
		/// </summary>
		/// <param name="large">if TRUE will retrieve the icon in 32X32, else it will be 16X16</param>
		/// <param name="selected">if TRUE, will get the selected state icon for this shell object</param>
		/// <returns></returns>
		public static Icon GetShellFolderIcon(bool large, bool selected) 
		{
			// create an icon type
			Icon result = null ;
			
			//create the type for identification
			IconType id = IconType.FOLDER;
			// An unselected folder uses the closed folder icon; selected switches to the open one.
			if (selected) 
				id = IconType.FOLDEROPEN;
			
			// get the icon
			result =  GetShellIcon ( id, large );
			// returns the value
			return result ; 
		}
	}
}
