namespace BradeNor.SysTools {
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.ServiceProcess;
	using System.Management;
	using System.Security;
	using System.Security.AccessControl;
	using System.Threading;
	using Microsoft.Win32;

	using BradeNor;
	using BradeNor.Properties;

	//////////////////////////////////////////////////////////////
	// Contains the collection of result entries filled by the WmiQuery object
	//////////////////////////////////////////////////////////////
	public class WmiQueryResultCollection : GenericCollectionBase<WmiQueryResult> {
		public WmiQueryResultCollection() {}

		protected override string GetKeyForObject(WmiQueryResult itemToGetKeyFor) {
			// A null item is keyed by an empty string.
			if (itemToGetKeyFor != null) return itemToGetKeyFor.Name;
			else return string.Empty;
		}
	}

	//////////////////////////////////////////////////////////////
	// Collection to hold the ServiceControllerEx objects
	//////////////////////////////////////////////////////////////
	public class ServiceControllerExCollection : GenericCollectionBase<ServiceControllerEx> {
		public ServiceControllerExCollection() {}

		protected override string GetKeyForObject(ServiceControllerEx itemToGetKeyFor) {
			// Items are keyed by ServiceName, and a null item by an empty string.
			if (itemToGetKeyFor == null) return string.Empty;
			else return itemToGetKeyFor.ServiceName;
		}

		//////////////////////////////////////////////////////////////
		//Converts the collection contents to an array of ServiceControllerEx objects
		//and returns it to the calling method
		//////////////////////////////////////////////////////////////
		public ServiceControllerEx[] ToArray() {
			ServiceControllerEx[] newList = null;
			int i = 0;
			int j = this.Count;

			//////////////////////////////////////////////////////////////
			// Initialize the collection to store the service objects
			//////////////////////////////////////////////////////////////
			newList = new ServiceControllerEx[j];

			//////////////////////////////////////////////////////////////
			// Loop through the collected service objects and populate
			// the array objects
			//////////////////////////////////////////////////////////////
			for (i = 0; i < j; i++) newList[i] = this[i];

			return newList;
		}
	}

	//////////////////////////////////////////////////////////////
	// Interface to allow managed retrieval for several areas of a Windows Service installed on the system
	//////////////////////////////////////////////////////////////
	public class ServiceControllerEx : ServiceController {
		#region "Private Fields"
		private Process _process;
		private string _logOn = string.Empty;
		private string _description = string.Empty;
		private string _path = string.Empty;
		private string _commandParams = string.Empty;
		private string _procName = string.Empty;
		private ServiceStartupType _startType = ServiceStartupType.Unknown;
		#endregion

		#region "Constructors"
		/// <summary>
		/// This constructor skips the registry read, so all details stay empty and StartupType
		/// stays Unknown.
		/// </summary>
		public ServiceControllerEx() {}
		public ServiceControllerEx(string serviceName) : base(serviceName) {
			GetRegistrySettings();
		}
		public ServiceControllerEx(string serviceName, string machineName) : base(serviceName, machineName) {
			GetRegistrySettings();      
		}
		#endregion

		protected override void Dispose(bool disposing) {
			if (disposing) {
				ReleaseObjects();
			}
			this._logOn = null;
			this._description = null;
			this._path = null;
			this._commandParams = null;
			this._procName = null;
			this._process = null;
			base.Dispose(disposing);
			// Suppresses finalization after base disposal, so any finalizer of the component does
			// not run again.
			GC.SuppressFinalize(this);
		}

		#region "Public Properties"
		/// <summary>
		/// Returns a string representing the service logon name, identical to "LogOnAs" property of the 
		/// Windows Service Control Manager
		/// </summary>
		public string LogOnAs {
			get { return this._logOn;}
		}

		/// <summary>
		/// Returns a string representing the service details from the Description column in the 
		/// Windows Service Control Manager
		/// </summary>
		public string Description {
			get { return this._description;}
		}

		/// <summary>
		/// Returns a string with the full path of the service executable
		/// </summary>
		public string ImagePath {
			get { return this._path;}
		}

		/// <summary>
		/// Returns the file name of the Service executable with extension
		/// </summary>
		public string ProcessName {
			get { return this._procName;}
		}

		/// <summary>
		/// Returns a string containing the command line parameters (if any) required to execute the Service properly
		/// </summary>
		public string CommandLineParameters {
			get {return this._commandParams;}
		}

		/// <summary>
		/// If the Service is currently running returns a reference to the stateful Process object
		/// </summary>
		public Process Process {
			get { return this._process;}
		}

		/// <summary>
		/// Gets/sets the startup type for the Service
		/// </summary>
		public ServiceStartupType StartupType {
			// The setter writes to the registry immediately. Registry failures are swallowed, and
			// the field changes only when the write happened.
			get { return this._startType;}
			set {
				if (WriteStartUpType((int) value))
					this._startType = value; 
			}
		}
		#endregion
		
		/// <summary>
		/// Refreshes all states and data pertinent to the Servcie
		/// </summary>
		public new void Refresh() {
			// Releases the old Process first, so a stopped service does not keep a stale handle.
			ReleaseObjects();
			base.Refresh();
			GetRegistrySettings();
			// The Process lookup runs asynchronously, so Process can still be null just after
			// Refresh returns.
			StartProcessThread();
		}

