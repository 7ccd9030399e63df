namespace BradeNor.Tokenizers
{
	public sealed class RawTokenCollection : GenericCollectionBase<RawToken>
	{
		#region Constructors/Destructors

		/// <summary>
		/// Initializes a new instance of the RawTokenCollection class.
		/// </summary>
		public RawTokenCollection() : base()
		{
		}

		/// <summary>
		/// Adds the object provided to the collection if the object
		/// is determined as unique by the collection and generates a
		/// exception if it is not unique.
		/// </summary>
		public override void Add(RawToken newObjectToBeAdded)
		{
			RawToken lastToken = null;

			// The new token is linked both ways to the current last token, so the tokens form a
			// chain in insertion order.
			lastToken = this[Count-1];

			if (lastToken != null)
			{
				lastToken.NextToken = newObjectToBeAdded;
				newObjectToBeAdded.PreviousToken = lastToken;
			}

			base.Add (newObjectToBeAdded);
		}
		#endregion

		#region Methods
		protected override string GetKeyForObject(RawToken newObjectToBeAdded)
		{
			// A non-empty name is preferred as the key, then an index that is already set.
			// Otherwise the token is given its position, Count before it is added, as its index;
			// for example, with Count 4 the index and the key are both 4.
			if (newObjectToBeAdded.Name.Length > 0)
				return newObjectToBeAdded.Name;
			else if (newObjectToBeAdded.ItemIndex > -1)
				return newObjectToBeAdded.ItemIndex.ToString();
			else
			{
				// Set the index for the key =)
				newObjectToBeAdded.ItemIndex = Count;
				return Count.ToString();
			}
		}
		#endregion
	}
}
