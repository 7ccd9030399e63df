
/*
 * Forwards file name, text, password, load and save to one owned SecureDocument, which it disposes
 * along with itself. IsOpen reports only whether text is present, so it is false before any load
 * and after loading an empty file.
 */
namespace BradeNor.IO
{
	public sealed class SecureTextDocument : DisposableObjectBase, IDocument
	{
		private SecureDocument _textFile;

		public SecureTextDocument()
		{
			_textFile = new SecureDocument();
		}

		protected override void Dispose(bool disposing)
		{
			if (!Disposed && disposing == true)
			{
				if (_textFile != null)
					_textFile.Dispose();
			}
			_textFile = null;

			base.Dispose (disposing);
		}

		public bool IsOpen
		{
			get{return (_textFile.Text != null && _textFile.Text.Length > 0);}
		}

		public string FileName
		{
			get{return _textFile.FileName;}
			set{_textFile.FileName= value;}
		}

		public string Text
		{
			get{return _textFile.Text;}
			set{_textFile.Text = value;}
		}
	
		public void SetPassword(string password)
		{
			_textFile.SetPassword(password);
		}

		public bool Load()
		{
			return _textFile.LoadDocument();
		}

		public bool Save()
		{
			return _textFile.SaveDocument();
		}
	}
}
