namespace BradeNor.IO.Zip
{
    /// <summary>
    /// A collection of Zip entries.
    /// </summary>
    public class ZipEntryCollection : GenericCollectionBase<ZipEntry>
    {
        public ZipEntryCollection()
        {
        }

        /// <summary>
        /// Implementation of GetKeyForObject.
        /// </summary>
        /// <param name="itemToGetKeyFor">Item to obtain key for.</param>
        /// <returns>Unique key string identifying the specified item.</returns>
        protected override string GetKeyForObject(ZipEntry itemToGetKeyFor)
        {
            string keyValue = string.Empty;

            // A null entry gets an empty key instead of throwing. Any other entry is keyed by its
            // Name, so entries sharing a name share a key.
            if (itemToGetKeyFor != null) keyValue = itemToGetKeyFor.Name;

            return keyValue;
        }
    }
}
