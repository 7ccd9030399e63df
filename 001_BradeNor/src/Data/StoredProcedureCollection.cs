/*
 * Keyed collection of stored procedure objects, where the key for each item is its Name.
 */
using System;

namespace BradeNor.Data
{
    public sealed class StoredProcedureCollection : GenericCollectionBase<StoredProcedureBase>
    {
        #region Construction and Destruction

        public StoredProcedureCollection()
        {
        }

        #endregion

        #region Method / Function Declarations

        protected override string GetKeyForObject(StoredProcedureBase itemToGetKeyFor)
        {
            // A null item gets String.Empty as its key rather than a null dereference.
            if (itemToGetKeyFor != null)
                return itemToGetKeyFor.Name;
            return String.Empty;
        }

        #endregion
    }
}
