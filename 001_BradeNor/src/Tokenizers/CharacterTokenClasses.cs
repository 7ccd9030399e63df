/*
 * Describes single characters for tokenizing at three levels: a specific character value, its
 * broader category, and the operation that it triggers. Each enum keeps None as its zero default.
 */
namespace BradeNor.Tokenizers
{
    /// <summary>
    /// Start and End members come in pairs for sub-lists, strings and numbers; Custom is for any
    /// other action.
    /// </summary>
    public enum CharacterTokenOperations
    {
        None =0,
        ProcessSubListStart = 1,
        ProcessSubListEnd = 2,
        ProcessStringStart = 3,
        ProcessStringEnd = 4,
        ProcessNumberStart = 5,
        ProcessNumberEnd = 6,
        Custom = 7,
    }
    /// <summary>
    /// Unspecified (9) is a value of its own, so it can be told apart from the unset None.
    /// </summary>
    public enum CharacterTokenTypes
    {
        None = 0,
        Punctuation = 1,
        Seperator =2,
        ListDelimiterStart =3,
        ListDelimiterEnd =4,
        StringDelimiter =5,
        NumberDigit =6,
        SpecialCharacter = 7,
        Whitespace = 8,
        Unspecified = 9,
    }

    /// <summary>
    /// A single NumericDigit value stands for every digit, so the digit itself is not stored here.
    /// </summary>
    public enum CharacterTokenValues
    {
        None = 0,
        Dash = 1,
        Comma = 2,
        SemiColon = 3,
        Colon = 4,
        Slash = 5,
        Backslash = 6,
        Period = 7,
        NumericDigit = 8,
        OpenParenthesis = 9,
        OpenBrace = 10,
        OpenBracket = 11,
        OpenAngle = 12,
        CloseAngle = 13,
        CloseBracket = 14,
        CloseBrace = 15,
        CloseParenthesis = 16,
        SingleQuote = 17,
        DoubleQuote = 18,
        QuestionMark = 19,
        ExclamationMark = 20,
        Tilde = 21,
        AtSign = 22,
        NumberSign = 23,
        DollarSign = 24,
        PercentSign = 25,
        Caret = 26,
        Ampersand = 27,
        Asterisk = 28,
        AdditionSign = 29,
        EqualsSign = 30,
        /// <summary>
        /// The whitespace and control characters follow the printable symbols; Undefined closes the
        /// list at 40.
        /// </summary>
        CarriageReturn = 31,
        Linefeed = 32,
        Tab = 33,
        Space = 34,
        Backspace = 35,
        Bell = 36,
        NullCharacter = 37,
        HighOrderCharacter = 38,
        HighOrderMaxAscii = 39,
        Undefined = 40,
    }
}
