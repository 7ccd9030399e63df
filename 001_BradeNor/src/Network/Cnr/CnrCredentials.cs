namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// The user identity and the secret (a password) that an authentication session presents.
	/// Both start empty.
	/// </summary>
	public class CnrCredentials : DisposableObjectBase
	{
		private string _userIdentityValue;
		private string _securityValue;

		public CnrCredentials()
		{
			_userIdentityValue = string.Empty;
			_securityValue = string.Empty;
		}

		protected override void Dispose(bool disposing)
		{
			_userIdentityValue = null;
			_securityValue = null;
			base.Dispose(disposing);
		}

		public string UserIdentityValue
		{
			get { return _userIdentityValue; }
			set { _userIdentityValue = value; }
		}

		public string SecurityValue
		{
			get { return _securityValue; }
			set { _securityValue = value; }
		}
	}
}
