/*
 * Holds CnrException items keyed by position and text.
 */
namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Contains a list of CnrException instances.
	/// </summary>
	public class CnrExceptionCollection : GenericCollectionBase<CnrException>
	{
		#region Constructors/Destructors
		public CnrExceptionCollection() : base()
		{
		}
		#endregion

		#region Methods
		protected override string GetKeyForObject(CnrException itemToGetKeyFor)
		{
			// With Count 3 the key is "3:" followed by the exception's text; a null item gets an
			// empty key.
			if (itemToGetKeyFor != null)
				return this.Count.ToString() + ":" + itemToGetKeyFor.ToString();
			else
				return string.Empty;
		}
		#endregion
	}
}
