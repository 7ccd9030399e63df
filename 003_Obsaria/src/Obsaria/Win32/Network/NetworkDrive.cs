using System.Runtime.InteropServices ; 
using Obsaria ; 
using BradeNor ; 

namespace Obsaria.Win32.Network
{
	#region NetworkDrive Class Implementation 
	/// <summary>
	/// Represents the Network drive abstraction within the win32 system
	/// </summary>
	public class NetworkDrive : DisposableObjectBase
	{
		#region Local field declarations
		/// <summary>
		/// The default constructor uses this letter as the local drive when none is given.
		/// </summary>
		static private string DEFAULT_LOCAL="S";
		#region Instance Variable Declarations
		/// <summary>
		/// All four flags start false because the constructors never set them.
		/// </summary>
		private bool _saveCredentials; 
		private bool _persistent; 
		private bool _forceConnection ; 
		private bool _promptForCredentials ; 
		private string _localDriveLetter ;
		private string _shareName ;
		#endregion
		#endregion
		
		#region Constructors
		/// <summary>
		/// Represents the map to a drive letter and share for the drive.
		/// </summary>
		/// <param name="localLetter"></param>
		/// <param name="shareName"></param>
		public NetworkDrive ( string localLetter, string shareName )
		{
			// The flag is set only after every assignment succeeds; if one throws, the finally
			// block disposes the half-built object.
			bool releaseWork = false ; 
			try 
			{
				this._localDriveLetter = localLetter ; 
				this._shareName = shareName ; 
				//release work
				releaseWork = true; 
			}
			finally 
			{
				if ( releaseWork == false )
				{
					base.Dispose ( true ) ; 
				}
			}
		}
		/// <summary>
		/// Indicates an empty constructor to allow for a binding to Drive level access
		/// </summary>
		public NetworkDrive ()
		{
			// Same pattern as the other constructor: dispose only when construction did not
			// complete.
			bool releaseWork = false ; 
			try 
			{
				// The share name starts empty, not null, so a default instance can be read before
				// it is configured.
				this._localDriveLetter = DEFAULT_LOCAL ; 
				this._shareName = string.Empty ; 
				releaseWork = true; 
			}
			finally 
			{
				if ( releaseWork == false )
				{
					base.Dispose ( true ) ; 
				}
			}
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Gets and sets whether or not to force the reconnection on logon
		/// </summary>
		public bool ForceConnection
		{
			[return:MarshalAs(UnmanagedType.I1)]get {return this._forceConnection ; }
			[param:MarshalAs(UnmanagedType.I1)]set {this._forceConnection = value;}
		}
		/// <summary>
		/// Gets and sets the local driveLetter for this object
		/// </summary>
		public string LocalDriveLetter
		{
			// No validation happens here; null or multi-letter values are stored as given.
			get{return this._localDriveLetter ; }
			set{this._localDriveLetter = value;}
		}
		/// <summary>
		/// Gets and sets whether or not the connection is a persistent connection
		/// </summary>
		public bool PersistentConnection
		{
			[return:MarshalAs(UnmanagedType.I1)]get{return this._persistent;}
			[param:MarshalAs(UnmanagedType.I1)]set{ this._persistent = value;}
		}
		/// <summary>
		/// Gets and sets whether or not to Prompt For credentials if the server is incorrectly assigned or needs access.
		/// </summary>
		public bool PromptForCredentials
		{
			[return:MarshalAs(UnmanagedType.I1)]get {return this._promptForCredentials;}
			[param:MarshalAs(UnmanagedType.I1)]set {this._promptForCredentials = value;}
		}
		/// <summary>
		/// Gets and sets whether or not to persist the credentials in the desired scheme.
		/// </summary>
		public bool SaveCredentials
		{
			[return:MarshalAs(UnmanagedType.I1)]get {return this._saveCredentials ; }
			[param:MarshalAs(UnmanagedType.I1)]set {this._saveCredentials = value;}
		}
		/// <summary>
		/// Gets and sets the Share name for the object
		/// </summary>
		public string ShareName
		{
			// No validation happens here; null is accepted and is also the value after dispose.
			get {return this._shareName; }
			set {this._shareName = value;}
		}
		#endregion
		
		#region Finalizers	
		/// <summary>
		/// Sets both strings to null, so reading them after dispose gives null rather than the old
		/// values.
		/// </summary>
		private void WipeAliases () 
		{
			// wipe the string out as well.
			this._shareName = null ; 
			this._localDriveLetter = null ; 
		}

		/// <summary>
		/// Method that renders the current state invalid.
		/// </summary>
		protected override void Dispose ( [MarshalAs(UnmanagedType.I1)]bool withExplicitCall )

		{
			// check for the explicit call
			if ( withExplicitCall )
			{
				// The finally block ensures the base disposal runs even if wiping throws.
				try 
				{
					// wipe the aliases
					this.WipeAliases () ; 
				}
				finally
				{
					// clean up the base object
					base.Dispose ( true ) ;
				}
			} 
			else 
			{
				// A finalizer-path call skips touching managed fields and defers to the base
				// class.
				base.Dispose ( withExplicitCall ) ; 
			}
		} // end of method
		#endregion  
	} // end of class
	#endregion  
} // end of namespace 
