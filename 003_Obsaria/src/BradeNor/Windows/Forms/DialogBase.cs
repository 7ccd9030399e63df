/*
 * A Windows Forms dialog base that sets a Tahoma 8.25 pt font and turns form load and close into a
 * fixed series of empty virtual hooks for subclasses. After the base Load processing, OnLoad runs
 * AssignEventHandlers, SetInitialContent, SetFormDisplay and StartFormThreads in that order.
 * OnClosing runs TerminateFormThreads, then RemoveEventHandlers. Dispose releases the components
 * container.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace BradeNor.Windows.Forms
{
	public class DialogBase : System.Windows.Forms.Form
	{
		protected System.ComponentModel.IContainer components;

		public DialogBase()
		{
			bool isOK = false;

			try
			{
				InitializeComponent();
				// Set after InitializeComponent, so this font replaces the one in effect there,
				// and with AutoScaleMode.Font scaling follows it.
				this.Font = new Font("Tahoma", 8.25f);
				isOK = true;
			}
			finally
			{
				// If construction throws, the partly built form is disposed before the exception
				// leaves the constructor.
				if(isOK == false)
				{
					base.Dispose(true);
				}
			}
		}

		private void FinalizeManagedResources()
		{
			if ( components != null )
			{
				components.Dispose();
			}
			components = null;
		}

		private void FinalizeNativeResources()
		{
		}

		#region Overloaded Virtual Methods
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.AssignEventHandlers();
			this.SetInitialContent();
			this.SetFormDisplay();
			this.StartFormThreads();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// The teardown hooks run only when no Closing handler set e.Cancel, so a cancelled
			// close leaves threads and handlers in place.
			if ( e.Cancel == false )
			{
				this.TerminateFormThreads();
				this.RemoveEventHandlers();
			}
		}
		#endregion

		#region Sandbox Virtual Event Hookup Methods
		protected virtual void AssignEventHandlers()
		{
		}

		protected virtual void RemoveEventHandlers()
		{
		}

		protected virtual void SetInitialContent()
		{
		}

		protected virtual void SetFormDisplay()
		{
		}

		protected virtual void StartFormThreads()
		{
		}

		protected virtual void TerminateFormThreads()
		{
		}
		#endregion
		#region Windows Generated Code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "DialogBase";
		}
		//*** This implementation of Dispose works for non-critical resource release. ***
		protected override void Dispose(bool disposeManagedResources)
		{
			if(disposeManagedResources)
			{
				// Dispose managed resources.
				try
				{
					this.FinalizeManagedResources();	
				}
				finally
				{
					//Set the dispose flag
					base.Dispose(true);
				}
			}
			else
			{
				// If disposeManagedResources is false, then we are being called by Garbage Collection.
				try
				{
					this.FinalizeNativeResources();
				}
				finally
				{
					base.Dispose(false);
				}
			}

		}
		#endregion
	}
}
