#region Using Directives

#region System Namespaces

using System;
using System.Diagnostics;
using System.ComponentModel;

#endregion

#region Application Namespaces

#endregion

#endregion

namespace BradeNor.SysTools
{
	/// <summary>
	/// This class provides information about the operating system of the local computer.
	/// </summary>
	public sealed class ComputerSystem : AiObjectBase
	{
		#region Local Instance Variables
		/// <summary>
		/// Numeric and DateTime fields keep their defaults (0, false, DateTime.MinValue) until
		/// Populate reaches them. Dispose does not reset them.
		/// </summary>
		short _currentTimeZone;
        bool _dataExecutionPrevention_32BitApplications;
        bool _dataExecutionPrevention_Available;
        bool _dataExecutionPrevention_Drivers;
        bool _debug;
        bool _distributed;
        uint _encryptionLevel;
        byte _foregroundApplicationBoost;
        ulong _freePhysicalMemory;
        ulong _freeSpaceInPagingFiles;
        ulong _freeVirtualMemory;
        DateTime _installDate;
        uint _largeSystemCache;
        DateTime _lastBootUpTime;
        DateTime _localDateTime;
        uint _maxNumberOfProcesses;
        ulong _maxProcessMemorySize;
        int _numberOfLicensedUsers;
        uint _numberOfProcesses;
        uint _numberOfUsers;
        uint _osLanguage;
        int _osProductSuite;
        ushort _osType;
        int _otherTypeDescription;
        int _plusProductID;
        int _plusVersionNumber;
        bool _populated;
        bool _primary;
        uint _productType;
        byte _quantumLength;
        byte _quantumType;
        ushort _servicePackMajorVersion;
        ushort _servicePackMinorVersion;
        ulong _sizeStoredInPagingFiles;
        uint _suiteMask;
        int _totalSwapSpaceSize;
        ulong _totalVirtualMemorySize;
        ulong _totalVisibleMemorySize;
        /// <summary>
        /// Strings start empty so their properties return "" rather than null when Populate stops
        /// before reaching them.
        /// </summary>
        string _bootDevice = string.Empty;
        string _buildNumber = string.Empty;
        string _buildType = string.Empty;
        string _caption = string.Empty;
        string _codeSet = string.Empty;
        string _countryCode = string.Empty;
        string _creationClassName = string.Empty;
        string _csCreationClassName = string.Empty;
        string _csdVersion = string.Empty;
        string _csName = string.Empty;
		string _description = string.Empty;
		string _locale = string.Empty;
		string _manufacturer = string.Empty;
		string _organization = string.Empty;
		string _registeredUser = string.Empty;
        string _serialNumber = string.Empty;
        string _status = string.Empty;
        string _systemDevice = string.Empty;
        string _systemDirectory = string.Empty;
        string _systemDrive = string.Empty;
        string _version = string.Empty;
        string _windowsDirectory = string.Empty;
		#endregion

		#region Public Constructor/Destructor
		/// <summary>
		/// Public constructor for the class.  Loads the system data into the 
		/// class.
		/// </summary>
		/// <remarks>This is the Default Constructor</remarks>
		public ComputerSystem()
		{	
			// Runs the query in the constructor. Construction succeeds even when the query fails,
			// so callers should check Populated.
			this._populated = Populate();
		}
		#endregion

		#region Public Object Properties

		/// <summary>
		/// Object Disposal Method
		/// </summary>
		/// <param name="disposing">Defines if the object internals are terminated.</param>
		override protected void Dispose(bool disposing)
		{
            // Only strings are cleared. After disposal, string properties return null while
            // numeric ones keep their last values.
            this._bootDevice = null;
            this._buildNumber = null;
            this._buildType = null;
			this._caption = null;
            this._codeSet = null;
            this._countryCode = null;
            this._creationClassName = null;
            this._csCreationClassName = null;
            this._csdVersion = null;
            this._csName = null;
			this._registeredUser = null;
            this._serialNumber = null;
            this._status = null;
            this._systemDevice = null;
            this._systemDirectory = null;
            this._systemDrive = null;
            this._version = null;
            this._windowsDirectory = null;
            this._description = null;
            this._locale = null;
            this._manufacturer = null;
            this._organization = null;
			base.Dispose(disposing);
		}

