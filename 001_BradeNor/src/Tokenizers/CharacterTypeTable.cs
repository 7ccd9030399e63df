/*
 * Maps each character token value to a token type and an operation, so a tokenizer can ask what a
 * character is and what to do when it meets one. The constructor fills the table through
 * SetDefaults, which creates entries for values 1 to 39 and classifies each with SetTypeAssignment
 * and SetOperation; subclasses can override all three. The Assign overloads add or update entries
 * later, and the Get and IsToken methods read them. Every lookup indexes the list by the token
 * value's ToString() text, and a char is first turned into a token value by
 * CharacterTokenFactory.GetTokenValue.
 */
using System;
using System.Collections.Generic;

namespace BradeNor.Tokenizers
{
    public class CharacterTypeTable : AiObjectBase
    {
        /// <summary>
        /// Owned by this table and disposed with it. It holds one entry per token value, keyed by
        /// the entry's Name.
        /// </summary>
        private CharacterTypeEntryCollection _characterList;

        public CharacterTypeTable()
        {
            _characterList = new CharacterTypeEntryCollection();
            SetDefaults();
        }

        /// <summary>
        /// The list is disposed only on the first explicit dispose. The field is set to null on
        /// every call, after which List returns null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!base.Disposed)
            {
                if (disposing)
                {
                    if (_characterList != null)
                        _characterList.Dispose();
                }
            }
            _characterList = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the live collection, not a copy. Entries added or changed through it affect
        /// every later lookup.
        /// </summary>
        public CharacterTypeEntryCollection List
        {
            get { return _characterList; }
        }
        /// <summary>
        /// Sets only AssignedType. A value that matches no case keeps the type the entry was
        /// constructed with, and Comma, unlike SetOperation, is classed here as a Seperator.
        /// </summary>
        protected virtual void SetTypeAssignment(CharacterTypeEntry typeEntry)
        {
            switch (typeEntry.Value)
            {
                case CharacterTokenValues.Dash:
                case CharacterTokenValues.Comma:
                case CharacterTokenValues.SemiColon:
                case CharacterTokenValues.Colon:
                case CharacterTokenValues.Slash:
                case CharacterTokenValues.Backslash:
                case CharacterTokenValues.Period:
                    {
                        typeEntry.AssignedType = CharacterTokenTypes.Seperator;
                        break;
                    }
                case CharacterTokenValues.NumericDigit:
                {
                    typeEntry.AssignedType = CharacterTokenTypes.NumberDigit;
                    break;
                }
                case CharacterTokenValues.OpenParenthesis:
                case CharacterTokenValues.OpenBrace:
                case CharacterTokenValues.OpenBracket:
                case CharacterTokenValues.OpenAngle:
                    {
                        typeEntry.AssignedType = CharacterTokenTypes.ListDelimiterStart;
                        break;
                    }
                case CharacterTokenValues.CloseAngle:
                case CharacterTokenValues.CloseBracket:
                case CharacterTokenValues.CloseBrace:
                case CharacterTokenValues.CloseParenthesis:
                    {
                        typeEntry.AssignedType = CharacterTokenTypes.ListDelimiterEnd;
                        break;
                    }
                case CharacterTokenValues.SingleQuote:
                case CharacterTokenValues.DoubleQuote:
                    {
                        typeEntry.AssignedType = CharacterTokenTypes.StringDelimiter;
                        break;
                    }
                case CharacterTokenValues.QuestionMark:
                case CharacterTokenValues.ExclamationMark:
                case CharacterTokenValues.Tilde:
                case CharacterTokenValues.AtSign:
                case CharacterTokenValues.NumberSign:
                case CharacterTokenValues.DollarSign:
                case CharacterTokenValues.PercentSign:
                case CharacterTokenValues.Caret:
                case CharacterTokenValues.Ampersand:
                case CharacterTokenValues.Asterisk:
                case CharacterTokenValues.AdditionSign:
                case CharacterTokenValues.EqualsSign:
                    {
                        typeEntry.AssignedType = CharacterTokenTypes.Punctuation;
                        break;
                    }
                case CharacterTokenValues.CarriageReturn:
                case CharacterTokenValues.Linefeed:
                case CharacterTokenValues.Tab:
                case CharacterTokenValues.Space:
                case CharacterTokenValues.Backspace:
                case CharacterTokenValues.Bell:
                    {
                        typeEntry.AssignedType = CharacterTokenTypes.Whitespace;
                        break;
                    }
                case CharacterTokenValues.NullCharacter:
                case CharacterTokenValues.HighOrderCharacter:
                case CharacterTokenValues.HighOrderMaxAscii:
                    {
                        typeEntry.AssignedType = CharacterTokenTypes.SpecialCharacter;
                        break;
                    }
                case CharacterTokenValues.Undefined:
                    {
                        typeEntry.AssignedType = CharacterTokenTypes.Unspecified;
                        break;
                    }
            }
        }

