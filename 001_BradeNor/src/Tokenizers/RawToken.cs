
/*
 * A token with its text, type, operation and two positions, linked to its neighbours as a node of
 * a doubly linked list. -1 marks an unset index or location and None marks an unset type or
 * operation; Clear and ToString both rely on these defaults. The links are plain settable
 * references: setting NextToken does not set the other token's PreviousToken, so callers must keep
 * both directions in step.
 */
namespace BradeNor.Tokenizers
{
	public class RawToken : AiObjectBase
	{
		private RawToken _previousToken;
		private RawToken _nextToken;
		private string _tokenValue = string.Empty;
		private int _itemIndex	= -1;
		private int _rawDataLocation = -1;
		private CharacterTokenTypes _tokenType = CharacterTokenTypes.None;
		private CharacterTokenOperations _operation = CharacterTokenOperations.None;

		public RawToken()
		{
		}

		public RawToken(string originalContent)
		{
			_tokenValue = originalContent;
		}

		public RawToken(string originalContent, 
			CharacterTokenTypes tokenType)
			:
			this(originalContent)
		{
			_tokenType = tokenType;
		}

		public RawToken(string originalContent, 
			CharacterTokenTypes tokenType,
			CharacterTokenOperations operation)
			:
			this(originalContent, tokenType)
		{
			_operation = operation;
		}

		protected override void Dispose(bool disposing)
		{
			_previousToken = null;
			_nextToken = null;
			_tokenValue = null;

			base.Dispose (disposing);
		}

		// public properties //////////////////////////////////////////////////////////
		public string TokenValue
		{
			get{return _tokenValue;}
			set{_tokenValue = value;}
		}

		public int ItemIndex
		{
			get{return _itemIndex;}
			set{_itemIndex = value;}
		}

		public int RawDataLocation
		{
			get{return _rawDataLocation;}
			set{_rawDataLocation = value;}
		}

		public CharacterTokenTypes TokenType
		{
			get{return _tokenType;}
			set{_tokenType = value;}
		}

		public CharacterTokenOperations Operation
		{
			get{return _operation;}
			set{_operation = value;}
		}

		public RawToken PreviousToken
		{
			get{return _previousToken;}
			set{_previousToken = value;}
		}

		public RawToken NextToken
		{
			get{return _nextToken;}
			set{_nextToken = value;}
		}

		//public methods //////////////////////////////////////////////////////
		public override void Clear()
		{
			_tokenValue = string.Empty;
			_itemIndex = -1;
			// Only this token's links are cut; neighbours that point to it still do.
			_nextToken = null;
			_previousToken = null;
			_operation = CharacterTokenOperations.None;
			_rawDataLocation = -1;
			_tokenType = CharacterTokenTypes.None;

			base.Clear ();
		}

		public override string ToString()
		{
			System.Text.StringBuilder builder = null;

			builder = new System.Text.StringBuilder();

			// Example: index 3, type T and value abc give "3: T: abc". A token with default index
			// and type gives just its value, or an empty string if the value is empty.
			if (_itemIndex > -1)
				builder.Append(_itemIndex.ToString() + ": ");

			if (_tokenType != CharacterTokenTypes.None)
				builder.Append(_tokenType + ": ");

			builder.Append(_tokenValue);

			return builder.ToString();
		}
	}
}
