/*
 * Converts single characters to CharacterTokenValues members and back, so callers can classify
 * text one character at a time and turn a classification back into a character. The string
 * overload of GetTokenValue reduces its input to one character and passes it to the char overload,
 * which holds the whole mapping in one switch. GetCharacterForToken runs the mapping the other
 * way, but the round trip is not lossless: all ten digits share one token and many characters
 * share Undefined, so going from character to token to character can return a different character.
 * No state is kept; every method is static and depends only on its argument.
 */
namespace BradeNor.Tokenizers
{
	/// <summary>
	/// Maps characters to and from CharacterTokenValues members.
	/// </summary>
	public static class CharacterTokenFactory
	{
        /// <summary>
        /// Returns the token value for a given character
        /// </summary>
        /// <param name="character">the character</param>
        /// <returns>CharacterTokenValues member</returns>
        public static CharacterTokenValues GetTokenValue(string character)
        {
            // Null and empty strings count as the null character, so they classify as
            // NullCharacter instead of throwing; a non-empty string is classified by its first
            // character only, so "ab" and "a" give the same token.
            if(string.IsNullOrEmpty(character))
                return GetTokenValue('\0');
            else
                return GetTokenValue(character[0]);
        }

        /// <summary>
        /// Returns the token value for a given character
        /// </summary>
        /// <param name="character">the character</param>
        /// <returns>CharacterTokenValues member</returns>
        public static CharacterTokenValues GetTokenValue(char character)
        {
            // None is only a starting value: every path through the switch below assigns a member,
            // the default included, so this method never returns None.
            CharacterTokenValues returnValue = CharacterTokenValues.None;

            // Matching is on the exact char value with no case folding or culture rules, so each
            // case catches exactly one character, apart from the grouped digits.
            switch(character)
            {
                // Reached both for a real '\0' and for null or empty input to the string overload.
                case '\0':
                    returnValue = CharacterTokenValues.NullCharacter;
                    break;

                case '-':
                    returnValue = CharacterTokenValues.Dash;
                    break;

                case ',':
                    returnValue = CharacterTokenValues.Comma;
                    break;

                case ';':
                    returnValue = CharacterTokenValues.SemiColon;
                    break;

                case ':':
                    returnValue = CharacterTokenValues.Colon;
                    break;

                case '/':
                    returnValue = CharacterTokenValues.Slash;
                    break;

                case '\\':
                    returnValue = CharacterTokenValues.Backslash;
                    break;

                case '.':
                    returnValue = CharacterTokenValues.Period;
                    break;
				
                // All ten ASCII digits collapse into one token, so which digit it was is lost at
                // this point; only ASCII digits are listed, so digits from other scripts go to
                // Undefined.
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    returnValue = CharacterTokenValues.NumericDigit;
                    break;

                case '(':
                    returnValue = CharacterTokenValues.OpenParenthesis;
                    break;

                case '[':
                    returnValue = CharacterTokenValues.OpenBracket;
                    break;

                case '{':
                    returnValue = CharacterTokenValues.OpenBrace;
                    break;

                case '<':
                    returnValue = CharacterTokenValues.OpenAngle;
                    break;

                case '>':
                    returnValue = CharacterTokenValues.CloseAngle;
                    break;

                case '}':
                    returnValue = CharacterTokenValues.CloseBrace;
                    break;

                case ']':
                    returnValue = CharacterTokenValues.CloseBracket;
                    break;

                case ')':
                    returnValue = CharacterTokenValues.CloseParenthesis;
                    break;

                case '\'':
                    returnValue = CharacterTokenValues.SingleQuote;
                    break;

                case '\"':
                    returnValue = CharacterTokenValues.DoubleQuote;
                    break;

                case '?':
                    returnValue = CharacterTokenValues.QuestionMark;
                    break;

                case '~':
                    returnValue = CharacterTokenValues.Tilde;
                    break;

                case '!':
                    returnValue = CharacterTokenValues.ExclamationMark;
                    break;

                case '@':
                    returnValue = CharacterTokenValues.AtSign;
                    break;

                case '#':
                    returnValue = CharacterTokenValues.NumberSign;
                    break;

                case '$':
                    returnValue = CharacterTokenValues.DollarSign;
                    break;

                case '%':
                    returnValue = CharacterTokenValues.PercentSign;
                    break;

                case '^':
                    returnValue = CharacterTokenValues.Caret;
                    break;

                case '&':
                    returnValue = CharacterTokenValues.Ampersand;
                    break;

                case '*':
                    returnValue = CharacterTokenValues.Asterisk;
                    break;

                case ' ':
                    returnValue = CharacterTokenValues.Space;
                    break;

                case '+':
                    returnValue = CharacterTokenValues.AdditionSign;
                    break;

                case '=':
                    returnValue = CharacterTokenValues.EqualsSign;
                    break;

                // Only the two exact values 128 and 255 get their own tokens; a character in
                // between, such as 200, falls through to Undefined.
                case '\x80':
                    returnValue = CharacterTokenValues.HighOrderCharacter;
                    break;

                case '\xFF':
                    returnValue = CharacterTokenValues.HighOrderMaxAscii;
                    break;

                // Carriage return, tab, linefeed, backspace and bell each get a token; other
                // control characters such as vertical tab or form feed land in Undefined.
                case '\r':
                    returnValue = CharacterTokenValues.CarriageReturn;
                    break;

                case '\t':
                    returnValue = CharacterTokenValues.Tab;
                    break;

                case '\n':
                    returnValue = CharacterTokenValues.Linefeed;
                    break;
					
                case '\b':
                    returnValue = CharacterTokenValues.Backspace;
                    break;
					
                case '\a':
                    returnValue = CharacterTokenValues.Bell;
                    break;
				
                // Letters, the other non-ASCII characters and any punctuation not listed above all
                // fall here, so Undefined covers many different characters.
                default:
                    returnValue = CharacterTokenValues.Undefined;
                    break;
                }

            // The result is a classification, not an identity: NumericDigit and Undefined each
            // cover many input characters, so equal tokens do not mean equal characters.
            return returnValue;
        }

