/*
 * Holds a user name and five path strings (cache, cookies, recent, history, local settings) as
 * plain values, with no lookup of its own. Both constructors start every path as an empty string.
 * Only the constructor that takes a name sets UserName, which has no setter afterwards. Clear
 * resets the five paths to empty but keeps the name. Disposing with managed resources nulls all
 * six fields, so reads after disposal return null rather than empty.
 */
#region Using Directives

using BradeNor;

#endregion

namespace Obsaria.Win32
{
	///<summary>
	///A Class defining the paths to certain User Specific Locations
	///</summary>
	public sealed class UserPathInfo : DisposableObjectBase
	{
		private string _userName;
		private string _cache;
		private string _cookies;
		private string _recent;
		private string _history;
		private string _localSettings;

		public UserPathInfo(string userName)
		{
			bool isOk = false;
			try
			{
				// Stored as passed, so a null name stays null, unlike the parameterless
				// constructor, which uses an empty string.
				_userName = userName;
				_cache = string.Empty;
				_cookies = string.Empty;
				_recent = string.Empty;
				_history = string.Empty;
				_localSettings = string.Empty;
				// Set last, so any failure in the assignments above leaves it false and the
				// finally block disposes the half-built object.
				isOk = true;
			}
			finally
			{
				if ( !isOk )
				{
					base.Dispose(true);
				}
			}
		}
		
		public UserPathInfo()
		{
			bool isOk = false;
			try
			{
				_userName = string.Empty;
				_cache = string.Empty;
				_cookies = string.Empty;
				_recent = string.Empty;
				_history = string.Empty;
				_localSettings = string.Empty;
				isOk = true;
			}
			finally
			{
				if ( !isOk )
				{
					base.Dispose(true);
				}
			}
		}

		private void FinalizeObject()
		{
			_userName = null;
			_cache = null;
			_cookies = null;
			_recent = null;
			_history = null;
			_localSettings = null;
		}

		public string UserName
		{
			get { return _userName; }
		}

		public string Cache
		{
			get { return _cache; }
			set { _cache = value; }
		}

		public string Cookies
		{
			get { return _cookies; }
			set { _cookies = value; }
		}

		public string Recent
		{
			get { return _recent; }
			set { _recent = value; }
		}

		public string History
		{
			get { return _history; }
			set { _history = value; }
		}

		public string LocalSettings
		{
			get { return _localSettings; }
			set { _localSettings = value; }
		}

		public void Clear()
		{
			_cache = string.Empty;
			_cookies = string.Empty;
			_recent = string.Empty;
			_history = string.Empty;
			_localSettings = string.Empty;
		}

		//*** This implementation of Dispose works for non-critical resource release. ***
		protected sealed override void Dispose(bool disposeManagedResources)
		{
			// FinalizeObject runs only on explicit disposal; on the finalizer path only the base
			// is told.
			if (disposeManagedResources)
			{
				// Dispose managed resources.
				try
				{
					this.FinalizeObject();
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
				base.Dispose(false);
			}
		}
	}
}
