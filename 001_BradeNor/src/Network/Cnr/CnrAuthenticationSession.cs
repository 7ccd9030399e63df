namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Base class of a protocol's sign-in: it holds the credentials, asks for them through
	/// QueryCredentials when either is missing, then identifies the user and validates the secret
	/// through the steps that the protocol overrides.
	/// </summary>
	public abstract class CnrAuthenticationSession : CnrObjectBase
	{
		/// <summary>
		/// Raised by ExecuteAuthentication when the user identity or the secret is empty; a handler
		/// supplies them, or sets Cancel to give up.
		/// </summary>
		public event CnrAuthenticationRequiredEventHandler QueryCredentials;

		private CnrCredentials _credentials;

		protected CnrAuthenticationSession()
		{
			_credentials = new CnrCredentials();
		}

		protected override void Dispose(bool disposing)
		{
			if (!Disposed && disposing && (_credentials != null))
			{
				_credentials.Dispose();
			}
			_credentials = null;
			base.Dispose(disposing);
		}

		public CnrCredentials Credentials
		{
			get { return _credentials; }
		}

		/// <summary>
		/// Sends the user identity, then, if it was accepted, the secret. Gives true only when both
		/// are accepted, and false when the credentials query is cancelled.
		/// </summary>
		public bool ExecuteAuthentication()
		{
			CnrAuthenticationRequiredEventArgs e = null;

			if (string.IsNullOrEmpty(_credentials.UserIdentityValue) || string.IsNullOrEmpty(_credentials.SecurityValue))
			{
				e = new CnrAuthenticationRequiredEventArgs(_credentials.UserIdentityValue);
				OnQueryCredentials(e);
				if (e.Cancel)
				{
					return false;
				}
				_credentials.UserIdentityValue = e.UserIdentityValue;
				_credentials.SecurityValue = e.UserPasswordValue;
			}
			return (PerformUserIdentification() && PerformSecurityValidation());
		}

		protected virtual void OnQueryCredentials(CnrAuthenticationRequiredEventArgs e)
		{
			if (QueryCredentials != null)
				QueryCredentials(this, e);
		}

		/// <summary>
		/// Presents the user identity; true when the other side accepts it.
		/// </summary>
		protected abstract bool PerformUserIdentification();

		/// <summary>
		/// Presents the secret; true when the other side accepts it.
		/// </summary>
		protected abstract bool PerformSecurityValidation();
	}
}
