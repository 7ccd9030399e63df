namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Provides boilerplate classes for all Error Objects in CnR packages.
	/// </summary>
	public abstract class CnrErrorBase: CnrObjectBase
	{
		/// <summary>
		/// Adds no members to CnrObjectBase; it only gives error objects a common base.
		/// </summary>
		public CnrErrorBase()
		{
		}
	}
}
