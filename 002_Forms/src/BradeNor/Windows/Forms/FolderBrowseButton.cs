using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace BradeNor.Windows.Forms
{
	/// <summary>
	/// Provides a button that displays a folder browser dialog when clicked.
	/// </summary>
	public class FolderBrowseButton : System.Windows.Forms.Button
	{
		#region Events
		/// <summary>
		/// Occurs before the folder browser dialog is displayed.
		/// </summary>

		public event EventHandler BeforeDialogDisplay;

		/// <summary>
		/// Indicates that the user cancelled the operation to locate a file/folder.
		/// </summary>

		public event EventHandler UserCancelled;
		/// <summary>
		/// Indicates that the operation to locate a file/folder successfully retrieved the information.
		/// </summary>

        public event EventHandler OperationSuccess;
		#endregion

		#region Private Properties
		DialogResult _lastDialogResult = System.Windows.Forms.DialogResult.Cancel;
		
		Environment.SpecialFolder _rootFolder = Environment.SpecialFolder.Desktop;
		string _description = string.Empty;
		string _selectedPath = string.Empty;
		bool _autoSize = false;
		bool _showNewFolderButton = false;
		#endregion

		#region System Functions
		private System.ComponentModel.IContainer components = null;

		#endregion


		#region Constructors and Destructors

		/// <summary>
		/// Create a folder browser dialog which allows user to specify root folder for tree view.
		/// </summary>
        public FolderBrowseButton()
		{
			InitializeComponent();
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Allows automatic sizing of the control based on the amount of text to be displayed.  Overrides the base Button.AutoSize to allow for horizontal AND vertical auto-sizing.
		/// </summary>
		/// <returns></returns>
		[Description("Allows automatic sizing based on text content."),
		DefaultValue(false), Category("Appearance"), Browsable(true)]
		public override bool AutoSize
		{
			get { return _autoSize; }
			set
			{
				_autoSize = value;
				// Invalidating forces a repaint, and OnPaint is where the width is recalculated,
				// so turning AutoSize on takes effect at the next paint.
				this.Invalidate();
			}
		}

		/// <summary>
		/// The result of the last dialog display.  Sets to DialogResult.Cancel by default.
		/// </summary>

		[Browsable(false)]
		public DialogResult LastDialogResult
		{
			// This is read-only from outside and is set only by ShowFolderDialog. It stays Cancel
			// until the dialog has been shown once.
			get { return _lastDialogResult; }
		}

		/// <summary>
		/// The <see cref="Environment.SpecialFolder">top-level</see> folder from which to start the folder browse dialog.
		/// </summary>

		[Description("The root folder for the tree view."),
		Browsable(true),
		DefaultValue(Environment.SpecialFolder.Desktop)]
		public System.Environment.SpecialFolder RootPath
		{
			get { return _rootFolder; }
			set
			{
				_rootFolder = value;
				// The root only matters when the dialog opens; the repaint has no visible effect
				// on the button's own text.
				this.Invalidate();
			}
		}

		/// <summary>
		/// The message to display on the directory selection screen.
		/// </summary>
		/// <returns></returns>
		[Browsable(true),
		Description("The instructions text to display on the dialog."),
		DefaultValue("")]
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// The fully-qualified path of the folder selected in the dialog.
		/// </summary>
		/// <returns></returns>
		[Browsable(true),
		Description("Selected path name value."),
		DefaultValue("")]
		public string SelectedPath
		{
			get { return _selectedPath; }
			set { _selectedPath = value; }
		}

		/// <summary>
		/// Show or hide the New Folder button on the Folder Browse dialog.
		/// </summary>
		[Description("Show or hide the New Folder button on the dialog."),
		Browsable(true),
		Category("Behavior"),
		DefaultValue(false)]
		public bool ShowNewFolderButton
		{
			get { return _showNewFolderButton; }
			set { _showNewFolderButton = value; }
		}
        #endregion

		#region Protected Functions
		/// <summary>
		/// Overrides the OnClick event to display the folder browser dialog when the control is, well, clicked.
		/// </summary>
		/// <param name="e"></param>
        protected override void OnClick(EventArgs e)
		{
			// Click handlers run first, then BeforeDialogDisplay, then the dialog. The dialog
			// options are read after BeforeDialogDisplay returns, so a handler can still change
			// Description, RootPath, SelectedPath or ShowNewFolderButton.
			base.OnClick(e);
			// Call the 'Before Dialog Display' event.
			this.OnBeforeDialogDisplay(EventArgs.Empty);
			// Actually do stuff in this procedure.
			this.ShowFolderDialog();
		}

		/// <summary>
		/// Assists in OnPaint display of custom painted control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Must accommodate AutoSize property calculations here in OnPaint since OnLayout doesn't provide a Graphics object to measure against.
			if (_autoSize)
			{
                SizeF strSize = e.Graphics.MeasureString(this.Text, this.Font);
				// The width is the measured text width rounded to a whole pixel plus 15 of
				// padding, so text measuring 60.4 gives a width of 75. Only the width changes; the
				// height stays as it is.
				this.Width = Convert.ToInt32(strSize.Width) + 15;
			}
            base.OnPaint(e);
		}

		/// <summary>
		/// Raises the <see cref="BeforeDialogDisplay"/> event.
		/// </summary>
		/// <param name="e"></param>
        protected virtual void OnBeforeDialogDisplay(EventArgs e)
		{
			if (BeforeDialogDisplay != null)
				BeforeDialogDisplay(this, e);
		}

		/// <summary>
		/// Raises the <see cref="UserCancelled"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnUserCancelled(EventArgs e)
		{
			if (UserCancelled != null)
				UserCancelled(this, e);
		}

		/// <summary>
		/// Raises the <see cref="OperationSuccess"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnOperationSuccess(EventArgs e)
		{
			if (OperationSuccess != null)
				OperationSuccess(this, e);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Display the folder browser dialog.
		/// </summary>
        private void ShowFolderDialog()
		{
            FolderBrowserDialog dlgFolderBrowse = null;
            DialogResult dialogResult = DialogResult.Cancel;

            // A new dialog is created on every click, so options always come from the current
            // property values and nothing is kept between clicks.
            dlgFolderBrowse = new FolderBrowserDialog();
			// Initialize values for folder browser dialog.
			dlgFolderBrowse.Description = _description;
			dlgFolderBrowse.RootFolder = _rootFolder;
			// The current path is passed in as the starting selection, so reopening the dialog
			// starts at the last folder chosen.
			dlgFolderBrowse.SelectedPath = _selectedPath;
			dlgFolderBrowse.ShowNewFolderButton = _showNewFolderButton;

			dialogResult = dlgFolderBrowse.ShowDialog();
			// The result is stored before either event is raised, so handlers can read it through
			// LastDialogResult.
			_lastDialogResult = dialogResult;

			// Any result other than OK, not only Cancel, is reported through UserCancelled.
			if (dialogResult == DialogResult.OK)
			{
				// SelectedPath changes only on OK. After a cancel it keeps its earlier value.
				_selectedPath = dlgFolderBrowse.SelectedPath;
				OnOperationSuccess(EventArgs.Empty);
			}
			else
			{
				OnUserCancelled(EventArgs.Empty);
			}

			// The dialog is disposed after the events have run, so it still exists while the
			// handlers execute.
			dlgFolderBrowse.Dispose();
			dlgFolderBrowse = null;
		}
		#endregion

		#region Overridden Base Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is created in InitializeComponent, so it is non-null after construction.
			// The check still protects Dispose from running on a null container.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
