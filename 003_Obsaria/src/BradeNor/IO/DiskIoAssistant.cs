using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

using Obsaria.Win32;


namespace BradeNor.IO
{
    /// <summary>
    /// A static helper for drive handles, cluster sizes and volume bitmap scans.
    /// </summary>
    public sealed partial class DiskIoAssistant
    {

        public static void Close( SafeHandle handle )
        {
            if( handle != null )
            {
                handle.Close();
            }

        }
        public static unsafe void Close( IntPtr handle )
        {
            void* disposeHandle = null;

            // A zero handle is skipped; -1 is still passed on to CloseHandle.
            if( !handle.Equals( IntPtr.Zero ) )
            {

                disposeHandle = handle.ToPointer();

                GlobalMethods.CloseHandle(  disposeHandle );

            }
        }

        public static long GetDriveClusterSize( string driveLetter )
        {

            long function_rtn;


            // A null or empty string gives 0 instead of reaching the native call.
            if( driveLetter != null && driveLetter.Length > 0 )
            {

                function_rtn = GetDriveClusterSize( driveLetter [0] );

            }
            else
            {

                function_rtn = 0;

            }


            return function_rtn;

        }

        public static long GetFirstFreeSpace( string driveLetter, long bytesRequired )
        {

            long function_rtn;


            // A null or empty string gives cluster 0, which looks the same as a valid result of
            // cluster 0.
            if( driveLetter != null && driveLetter.Length > 0 )
            {

                function_rtn = DiskIoAssistant.GetFirstFreeSpace( driveLetter [0], bytesRequired );

            }
            else
            {

                function_rtn = 0;

            }


            return function_rtn;

        }
        /// <summary>
        ///     Return the strart cluster of the first free space available to store
        ///     the specified amount of bytes
        /// </summary>
        /// <param name="driveLetter">
        ///     Letter of the drive to check for free space
        /// </param>
        /// <param name="bytesRequired">
        ///     Number of bytes requested to be free on the selected drive
        /// </param>
        /// <returns>
        ///     The <i>zero-based</i> cluster number to begin writing to the disk.
        /// </returns>
        public static long GetFirstFreeSpace( [MarshalAs( UnmanagedType.U2 )] char driveLetter, long bytesRequired )
        {
            ulong countup;
            ulong numberOfClusters;
            BitArray bitmap = null;
            ulong bitmapSize;
            ulong requestedMinClusters;
            long clusterSize;
            long startAddress = 0;

            bitmap = null;

            // Compute the number of clusters required, a part cluster counting as whole
            clusterSize = GetDriveClusterSize( driveLetter );
            requestedMinClusters = ( ulong ) ( ( bytesRequired + clusterSize - 1 ) / clusterSize );

            countup = 0;
            numberOfClusters = 0;
            bitmapSize = 0;
            // The volume map holds one bit per cluster, set when the cluster is in use.
            bitmap = DiskIoAssistant.GetVolumeMap( driveLetter.ToString() );

            bitmapSize = ( ulong ) bitmap.Length;

            if( bitmap != null )
            {
                // Loop through cluster map looking for an open area
                //  on the disk based on the required space of bytes requested
                while( countup + requestedMinClusters <= bitmapSize && countup < bitmapSize )
                {
                    // A set bit means the cluster is in use, and the scan moves on to the next
                    // one.
                    if( bitmap[( int ) countup] )
                    {
                        countup += 1; // next
                    }
                    else
                    {
                        numberOfClusters = 0;


                        do
                        {

                            numberOfClusters += 1;

                        }
                        // The run is counted up to requestedMinClusters, within the map.
                        while( numberOfClusters < requestedMinClusters &&
                        !bitmap[( int ) ( countup + numberOfClusters )] );


                        // Returns 0 when nothing fits, the same value as a fit that starts at
                        // cluster 0.
                        if( numberOfClusters >= requestedMinClusters )
                        {

                            startAddress = ( long ) countup;

                        }
                        else
                        {
                            countup += 1; // next
                        }
                        // Don't flow off the end of the free space tables
                        if( numberOfClusters >= requestedMinClusters ||
                        countup + requestedMinClusters >= bitmapSize )
                        {
                            break;
                        }

                    }

                }
                bitmap = null;
            }
            return startAddress;
        }
        public static long GetLastFreeSpace( string driveLetter, long bytesRequired )
        {

            long function_rtn;


            if( driveLetter != null && driveLetter.Length > 0 )
            {

                function_rtn = DiskIoAssistant.GetLastFreeSpace( driveLetter [0], bytesRequired );

            }
            else
            {

                function_rtn = 0;

            }


            return function_rtn;

        }
        /// <summary>
        ///     Return the strart cluster of the last free space available to store
        ///     the specified amount of bytes
        /// </summary>
        /// <param name="driveLetter">
        ///     Letter of the drive to check for free space
        /// </param>
        /// <param name="bytesRequired">
        ///     Number of bytes requested to be free on the selected drive
        /// </param>
        /// <returns>
        ///     The <i>zero-based</i> cluster number to begin writing to the disk.
        /// </returns>
        public static long GetLastFreeSpace( [MarshalAs( UnmanagedType.U2 )] char driveLetter, long bytesRequired )
        {
            ulong countup;
            ulong numberOfClusters;
            BitArray bitmap = null;
            ulong bitmapSize;
            ulong requestedMinClusters;
            long clusterSize;
            long startAddress = 0;

            bitmap = null;

            // Compute the number of clusters required, a part cluster counting as whole
            clusterSize = GetDriveClusterSize( driveLetter );
            requestedMinClusters = ( ulong ) ( ( bytesRequired + clusterSize - 1 ) / clusterSize );

            countup = 0;
            numberOfClusters = 0;
            bitmapSize = 0;
            bitmap = DiskIoAssistant.GetVolumeMap( driveLetter.ToString() );

            bitmapSize = ( ulong ) bitmap.Length;

            if( bitmap != null )
            {
                // Loop through cluster map looking for an open area
                //  on the disk based on the required space of bytes requested
                countup = bitmapSize - 1;

                // Below cluster 0 countup wraps to the largest value, which ends the loop.
                while( countup >= requestedMinClusters && countup < bitmapSize )
                {
                    if( bitmap[( int ) countup] )
                    {
                        countup -= 1; // next
                    }
                    else
                    {
                        numberOfClusters = 0;


                        do
                        {

                            numberOfClusters += 1;

                        }
                        // Counts the free run downward from countup, so the space found starts
                        // numberOfClusters - 1 clusters below it.
                        while( numberOfClusters < requestedMinClusters &&
                        !bitmap[( int ) ( countup - numberOfClusters )] );


                        if( numberOfClusters >= requestedMinClusters )
                        {

                            startAddress = ( long ) ( countup + 1 - numberOfClusters );

                        }
                        else
                        {
                            countup -= 1; // next
                        }

                        if( numberOfClusters >= requestedMinClusters )
                        {
                            break;
                        }

                    }
                }

                bitmap = null;

            }

            return startAddress;
        }

