using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

using Obsaria.Win32;

namespace BradeNor.IO
{
    /// <summary>
    /// The drive geometry and the volume bitmap, one bit per cluster with set bits in use, read
    /// from Windows.
    /// </summary>
    public sealed partial class DiskIoAssistant
    {
        /// <summary>
        /// FSCTL_GET_VOLUME_BITMAP; its output is StartingLcn and BitmapSize (8 bytes each), then
        /// the bitmap.
        /// </summary>
        private const uint FsctlGetVolumeBitmap = 0x0009006F;
        private const int BitmapHeaderSize = 16;

        /// <summary>
        /// The bytes per cluster of the drive; 0 when the drive cannot be read.
        /// </summary>
        public static long GetDriveClusterSize( [MarshalAs( UnmanagedType.U2 )] char driveLetter )
        {
            uint sectorsPerCluster, bytesPerSector, freeClusters, totalClusters;
            long clusterSize = 0;
            if( GetDiskFreeSpace( driveLetter + @":\", out sectorsPerCluster, out bytesPerSector, out freeClusters, out totalClusters ) )
            {
                clusterSize = ( long ) sectorsPerCluster * bytesPerSector;
            }
            return clusterSize;
        }

        /// <summary>
        /// The length in bytes of the drive's volume bitmap; 0 when the drive cannot be read.
        /// </summary>
        public static int GetVolumeBitmapSize( [MarshalAs( UnmanagedType.U2 )] char driveLetter )
        {
            uint sectorsPerCluster, bytesPerSector, freeClusters, totalClusters;
            int bitmapSize = 0;
            if( GetDiskFreeSpace( driveLetter + @":\", out sectorsPerCluster, out bytesPerSector, out freeClusters, out totalClusters ) )
            {
                bitmapSize = ( int ) ( ( totalClusters + 7L ) / 8 );
            }
            return bitmapSize;
        }

        /// <summary>
        /// The drive's volume bitmap from cluster 0; null when the volume cannot be opened or read
        /// (reading it needs administrator rights).
        /// </summary>
        public static byte[] GetVolumeBitmap( [MarshalAs( UnmanagedType.U2 )] char driveLetter )
        {
            byte[] bitmap = null;
            long startingCluster = 0;
            int bytesReturned = 0;
            byte[] output = new byte[BitmapHeaderSize + GetVolumeBitmapSize( driveLetter )];
            SafeHandle volume = Kernel32.CreateFileAccess( @"\\.\" + driveLetter + ":",
                FileMode.Open,
                DesiredAccessRights.GenericRead,
                FileShare.ReadWrite,
                FileAccessAttributeOptions.Normal );
            if( DeviceIoControl( volume, FsctlGetVolumeBitmap, ref startingCluster, sizeof( long ), output, output.Length, out bytesReturned, IntPtr.Zero ) )
            {
                bitmap = new byte[bytesReturned - BitmapHeaderSize];
                Array.Copy( output, BitmapHeaderSize, bitmap, 0, bitmap.Length );
            }
            DiskIoAssistant.Close( volume );
            return bitmap;
        }

        /// <summary>
        /// The volume bitmap of the drive named by the string's first letter, as bits; empty when
        /// it cannot be read.
        /// </summary>
        public static BitArray GetVolumeMap( string drive )
        {
            byte[] bitmap = DiskIoAssistant.GetVolumeBitmap( drive );
            return ( bitmap != null ) ? new BitArray( bitmap ) : new BitArray( 0 );
        }

        [DllImport( "kernel32.dll", EntryPoint = "GetDiskFreeSpaceW", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern bool GetDiskFreeSpace( string rootPath, out uint sectorsPerCluster, out uint bytesPerSector, out uint freeClusters, out uint totalClusters );

        [DllImport( "kernel32.dll", SetLastError = true )]
        private static extern bool DeviceIoControl( SafeHandle device, uint controlCode, ref long input, int inputSize, byte[] output, int outputSize, out int bytesReturned, IntPtr overlapped );
    }
}
