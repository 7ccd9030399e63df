/*
 * Keyed collection of character type entries, with each entry's Name as its key, which
 * CharacterTypeTable uses for lookups.
 */
namespace BradeNor.Tokenizers
{
    public sealed class CharacterTypeEntryCollection : GenericCollectionBase<CharacterTypeEntry>
    {
        #region Construction and Destruction

        public CharacterTypeEntryCollection()
        {
        }

        #endregion

        protected override string GetKeyForObject(CharacterTypeEntry newObjectToBeAdded)
        {
            return newObjectToBeAdded.Name;
        }
    }
}
