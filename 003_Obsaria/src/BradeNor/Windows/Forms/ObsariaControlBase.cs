#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace BradeNor.Windows.Forms
{
	///<summary>
	///This Class is the base for all user controls, the control counterpart of DialogBase.
	///</summary>
	public class ObsariaControlBase : System.Windows.Forms.UserControl
	{
		protected System.ComponentModel.IContainer components;

		#region Overloaded Virtual Methods
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// As in DialogBase: handlers are attached before content is filled, and the current
			// contents are shown last.
			this.AssignEventHandlers();
			this.InitializeContent();
			this.UpdateCurrentControlContents();
		}

		protected override void Dispose(bool disposing)
		{
			// A control is not closed but disposed, with its form; handlers are removed here.
			if(disposing)
			{
				this.RemoveEventHandlers();
				if ( components != null )
				{
					components.Dispose();
				}
				components = null;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Sandbox Virtual Event Hookup Methods
		protected virtual void AssignEventHandlers()
		{
		}

		protected virtual void RemoveEventHandlers()
		{
		}

		protected virtual void InitializeContent()
		{
		}

		protected virtual void UpdateCurrentControlContents()
		{
		}

		protected virtual void UpdateCurrentControlContents(object[] data)
		{
			this.UpdateCurrentControlContents();
		}
		#endregion
	}
}