        public static int GetVolumeBitmapSize( string driveLetter )
        {

            int function_rtn;


            // A null or empty string gives 0.
            if( driveLetter != null && driveLetter.Length > 0 )
            {

                function_rtn = GetVolumeBitmapSize( driveLetter [0] );


            }
            else
            {

                function_rtn = 0;

            }


            return function_rtn;

        }
        public static byte[] GetVolumeBitmap( string driveLetter )
        {

            byte[] function_rtn;


            // A null or empty string gives null, which the free-space scans treat as finding
            // nothing.
            if( driveLetter != null && driveLetter.Length > 0 )
            {

                function_rtn = DiskIoAssistant.GetVolumeBitmap( driveLetter [0] );

            }
            else
            {

                function_rtn = null;

            }


            return function_rtn;

        }
        /// <summary>
        /// Given a drive, what is the absolute physical address
        /// that can start a chain of clusters occupying enough space
        /// </summary>
        /// <param name="drive"></param>
        /// <returns></returns>
        public static int FindLastOpenBlockStart( string drive )
        {
            int i;

            BitArray bits = null;
            bits = DiskIoAssistant.GetVolumeMap( drive );


            i = 0;
            i = bits.Length - 1;

            // The decrement comes before the test, so the last bit itself is never examined.
            do
            {

                i -= 1;

            }
            while( !bits[i] );

            // The +4 offset is added as it stands to the index of the last set bit.
            return ( i + 4 );
        }

        /// <summary>
        /// Returns a collection of FreeSpaceBlocks pointing to absolute physical locations
        /// on a drive that are free for storage.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public static FreeSpaceBlockCollection GetFreeSpaceBlocks( string deviceName )
        {
            int counterToLength;
            FreeSpaceBlock spaceHolder;
            int stopper;
            BitArray fatBits;
            FreeSpaceBlockCollection retVal = null;
            spaceHolder = null;
            fatBits = null;
            retVal = null;
            spaceHolder = null;
            fatBits = null;
            stopper = 0;

            counterToLength = 0;

            retVal = new FreeSpaceBlockCollection();


            fatBits = DiskIoAssistant.GetVolumeMap( deviceName );

            stopper = fatBits.Length;

            do
            {

                // Index 0 is skipped because the counter moves up before the first read.
                counterToLength += 1;


                // Set bits are skipped; a clear bit, or reaching the end, falls through.
                if( counterToLength < stopper && fatBits[counterToLength] )
                {
                    continue;
                }


                if( counterToLength < stopper )
                {

                    spaceHolder = new FreeSpaceBlock();

                    // StartCluster is the index of the first clear bit found.
                    spaceHolder.StartCluster = counterToLength;

                    do
                    {

                        counterToLength += 1;

                    }
                    while( counterToLength < stopper && !fatBits[counterToLength] );

                    counterToLength -= 1;

                    // The length counts from the start up to the last clear bit, both included.
                    spaceHolder.ClusterSize = counterToLength - spaceHolder.StartCluster + 1;


                    // Runs of length 0 or 1 are dropped.
                    if( spaceHolder.ClusterSize > 1 )
                    {

                        // Add drops a block whose StartCluster is already present.
                        retVal.Add( spaceHolder );

                    }

                }


                spaceHolder = null;

            }
            while( counterToLength < stopper );


            return retVal;

        }

        private DiskIoAssistant() { }
    }

}