        /// <summary>
        /// Only digits, opening and closing delimiters and quotes get an operation other than None.
        /// Comma has no case here, so its AssignedOperation stays as constructed.
        /// </summary>
        protected virtual void SetOperation(CharacterTypeEntry typeEntry)
        {
            switch (typeEntry.Value)
            {
                case CharacterTokenValues.Dash:
                case CharacterTokenValues.SemiColon:
                case CharacterTokenValues.Colon:
                case CharacterTokenValues.Slash:
                case CharacterTokenValues.Backslash:
                case CharacterTokenValues.Period:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.None;
                        break;
                    }
                // A single entry covers every character that GetTokenValue maps to NumericDigit.
                case CharacterTokenValues.NumericDigit:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.ProcessNumberStart;
                        break;
                    }
                case CharacterTokenValues.OpenParenthesis:
                case CharacterTokenValues.OpenBrace:
                case CharacterTokenValues.OpenBracket:
                case CharacterTokenValues.OpenAngle:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.ProcessSubListStart;
                        break;
                    }
                case CharacterTokenValues.CloseAngle:
                case CharacterTokenValues.CloseBracket:
                case CharacterTokenValues.CloseBrace:
                case CharacterTokenValues.CloseParenthesis:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.ProcessSubListEnd;
                        break;
                    }
                case CharacterTokenValues.SingleQuote:
                case CharacterTokenValues.DoubleQuote:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.ProcessStringStart;
                        break;
                    }
                case CharacterTokenValues.QuestionMark:
                case CharacterTokenValues.ExclamationMark:
                case CharacterTokenValues.Tilde:
                case CharacterTokenValues.AtSign:
                case CharacterTokenValues.NumberSign:
                case CharacterTokenValues.DollarSign:
                case CharacterTokenValues.PercentSign:
                case CharacterTokenValues.Caret:
                case CharacterTokenValues.Ampersand:
                case CharacterTokenValues.Asterisk:
                case CharacterTokenValues.AdditionSign:
                case CharacterTokenValues.EqualsSign:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.None;
                        break;
                    }
                case CharacterTokenValues.CarriageReturn:
                case CharacterTokenValues.Linefeed:
                case CharacterTokenValues.Tab:
                case CharacterTokenValues.Space:
                case CharacterTokenValues.Backspace:
                case CharacterTokenValues.Bell:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.None;
                        break;
                    }
                case CharacterTokenValues.NullCharacter:
                case CharacterTokenValues.HighOrderCharacter:
                case CharacterTokenValues.HighOrderMaxAscii:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.None;
                        break;
                    }
                case CharacterTokenValues.Undefined:
                    {
                        typeEntry.AssignedOperation = CharacterTokenOperations.None;
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs from the base constructor. An override therefore runs before the body of any
        /// derived constructor, and it cannot rely on fields that body sets.
        /// </summary>
        protected virtual void SetDefaults()
        {
            CharacterTypeEntry entry = null;

            int counter = 0;
            int max = 0;

            max = 40;
            // Covers values 1 to 39. Value 0 and values from 40 upward get no entry, so lookups
            // for them return None and IsToken returns false until an Assign call adds them.
            for (counter = 1; counter < max; counter++)
            {
                entry = new CharacterTypeEntry((CharacterTokenValues)counter);
                SetTypeAssignment(entry);
                SetOperation(entry);
                // The entry is stored under its Name, while lookups use the enum's ToString(). An
                // entry is found only when those two texts match.
                _characterList.Add(entry);
            }
        }

        /// <summary>
        /// Adds or updates an entry. A new entry receives only the type and keeps its operation as
        /// constructed; an existing entry keeps its current operation.
        /// </summary>
        public virtual void Assign(CharacterTokenValues characterValue, CharacterTokenTypes type)
        {
            CharacterTypeEntry entry = null;

            // A missing key reads as null. The same lookup is then repeated in the else branch to
            // fetch the existing entry.
            if (_characterList[characterValue.ToString()] == null)
            {
                entry = new CharacterTypeEntry(characterValue);
                entry.AssignedType = type;
                _characterList.Add(entry);
            }
            else
            {
                entry = _characterList[characterValue.ToString()];
                entry.AssignedType = type;
            }
        }

        /// <summary>
        /// Same add-or-update pattern as above, but it changes only the operation and leaves the
        /// type alone.
        /// </summary>
        public virtual void Assign(CharacterTokenValues characterValue, CharacterTokenOperations operation)
        {
            CharacterTypeEntry entry = null;

            if (_characterList[characterValue.ToString()] == null)
            {
                entry = new CharacterTypeEntry(characterValue);
                entry.AssignedOperation = operation;
                _characterList.Add(entry);
            }
            else
            {
                entry = _characterList[characterValue.ToString()];
                entry.AssignedOperation = operation;
            }
        }

        /// <summary>
        /// Sets both fields, whether the entry is new or already present.
        /// </summary>
        public virtual void Assign(CharacterTokenValues characterValue, CharacterTokenTypes type, CharacterTokenOperations operation)
        {
            CharacterTypeEntry entry = null;

            if (_characterList[characterValue.ToString()] == null)
            {
                entry = new CharacterTypeEntry(characterValue);
                entry.AssignedOperation = operation;
                entry.AssignedType = type;
                _characterList.Add(entry);
            }
            else
            {
                entry = _characterList[characterValue.ToString()];
                entry.AssignedOperation = operation;
                entry.AssignedType = type;
            }
        }

        /// <summary>
        /// Entries exist per token value, not per char. Assigning through one char changes the
        /// entry used by every char that GetTokenValue maps to the same value.
        /// </summary>
        public virtual void Assign(char characterValue, CharacterTokenTypes type)
        {
            CharacterTypeEntry entry = null;
            CharacterTokenValues token = CharacterTokenValues.None;

            token = CharacterTokenFactory.GetTokenValue(characterValue);
            if (_characterList[token.ToString()] == null)
            {
                entry = new CharacterTypeEntry(token);
                entry.AssignedType = type;
                _characterList.Add(entry);
            }
            else
            {
                entry = _characterList[token.ToString()];
                entry.AssignedType = type;
            }
        }

        /// <summary>
        /// Char form of the operation-only Assign. Like the type-only form, it updates the entry
        /// shared by every char that maps to the same token value.
        /// </summary>
        public virtual void Assign(char characterValue, CharacterTokenOperations operation)
        {
            CharacterTypeEntry entry = null;
            CharacterTokenValues token = CharacterTokenValues.None;

            token = CharacterTokenFactory.GetTokenValue(characterValue);
            if (_characterList[token.ToString()] == null)
            {
                entry = new CharacterTypeEntry(token);
                entry.AssignedOperation = operation;
                _characterList.Add(entry);
            }
            else
            {
                entry = _characterList[token.ToString()];
                entry.AssignedOperation = operation;
            }
        }

        /// <summary>
        /// Char form of the Assign that sets both type and operation. A new entry gets both values;
        /// an existing one has both overwritten.
        /// </summary>
        public virtual void Assign(char characterValue, CharacterTokenTypes type, CharacterTokenOperations operation)
        {
            CharacterTypeEntry entry = null;
            CharacterTokenValues token = CharacterTokenValues.None;

            token = CharacterTokenFactory.GetTokenValue(characterValue);
            if (_characterList[token.ToString()] == null)
            {
                entry = new CharacterTypeEntry(token);
                entry.AssignedOperation = operation;
                entry.AssignedType = type;
                _characterList.Add(entry);
            }
            else
            {
                entry = _characterList[token.ToString()];
                entry.AssignedOperation = operation;
                entry.AssignedType = type;
            }
        }

        /// <summary>
        /// Not virtual itself, but it calls the virtual token-value overload, so overriding that
        /// overload changes both.
        /// </summary>
        public CharacterTokenTypes GetTypeForCharacter(char characterValue)
        {
            CharacterTokenValues token = CharacterTokenFactory.GetTokenValue(characterValue);
            return GetTypeForCharacter(token);
        }

        /// <summary>
        /// Returns None when no entry exists for the value.
        /// </summary>
        public virtual CharacterTokenTypes GetTypeForCharacter(CharacterTokenValues characterValue)
        {
            CharacterTokenTypes retVal = CharacterTokenTypes.None;
            CharacterTypeEntry entry = null;

            entry = _characterList[characterValue.ToString()];
            if (entry != null)
                retVal = entry.AssignedType;
            return retVal;
        }

        public CharacterTokenOperations GetOperationForCharacter(char characterValue)
        {
            CharacterTokenValues token = CharacterTokenFactory.GetTokenValue(characterValue);
            return GetOperationForCharacter(token);
        }

        /// <summary>
        /// Returns None when no entry exists. Because the defaults also assign None, this result
        /// alone cannot tell a missing entry from one set to None.
        /// </summary>
        public virtual CharacterTokenOperations GetOperationForCharacter(CharacterTokenValues characterValue)
        {
            CharacterTokenOperations retVal = CharacterTokenOperations.None;
            CharacterTypeEntry entry = null;

            entry = _characterList[characterValue.ToString()];
            if (entry != null)
                retVal = entry.AssignedOperation;
            return retVal;
        }

        /// <summary>
        /// Builds a new collection holding the same entry instances in list order, so changing an
        /// entry through the result changes this table.
        /// </summary>
        public CharacterTypeEntryCollection GetTokensForType(CharacterTokenTypes type)
        {
            CharacterTypeEntryCollection retVal = null;

            retVal = new CharacterTypeEntryCollection();
            foreach(CharacterTypeEntry entry in _characterList)
            {
                if (entry.AssignedType == type)
                    retVal.Add(entry);
            }
            return retVal;
        }

        /// <summary>
        /// Same as GetTokensForType, but it matches on AssignedOperation.
        /// </summary>
        public CharacterTypeEntryCollection GetTokensForOperation(CharacterTokenOperations operation)
        {
            CharacterTypeEntryCollection retVal = null;

            retVal = new CharacterTypeEntryCollection();
            foreach (CharacterTypeEntry entry in _characterList)
            {
                if (entry.AssignedOperation == operation)
                    retVal.Add(entry);
            }
            return retVal;
        }


        /// <summary>
        /// Only the first character is checked. A null or empty string throws
        /// ArgumentNullException.
        /// </summary>
        public virtual bool IsToken(string character)
        {
            if (string.IsNullOrEmpty(character))
                throw (new ArgumentNullException("character"));

            return IsToken(character[0]);
        }

        /// <summary>
        /// Accepts 0 to 255 only. For example, 300 throws, while 65 is checked as the char 'A'.
        /// </summary>
        public virtual bool IsToken(int character)
        {
            if (character < 0 || character > 255)
                throw (new ArgumentOutOfRangeException("character"));

            return IsToken((char)character);
        }

        /// <summary>
        /// Same range check as the int overload, from 0 to 255.
        /// </summary>
        public virtual bool IsToken(short character)
        {
            if (character < 0 || character > 255)
                throw (new ArgumentOutOfRangeException("character"));

            return IsToken((char)character);
        }

        /// <summary>
        /// A byte is always within 0 to 255, so no range check is needed before the char overload.
        /// </summary>
        public virtual bool IsToken(byte character)
        {
            return IsToken((char)character);
        }

        /// <summary>
        /// True whenever an entry exists for the char's token value, whatever type or operation
        /// that entry holds.
        /// </summary>
        public virtual bool IsToken(char character)
        {
            bool retVal = false;

            retVal = (_characterList[CharacterTokenFactory.GetTokenValue(character).ToString()] != null);
            return retVal;
        }
    }
}
