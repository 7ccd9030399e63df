using System.Runtime.InteropServices;
using BradeNor;


namespace Obsaria.Win32
{
	public partial class DisplayDevice : AiObjectBase
	{
		/// <summary>
		/// Bit values of the Win32 DISPLAY_DEVICE StateFlags field. Each flag property below tests
		/// one bit of _stateFlags.
		/// </summary>
		private const int AttachedToDesktopFlag = 0x00000001;
		private const int PrimaryDeviceFlag = 0x00000004;
		private const int MirroringDriverFlag = 0x00000008;
		private const int VgaCompatibleFlag = 0x00000010;
		private const int RemovableFlag = 0x00000020;
		private const int ModesPrunedFlag = 0x08000000;

		string _deviceName;
		string _deviceString;
		string _deviceId;
		string _deviceKey;
		int _stateFlags;
		int _driverVersion;
		int _technology;
		int _horizontalSize;
		int _verticalSize;
		int _horizontalResolution;
		int _verticalResolution;
		int _logicalPixelsX;
		int _logicalPixelsY;
		int _bitsPerPixel;
		int _planeCount;
		int _colorCount;
		int _fontCount;
		int _penCount;
		int _brushCount;
		int _aspectX;
		int _aspectXY;
		int _aspectY;	
		int _verticalRefreshRate;

        /// <summary>
        /// displayName becomes DeviceString. flags is stored as given and read only through the bit
        /// tests.
        /// </summary>
        public DisplayDevice(string deviceName, string deviceId, string displayName, string deviceKey, int flags) : base()
        {
             

            bool flag = false;
            try {


		_deviceName = string.Empty;
	
		_deviceId = string.Empty;
	
		_deviceString = string.Empty;
	
		_deviceKey = string.Empty;
	
		_stateFlags = 0;
	
		_driverVersion = 0;
	
		_technology = 0;

	
		_horizontalSize = 0;
	
		_verticalSize = 0;
	
		_horizontalResolution = 0;
	
		_verticalResolution = 0;
	
		_logicalPixelsX = 0;
	
		_logicalPixelsY = 0;
	
		_bitsPerPixel = 0;
	
		_planeCount = 0;
	
		_brushCount = 0;
	
		_penCount = 0;
	
		_fontCount = 0;
	
		_colorCount = 0;
	
		_aspectX = 0;
	
		_aspectY = 0;
	
		_aspectXY = 0;
	
		_verticalRefreshRate = 0;


  
   	
                _deviceName = deviceName;
                _deviceId = deviceId;
                _deviceString = displayName;
                _deviceKey = deviceKey;
                _stateFlags = flags;

                //load the rest of the information
                LoadInternalInformation();

                flag = true;
            
            } finally {

                // Disposes the partly built object when anything above, including
                // LoadInternalInformation, throws.
                if (!flag) base.Dispose(true);
              
                
            }
        }

        /// <summary>
        /// Loads nothing: strings stay empty, numbers zero, and every flag property false.
        /// </summary>
        public DisplayDevice() : base()
        {
            bool flag = false;
            try {

            	_deviceName = string.Empty;
	
		_deviceId = string.Empty;
	
		_deviceString = string.Empty;
	
		_deviceKey = string.Empty;
	
		_stateFlags = 0;
	
		_driverVersion = 0;
	
		_technology = 0;
	
		_horizontalSize = 0;
	
		_verticalSize = 0;
	
		_horizontalResolution = 0;
	
		_verticalResolution = 0;
	
		_logicalPixelsX = 0;
	
		_logicalPixelsY = 0;
	
		_bitsPerPixel = 0;
	
		_planeCount = 0;
	
		_brushCount = 0;
	
		_penCount = 0;
	
		_fontCount = 0;
	
		_colorCount = 0;
	
		_aspectX = 0;
	
		_aspectY = 0;
	
		_aspectXY = 0;
	
		_verticalRefreshRate = 0;
  


                flag = true;
            
            } finally {

                if (!flag) base.Dispose(true);
              
                
            }
        }
        /// <summary>
        /// Works only before disposal; afterwards the four string properties return null instead of
        /// empty.
        /// </summary>
        void ClearDeviceStrings()
		{        
			if ((!Disposed))
			{
			    _deviceName = null;
			
			    _deviceId = null;
			
			    _deviceString = null;
			
			    _deviceKey = null;
            }
	    }
		
		
		

