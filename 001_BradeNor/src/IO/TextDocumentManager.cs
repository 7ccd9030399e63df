using System;

namespace BradeNor.IO {
	/// <summary>
	/// The <c>TextDocumentManager</c> class encapsulates all of the standard document management methods such as Load, Save, and ToString. This class allows the application to specify the kind of text document to use. Clear text documents are the standard <c>TextFile</c> documents whereas secure text documents encrypt the content before it is written to the file.
	/// </summary>
	public sealed class TextDocumentManager: DisposableObjectBase, IDocument {

		#region Fields

		private BradeNor.Security.UserPassword _documentPassword;
		private IDocument _document;
		private TextDocumentType _type = TextDocumentType.ClearText;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Instantiates the class to a clear text document manager.
		/// </summary>
		public TextDocumentManager() {
			this._type = TextDocumentType.ClearText;
			CreateDocumentInstance();
		}


		/// <summary>
		/// Instantiates the class to a clear text document manager and sets the file name.
		/// </summary>
		public TextDocumentManager(string fileName) {
			this._type = TextDocumentType.ClearText;
			CreateDocumentInstance();
			// The type must be ClearText or SecureText. Any other value leaves _document null, and
			// this line then throws.
			this._document.FileName = fileName;
		}


		/// <summary>
		/// Instantiates the class to a secure text document.
		/// </summary>
		/// <remarks>This constructor will create the document instance if the parameters are valid. If the system needs to alter the document type, it will recreate a new document with the proper type.</remarks>
		public TextDocumentManager(string fileName, string password) {
			// The manager keeps the password itself and hands it to the document only on each Load
			// and Save.
			this._documentPassword = new BradeNor.Security.UserPassword();
			this._documentPassword.Value = password;
			this._type = TextDocumentType.SecureText;
			CreateDocumentInstance();
			this._document.FileName = fileName;
		}


		/// <summary>
		/// Instantiates the document manager for the specified document type.
		/// </summary>
		/// <remarks>This constructor will create the document instance if the parameters are valid. If the system needs to alter the document type, it will recreate a new document with the proper type.</remarks>
		public TextDocumentManager(string fileName, TextDocumentType type) {
			this._type = type;
			CreateDocumentInstance();
			this._document.FileName = fileName;
		}


		/// <summary>
		/// Instantiates the document manager for the specified document type and sets the password for the document. This constructor is useful for secure documents only.
		/// </summary>
		/// <remarks>This constructor will create the document instance if the parameters are valid. If the system needs to alter the document type, it will recreate a new document with the proper type.</remarks>
		public TextDocumentManager(string fileName, TextDocumentType type, string password) {
			this._type = type;
			CreateDocumentInstance();
			this._document.FileName = fileName;
			// With ClearText the password is stored, but Load and Save do not use it.
			this._documentPassword = new BradeNor.Security.UserPassword();
			this._documentPassword.Value = password;
		}


		#endregion Constructors

		#region Dispose Methods

		protected override void Dispose(bool disposing) {
			if (base.Disposed == false) {
				if (disposing == true) {
					if (this._documentPassword != null) this._documentPassword.Dispose();
					if (this._document != null) ((IDisposable)this._document).Dispose();
				}
			}
			// These references are dropped on the finalizer path as well, so every member except
			// IsOpen and DocumentType needs a live document.
			this._document = null;
			this._documentPassword = null;

			base.Dispose(disposing);
		}

		#endregion Dispose Methods

		#region Properties

		/// <summary>
		/// Retrieves the document type that this class is using to store text.
		/// </summary>
		public TextDocumentType DocumentType {
			get {
				return this._type;
			}
		}


		/// <summary>
		/// Indicates whether the underlying document operation class has been created.
		/// </summary>
		public bool IsOpen {
			get {
				// This only shows that a document object exists. It says nothing about whether a
				// file has been read.
				return (this._document != null);
			}
		}


		/// <summary>
		/// Gets or sets the file name of the underlying <see cref="TextFile"/> object.
		/// </summary>
		public string FileName {
			get {
				string name = string.Empty;
				if (this._document != null) name = this._document.FileName;
				return name;
			}
			set {
				if (this._document != null) this._document.FileName = value;
			}
		}


		/// <summary>
		/// Gets or sets the text of the underlying document.
		/// </summary>
		public string Text {
			get {
				string text = string.Empty;
				if (this._document != null) text = this._document.Text;
				return text;
			}
			set {
				if (this._document != null) this._document.Text = value;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Loads the file into memory if it exists.
		/// </summary>
		public bool Load() {
			// The password is pushed on every Load, so one changed through SetDocumentPassword
			// applies here. A secure document needs a password set first, either in a constructor
			// or through SetDocumentPassword.
			if (this._document is SecureTextDocument) {
				((SecureTextDocument)this._document).SetPassword(this._documentPassword.Value);
			}
			return this._document.Load();
		}


		/// <summary>
		/// Saves the file to disk using the file name set in the <see cref="TextDocumentManager.FileName"/> property.
		/// </summary>
		public bool Save() {
			if (this._document is SecureTextDocument) {
				((SecureTextDocument)this._document).SetPassword(this._documentPassword.Value);
			}
			// The password is pushed again before saving, for the same reason as in Load.
			return this._document.Save();
		}


		/// <summary>
		/// Sets the password for the document. This method is normally called after a file has been loaded. If, for example, you load a clear text document and want to save it back as secure text, you can set the password with this method and then call the <see cref="SecureTextDocument.Save()"/> method to save the file as a secure document.
		/// </summary>
		/// <remarks>This method is smart enough to determine if you are trying to set the password for a secure or clear text document and will only set the password if a secure document is specified.</remarks>
		public void SetDocumentPassword(string userPassword) {
			SecureTextDocument document = null;

			// Check to see if we are replacing an existing document password.
			if (this._documentPassword != null) {
				// The previous password object is disposed before it is replaced.
				this._documentPassword.Dispose();
			}

			// Set in field for the document manager.
			this._documentPassword = new BradeNor.Security.UserPassword();
			this._documentPassword.Value = userPassword;
			userPassword = null;

			// Check to make sure we are a secure document now.
			if (this._document is ClearTextDocument) {
				document = new SecureTextDocument();
				document.FileName = this._document.FileName;
				document.SetPassword(this._documentPassword.Value);
				// The text must be copied before the old document is disposed below.
				document.Text = this._document.Text;
				((IDisposable)this._document).Dispose();
				this._document = null;
				this._document = document;
				this._type = TextDocumentType.SecureText;
			}
		}

		#endregion Methods

		#region Helper Methods

		private void CreateDocumentInstance() {
			// Any other enum value leaves _document unset.
			switch (this._type) {
				case TextDocumentType.ClearText: 
					this._document = new ClearTextDocument();
					break;
				case TextDocumentType.SecureText: 
					this._document = new SecureTextDocument();
					break;
			}
		}

		#endregion
	}
}
