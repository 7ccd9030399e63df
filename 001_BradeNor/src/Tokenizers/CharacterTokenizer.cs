/*
 * Splits a string into raw tokens. Each character the CharacterTypeTable marks as a token becomes
 * a one-character token typed by the table, and each run of other characters between them becomes
 * one Unspecified token. Tokenize walks the string, asks IsolateNextToken for the next token
 * character from its current position, and records every token with its start index in the source.
 * The tokenizer owns the table: Dispose disposes it, including one passed to the constructor.
 */
using System;

namespace BradeNor.Tokenizers
{
	/// <summary>
	/// Summary description for CharacterTokenizer.
	/// </summary>
	public class CharacterTokenizer : AiObjectBase
	{
        private CharacterTypeTable _tokenTable;

		public CharacterTokenizer()
		{
            _tokenTable = new CharacterTypeTable();
		}

        public CharacterTokenizer(CharacterTypeTable characterTokens)
        {
            // Stored by reference and disposed with this tokenizer, so the caller must not dispose
            // or reuse it afterwards.
            _tokenTable = characterTokens;
        }

        protected override void Dispose(bool disposing)
        {
            //#######################################################
            //#######################################################

            if (Disposed == false && disposing == true)
            {
                if (_tokenTable != null)
                    _tokenTable.Dispose();
            }

            _tokenTable = null;
            base.Dispose(disposing);
        }

        public CharacterTypeTable Table
        {
            get { return _tokenTable; }
        }

        protected virtual int IsolateNextToken(int startIndex, string originalData)
        {
            // Returns the index of the first token character at or after startIndex, or -1 if none
            // remain.
            int location = -1;
            int currentIndex = 0;
            int totalCount = 0;
            //#######################################################
            //#######################################################
            currentIndex = startIndex;
            totalCount = originalData.Length;

            //#### Find the first possible token
            do
            {
                // The do-while reads a character before it tests the bounds, so startIndex must be
                // below the string's length; Tokenize only calls it that way.
                if (_tokenTable.IsToken(originalData[currentIndex]) == true)
                {
                    location = currentIndex;
                }

                else
                {
                    currentIndex++;
                }
            } while ((location == -1) && (currentIndex < totalCount));

            return location;
        }

        public RawTokenCollection Tokenize(string originalData)
        {
            RawTokenCollection returnValue = null;
            RawToken token = null;
            int currentIndex = -1;
            int newIndex = -1;
            int totalLength = 0;
            //#############################################################
            //#############################################################
            returnValue = new RawTokenCollection();

            // Null or empty input returns an empty collection.
            if (string.IsNullOrEmpty(originalData) == false)
            {
                currentIndex = 0;
                totalLength = originalData.Length;

                do
                {
                    // Example with ',' as a token: for "ab,c" the first call finds 2, adding "ab"
                    // at 0 and "," at 2. The next call, from 3, returns -1, and the tail "c" is
                    // added at 3.
                    newIndex = IsolateNextToken(currentIndex, originalData);

                    //#### Unspecified is last piece?
                    if (newIndex == -1)
                    {
                        if (currentIndex < originalData.Length)
                        {
                            token = new RawToken();
                            token.TokenType = CharacterTokenTypes.Unspecified;
                            token.RawDataLocation = currentIndex;
                            token.TokenValue = originalData.Substring(currentIndex, originalData.Length - currentIndex);
                            returnValue.Add(token);
                            currentIndex = originalData.Length; // Force out on next pass
                        }
                    }

                    else
                    {
                        //#### Add Unspecified?
                        if (newIndex > currentIndex)
                        {
                            // Adjacent token characters, as in ",,", leave newIndex equal to
                            // currentIndex, so no empty Unspecified token is added between them.
                            token = new RawToken();
                            token.TokenType = CharacterTokenTypes.Unspecified;
                            token.RawDataLocation = currentIndex;
                            token.TokenValue = originalData.Substring(currentIndex, newIndex - currentIndex);
                            returnValue.Add(token);
                        }

                        // Add characater
                        token = new RawToken();
                        token.TokenValue = originalData.Substring(newIndex, 1);
                        token.TokenType = _tokenTable.GetTypeForCharacter(token.TokenValue[0]);
                        token.RawDataLocation = newIndex;
                        returnValue.Add(token);

                        // Set to the token's index so the increment below resumes the scan just
                        // after it.
                        currentIndex = newIndex;
                    }

                    //#### Move on
                    currentIndex++;
                } while (currentIndex < totalLength);

            } // Empty String

            return returnValue;
        }
    }
}
