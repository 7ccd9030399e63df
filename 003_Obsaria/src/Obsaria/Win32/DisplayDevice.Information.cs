/*
 * Fills the display device's capability fields from GDI. LoadInternalInformation opens a device
 * context for _deviceName and reads each value with GetDeviceCaps at one of the index constants
 * below. It then deletes the context. When no context can be made, the fields keep whatever values
 * they held before.
 */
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
		/// <summary>
		/// HORZRES and VERTRES count pixels, while HORZSIZE and VERTSIZE give millimetres; 1920
		/// pixels across 510 mm makes about 3.8 pixels per millimetre.
		/// </summary>
		private const int HORZRES = 8;
		private const int VERTRES = 10;
		private const int BITSPIXEL = 12;
		private const int PLANES = 14;
		private const int NUMBRUSHES = 16;
		private const int NUMPENS = 18;
		private const int NUMFONTS = 22;
		/// <summary>
		/// GetDeviceCaps gives -1 for NUMCOLORS on displays of more than 8 bits per pixel.
		/// </summary>
		private const int NUMCOLORS = 24;
		private const int ASPECTX = 40;
		private const int ASPECTY = 42;
		private const int ASPECTXY = 44;
		/// <summary>
		/// Pixels per logical inch along each axis, such as 96 at the default scale.
		/// </summary>
		private const int LOGPIXELSX = 88;
		private const int LOGPIXELSY = 90;
		private const int VREFRESH = 116;

		/// <summary>
		/// Reads the device's capabilities through a device context for its name. Without a
		/// device context, as for an empty name, the values are left as they are.
		/// </summary>
		private void LoadInternalInformation()
		{
			// The name goes in the driver argument with no DEVMODE, so the context reflects the
			// device's current settings.
			IntPtr deviceContext = NativeCalls.CreateDC(_deviceName, null, null, IntPtr.Zero);
			if (deviceContext != IntPtr.Zero)
			{
				_driverVersion = NativeCalls.GetDeviceCaps(deviceContext, DRIVERVERSION);
				_technology = NativeCalls.GetDeviceCaps(deviceContext, TECHNOLOGY);
				_horizontalSize = NativeCalls.GetDeviceCaps(deviceContext, HORZSIZE);
				_verticalSize = NativeCalls.GetDeviceCaps(deviceContext, VERTSIZE);
				_horizontalResolution = NativeCalls.GetDeviceCaps(deviceContext, HORZRES);
				_verticalResolution = NativeCalls.GetDeviceCaps(deviceContext, VERTRES);
				_logicalPixelsX = NativeCalls.GetDeviceCaps(deviceContext, LOGPIXELSX);
				_logicalPixelsY = NativeCalls.GetDeviceCaps(deviceContext, LOGPIXELSY);
				_bitsPerPixel = NativeCalls.GetDeviceCaps(deviceContext, BITSPIXEL);
				_planeCount = NativeCalls.GetDeviceCaps(deviceContext, PLANES);
				_colorCount = NativeCalls.GetDeviceCaps(deviceContext, NUMCOLORS);
				_fontCount = NativeCalls.GetDeviceCaps(deviceContext, NUMFONTS);
				_penCount = NativeCalls.GetDeviceCaps(deviceContext, NUMPENS);
				_brushCount = NativeCalls.GetDeviceCaps(deviceContext, NUMBRUSHES);
				_aspectX = NativeCalls.GetDeviceCaps(deviceContext, ASPECTX);
				_aspectY = NativeCalls.GetDeviceCaps(deviceContext, ASPECTY);
				_aspectXY = NativeCalls.GetDeviceCaps(deviceContext, ASPECTXY);
				_verticalRefreshRate = NativeCalls.GetDeviceCaps(deviceContext, VREFRESH);
				// Freed only after the last read; a GetDeviceCaps call after this would use a dead
				// handle.
				NativeCalls.DeleteDC(deviceContext);
			}
		}
	}
}
