/*
 * Event arguments for authentication. The base type carries no data, and the derived type holds a
 * user id, a password and a cancel flag that handlers can read and set.
 */
using System;

namespace BradeNor.Network.Cnr
{
	public class CnrAuthenticationEventArgs : EventArgs
	{
		public CnrAuthenticationEventArgs()
		{
		}
	}

	public class CnrAuthenticationRequiredEventArgs : CnrAuthenticationEventArgs
	{

		private string _password;
		private string _userId;
		private bool _cancel;

		public CnrAuthenticationRequiredEventArgs() : base()
		{
			_password = string.Empty;
			_userId = string.Empty;
		}

		public CnrAuthenticationRequiredEventArgs(string userIdentityValue) : base()
		{
			_password = string.Empty;
			// The given id is stored as is, so a null argument leaves the id null while the
			// password still starts empty.
			_userId = userIdentityValue;
		}

		~CnrAuthenticationRequiredEventArgs()
		{
			_password = null;
			_userId = null;
		}

		public bool Cancel
		{
			get 
			{ 
				return _cancel; 
			}
			set 
			{ 
				_cancel = value; 
			}
		}

		public string UserIdentityValue
		{
			get 
			{ 
				return _userId; 
			}
			set 
			{ 
				_userId = value; 
			}
		}

		public string UserPasswordValue
		{
			get 
			{ 
				return _password; 
			}
			set 
			{ 
				_password = value; 
			}
		}
	}
}