		#region Public Properties

        /// <summary>
        /// Gets the name or description of the boot device.
        /// </summary>
        [ReadOnly(true), Description("The name or description of the boot device."), Browsable(true),
        DefaultValue(""),  Category("OS Information")]
        public string BootDevice
        {
            get { return this._bootDevice; }
        }

        /// <summary>
        /// Gets the build number.
        /// </summary>
        [Browsable(true), Category("OS Information"), 
     Description("The operating system build number."), ReadOnly(true),
                     DefaultValue("")]
        public string BuildNumber
        {
            get { return this._buildNumber; }
        }

        /// <summary>
        /// Gets the build type.
        /// </summary>
        [ReadOnly(true), Browsable(true),
        DefaultValue(""),  Category("OS Information"), 
        Description("The operating system build type description.")]
        public string BuildType
        {
            get { return this._buildType; }
        }
        
        /// <summary>
        /// Gets the name of the caption.
        /// </summary>
        [Category("OS Information"), 
        Description("The general caption or display name for the operating system."),
        ReadOnly(true), DefaultValue(""), Browsable(true)]
		public string Caption
		{
			get { return this._caption; }
		}

        /// <summary>
        /// Gets the character set used by the operating system.
        /// </summary>
        public string CodeSet
        {
            get { return this._codeSet; }
        }

        /// <summary>
        /// Gets the country code.
        /// </summary>
        public string CountryCode
        {
            get { return this._countryCode; }
        }

        /// <summary>
        /// Gets the creation class name.
        /// </summary>
        public string CreationClassName
        {
            get { return this._creationClassName; }
        }

        /// <summary>
        /// Gets the CS creation class name.
        /// </summary>
        public string CSCreationClassName
        {
            get { return this._csCreationClassName; }
        }

        /// <summary>
        /// Gets the CSD version.
        /// </summary>
        public string CSDVersion
        {
            get { return this._csdVersion; }
        }

        /// <summary>
        /// Gets the Csname.
        /// </summary>
        public string CSName
        {
            get { return this._csName; }
        }

        /// <summary>
        /// Gets the current time zone.
        /// </summary>
        public short CurrentTimeZone
        {
            get { return this._currentTimeZone; }
        }

        /// <summary>
        /// Gets the DataExecutionPrevention_32BitApplications.
        /// </summary>
        public bool DataExecutionPrevention_32BitApplications
        {
            get { return this._dataExecutionPrevention_32BitApplications; }
        }

        /// <summary>
        /// Gets the DataExecutionPrevention_Available.
        /// </summary>
        public bool DataExecutionPrevention_Available
        {
            get { return this._dataExecutionPrevention_Available; }
        }

        /// <summary>
        /// Gets the DataExecutionPrevention_Drivers.
        /// </summary>
        public bool DataExecutionPrevention_Drivers
        {
            get { return this._dataExecutionPrevention_Drivers; }
        }

        /// <summary>
        /// Gets the Debug Flag.
        /// </summary>
        public bool Debug
        {
            get { return this._debug; }
        }

        /// <summary>
        /// Gets the Description.
        /// </summary>
        public string Description
		{
            get { return this._description; }
		}

        /// <summary>
        /// Gets the Distributed flag.
        /// </summary>
        public bool Distributed
        {
            get { return this._distributed; }
        }

        /// <summary>
        /// Gets the Encryption Level.
        /// </summary>
        public uint EncryptionLevel
        {
            get { return this._encryptionLevel; }
        }

        /// <summary>
        /// Gets the ForegroundApplicationBoost.
        /// </summary>
        public byte ForegroundApplicationBoost
        {
            get { return this._foregroundApplicationBoost; }
        }

        /// <summary>
        /// Gets the amount of FreePhysicalMemory.
        /// </summary>
        public ulong FreePhysicalMemory
        {
            // In kilobytes, as loaded by Populate. Multiply by 1024 for bytes, e.g. 2,097,152 is 2
            // GiB.
            get { return this._freePhysicalMemory; }
        }

