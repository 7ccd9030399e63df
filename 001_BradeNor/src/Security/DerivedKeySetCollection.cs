namespace BradeNor.Security
{
    /// <summary>
    /// A sequence of DerivedKeySet items, keyed by their position when added so that every
    /// item gets a unique key. Disposing the collection disposes, and so clears, its key sets.
    /// </summary>
    public class DerivedKeySetCollection : GenericCollectionBase<DerivedKeySet>
    {
        public DerivedKeySetCollection()
            : base()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if ((Disposed == false) && (disposing == true))
            {
                ClearAndDispose();
            }

            base.Dispose(disposing);
        }

        protected override string GetKeyForObject(DerivedKeySet itemToGetKeyFor)
        {
            return this.Count.ToString();
        }
    }
}
