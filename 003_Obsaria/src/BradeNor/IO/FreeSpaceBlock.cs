namespace BradeNor.IO
{
    /// <summary>
    /// Provides structure for a block of available free space
    /// of a specified cluster size and an absolute mapping to
    /// its corresponding cluster on a drive.
    /// </summary>
    /// <remarks>
    /// When the bit is flipped for a FAT entry in the cluster 
    /// bitmap, it is either not allocated (as in a free block)
    /// or it is allocated (as in corresponds to file data or
    /// some other data).
    /// 
    /// This class provides free space blocks based off their
    /// absolute cluster number on a drive and the amount of
    /// contiguous clusters that is corresponds with
    /// </remarks>
    public class FreeSpaceBlock
    {
        #region "Private Fields"
        /// <summary>
        ///     The start cluster on a drive that is available for
        ///     writing to/storing data to
        /// </summary>
        private long _startCluster;

        /// <summary>
        ///     The size of a contiguous unallocated cluster span
        /// </summary>
        private long _clusterLength;
        #endregion

        #region "Constructors"
        /// <summary>
        ///     Creates a new instance of the FreeSpaceBlock
        /// </summary>
        /// <param name="startCluster">
        ///     The start cluster on a drive that is available for writing
        ///     to/storing data to
        /// </param>
        /// <param name="clusterLength">
        ///     The size of a contiguous unallocated cluster span
        /// </param>
        public FreeSpaceBlock( long startCluster, long clusterLength )
        {
            // No range check is made; the values are stored exactly as given.
            _startCluster = startCluster;
            _clusterLength = clusterLength;
        }

        /// <summary>
        ///     Default constructor
        /// </summary>
        public FreeSpaceBlock()
        {
            _startCluster = 0;
            _clusterLength = 0;
        }
        #endregion

        #region "Public Properties"

        /// <summary>
        ///     Sets the start cluster on a drive that is available for
        ///     writing to/storing data to
        /// </summary>
        /// <value>
        ///     A signed 64 bit integer value containing a number from 2
        ///     representing a start cluster on the drive
        /// </value>
        public long StartCluster
        {
            get
            {
                return _startCluster;
            }
            set
            {
                _startCluster = value;
            }
        }


        /// <summary>
        ///     Sets the cluster size of a contiguous unallocated cluster span
        /// </summary>
        /// <value>
        ///     A signed 64 bit integer value containing a number from 1
        ///     representing a sum size
        /// </value>
        public long ClusterSize
        {
            get
            {
                return _clusterLength;
            }
            set
            {
                _clusterLength = value;
            }
        }

        /// <summary>
        /// Returns a value indicating the absolute physical size of a
        /// span of unallocated clusters on a drive
        /// </summary>
        /// <value>
        /// A signed 64 bit integer value containing the size
        /// of a span of free clusters from a Microsoft Windows partition
        /// device.
        /// </value>
        /// <remarks>
        /// Note that for efficiencies sake, this function makes the assumption
        /// that the cluster size is 4k.
        /// </remarks>
        public long Size
        {
            get
            {
                // A fixed 4096-byte cluster is assumed, so this is wrong on volumes with any other
                // cluster size; for example 3 clusters give 12288.
                return _clusterLength * 4096;
            }
        }

        #endregion
    }

}