        /// <summary>
        /// Gets the amoung ofFreeSpaceInPagingFiles.
        /// </summary>
        public ulong FreeSpaceInPagingFiles
        {
            // In kilobytes; 1,048,576 is 1 GiB.
            get { return this._freeSpaceInPagingFiles; }
        }

        /// <summary>
        /// Gets the amount of FreeVirtualMemory.
        /// </summary>
        public ulong FreeVirtualMemory
        {
            // In kilobytes, like the other memory figures.
            get { return this._freeVirtualMemory; }
        }

        /// <summary>
        ///  Gets the InstallDate.
        /// </summary>
        public DateTime InstallDate
        {
            // Clock time from ParseDate with the UTC offset dropped. DateTime.MinValue if Populate
            // failed before this field.
            get { return this._installDate; }
        }

        /// <summary>
        ///  Gets the amount of LargeSystemCache.
        /// </summary>
        public uint LargeSystemCache
        {
            get { return this._largeSystemCache; }
        }

        /// <summary>
        ///  Gets the LastBootUpTime.
        /// </summary>
        public DateTime LastBootUpTime
        {
            // Parsed the same way as InstallDate, so Kind is Unspecified and no offset is applied.
            get { return this._lastBootUpTime; }
        }

        /// <summary>
        /// Gets the LocalDateTime.
        /// </summary>
        public DateTime LocalDateTime
        {
            // Captured once during Populate. It does not advance unless Populate runs again.
            get { return this._localDateTime; }
        }

        /// <summary>
        /// Gets the Locale.
        /// </summary>
        public string Locale
		{
            get { return this._locale; }
		}

        /// <summary>
        /// Gets the Manufacturer.
        /// </summary>
        public string Manufacturer
		{
            get { return this._manufacturer; }
		}

        /// <summary>
        /// Gets the amount of MaxNumberOfProcesses.
        /// </summary>
        public uint MaxNumberOfProcesses
        {
            get { return this._maxNumberOfProcesses; }
        }

        /// <summary>
        /// Gets the amount of MaxProcessMemorySize.
        /// </summary>
        public ulong MaxProcessMemorySize
        {
            get { return this._maxProcessMemorySize; }
        }

        /// <summary>
        ///  Gets the ragne of NumberOfLicensedUsers.
        /// </summary>
        public int NumberOfLicensedUsers
        {
            get { return this._numberOfLicensedUsers; }
        }

        /// <summary>
        /// Gets the amount of NumberOfProcesses.
        /// </summary>
        public uint NumberOfProcesses
        {
            get { return this._numberOfProcesses; }
        }

        /// <summary>
        /// Gets the amount of NumberOfUsers.
        /// </summary>
        public uint NumberOfUsers
        {
            get { return this._numberOfUsers; }
        }

        /// <summary>
        /// Gets the Organization.
        /// </summary>
        public string Organization
		{
            get { return this._organization; }
		}

        /// <summary>
        /// Gets the amount of OSLanguage.
        /// </summary>
        public uint OSLanguage
        {
            get { return this._osLanguage; }
        }

        /// <summary>
        /// Gets the amount of OSProductSuite.
        /// </summary>
        public int OSProductSuite
        {
            get { return this._osProductSuite; }
        }

        /// <summary>
        /// Gets the amount of OSType.
        /// </summary>
        public ushort OSType
        {
            get { return this._osType; }
        }

        /// <summary>
        /// Gets the OtherTypeDescription.
        /// </summary>
        public int OtherTypeDescription
        {
            get { return this._otherTypeDescription; }
        }

        /// <summary>
        /// Gets the PlusProductID.
        /// </summary>
        public int PlusProductID
        {
            get { return this._plusProductID; }
        }

        /// <summary>
        /// Gets the PlusVersionNumber.
        /// </summary>
        public int PlusVersionNumber
        {
            get { return this._plusVersionNumber; }
        }

        /// <summary>
        /// Gets if the object is populated with values or not.
        /// </summary>
        public bool Populated
		{
            // False means some or all other properties still hold defaults or values from an
            // earlier Populate.
            get { return this._populated; }
		}

