namespace BradeNor.Collections
{
    /// <summary>
    ///  The LongCollection class to contain single long
    ///  values.
    /// </summary>
    public class LongCollection : GenericCollectionBase<long>
    {
        /// <summary>
        ///  Constructor - uses default capacity
        /// </summary>
        public LongCollection()
        {
        }

        /// <summary>
        /// The key is the current count, so keys are positions in order of insertion; removing
        /// items can give duplicate keys later.
        /// </summary>
        protected override string GetKeyForObject(long itemToGetKeyFor)
        {
            return this.Count.ToString();
        }
    }
}
