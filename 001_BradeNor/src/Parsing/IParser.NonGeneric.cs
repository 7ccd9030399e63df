namespace BradeNor.Parsing {
    /// <summary>
    /// Any parser, whatever it parses into; a parsing provider hands its parser on as one.
    /// </summary>
    public interface IParser {
    }

}
