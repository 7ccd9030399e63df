/*
 * Supplies a matching pair: the token rule collection and the parser that uses it.
 */
namespace BradeNor.Parsing {
    public interface IParsingProvider {

        ParsingTokenRuleCollection GetRules();

        IParser GetParser();
    }
}
