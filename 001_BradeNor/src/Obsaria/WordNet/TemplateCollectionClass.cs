namespace Obsaria.WordNet {
	public class TemplateCollectionClass: BradeNor.GenericCollectionBase<BradeNor.TemplateClass> {

		#region Constructors

		public TemplateCollectionClass() : base() {

		}

		#endregion Constructors

		#region Methods

		// This method is what makes this a generic collection base and allows for object put/set interface using a string name. This way internal systems can use an index and external ones can use a string.
		protected override string GetKeyForObject(BradeNor.TemplateClass itemToGetKeyFor) {
			// The items carry no name, so each is keyed by its position, which Count gives while
			// it is added; a null item gets an empty key.
			if (itemToGetKeyFor != null) return this.Count.ToString();
			else return string.Empty;
		}

		#endregion

	}

}
