/*
 * Describes one character entry for a tokenizer: a token value, an optional specific character,
 * and an assigned type and operation. An entry is built either from a token value directly or from
 * a char, which CharacterTokenFactory maps to a value. In both cases Name is set to the value's
 * enum name.
 */
namespace BradeNor.Tokenizers {
	using BradeNor;

	public class CharacterTypeEntry : AiObjectBase {
		/// <summary>
		/// This stays '\0' for entries built from a token value, so only char-built entries or
		/// later assignments carry a real character.
		/// </summary>
		private char _specificChar = '\0';
		private CharacterTokenValues _value = CharacterTokenValues.None;
		private CharacterTokenOperations _assignedOperation = CharacterTokenOperations.None;
		private CharacterTokenTypes _assignedType = CharacterTokenTypes.None;

		public CharacterTypeEntry(CharacterTokenValues characterToken) {
			this._value = characterToken;
			this.Name = this._value.ToString();
		}
		/// <summary>
		/// Each chained constructor runs this(characterToken) first, so Value and Name are set
		/// before the type or operation.
		/// </summary>
		public CharacterTypeEntry(CharacterTokenValues characterToken, CharacterTokenTypes type) : this(characterToken) {this._assignedType = type;}
		public CharacterTypeEntry(CharacterTokenValues characterToken, CharacterTokenOperations operation) : this(characterToken) {this._assignedOperation = operation;}
		public CharacterTypeEntry(CharacterTokenValues characterToken, CharacterTokenTypes type, CharacterTokenOperations operation) : this(characterToken) {
			this._assignedType = type;
			this._assignedOperation = operation;
		}
		public CharacterTypeEntry(char characterToken) {
			this._specificChar = characterToken;
			this._value = CharacterTokenFactory.GetTokenValue(this._specificChar);
			this.Name = this._value.ToString();
		}
		public CharacterTypeEntry(char characterToken, CharacterTokenTypes type) : this(characterToken) {this._assignedType = type;}
		public CharacterTypeEntry(char characterToken, CharacterTokenOperations operation) : this(characterToken) {this._assignedOperation = operation;}
		public CharacterTypeEntry(char characterToken, CharacterTokenTypes type, CharacterTokenOperations operation) : this(characterToken) {
			this._assignedType = type;
			this._assignedOperation = operation;
		}

		public char SpecificCharacter {
			get {return this._specificChar;}
			// Setting the character recomputes Value and Name so all three stay in step. Value has
			// no setter, so it changes only here or in a constructor.
			set {
				this._specificChar = value;
				this._value = CharacterTokenFactory.GetTokenValue(this._specificChar);
				this.Name = this._value.ToString();
			}
		}

		public CharacterTokenValues Value {
			get {return this._value;}
		}

		public CharacterTokenOperations AssignedOperation {
			get {return this._assignedOperation;}
			set {this._assignedOperation = value;}
		}

		public CharacterTokenTypes AssignedType {
			get {return this._assignedType;}
			set {this._assignedType = value;}
		}

	}
}
