/*
 * A Button that shows an open or a save dialog when clicked, chosen by BrowseStyle and configured
 * from the button's own properties. A click first runs the base Click handlers, then raises
 * BeforeDialogDisplay, then builds a fresh dialog. The result goes into LastDialogResult. On OK
 * the chosen path or paths are copied into FileName or FileNames and OperationSuccess is raised;
 * any other result raises UserCancelled. Each click creates and disposes its own dialog, so
 * property changes take effect on the next click. With AutoSize on, the width is recomputed from
 * the text on every paint.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

#endregion

namespace BradeNor.Windows.Forms
{
	/// <summary>
	/// A command button that launches one of the common dialogs,
	/// OpenFileDialog or SaveFileDialog, complete with a clickable
	/// Button rendering.
	/// </summary>
	public class FileBrowseButton : Button
	{
		#region Events

		/// <summary>
		/// Raised before the dialog is created, so handlers can still change properties such as
		/// Filter or InitialDirectory for this showing.
		/// </summary>
		public event EventHandler BeforeDialogDisplay;
		/// <summary>
		/// Raised for any dialog result other than OK, not only Cancel.
		/// </summary>
		public event EventHandler UserCancelled;
		/// <summary>
		/// Raised only after FileName or FileNames has been updated from the OK result.
		/// </summary>
		public event EventHandler OperationSuccess;

		#endregion

		#region Instance Variables

		/// <summary>
		/// Starts as Cancel and takes the result of every dialog shown.
		/// </summary>
		private DialogResult _lastDialogResult = DialogResult.Cancel;
		/// <summary>
		/// Backs the overridden AutoSize, which never passes the value to the base class; only
		/// OnPaint reads it.
		/// </summary>
		private bool _autoSize = false;
		private FileBrowseStyle _browseStyle = FileBrowseStyle.OpenFileDialog;
		private bool _addExtension = true;
		private	string _filter = string.Empty;
		private string _defaultExtension = string.Empty;
		private bool _multiSelect = false;
		private string _initialDirectory = string.Empty;
		private string _title = string.Empty;
		private bool _showReadOnly = false;
		private bool _showHelp = false;
		private bool _readOnlyChecked = false;
		private string _fileName = string.Empty;
		/// <summary>
		/// Stays null until the first OK from an open dialog, then is cleared and reused on each
		/// later OK. Save dialogs never touch it.
		/// </summary>
		private List<string> _fileNames = null;
		private IContainer components = null;

		#endregion

		#region Constructor

		public FileBrowseButton()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion

		#region Public Properties 

		[Browsable(true)]
		[Category("Appearance")]
		[DefaultValue(false)]
		[Description("Allows automatic sizing based on text content.")]
		public override bool AutoSize
		{
			get { return _autoSize; }
			set 
			{ 
				_autoSize = value;
				// Forces a repaint so OnPaint can resize the button to the text right away.
				Invalidate();
			}
		}

		[Browsable(false)]
		public DialogResult LastDialogResult
		{
			get { return _lastDialogResult; }
		}

		[Browsable(true)]
		[DefaultValue(FileBrowseStyle.OpenFileDialog)]
		[Description("The type of dialog to display.")]
		public FileBrowseStyle BrowseStyle
		{
			get { return _browseStyle; }
			set 
			{
				_browseStyle = value;
				Invalidate();
			}
		}

		[Browsable(true)]
		[DefaultValue(true)]
		[Description("Automatically add the default extension when omitted.")]
		public bool AddExtension
		{
			get { return _addExtension; }
			set { _addExtension = value; }
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("Indicates the filter for file types in the dialog.")]
		public string Filter
		{
			get { return _filter; }
			set { _filter = value; }
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The default extension value.")]
		public string DefaultExtension
		{
			get { return _defaultExtension; }
			set { _defaultExtension = value; }
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Allow or disallow multiple selections when opening files.")]
		public bool MultiSelect
		{
			// Passed only to the open dialog; the save dialog also ignores ShowReadOnly and
			// ReadOnlyChecked.
			get { return _multiSelect; }
			set { _multiSelect = value; }
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The starting directory path.")]
		public string InitialDirectory
		{
			get { return _initialDirectory; }
			set { _initialDirectory = value; }
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The title to display on the dialog.")]
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Show or hide the read-only check box on the Open file dialog.")]
		public bool ShowReadOnly
		{
			get { return _showReadOnly; }
			set { _showReadOnly = value; }
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Show or hide the help indicator the common dialogs.")]
		public bool ShowHelp
		{
			get { return _showHelp; }
			set { _showHelp = value; }
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Select or de-select the read-only check box if shown.")]
		public bool ReadOnlyChecked
		{
			get { return _readOnlyChecked; }
			set { _readOnlyChecked = value; }
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("Selected file name value.")]
		public string FileName
		{
			// Serves as both the dialog's starting file name and its result. An OK in multi-select
			// mode resets it to empty.
			get { return _fileName; }
			set { _fileName = value; }
		}

		[Browsable(false)]
		public List<string> FileNames
		{
			// Returns the live list, not a copy; it is null before the first successful open and
			// filled only when MultiSelect is on.
			get { return _fileNames; }
		}

		#endregion
	
		#region Protected Methods

		protected override void OnClick(EventArgs e)
		{
			// Calling base first lets Click subscribers run before BeforeDialogDisplay and the
			// modal dialog.
			base.OnClick (e);
			OnBeforeDialogDisplay(EventArgs.Empty);
			if (_browseStyle == FileBrowseStyle.OpenFileDialog)
				ShowOpenFileDialog();
			else
				ShowSaveFileDialog();
			
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_autoSize)
			{
				System.Drawing.SizeF textSize = e.Graphics.MeasureString(Text, Font);
				// Width is the measured text width converted to an int, plus 15 pixels of padding;
				// for example, 62.4 gives 62 + 15 = 77. Height is left unchanged.
				this.Width = Convert.ToInt32(textSize.Width) + 15;
			}

			base.OnPaint (e);
		}

		protected virtual void OnBeforeDialogDisplay(EventArgs e)
		{
			// With no subscribers, raising the event does nothing.
			if (BeforeDialogDisplay != null) BeforeDialogDisplay(this, e);
		}

		protected virtual void OnUserCancelled(EventArgs e)
		{
			if (UserCancelled != null) UserCancelled(this, e);
		}

		protected virtual void OnOperationSuccess(EventArgs e)
		{
			if (OperationSuccess != null) OperationSuccess(this, e);
		}
	
		#endregion

		#region Private Methods

		private void ShowOpenFileDialog()
		{
			OpenFileDialog openFileDialog = null;
			DialogResult dialogResult = DialogResult.Cancel;

			openFileDialog = new OpenFileDialog();			
			openFileDialog.AddExtension = _addExtension;
			openFileDialog.AutoUpgradeEnabled = true;
			// Open only returns OK for files that exist, whereas the save dialog below allows new
			// names.
			openFileDialog.CheckFileExists = true;
			openFileDialog.CheckPathExists = true;
			openFileDialog.DefaultExt = _defaultExtension;
			openFileDialog.FileName = _fileName;
			openFileDialog.Filter = _filter;
			openFileDialog.InitialDirectory = _initialDirectory;
			openFileDialog.Multiselect = _multiSelect;
			openFileDialog.ReadOnlyChecked = _readOnlyChecked;
			openFileDialog.ShowHelp = _showHelp;
			openFileDialog.ShowReadOnly = _showReadOnly;
			openFileDialog.SupportMultiDottedExtensions = true;
			openFileDialog.Title = _title;
			openFileDialog.ValidateNames = true;

			// ShowDialog blocks until the dialog closes. The result is stored before the events
			// fire, so handlers see the current LastDialogResult.
			dialogResult = openFileDialog.ShowDialog();
			_lastDialogResult = dialogResult;

			if (dialogResult == DialogResult.OK)
			{
				// Clearing in place means any reference a caller kept from FileNames sees the new
				// selection.
				if (_fileNames != null)
					_fileNames.Clear();
				else
					_fileNames = new List<string>();

				// Cleared so a multi-select result never leaves an older single name behind.
				_fileName = string.Empty;

				if (openFileDialog.Multiselect)
					this._fileNames.AddRange(openFileDialog.FileNames);
				else
					_fileName = openFileDialog.FileName;

				OnOperationSuccess(EventArgs.Empty);
			}
			else
			{
				OnUserCancelled(EventArgs.Empty);
			}

			// Disposed only after the events have run, so handlers run while the dialog still
			// exists.
			openFileDialog.Dispose();
			openFileDialog = null;
		}

		private void ShowSaveFileDialog()
		{
			SaveFileDialog saveFileDialog = null;
			DialogResult dialogResult = DialogResult.Cancel;

			saveFileDialog = new SaveFileDialog();			
			saveFileDialog.AddExtension = _addExtension;
			saveFileDialog.AutoUpgradeEnabled = true;
			saveFileDialog.CheckFileExists = false;
			saveFileDialog.CheckPathExists = true;
			saveFileDialog.DefaultExt = _defaultExtension;
			saveFileDialog.FileName = _fileName;
			saveFileDialog.Filter = _filter;
			saveFileDialog.InitialDirectory = _initialDirectory;
			saveFileDialog.ShowHelp = _showHelp;
			saveFileDialog.SupportMultiDottedExtensions = true;
			saveFileDialog.Title = _title;
			saveFileDialog.ValidateNames = true;

			dialogResult = saveFileDialog.ShowDialog();
			_lastDialogResult = dialogResult;

			if (dialogResult == DialogResult.OK)
			{
				_fileName = string.Empty;
				// Unlike the open path, an OK from save never touches FileNames.
				_fileName = saveFileDialog.FileName;
				OnOperationSuccess(EventArgs.Empty);
			}
			else
			{
				OnUserCancelled(EventArgs.Empty);
			}
			
			saveFileDialog.Dispose();
			saveFileDialog = null;
		}
	
		#endregion

		#region Disposal

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components only holds the empty container created in InitializeComponent.
			if( disposing && components != null )
			{
				components.Dispose();
			}
		
			base.Dispose( disposing );
		}
		
		#endregion

		#region Windows.Forms Designer generated code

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
