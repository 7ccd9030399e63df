using System;

namespace BradeNor.IO
{
    /// <summary>
    /// Provides an object colleciton holding one or more FreeSpaceBlock objects
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public sealed class FreeSpaceBlockCollection
        : GenericCollectionBase<FreeSpaceBlock>
    {

        #region "Constructors"
        /// <summary>
        /// Creates a new instance of the FreeSpaceBlockCollection
        /// </summary>
        public FreeSpaceBlockCollection()
            : base() { }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// There is nothing to release; the method exists to keep the Dispose override shape.
        /// </summary>
        private void _releaseManagedResources_FreeSpaceBlockCollection()
        {
        }
        #endregion

        #region "GCB (Of T) Impl < Overriden >"

        /// <summary>
        /// Returns a string-key for a FreeSpaceBlock object
        /// </summary>
        /// <param name="itemToGetKeyFor">
        /// FreeSpaceBlock object for which to return a unique key for.
        /// </param>
        /// <returns>
        /// A unique key for the FreeSpaceBlock object based on the
        /// StartCluster property
        /// </returns>
        protected sealed override string GetKeyForObject( FreeSpaceBlock itemToGetKeyFor )
        {

            string returnValue;


            if( itemToGetKeyFor != null )
            {

                // The key is the start cluster in decimal, so two blocks with the same start
                // cluster cannot both be stored.
                returnValue = itemToGetKeyFor.StartCluster.ToString();

            }
            else
            {

                // Add already drops null items, so this branch does not run when called from Add.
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

                    this._releaseManagedResources_FreeSpaceBlockCollection();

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
