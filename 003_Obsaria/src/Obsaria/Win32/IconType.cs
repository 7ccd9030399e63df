namespace Obsaria.Win32
{
	/// <summary>
	/// Indexes of the icons in shell32.dll.
	/// </summary>
	public enum IconType
	{
		FOLDER = 3,
		FOLDEROPEN = 4,
		DESKTOP = 34
	}
}
