namespace BradeNor.Collections
{
	/// <summary>
	/// Contains a list of short values.
	/// </summary>
	public class ShortCollection : GenericCollectionBase<short>
	{		
		#region Constructors/Destructors
		/// <summary>
		/// Initializes a new instance of the ShortCollection object.
		/// </summary>
		public ShortCollection() : base()
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// The key is the current Count, for example "3". The value is not part of the key, so
		/// duplicate values are allowed.
		/// </summary>
		protected override string GetKeyForObject(short itemToGetKeyFor)
		{
			return Count.ToString();
		}
		#endregion
	}
}
