namespace BradeNor.IO
{
    /// <summary>
    /// A text document kept in a file.
    /// </summary>
    public interface IDocument
    {
        bool IsOpen { get; }

        string FileName { get; set; }

        string Text { get; set; }

        bool Load();

        bool Save();
    }
}
