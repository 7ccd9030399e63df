using System.Runtime.InteropServices;

namespace BradeNor.IO
{
    public sealed partial class IoDirectory
    {
        /// <summary>
        /// The space on the drive with the zero-based index (0 is A:). For an index outside A to
        /// Z, or a drive that cannot be read, every value is ulong.MaxValue.
        /// </summary>
        private static DiskFreeInfo GetDiskFree( int driveIndex )
        {
            DiskFreeInfo info;
            ulong freeUserBytes, overallBytes, overallFreeBytes;
            info.freeUserBytes = ulong.MaxValue;
            info.overallBytes = ulong.MaxValue;
            info.overallFreeBytes = ulong.MaxValue;
            if( driveIndex >= 0 && driveIndex < 26 &&
                GetDiskFreeSpaceEx( ( char ) ( 'A' + driveIndex ) + @":\", out freeUserBytes, out overallBytes, out overallFreeBytes ) )
            {
                info.freeUserBytes = freeUserBytes;
                info.overallBytes = overallBytes;
                info.overallFreeBytes = overallFreeBytes;
            }
            return info;
        }

        [DllImport( "kernel32.dll", EntryPoint = "GetDiskFreeSpaceExW", CharSet = CharSet.Unicode, SetLastError = true )]
        private static extern bool GetDiskFreeSpaceEx( string directoryName, out ulong freeBytesAvailable, out ulong totalBytes, out ulong totalFreeBytes );
    }
}