        /// <summary>
        /// Gets if the object is the primary operating system.
        /// </summary>
        public bool Primary
        {
            get { return this._primary; }
        }

        /// <summary>
        /// Gets the amount of ProductType.
        /// </summary>
        public uint ProductType
        {
            get { return this._productType; }
        }

        /// <summary>
        /// Gets the amount of QuantumLength.
        /// </summary>
        public byte QuantumLength
        {
            get { return this._quantumLength; }
        }

        /// <summary>
        /// Gets the amount of QuantumType.
        /// </summary>
        public byte QuantumType
        {
            get { return this._quantumType; }
        }

        /// <summary>
        /// Gets the RegisteredUser.
        /// </summary>
        public string RegisteredUser
		{
            get { return this._registeredUser; }
		}

        /// <summary>
        /// Gets the SerialNumber.
        /// </summary>
        public string SerialNumber
		{
            get { return this._serialNumber; }
		}

        /// <summary>
        /// Gets the ServicePackMajorVersion.
        /// </summary>
        public ushort ServicePackMajorVersion
        {
            get { return this._servicePackMajorVersion; }
        }

        /// <summary>
        /// Gets the ServicePackMinorVersion.
        /// </summary>
        public ushort ServicePackMinorVersion
        {
            get { return this._servicePackMinorVersion; }
        }

        /// <summary>
        /// Gets the amount of SizeStoredInPagingFiles.
        /// </summary>
        public ulong SizeStoredInPagingFiles
        {
            get { return this._sizeStoredInPagingFiles; }
        }

        /// <summary>
        /// Gets the Status.
        /// </summary>
        public string Status
        {
            get { return this._status; }
        }

        /// <summary>
        /// Gets the amount of SuiteMask.
        /// </summary>
        public uint SuiteMask
        {
            get { return this._suiteMask; }
        }

        /// <summary>
        /// Gets the SystemDevice.
        /// </summary>
        public string SystemDevice
        {
            get { return this._systemDevice; }
        }

        /// <summary>
        /// Gets the SystemDirectory.
        /// </summary>
        public string SystemDirectory
        {
            get { return this._systemDirectory; }
        }

        /// <summary>
        /// Gets the SystemDrive.
        /// </summary>
        public string SystemDrive
        {
            get { return this._systemDrive; }
        }

        /// <summary>
        /// Gets the amount of TotalSwapSpaceSize.
        /// </summary>
        public int TotalSwapSpaceSize
        {
            // In kilobytes. Held as int, unlike the ulong memory sizes.
            get { return this._totalSwapSpaceSize; }
        }

        /// <summary>
        ///  Gets the amount of TotalVirtualMemorySize.
        /// </summary>
        public ulong TotalVirtualMemorySize
        {
            // In kilobytes.
            get { return this._totalVirtualMemorySize; }
        }

        /// <summary>
        /// Gets the amount of TotalVisibleMemorySize.
        /// </summary>
        public ulong TotalVisibleMemorySize
        {
            // In kilobytes; for example, 16,777,216 is 16 GiB.
            get { return this._totalVisibleMemorySize; }
        }

        /// <summary>
        /// Gets the Version.
        /// </summary>
        public string Version
        {
            get { return this._version; }
        }

        /// <summary>
        /// Gets the WindowsDirectory.
        /// </summary>
        public string WindowsDirectory
        {
            get { return this._windowsDirectory; }
        }
		#endregion
		#endregion

		#region Local Instance Methods
		/// <summary>
        /// Convert the date in string format to the DateTime object.
		/// </summary>
        /// <param name="original">The original date string.</param>
		/// <returns>A date in DateTime format.</returns>
        private DateTime ParseDate(string original)
		{
            // Expects the first 14 characters as yyyyMMddHHmmss. Anything after them, including
            // fractional seconds and the UTC offset, is ignored.
            int year = 0, day = 0, month = 0, hour = 0, min = 0, sec = 0;

            // A string shorter than 14 characters throws ArgumentOutOfRangeException. Non-digits
            // throw FormatException, and an impossible month or day throws from the DateTime
            // constructor.
            year = Convert.ToInt32(original.Substring(0, 4));
            month = Convert.ToInt32(original.Substring(4, 2));
            day = Convert.ToInt32(original.Substring(6, 2));
            hour = Convert.ToInt32(original.Substring(8, 2));
            min = Convert.ToInt32(original.Substring(10, 2));
            sec = Convert.ToInt32(original.Substring(12, 2));
			// Kind is Unspecified; the result is the clock time exactly as written in the string.
			return new DateTime(year, month, day, hour, min, sec);
		}

