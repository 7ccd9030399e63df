namespace BradeNor.IO
{
    /// <summary>
    /// Provides a structure for an entry in a map of Logical
    /// and Virtual clusters of an underlying file.
    /// </summary>
    public sealed class FileClusterMapEntry
    {
        #region "Private Fields"
        /// <summary>
        ///     A logical cluster number on a drive
        /// </summary>
        private long _logicalCluster;

        /// <summary>
        /// The first virtual cluster number on the drive
        /// </summary>
        private long _startVirtualCluster;

        /// <summary>
        ///     The amount of clusters from the _startVirtualCluster number
        ///     that are contiguous
        /// </summary>
        private long _numberOfClusters;

        #endregion

        #region "Constructors"

        /// <summary>
        ///     Instantiates an instance of a FileClusterMapEntry object
        /// </summary>
        /// <param name="logicalClusterNo">
        ///     A logical cluster number representing relative start of actual
        ///     clusters in use on the drive.
        /// </param>
        /// <param name="virtualClusterNo">
        ///     A virutal cluster number on the drive that represents the first
        ///     contiguous span of clusters
        /// </param>
        /// <param name="numberOfClusters">
        ///     The count of clusters that span from the start of the _startingVirtualCluster
        ///     number that are contiguous
        /// </param>
        public FileClusterMapEntry( long logicalClusterNo, long virtualClusterNo, long numberOfClusters )
        {
            // The values are stored exactly as given, with no range or sign check.
            _logicalCluster = logicalClusterNo;
            _startVirtualCluster = virtualClusterNo;
            _numberOfClusters = numberOfClusters;
        }
        /// <summary>
        ///  Default constructor
        /// </summary>
        public FileClusterMapEntry()
        {
            _logicalCluster = 0;
            _startVirtualCluster = 0;
            _numberOfClusters = 0;
        }

        #endregion

        #region "Properties"

        /// <summary>
        ///     Sets the Logical Cluster for a virtual cluster mapping as represented
        ///     on the drive.
        /// </summary>
        /// <value>
        ///     A signed 64-bit integer indicating the logical cluster number for which
        ///     the clusters will represent.
        /// </value>
        public long LogicalClusterNumber
        {
            get
            {
                return _logicalCluster;
            }
            set
            {
                _logicalCluster = value;
            }
        }

        /// <summary>
        ///     This property represents the starting contiguous virtual cluster on
        ///     the drive.
        /// </summary>
        /// <value>
        ///     A Signed 64-bit integer indicating the next virtual cluster number
        ///     which will also be the starting virtual cluster
        /// </value>
        public long StartingVirtualClusterNumber
        {
            get
            {
                return _startVirtualCluster;
            }
            set
            {
                _startVirtualCluster = value;
            }
        }

        /// <summary>
        ///     Sets the amount or number of contiguous virtual clusters 
        ///     for a specific logical cluster.
        /// </summary>
        /// <value>
        ///     A signed 64-bit integer indicating the number of contiguous
        ///     virtual clusters starting at a specific virtual cluster
        /// </value>
        public long NumberOfClusters
        {
            get
            {
                return _numberOfClusters;
            }
            set
            {
                _numberOfClusters = value;
            }
        }


        /// <summary>
        ///     Returns the virtual cluster number that follows the contiguous
        ///     span starting at the first virtual cluster number.
        /// </summary>
        /// <value>
        ///     Returns a signed 64-bit integer value that is the starting virtual
        ///     cluster number plus the number of contiguous clusters
        /// </value>
        public long NextVirtualClusterNumber
        {
            get
            {
                // This is the exclusive end of the run; for example start 10 with 5 clusters gives
                // 15.
                return _startVirtualCluster + _numberOfClusters;
            }
        }

        #endregion

    }

}