		//Properties

	
		/// <summary>
		/// Returns true if the display device is attached to the desktop
		/// </summary>
		public bool AttachedToDesktop
		{
            [return:MarshalAs(UnmanagedType.U1)]
            get {
			
			// Each test ignores every other bit, so one device can be attached, primary and
			// removable at once.
			return (_stateFlags & AttachedToDesktopFlag) != 0;
			
			}
		}
		/// <summary>
		/// Returns true if this is a mirroring driver - a driver that copies a portions of 
		/// the desktop top to one or more presentation devices. 
		/// </summary>
		public bool MirroringDriver
		{
            [return:MarshalAs(UnmanagedType.U1)]
            get {
			return (_stateFlags & MirroringDriverFlag) != 0;
			}
		}
		/// <summary>
		/// Returns true if the display device has rejected mode values.
		/// </summary>
		public bool ModesPruned
		{
            [return:MarshalAs(UnmanagedType.U1)]
            get {
			return (_stateFlags & ModesPrunedFlag) != 0;
			}
		}
		/// <summary>
		/// Returns true if this is the primary display device.
		/// </summary>
		public bool Primary
		{
            [return:MarshalAs(UnmanagedType.U1)]
            get {
			return (_stateFlags & PrimaryDeviceFlag) != 0;
			}
  		}
		/// <summary>
		/// Returns true if the display device is removable.
		/// </summary>
		public bool Removable
		{
            [return:MarshalAs(UnmanagedType.U1)]
            get {
			return (_stateFlags & RemovableFlag) != 0;
			}
  		}
		/// <summary>
		/// Returns true if the display device is VGA compatible.
		/// </summary>
		public bool VgaCompatible
		{
            [return:MarshalAs(UnmanagedType.U1)]
            get {
			return (_stateFlags & VgaCompatibleFlag) != 0;
			}
  		}
		/// <summary>
		/// Returns the device name.
		/// </summary>
		public string DeviceName
		{
			get {
				return _deviceName;
			}
  		}
		/// <summary>
		/// Returns the device ID property (deprecated; for system use only)
		/// </summary>
		public string DeviceID
		{
			get {
				return _deviceId;
			}
		}
		/// <summary>
		/// Return the device string (for use in UI)
		/// </summary>
		public string DeviceString
		{
			get {
				return _deviceString;
			}
		}
		/// <summary>
		/// Returns the device key (deprecated;  for system use only)
		/// </summary>
		public string DeviceKey
		{
			get {
				return _deviceKey;
			}
		}
		/// <summary>
		/// Returns the driver version
		/// </summary>
		public int DriverVersion
		{
			get {
				return _driverVersion;
			}
		}
		/// <summary>
		/// Returns the device technology property 
		/// </summary>
		public int Technology
		{
			get {
				return _technology;
			}
		}
		/// <summary>
		/// Returns the horizontal size property in millimeters.
		/// </summary>
		public int HorizontalSize
		{
			get {
				return _horizontalSize;
			}
		}
		/// <summary>
		/// Returns the vertical size in millimeters.
		/// </summary>
		public int VerticalSize
		{
			get {
				return _verticalSize;
			}
		}
		/// <summary>
		/// Returns the horizontal resolution in pixels.
		/// </summary>
		public int HorizontalResolution
		{
			get {
				return _horizontalResolution;
			}
		}
		/// <summary>
		/// Returns the vertical resolution in pixels.
		/// </summary>
		public int VerticalResolution
		{
			get {
				return _verticalResolution;
			}
		}
		/// <summary>
		/// Returns the number of logical pixels per inch in the x-axis direction.
		/// </summary>
		public int LogicalPixelsX
		{
			get {
				return _logicalPixelsX;
			}
		}
		/// <summary>
		/// Returns the number of logical pixels per inch in the y-axis direction.
		/// </summary>
		public int LogicalPixelsY
		{
			get {
				return _logicalPixelsY;
			}
		}
		/// <summary>
		/// Returns the number of color bits per pixel.
		/// </summary>
		public int BitsPerPixel
		{
			get {
				return _bitsPerPixel;
			}
		}
		/// <summary>
		/// Returns the  number of color planes.
		/// </summary>
		public int PlaneCount
		{
			get {
				return _planeCount;
			}
		}
		/// <summary>
		/// Returns the number of colors when operating in color (polychromatic) video mode .
		/// </summary>
		public int ColorCount
		{
			get {
				return _colorCount;
			}
		}
		/// <summary>
		/// Returns the number of available preloaded fonts (applies to low-resolution devices only).
		/// </summary>
		public int FontCount
		{
			get {
				return _fontCount;
			}
		}
		/// <summary>
		/// Returns the number of available predefined pens.
		/// </summary>
		public int PenCount
		{
			get {
				return _penCount;
			}
		}
		/// <summary>
		/// Returns the number of availble predefined brushes.
		/// </summary>
		public int BrushCount
		{
			get {
				return _brushCount;
			}
		}
		/// <summary>
		/// Returns the device's relative width when drawing on a device where all pixels are 
		/// the same width.
		/// </summary>
		public int AspectX
		{
			get {
				return _aspectX;
			}
		}
		/// <summary>
		/// Returns the device's relative height size when drawing on a device where all pixels
		/// are the same height.
		/// </summary>
		public int AspectY
		{
			get {
				return _aspectY;
			}
		}
		/// <summary>
		/// Returns the device's relative diagonal size.
		/// </summary>
		public int AspectXY
		{
			get {
				return _aspectXY;
			}
		}
		/// <summary>
		/// Returns the verical refresh rate.
		/// </summary>
		public int VerticalRefreshRate
		{
			get {
				return _verticalRefreshRate;
			}
		}

        //Additional methods
		/// <summary>
		/// Refreshes the display settings for this display device.
		/// </summary>
		public void Refresh()
		{
			// Calls the same loader the full constructor uses.
			LoadInternalInformation();
		}
  		
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool __disposing)
		{         
			if ((__disposing))
			{
           	    try
			    {
					// ClearDeviceStrings checks Disposed, so it has to run before the base call.
					ClearDeviceStrings();
					
				}
				finally
				{
					base.Dispose(true);
					
				}
			}
			else 
			{
				// The finalizer path leaves the strings as they are.
				base.Dispose(false);
			}
		}
        



    }
	
}
