/*
 * Holds integers in a keyed collection; each item's key is the collection's current count as text.
 */
namespace BradeNor.Collections
{
	public class IntegerCollection : GenericCollectionBase<int>
	{
		public IntegerCollection()
			: base()
		{ }

		protected override string GetKeyForObject(int itemToGetKeyFor)
		{
			return (this.Count.ToString());
		}
	}
}