        /// <summary>
        /// Returns the character for the given CharacterTokenValues member
        /// </summary>
        /// <param name="charToken">the token value</param>
        /// <returns>character</returns>
        public static char GetCharacterForToken(CharacterTokenValues charToken)
        {
            // '\0' is the fallback for any member without a case below; None, Undefined and
            // NullCharacter have no case and all come back as '\0', so the returned character
            // alone cannot tell them apart.
            char returnValue = '\0';
            // Cases here are ordered by member name, not in the order used by GetTokenValue, so a
            // token added to one switch needs a matching entry in the other for the two directions
            // to agree.
            switch(charToken)
            {
                case CharacterTokenValues.AdditionSign:
                    returnValue = '+';
                    break;

                case CharacterTokenValues.Ampersand:
                    returnValue = '&';
                    break;

                case CharacterTokenValues.Asterisk:
                    returnValue = '*';
                    break;

                case CharacterTokenValues.AtSign:
                    returnValue = '@';
                    break;

                case CharacterTokenValues.Bell:
                    returnValue = '\a';
                    break;

                case CharacterTokenValues.Backslash:
                    returnValue = '\\';
                    break;

                case CharacterTokenValues.Backspace:
                    returnValue = '\b';
                    break;

                case CharacterTokenValues.Caret:
                    returnValue = '^';
                    break;

                case CharacterTokenValues.CarriageReturn:
                    returnValue = '\r';
                    break;

                case CharacterTokenValues.CloseAngle:
                    returnValue = '>';
                    break;

                case CharacterTokenValues.CloseBrace:
                    returnValue = '}';
                    break;

                case CharacterTokenValues.CloseBracket:
                    returnValue = ']';
                    break;

                case CharacterTokenValues.CloseParenthesis:
                    returnValue = ')';
                    break;

                case CharacterTokenValues.Colon:
                    returnValue = ':';
                    break;

                case CharacterTokenValues.Comma:
                    returnValue = ',';
                    break;

                case CharacterTokenValues.Dash:
                    returnValue = '-';
                    break;

                case CharacterTokenValues.DollarSign:
                    returnValue = '$';
                    break;

                case CharacterTokenValues.DoubleQuote:
                    returnValue = '\"';
                    break;

                case CharacterTokenValues.EqualsSign:
                    returnValue = '=';
                    break;

                case CharacterTokenValues.ExclamationMark:
                    returnValue = '!';
                    break;
						
                // The first and the last high-order (8-bit) character, 128 and 255.
                case CharacterTokenValues.HighOrderCharacter:
                    returnValue = '\x80';
                    break;
						
                case CharacterTokenValues.HighOrderMaxAscii:
                    returnValue = '\xFF';
                    break;
						
                case CharacterTokenValues.Linefeed:
                    returnValue = '\n';
                    break;
						
                case CharacterTokenValues.NumberSign:
                    returnValue = '#';
                    break;
						
                // NumericDigit stands for any of ten digits, so '0' is returned as a
                // representative; tracing '7' through GetTokenValue and back here gives
                // NumericDigit and then '0', not '7'.
                case CharacterTokenValues.NumericDigit:
                    returnValue = '0';
                    break;
						
                case CharacterTokenValues.OpenAngle:
                    returnValue = '<';
                    break;
						
                case CharacterTokenValues.OpenBrace:
                    returnValue = '{';
                    break;
						
                case CharacterTokenValues.OpenBracket:
                    returnValue = '[';
                    break;
						
                case CharacterTokenValues.OpenParenthesis:
                    returnValue = '(';
                    break;
						
                case CharacterTokenValues.PercentSign:
                    returnValue = '%';
                    break;
						
                case CharacterTokenValues.Period:
                    returnValue = '.';
                    break;
						
                case CharacterTokenValues.QuestionMark:
                    returnValue = '?';
                    break;
						
                case CharacterTokenValues.SemiColon:
                    returnValue = ';';
                    break;
						
                case CharacterTokenValues.SingleQuote:
                    returnValue = '\'';
                    break;
						
                case CharacterTokenValues.Slash:
                    returnValue = '/';
                    break;
						
                case CharacterTokenValues.Space:
                    returnValue = ' ';
                    break;
						
                case CharacterTokenValues.Tab:
                    returnValue = '\t';
                    break;
						
                case CharacterTokenValues.Tilde:
                    returnValue = '~';
                    break;
			}

            // Undefined has no case and yields '\0', so a letter such as 'a' passed through
            // GetTokenValue and then here comes back as '\0'.
            return returnValue;
        }
	}
}
