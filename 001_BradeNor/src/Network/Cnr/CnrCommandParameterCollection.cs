using System;

namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Provides a stongly-typed collection for use with CommandParameter objects in CnR. 
	/// </summary>
	public class CnrCommandParameterCollection : GenericCollectionBase<CnrCommandParameterBase>
	{
		//Public interface
		public CnrCommandParameterCollection()
		{
		}

		/// <summary>
		/// Items are keyed by Name. A null item gets String.Empty, so all null items share one key.
		/// </summary>
		protected override string GetKeyForObject(CnrCommandParameterBase itemToGetKeyFor)
		{
			if (itemToGetKeyFor != null)
				return itemToGetKeyFor.Name;
			else
				return String.Empty;
		}
	}
}
