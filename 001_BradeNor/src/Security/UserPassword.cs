namespace BradeNor.Security
{
	/// <summary>
	/// Defines a wrapper class around a user password
	/// </summary>
	public sealed class UserPassword : DisposableObjectBase
	{
		/// <summary>
		/// Owns the protected buffer; it is created in the constructor and released in Dispose, and
		/// becomes null after Dispose.
		/// </summary>
		ProtectedByteArray _content = null;

		/// <summary>
		/// Default class constructor.
		/// </summary>
		public UserPassword() : base()
		{
			_content = new ProtectedByteArray();
		}

		/// <summary>
		/// Releases all resources used by the object.
		/// </summary>
		/// <param name="disposing">Flag notifying whether to release managed resources or not</param>
		protected override void Dispose(bool disposing)
		{
			if((!Disposed) && disposing)
			{
				if(_content != null)
					_content.Dispose();
			}

			// Cleared even when not disposing so the reference is dropped on every path.
			_content = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Public accessor to the plain-text value of the user password
		/// </summary>
		public string Value
		{
			get
			{
				string returnValue = string.Empty;
				if((_content.Value != null) && (_content.Value.Length > 0))
				{
					// Trimming removes the null characters added by the setter and keeps any
					// leading or trailing spaces that are part of the password itself.
					returnValue = Conversion.ToString(_content.Value).TrimEnd('\0');
				}

				return returnValue;
			}
			set
			{
				string workingValue = null;

				if((value == null) || (value.Length == 0))
					_content.Value = null;
				else
				{
					workingValue = value;

					// Pads with null characters to a multiple of 16 characters; for example a
					// 5-character value becomes 16 characters and a 17-character value becomes 32.
					while(workingValue.Length > 0 && (workingValue.Length % 16) != 0)
						workingValue += "\0";

					_content.Value = Conversion.ToBytes(workingValue);
				}
			}
		}
	}
}
