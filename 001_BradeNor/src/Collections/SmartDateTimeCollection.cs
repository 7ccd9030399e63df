/*
 * Holds SmartDateTime values in a keyed collection; each item's key is the collection's current
 * count as text.
 */
namespace BradeNor.Collections
{
	public class SmartDateTimeCollection : GenericCollectionBase<SmartDateTime>
	{
		public SmartDateTimeCollection()
			: base()
		{ }

		protected override string GetKeyForObject(SmartDateTime itemToGetKeyFor)
		{
			return (this.Count.ToString());
		}
	}
}