        /// <summary>
        /// Loads the operating system information into the object.
        /// </summary>
        /// <returns>True if the information was loaded, otherwise false.</returns>
        public bool Populate()
        {
            WmiQueryResultCollection[] wmiResultArray = null;
            WmiQueryResultCollection wmiResult = null;
            bool returnCode = false;

            // Calling again overwrites fields in order. If a call fails partway, earlier fields
            // hold new values and later ones keep the old.
            try
            {
                // Returns every property of the class, each keyed by its name in the result
                // collection.
                wmiResultArray = WmiQuery.GetWMIData("SELECT * FROM Win32_OperatingSystem");
                if (wmiResultArray != null && wmiResultArray.Length > 0)
                {
                    // Only the first returned instance is read.
                    wmiResult = wmiResultArray[0];

                    // Each cast unboxes, so the stored value must have exactly the cast type. The
                    // numbers whose WMI type differs from their field, or that may be null (stored
                    // as an int 0 unless UInt32), are read with Convert instead; the strings kept in
                    // int fields are parsed, and give 0 when null (stored as "") or not a number.
                    this._bootDevice = (string)wmiResult["BootDevice"].OriginalData;

                    this._buildNumber = (string)wmiResult["BuildNumber"].OriginalData;

                    this._buildType = (string)wmiResult["BuildType"].OriginalData;

                    this._caption = (string)wmiResult["Caption"].OriginalData;

                    this._codeSet = (string)wmiResult["CodeSet"].OriginalData;

                    this._countryCode = (string)wmiResult["CountryCode"].OriginalData;

                    this._creationClassName = (string)wmiResult["CreationClassName"].OriginalData;

                    this._csCreationClassName = (string)wmiResult["CSCreationClassName"].OriginalData;

                    this._csdVersion = (string)wmiResult["CSDVersion"].OriginalData;

                    this._csName = (string)wmiResult["CSName"].OriginalData;

                    this._currentTimeZone = (short)wmiResult["CurrentTimeZone"].OriginalData;

                    this._dataExecutionPrevention_32BitApplications  = 
						(bool)wmiResult["DataExecutionPrevention_32BitApplications"].OriginalData;

                    this._dataExecutionPrevention_Available = 
						(bool)wmiResult["DataExecutionPrevention_Available"].OriginalData;

                    this._dataExecutionPrevention_Drivers = 
						(bool)wmiResult["DataExecutionPrevention_Drivers"].OriginalData;

                    // Special Debugging Mode installed
                    this._debug = (bool)wmiResult["Debug"].OriginalData;

                    this._description = (string)wmiResult["Description"].OriginalData;

					this._distributed = (bool)wmiResult["Distributed"].OriginalData;

                    this._encryptionLevel = (uint)wmiResult["EncryptionLevel"].OriginalData;

                    this._foregroundApplicationBoost = (byte)wmiResult["ForegroundApplicationBoost"].OriginalData;

                    // This is retrieved in *KB*
                    this._freePhysicalMemory = (ulong)wmiResult["FreePhysicalMemory"].OriginalData;

                    // This is retrieved in *KB*
                    this._freeSpaceInPagingFiles = (ulong)wmiResult["FreeSpaceInPagingFiles"].OriginalData;

                    // This is retrieved in *KB*
                    this._freeVirtualMemory = (ulong)wmiResult["FreeVirtualMemory"].OriginalData;

                    // ParseDate throws on an empty or short string, ending population here.
                    this._installDate = ParseDate((string)wmiResult["InstallDate"].OriginalData);

                    this._largeSystemCache = Convert.ToUInt32(wmiResult["LargeSystemCache"].OriginalData);

                    this._lastBootUpTime = ParseDate((string)wmiResult["LastBootUpTime"].OriginalData);

                    this._localDateTime = ParseDate((string)wmiResult["LocalDateTime"].OriginalData);
    
                    this._locale = (string)wmiResult["Locale"].OriginalData;

                    this._manufacturer = (string)wmiResult["Manufacturer"].OriginalData;

                    this._maxNumberOfProcesses = (uint)wmiResult["MaxNumberOfProcesses"].OriginalData;

                    this._maxProcessMemorySize = (ulong)wmiResult["MaxProcessMemorySize"].OriginalData;

                    // Name is kept in the base class, not in a field of this class.
                    base.Name = (string)wmiResult["Name"].OriginalData;

                    this._numberOfLicensedUsers = Convert.ToInt32(wmiResult["NumberOfLicensedUsers"].OriginalData);

                    this._numberOfProcesses = (uint)wmiResult["NumberOfProcesses"].OriginalData;

                    this._numberOfUsers = (uint)wmiResult["NumberOfUsers"].OriginalData;

                    this._organization = (string)wmiResult["Organization"].OriginalData;

                    this._osLanguage = (uint)wmiResult["OSLanguage"].OriginalData;

                    this._osProductSuite = Convert.ToInt32(wmiResult["OSProductSuite"].OriginalData);

                    this._osType = (ushort)wmiResult["OSType"].OriginalData;

                    int.TryParse((string)wmiResult["OtherTypeDescription"].OriginalData, out this._otherTypeDescription);

                    int.TryParse((string)wmiResult["PlusProductID"].OriginalData, out this._plusProductID);

                    int.TryParse((string)wmiResult["PlusVersionNumber"].OriginalData, out this._plusVersionNumber);

                    this._primary = (bool)wmiResult["Primary"].OriginalData;

                    this._productType = (uint)wmiResult["ProductType"].OriginalData;

                    this._quantumLength = (byte)wmiResult["QuantumLength"].OriginalData;

                    this._quantumType = (byte)wmiResult["QuantumType"].OriginalData;

                    this._registeredUser = (string)wmiResult["RegisteredUser"].OriginalData;

                    this._serialNumber = (string)wmiResult["SerialNumber"].OriginalData;

                    this._servicePackMajorVersion = (ushort)wmiResult["ServicePackMajorVersion"].OriginalData;

                    this._servicePackMinorVersion = (ushort)wmiResult["ServicePackMinorVersion"].OriginalData;

                    this._sizeStoredInPagingFiles = (ulong)wmiResult["SizeStoredInPagingFiles"].OriginalData;

                    this._status = (string)wmiResult["Status"].OriginalData;

                    this._suiteMask = (uint)wmiResult["SuiteMask"].OriginalData;

                    this._systemDevice = (string)wmiResult["SystemDevice"].OriginalData;

                    this._systemDirectory = (string)wmiResult["SystemDirectory"].OriginalData;

                    this._systemDrive = (string)wmiResult["SystemDrive"].OriginalData;

                    // This is retrieved in *KB*
                    this._totalSwapSpaceSize = Convert.ToInt32(wmiResult["TotalSwapSpaceSize"].OriginalData);

                    // This is retrieved in *KB*
                    this._totalVirtualMemorySize = (ulong)wmiResult["TotalVirtualMemorySize"].OriginalData;

                    // This is retrieved in *KB*
                    this._totalVisibleMemorySize = (ulong)wmiResult["TotalVisibleMemorySize"].OriginalData;

                    this._version = (string)wmiResult["Version"].OriginalData;

                    this._windowsDirectory = (string)wmiResult["WindowsDirectory"].OriginalData;

                    // Only the first result is disposed. Array.Clear just empties the array slots.
                    wmiResult.ClearAndDispose();
                    Array.Clear(wmiResultArray, 0, wmiResultArray.Length);

                    // Reached only if every field above was read and cast without an exception.
                    returnCode = true;
                }
            }
            catch
            {
            }
            
            wmiResult = null;
            wmiResultArray = null;
            
            // Also false when the query returned no instances.
            return returnCode;
        }
        #endregion
	}
}
