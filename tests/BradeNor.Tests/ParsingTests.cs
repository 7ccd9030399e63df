/*
 * Checks a small parser built on ParserBase that turns character tokens into a list of strings,
 * one entry per token or pattern it handles. Each expected list shows which path a token took: the
 * rule's name for a single-token rule, the rule's name plus the matched token count for a pattern,
 * or the raw character for data. A provider wrapping the same parser instance is then checked to
 * hand out that parser and its rule collection.
 */
using System.Collections.Generic;
using BradeNor.Parsing;
using BradeNor.Tokenizers;
using Xunit;

namespace BradeNor.Tests
{
    public class ParsingTests
    {
        /// <summary>
        /// Writes each token as it is handled: "+" and "-" by their own rules, "-->" as one pattern.
        /// </summary>
        private sealed class ArrowParser : ParserBase<List<string>>
        {
            protected override void InitializeRules()
            {
                Rules.Add(new ParsingTokenRule("plus") { Token = new RawToken("+") });
                Rules.Add(new ParsingTokenRule("dash") { Token = new RawToken("-") });
                // The arrow rule holds a three-token list instead of a single Token, so it is
                // handled as a pattern. The expected results show that a complete "-->" is taken
                // as one pattern even though "-" also has its own rule.
                var arrow = new ParsingTokenRule("arrow");
                arrow.TokenList.Add(new RawToken("-"));
                arrow.TokenList.Add(new RawToken("-"));
                arrow.TokenList.Add(new RawToken(">"));
                Rules.Add(arrow);
            }

            protected override List<string> InstantiateNewItem() => new List<string>();

            protected override int ApplyRuleForToken(List<string> result, RawTokenCollection sourceList, int currentIndex, RawToken token, ParsingTokenRule rule)
            {
                result.Add(rule.Name);
                return currentIndex;
            }

            protected override int ApplyTokenAsData(List<string> result, RawTokenCollection sourceList, int currentIndex, RawToken token)
            {
                result.Add(token.TokenValue);
                return currentIndex;
            }

            protected override int ApplyPatternRuleForToken(List<string> result, RawTokenCollection sourceList, int currentIndex, RawTokenCollection list, ParsingTokenRule rule)
            {
                // Appending list.Count lets the expected results show how many tokens the pattern
                // matched, so "-->" yields "arrow3".
                result.Add(rule.Name + list.Count);
                return currentIndex;
            }
        }

        private sealed class ArrowProvider : ParsingProviderBase
        {
            private readonly ArrowParser _parser = new ArrowParser();

            /// <summary>
            /// Both overrides return members of the one parser created with the provider, so the
            /// rules handed out are the parser's own Rules collection.
            /// </summary>
            public override ParsingTokenRuleCollection GetRules() => _parser.Rules;

            public override IParser GetParser() => _parser;

            public override string ToString() => "arrows";
        }

        /// <summary>
        /// The expected results show that each character of the text becomes one token, so
        /// "a+--&gt;b" gives six tokens.
        /// </summary>
        private static RawTokenCollection Tokens(string text) => new CharacterTokenizer().Tokenize(text);

        [Fact]
        public void ParserAppliesTokenRulesPatternsAndData()
        {
            var parser = new ArrowParser();

            Assert.Equal(new[] { "a", "plus", "arrow3", "b" }, parser.Parse(Tokens("a+-->b")));
            // A pattern begun and then broken falls back to each token's own rule, or to data.
            Assert.Equal(new[] { "a", "dash", "dash", "b", ">" }, parser.Parse(Tokens("a--b>")));
            // So does a pattern left unfinished at the end of the input, or begun by its last token.
            Assert.Equal(new[] { "a", "dash", "dash" }, parser.Parse(Tokens("a--")));
            Assert.Equal(new[] { "dash" }, parser.Parse(Tokens("-")));
            // Empty input yields an empty result list, not null.
            Assert.Empty(parser.Parse(Tokens(string.Empty)));
        }

        [Fact]
        public void ProviderHandsOnItsParserWithItsRules()
        {
            IParsingProvider provider = new ArrowProvider();
            var parser = (IParser<List<string>>)provider.GetParser();

            // Parsing a list of token collections returns one result per collection, in the same
            // order.
            var results = parser.Parse(new List<RawTokenCollection> { Tokens("1+2"), Tokens("-->") });
            Assert.Equal(new[] { "1", "plus", "2" }, results[0]);
            Assert.Equal(new[] { "arrow3" }, results[1]);
        }
    }
}
