using System;
using System.Text;

using BradeNor.Security;

namespace BradeNor.IO
{
	/// <summary>
	/// A text document kept in an AiSecureFile, encrypted with the AES key and IV made from its
	/// password.
	/// </summary>
	public sealed class SecureDocument : DisposableObjectBase
	{
		private string _fileName = string.Empty;
		private string _text = string.Empty;
		private byte[] _key;
		private byte[] _iv;

		protected override void Dispose(bool disposing)
		{
			if (_key != null)
				Array.Clear(_key, 0, _key.Length);
			if (_iv != null)
				Array.Clear(_iv, 0, _iv.Length);
			_key = null;
			_iv = null;
			_text = null;

			base.Dispose(disposing);
		}

		public string FileName
		{
			get{return _fileName;}
			set{_fileName = value;}
		}

		public string Text
		{
			get{return _text;}
			set{_text = value;}
		}

		public void SetPassword(string password)
		{
			_key = CryptoKeyFactory.PasswordToAesKey(password);
			_iv = CryptoKeyFactory.PasswordToAesIV(password);
		}

		/// <summary>
		/// Reads and decrypts the file; false when it is missing, damaged or the password is wrong.
		/// </summary>
		public bool LoadDocument()
		{
			bool result = false;

			using (AiSecureFile file = CreateFile())
			{
				try
				{
					result = file.Load();
				}
				catch (Exception)
				{
					// A wrong key fails while the blocks are decrypted.
					result = false;
				}
				if (result)
					_text = Encoding.UTF8.GetString(file.DataContent);
			}
			return result;
		}

		public bool SaveDocument()
		{
			bool result = false;

			using (AiSecureFile file = CreateFile())
			{
				file.DataContent = Encoding.UTF8.GetBytes(_text);
				result = file.Save();
			}
			return result;
		}

		private AiSecureFile CreateFile()
		{
			AiSecureFile file = new AiSecureFile(_fileName);

			// The file zeroes its key and IV when disposed, so it is handed copies.
			file.Key = (byte[])_key?.Clone();
			file.IV = (byte[])_iv?.Clone();
			return file;
		}
	}
}