		#region "Public Static Methods"
		/// <summary>
		/// Returns all Services available on the local system
		/// </summary>
		/// <returns>ServiceControllerEx[]</returns>
		public static ServiceControllerEx[] GetServices() {
			ServiceController[] knownSrv = null;
			ServiceControllerEx srvEntry = null;
			ServiceControllerEx[] returnServiceList = null;
			int i = 0;
			int j = 0;

			// Each entry is built by name, so every service costs one registry read. Process is
			// not looked up here.
			knownSrv = ServiceController.GetServices();
			j = knownSrv.Length;
			returnServiceList = new ServiceControllerEx[j];
			for (i = 0; i < j; i++) {
				srvEntry = new ServiceControllerEx(knownSrv[i].ServiceName);
				returnServiceList[i] = srvEntry;
			}
			srvEntry = null;
			knownSrv.Initialize();
			Array.Clear(knownSrv, 0, j);
			return returnServiceList;
		}
		#endregion
	
		#region "Private Scope Methods"
		private void SetProcessName() {
			int pos = 0;

			// Removes quotes before splitting. The arguments begin at the first '-' that follows a
			// space, so a hyphen inside a folder or file name stays in the path.
			this._path = this._path.Replace("\"", string.Empty);
			pos = this._path.IndexOf(" -");
			if (pos != -1) {
				this._commandParams = this._path.Substring(pos, this._path.Length-pos).Trim();
				this._path = this._path.Substring(0, pos).Trim();
			}
			this._procName = Path.GetFileName(this._path);
		}

		////////////////////////////////////////////////////////////////////
		// Gets the details about the Services from the associated Registry key for the service
		////////////////////////////////////////////////////////////////////
		public void GetRegistrySettings() {
			RegistryKey key = null;
			// The key is the base key name followed by the service name and a trailing backslash.
			string keyName = Resources.RegistryBaseKeyName + ServiceName + @"\";
	
			try {
				// Access the requested key in the Service area of the service machine's Registry
				key = RegistryOps.OpenLocalMachineRegistryKey(keyName, MachineName);
				if (key != null) {
					this._logOn = key.GetValue(Resources.ObjectNameValue, string.Empty).ToString();
					this._description = key.GetValue(Resources.DescriptionValue, string.Empty).ToString();
					// With no default value given, a missing ImagePath throws here and is caught,
					// so the start type and process name are then never set.
					this._path = key.GetValue(Resources.ImagePathValue).ToString();
					this._startType = (ServiceStartupType) Convert.ToInt32(key.GetValue(Resources.StartValue));
					SetProcessName();
					key.Close();
				}
			}
			catch {}
		}
	
		private void ReleaseObjects() {
			//////////////////////////////////////////////////////////////
			// Used to assure that any Process related object falls out of scope
			//////////////////////////////////////////////////////////////
			if (this._process != null) {
				this._process.Close();
				this._process.Dispose();
			}
			this._process = null;
		}
	
		private void GetServiceProcess() {
			ManagementObjectSearcher match = null;
			ManagementObjectCollection controllers = null;
			int controllingPid = -1;

			try {
				// Escapes backslashes and single quotes before the name is embedded in the quoted
				// WQL literal. Backslashes must be escaped first, or the quote escape would be
				// doubled.
				match = new ManagementObjectSearcher(Resources.ProcessNameQuery + ServiceName.Replace(@"\", @"\\").Replace("'", @"\'") + @"'");
				controllers = match.Get();
				foreach (ManagementObject service in controllers) {
					// Goes through UInt32 because WMI returns the process id unsigned. If several
					// rows match, the last one wins.
					controllingPid = Convert.ToInt32(Convert.ToUInt32(service.GetPropertyValue(Resources.ProcessIDValue).ToString()));
				}

				if (controllingPid != -1) {
					try	{
						this._process = Process.GetProcessById(controllingPid);
					} catch {
						// The process may have exited between the query and this lookup.
						this._process = null;
					}
				}
				controllers.Dispose();
				match.Dispose();
			} catch {}
		}

		////////////////////////////////////////////////////////////////////
		// Launches a separate thread for retrieving running services Process object
		////////////////////////////////////////////////////////////////////
		private void StartProcessThread() {
			Thread t = null;

			// A stopped service has no process, so no lookup is started.
			if (this.Status != ServiceControllerStatus.Stopped) {
				t = new Thread(new ThreadStart(GetServiceProcess));
				t.Start();
			}
			t = null;
		}
	
		////////////////////////////////////////////////////////////////////
		// Method that writes the StartUp value to the service's Confiuration key in the Registry
		////////////////////////////////////////////////////////////////////
		private bool WriteStartUpType(int startType) {
			RegistryKey key = null;
			string keyName = Resources.RegistryBaseKeyName + ServiceName + @"\";

			try {
				// Access the requested key in the Service area of the service machine's Registry
				key = RegistryOps.OpenLocalMachineRegistryKey(keyName, MachineName);
				if (key != null) {
					key.SetValue(Resources.StartValue, startType);
					key.Close();
					return true;
				}
			}
			catch {}
			return false;
		}
		#endregion
	}
}
