using System;
using System.Collections;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

using Obsaria.Win32;


namespace BradeNor.IO
{

    /// <summary>
    /// Provides basic drive-level operations to be performed on the
    /// target machine
    /// </summary>
    /// <remarks>
    /// This class provides basic drive-level operations that are used by 
    /// the other types within the BradeNor.IO namespace
    /// </remarks>
    public sealed partial class IoDirectory
    {

        #region "Shared/Public Methods"

        /// <summary>
        /// Returns a structure containing information about free, overall, and used space
        /// on the specified drive
        /// </summary>
        /// <param name="driveLetter">Character indicating the drive to get disk information for</param>
        /// <returns>
        /// A structure of type DiskFreeInfo containing the following information:
        /// 
        /// freeUserBytes: 
        ///         uint64 that indicates the total number of free bytes on the 
        ///         drive that is available to the user associated with the 
        ///         calling thread. If per-user disk quotas are in use, this value 
        ///         may be less than the total number of free bytes on the drive.
        /// overallBytes: 
        ///         uint64 that indicates the total number of bytes on the drive 
        ///         that are available to the user associated with the calling 
        ///         thread. If per-user quotas are in use, this value may be less 
        ///         than the total number of bytes on the drive. To determine the 
        ///         total number of bytes on the drive, use the freeAllBytes 
        ///         parameter.
        /// overallFreeBytes: 
        ///         uint64 that indicates the total number of free bytes on the 
        ///         drive. This parameter can be NULL.
        /// </returns>
        /// <remarks>
        /// Note that if the drive '*' or is not a valid drive letter, the returned
        /// values will be uint64.-1 (255) and resembel a drive capacity and size of
        /// #FFFFFFFFFFFFFFFF
        /// </remarks>
        public static DiskFreeInfo GetDiskFree( [MarshalAs( UnmanagedType.U2 )] char driveLetter )
        {

            // Upper-casing first lets 'c' and 'C' map to the same drive index.
            driveLetter = char.ToUpper( driveLetter );


            DiskFreeInfo function_rtn;


            if( driveLetter >= 'A' && driveLetter <= 'Z' )
            {

                // The index is zero-based, for example 'C' - 'A' = 2.
                function_rtn = IoDirectory.GetDiskFree( driveLetter - 'A' );

            }
            else
            {

                // -1 is passed for anything that is not A to Z.
                function_rtn = IoDirectory.GetDiskFree( -1 );

            }


            return function_rtn;

        }

        /// <summary>
        /// Returns a structure containing information about free, overall, and used space
        /// on the specified drive
        /// </summary>
        /// <param name="driveLetter">String containing the drive for to get disk information for</param>
        /// <returns>
        /// A structure of type DiskFreeInfo containing the following information:
        /// 
        /// freeUserBytes: 
        ///         uint64 that indicates the total number of free bytes on the 
        ///         drive that is available to the user associated with the 
        ///         calling thread. If per-user disk quotas are in use, this value 
        ///         may be less than the total number of free bytes on the drive.
        /// overallBytes: 
        ///         uint64 that indicates the total number of bytes on the drive 
        ///         that are available to the user associated with the calling 
        ///         thread. If per-user quotas are in use, this value may be less 
        ///         than the total number of bytes on the drive. To determine the 
        ///         total number of bytes on the drive, use the freeAllBytes 
        ///         parameter.
        /// overallFreeBytes: 
        ///         uint64 that indicates the total number of free bytes on the 
        ///         drive. This parameter can be NULL.
        /// </returns>
        /// <remarks>
        /// Note that if the drive '*' or is not a valid drive letter, the returned
        /// values will be uint64.-1 (255) and resembel a drive capacity and size of
        /// #FFFFFFFFFFFFFFFF
        /// </remarks>
        public static DiskFreeInfo GetDiskFree( string driveLetter )
        {

            DiskFreeInfo function_rtn;


            // A null or empty string goes down the invalid-drive path rather than throwing.
            if( driveLetter == null || driveLetter.Length == 0 )
            {

                function_rtn = IoDirectory.GetDiskFree( -1 );

            }
            else
            {

                // Only the first character is used, so "C:\" and "C" behave the same.
                function_rtn = IoDirectory.GetDiskFree( driveLetter [0] );

            }


            return function_rtn;

        }

        /// <summary>
        /// Returns a BitArray of D:\ '*' configuration for drives on the machine
        /// </summary>
        /// <returns>
        /// BitArray containing drive configuration for a system set to
        /// Microsoft Windows
        /// 
        /// </returns>
        /// <remarks>
        /// Note that if the drive '*' is 'on' then the drive is available, and
        /// the defined letter associated with the bit can be found in reference
        /// to the bit 'A' equalls D:\.
        /// </remarks>
        public static BitArray GetDrives()
        {

            int[] bitRef = null;
            uint bits = 0;
            BitArray returnBitArray = null;
            bitRef = null;
            returnBitArray = null;
            bitRef = null;
            bits = 0;


            // Bit 0 of the mask is drive A, bit 1 is B, and so on up to bit 25 for Z.
            bits = GlobalMethods._getdrives();

            bitRef = new int[1];

            bitRef[0] = ( int ) bits;

            // The BitArray is 32 bits long: bit n is drive n, A = 0 to Z = 25.
            returnBitArray = new BitArray( bitRef );
            bitRef = null;


            return returnBitArray;

        }

        /// <summary>
        /// Returns an unsigned long of D:\ '*' configuration for drives on the machine
        /// </summary>
        /// <returns>
        /// unit32 containing drive configuration for a system set to
        /// Microsoft Windows
        /// 
        /// </returns>
        /// <remarks>
        /// Note that if the drive '*' is 'on' then the drive is available, and
        /// the defined letter associated with the bit can be found in reference
        /// to the bit 'A' equalls D:\.
        /// 
        /// Also note that this function is here only for applications that still
        /// want to versus the more appropriate and powerful GetDrives function member
        /// that returns a BitArray object.
        /// </remarks>
        public static uint GetDrivesAsLong()
        {

            // Bit n set means drive 'A' + n is present; for example 0x4 is drive C.
            return GlobalMethods._getdrives();

        }
        #endregion
        #region "Constructors"
        /// <summary>
        /// Instantiate the IODIrectory class
        /// </summary>
        /// <remarks>
        /// This object's class structure is for static/shared methods and
        /// thus has no public constructor.
        /// </remarks>
        private IoDirectory() { }

        #endregion

    }

}
