namespace BradeNor.IO
{
    /// <summary>
    /// The kinds of document that TextDocumentManager handles.
    /// </summary>
    public enum TextDocumentType
    {
        ClearText,
        SecureText
    }
}
