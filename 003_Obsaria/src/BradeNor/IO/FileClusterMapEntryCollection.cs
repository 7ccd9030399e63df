using System;

namespace BradeNor.IO
{
    /// <summary>
    /// Provides an object colleciton holding one or more FileClusterMapEntry
    /// objects
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public sealed class FileClusterMapEntryCollection
        : GenericCollectionBase<FileClusterMapEntry>
    {


        #region "Constructors"
        /// <summary>
        /// Creates a new instance of the FileClusterMapEntryCollection
        /// </summary>
        public FileClusterMapEntryCollection()
            : base() { }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// There is nothing to release; the method exists to keep the Dispose override shape.
        /// </summary>
        private void _releaseManagedResources_FileClusterMapEntryCollection()
        {
        }
        #endregion

        #region "GCB (Of T) Impl < Overriden >"

        /// <summary>
        /// Returns a string-key for a FileClusterMapEntry object
        /// </summary>
        /// <param name="itemToGetKeyFor">
        /// FileClusterMapEntry object for which to return a unique key for.
        /// </param>
        /// <returns>
        /// A unique key for the FileClusterMapEntry object based on the
        /// StartingVirtualClusterNumber property
        /// </returns>
        protected sealed override string GetKeyForObject( FileClusterMapEntry itemToGetKeyFor )
        {

            string returnValue;


            if( itemToGetKeyFor != null )
            {

                // The key is the starting virtual cluster, so two entries with the same start
                // cannot both be stored.
                returnValue = itemToGetKeyFor.StartingVirtualClusterNumber.ToString();

            }
            else
            {

                returnValue = string.Empty;

            }

            return returnValue;

        }
        #endregion

        #region "IDisposable Impl < Overriden >"

        protected sealed override void Dispose( bool disposing )
        {

            if( disposing )
            {

                try
                {

                    this._releaseManagedResources_FileClusterMapEntryCollection();

                }
                finally
                {

                    // Base clean-up always runs, even if the local release throws.
                    base.Dispose( true );

                }

            }
            else
            {

                base.Dispose( false );

            }

        }
        #endregion
    }

}
