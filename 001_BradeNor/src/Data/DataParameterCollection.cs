/*
 * Keeps data parameters keyed by parameter name; a null parameter gets an empty key.
 */
using System.Data;

namespace BradeNor.Data
{
	public sealed class DataParameterCollection : GenericCollectionBase<IDataParameter>
	{
		public DataParameterCollection()
			: base()
		{ }
		
		protected override string GetKeyForObject(IDataParameter itemToGetKeyFor)
		{
			if (itemToGetKeyFor!=null)
				return (itemToGetKeyFor.ParameterName);
			else
				return (string.Empty);
		}
	}
}
