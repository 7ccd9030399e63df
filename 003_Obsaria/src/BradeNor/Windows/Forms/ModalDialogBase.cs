#region Using Directives

using System.Windows.Forms;

#endregion

namespace BradeNor.Windows.Forms
{
	///<summary>
	///This Class is the base for all modal dialogs.
	///</summary>
	public class ModalDialogBase : DialogBase
	{
		public ModalDialogBase()
		{
			bool isOK = false;

			try
			{
				// These settings run after DialogBase's constructor, so they override anything set
				// there.
				this.ControlBox = false;
				this.MinimizeBox = false;
				this.MaximizeBox = false;
				this.ShowInTaskbar = false;
				this.ShowIcon = false;
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				isOK = true;
			}
			finally
			{
				if(isOK == false)
				{
					base.Dispose(true);
				}
			}
		}
	}
}
