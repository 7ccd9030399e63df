/*
 * Keeps network error objects keyed by each error's ToString text; a null error gets an empty key.
 */
namespace BradeNor.Network.Cnr
{
	public class CnrErrorCollection : GenericCollectionBase<CnrErrorBase>
	{
		public CnrErrorCollection()
			: base()
		{ }

		protected override string GetKeyForObject(CnrErrorBase itemToGetKeyFor)
		{
			if (itemToGetKeyFor!=null)
				return (itemToGetKeyFor.ToString());
			else
				return (string.Empty);
		}
	}
}
