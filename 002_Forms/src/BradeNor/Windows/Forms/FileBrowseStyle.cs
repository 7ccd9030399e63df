/*
 * Selects which common dialog FileBrowseButton shows when clicked: open or save.
 */
using System.Windows.Forms;

namespace BradeNor.Windows.Forms
{
	public enum FileBrowseStyle
	{
		OpenFileDialog,
		SaveFileDialog
	}
}
