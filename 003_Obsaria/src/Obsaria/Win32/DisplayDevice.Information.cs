using System;

namespace Obsaria.Win32
{
	public partial class DisplayDevice
	{
		/// <summary>
		/// GetDeviceCaps indexes of the values that this class reports.
		/// </summary>
		private const int DRIVERVERSION = 0;
		private const int TECHNOLOGY = 2;
		private const int HORZSIZE = 4;
		private const int VERTSIZE = 6;
		private const int HORZRES = 8;
		private const int VERTRES = 10;
		private const int BITSPIXEL = 12;
		private const int PLANES = 14;
		private const int NUMBRUSHES = 16;
		private const int NUMPENS = 18;
		private const int NUMFONTS = 22;
		private const int NUMCOLORS = 24;
		private const int ASPECTX = 40;
		private const int ASPECTY = 42;
		private const int ASPECTXY = 44;
		private const int LOGPIXELSX = 88;
		private const int LOGPIXELSY = 90;
		private const int VREFRESH = 116;

		/// <summary>
		/// Reads the device's capabilities through a device context for its name. Without a
		/// device context, as for an empty name, the values are left as they are.
		/// </summary>
		private void LoadInternalInformation()
		{
			IntPtr deviceContext = Module1.CreateDC(_deviceName, null, null, IntPtr.Zero);
			if (deviceContext != IntPtr.Zero)
			{
				_driverVersion = Module1.GetDeviceCaps(deviceContext, DRIVERVERSION);
				_technology = Module1.GetDeviceCaps(deviceContext, TECHNOLOGY);
				_horizontalSize = Module1.GetDeviceCaps(deviceContext, HORZSIZE);
				_verticalSize = Module1.GetDeviceCaps(deviceContext, VERTSIZE);
				_horizontalResolution = Module1.GetDeviceCaps(deviceContext, HORZRES);
				_verticalResolution = Module1.GetDeviceCaps(deviceContext, VERTRES);
				_logicalPixelsX = Module1.GetDeviceCaps(deviceContext, LOGPIXELSX);
				_logicalPixelsY = Module1.GetDeviceCaps(deviceContext, LOGPIXELSY);
				_bitsPerPixel = Module1.GetDeviceCaps(deviceContext, BITSPIXEL);
				_planeCount = Module1.GetDeviceCaps(deviceContext, PLANES);
				_colorCount = Module1.GetDeviceCaps(deviceContext, NUMCOLORS);
				_fontCount = Module1.GetDeviceCaps(deviceContext, NUMFONTS);
				_penCount = Module1.GetDeviceCaps(deviceContext, NUMPENS);
				_brushCount = Module1.GetDeviceCaps(deviceContext, NUMBRUSHES);
				_aspectX = Module1.GetDeviceCaps(deviceContext, ASPECTX);
				_aspectY = Module1.GetDeviceCaps(deviceContext, ASPECTY);
				_aspectXY = Module1.GetDeviceCaps(deviceContext, ASPECTXY);
				_verticalRefreshRate = Module1.GetDeviceCaps(deviceContext, VREFRESH);
				Module1.DeleteDC(deviceContext);
			}
		}
	}
}
