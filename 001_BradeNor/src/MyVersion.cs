namespace BradeNor {
	using System;
	using System.Diagnostics;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Threading;

	/// <summary>
	/// Reads the version and attribute details of one assembly once, at construction. Every string
	/// property starts as an empty string, so a missing attribute reads as empty rather than null
	/// until the object is disposed.
	/// </summary>
	public sealed class MyVersion : DisposableObjectBase
	{
		private bool _comVisible;
		private bool _wrapNonExceptions;
		private bool _optimizerDisabled;
		private bool _jitTracking;
		private int _relaxations;
		private uint _algorithmId;
		private MyVersionSources _source = MyVersionSources.CurrentClassLibrary;
		private Assembly _callingAssembly;
		private string _fullName = string.Empty;
		private string _imageRuntimeVersion = string.Empty;
		private string _location = string.Empty;
		private string _product = string.Empty;
		private string _company = string.Empty;
		private string _tradeMark = string.Empty;
		private string _copyRight = string.Empty;
		private string _configuration = string.Empty;
		private string _fileVersion = string.Empty;
		private string _infoVersion = string.Empty;
		private string _description = string.Empty;
		private string _culture = string.Empty;
		private string _defaultAlias = string.Empty;
		private string _title = string.Empty;
		private System.Diagnostics.DebuggableAttribute.DebuggingModes _debugFlags = DebuggableAttribute.DebuggingModes.Default;
		private Guid _guid = Guid.Empty;

		/// <summary>
		/// Parameterless constructor
		/// </summary>
		public MyVersion()
		{
			// Defaults to the assembly containing this class, because _source starts as
			// CurrentClassLibrary.
			ExtractVersionData();
		}

		/// <summary>
		/// Specific Source constructor
		/// </summary>
		/// <param name="source">source to be used when building version data</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MyVersion(MyVersionSources source)
		{
			// The source must be set before extraction, since the worker thread reads _source to
			// pick the assembly. The caller is taken here, as the worker thread has no caller.
			_source = source;
			_callingAssembly = Assembly.GetCallingAssembly();
			ExtractVersionData();
		}

		/// <summary>
		/// Nulls the strings rather than clearing them, so any property read after disposal returns
		/// null, not empty.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this._fullName = null;
			this._imageRuntimeVersion = null;
			this._location = null;
			this._product = null;
			this._company = null;
			this._tradeMark = null;
			this._copyRight = null;
			this._configuration = null;
			this._fileVersion = null;
			this._infoVersion = null;
			this._description = null;
			this._culture = null;
			this._defaultAlias = null;
			this._title = null;
			this._guid = Guid.Empty;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the AlgorithmId attribute of the assembly
		/// </summary>
		public uint AlgorithmId {
			get { return _algorithmId; }
		}

		/// <summary>
		/// Returns a string value containing the assembly Company attribute
		/// </summary>
		public string Company {
			get { return _company; }
		}

		/// <summary>
		/// Returns the ComVisible attribute of the assembly
		/// </summary>
		public bool ComVisible {
			get { return _comVisible; }
		}

		/// <summary>
		/// Returns a string value containing the assembly copyright attribute
		/// </summary>
		public string Copyright {
			get { return _copyRight; }
		}

		/// <summary>
		/// Returns a string value containing the assembly Configuration attribute
		/// </summary>
		public string Configuration {
			get { return _configuration; }
		}

		/// <summary>
		/// Returns a string value containing the assembly Culture attribute
		/// </summary>
		public string Culture {
			get { return _culture; }
		}

		/// <summary>
		/// Returns the DebuggingFlags of the assembly
		/// </summary>
		public System.Diagnostics.DebuggableAttribute.DebuggingModes DebugFlags {
			get { return _debugFlags; }
		}

		/// <summary>
		/// Returns the Default Alias of the assembly
		/// </summary>
		public string DefaultAlias {
			get { return _defaultAlias; }
		}

		/// <summary>
		/// Returns a string value containing the assembly Description attribute
		/// </summary>
		public string Description {
			get {	return _description; }
		}

		/// <summary>
		/// Returns a string value containing the assembly FileVersion attribute
		/// </summary>
		public string FileVersion	{
			get { return _fileVersion; }
		}

		/// <summary>
		/// Returns the FullName property of the assembly
		/// </summary>
		public string FullName {
			get { return _fullName; }
		}

		/// <summary>
		/// Returns a Guid containing the assembly GUID attribute
		/// </summary>
		public Guid Guid {
			get { return _guid; }
		}

		/// <summary>
		/// Returns a string value containing the assembly ImageRuntimeVersion attribute
		/// </summary>
		public string ImageRuntimeVersion	{
			get { return _imageRuntimeVersion; }
		}

		/// <summary>
		/// Returns a string value containing the assembly InfoVersion attribute
		/// </summary>
		public string InfoVersion	{
			get { return _infoVersion; }
		}

		/// <summary>
		/// Returns true/false if the assembly has JIT optimizations disabled or not
		/// </summary>
		public bool JitOptimizerDisabled {
			get { return _optimizerDisabled; }
		}

		/// <summary>
		/// Returns true/false if the assembly has JIT tracking enabled or not
		/// </summary>
		public bool JitTrackingEnabled {
			get { return _jitTracking; }
		}

		/// <summary>
		/// Returns the Location property of the assembly
		/// </summary>
		public string Location {
			get { return _location; }
		}

		/// <summary>
		/// Returns a string value containing the assembly Product attribute
		/// </summary>
		public string Product {
			get { return _product; }
		}

		/// <summary>
		/// Returns the Relaxations of the assembly
		/// </summary>
		public CompilationRelaxations Relaxations {
			get { return (CompilationRelaxations) _relaxations; }
		}

		/// <summary>
		/// Returns a string value containing the assembly Trademark attribute
		/// </summary>
		public string TradeMark {
			get { return _tradeMark; }
		}

		/// <summary>
		/// Returns a string value containing the assembly Title attribute
		/// </summary>
		public string Title {
			get { return _title; }
		}

		/// <summary>
		/// Returns the WrapNonException state of the assembly
		/// </summary>
		public bool WrapNonExceptions {
			get { return _wrapNonExceptions; }
		}

		/// <summary>
		/// Clear all the contents and reset all the properties of the class
		/// </summary>
		public void Clear()
		{
			// Resets only the string fields. Guid, flags, relaxations and algorithm id keep their
			// loaded values.
			this._fullName = string.Empty;
			this._imageRuntimeVersion = string.Empty;
			this._location = string.Empty;
			this._product = string.Empty;
			this._company = string.Empty;
			this._tradeMark = string.Empty;
			this._copyRight = string.Empty;
			this._configuration = string.Empty;
			this._fileVersion = string.Empty;
			this._infoVersion = string.Empty;
			this._description = string.Empty;
			this._culture = string.Empty;
			this._defaultAlias = string.Empty;
			this._title = string.Empty;
		}


		#region "Private Methods"
		/// <summary>
		/// Runs extraction on a separate thread and blocks on Join, so the constructor returns only
		/// after every field is filled.
		/// </summary>
		private void ExtractVersionData()
		{
			Thread t = null;

			t = new Thread(new ThreadStart(VersionExtractionThread));
			t.Priority = ThreadPriority.Highest;
			t.IsBackground = true;
			t.Start();
			t.Join();
			t = null;
		}

		/// <summary>
		/// Every failure is swallowed. If the assembly cannot be resolved, the fields already set
		/// keep their values and the rest stay at their defaults.
		/// </summary>
		private void VersionExtractionThread()
		{
			Assembly versionAssembly = null;
			object[] attList = null;

			try
			{
				switch (this._source)
				{
					case MyVersionSources.CurrentClassLibrary:
					versionAssembly = Assembly.GetExecutingAssembly();
					break;
					case MyVersionSources.CallingAssembly:
					versionAssembly = _callingAssembly;
					break;
					case MyVersionSources.CurrentExecutable:
					// GetEntryAssembly can return null, for example when hosted from unmanaged
					// code. The resulting NullReferenceException is caught below, which leaves
					// versionAssembly null.
					versionAssembly = Assembly.GetEntryAssembly();
					break;
				}

				this._fullName = versionAssembly.FullName;
				this._imageRuntimeVersion = versionAssembly.ImageRuntimeVersion;
				this._location = versionAssembly.Location;
			}
			catch
			{
				versionAssembly = null;
			}

			if (versionAssembly != null)
			{
				try
				{
					// Passing false skips inherited attributes.
					attList = versionAssembly.GetCustomAttributes(false);
				}
				catch
				{
					attList = null;
				}

				if (attList != null)
				{
					foreach (object customAttribute in attList)
					{
						try
						{
							// Each attribute is handled in its own try, so a single bad value,
							// such as an unparsable GuidAttribute string, skips only that field.
							ProcessItem(customAttribute);
						}
						catch {}
					}
					Array.Clear(attList, 0, attList.Length);
				}
			}
			attList = null;
			versionAssembly = null;
		}

		/// <summary>
		/// Only the first matching type applies to each attribute. Unknown attribute types are
		/// ignored.
		/// </summary>
		private void ProcessItem(object item)
		{
			if (item != null)
			{
				if (item is ComVisibleAttribute)
				{
					this._comVisible = ((ComVisibleAttribute) item).Value;
				}		
				else if (item is AssemblyTrademarkAttribute)
				{
					this._tradeMark = ((AssemblyTrademarkAttribute) item).Trademark;
				}
				else if (item is RuntimeCompatibilityAttribute)
				{
					this._wrapNonExceptions = ((RuntimeCompatibilityAttribute) item).WrapNonExceptionThrows;
				}
				else if (item is AssemblyProductAttribute)
				{
					this._product = ((AssemblyProductAttribute) item).Product;
				}
				else if (item is AssemblyCompanyAttribute)
				{
					this._company = ((AssemblyCompanyAttribute) item).Company;
				}
				else if (item is CompilationRelaxationsAttribute)
				{
					this._relaxations = ((CompilationRelaxationsAttribute) item).CompilationRelaxations;
				}
				else if (item is GuidAttribute)
				{
					// new Guid throws FormatException on a malformed string. The caller's per-item
					// catch leaves _guid as Guid.Empty in that case.
					this._guid = new Guid(((GuidAttribute) item).Value);
				}			
				else if (item is AssemblyCopyrightAttribute)
				{
					this._copyRight = ((AssemblyCopyrightAttribute) item).Copyright;
				}
				else if (item is AssemblyConfigurationAttribute)
				{
					this._configuration = ((AssemblyConfigurationAttribute) item).Configuration;
				}
				else if (item is AssemblyFileVersionAttribute) 
				{
					this._fileVersion = ((AssemblyFileVersionAttribute) item).Version;
				}
				else if (item is AssemblyDescriptionAttribute)
				{
					this._description = ((AssemblyDescriptionAttribute) item).Description;
				}
				else if (item is AssemblyTitleAttribute)
				{
					this._title = ((AssemblyTitleAttribute) item).Title;
				}
				else if (item is AssemblyAlgorithmIdAttribute)
				{
					this._algorithmId = ((AssemblyAlgorithmIdAttribute) item).AlgorithmId;
				}
				else if (item is AssemblyCultureAttribute)
				{
					this._culture = ((AssemblyCultureAttribute) item).Culture;
				}					
				else if (item is AssemblyDefaultAliasAttribute)
				{
					this._defaultAlias = ((AssemblyDefaultAliasAttribute) item).DefaultAlias;
				}					
				else if (item is AssemblyInformationalVersionAttribute)
				{
					this._infoVersion = ((AssemblyInformationalVersionAttribute) item).InformationalVersion;
				}
				else if (item is DebuggableAttribute) 
				{
					DebuggableAttribute debuggable = (DebuggableAttribute) item;

					this._debugFlags = debuggable.DebuggingFlags;
					this._optimizerDisabled = debuggable.IsJITOptimizerDisabled;
					this._jitTracking = debuggable.IsJITTrackingEnabled;
				}
			}
		}			
		#endregion
	}		
}
