/*
 * Tests run the character tokenizer over short strings and check each token's text, type, source
 * offset, index and links to its neighbours, then repeat with a changed character type table. A
 * third test checks that every token value from Dash through HighOrderMaxAscii maps to a character
 * and back again unchanged.
 */
using System;
using System.Linq;
using BradeNor.Tokenizers;
using Xunit;

namespace BradeNor.Tests
{
    public class TokenizerTests
    {
        [Fact]
        public void TokenizeSplitsPunctuationDigitsAndWhiteSpaceAndKeepsLetterRuns()
        {
            // A run of letters forms one token, while each digit, punctuation and whitespace
            // character becomes a token of its own.
            var tokens = new CharacterTokenizer().Tokenize("Hi, 42!\nyo").ToList();

            Assert.Equal(new[] { "Hi", ",", " ", "4", "2", "!", "\n", "yo" }, tokens.Select(t => t.TokenValue));
            Assert.Equal(new[] { CharacterTokenTypes.Unspecified, CharacterTokenTypes.Seperator, CharacterTokenTypes.Whitespace,
                CharacterTokenTypes.NumberDigit, CharacterTokenTypes.NumberDigit, CharacterTokenTypes.Punctuation,
                CharacterTokenTypes.Whitespace, CharacterTokenTypes.Unspecified }, tokens.Select(t => t.TokenType).ToArray());
            // RawDataLocation is the offset in the input: "Hi" covers 0 and 1, so the comma is at
            // 2 and no token starts at 1. ItemIndex simply counts the tokens from 0 to 7.
            Assert.Equal(new[] { 0, 2, 3, 4, 5, 6, 7, 8 }, tokens.Select(t => t.RawDataLocation));
            Assert.Equal(Enumerable.Range(0, 8), tokens.Select(t => t.ItemIndex));
            Assert.Null(tokens[0].PreviousToken);
            Assert.Null(tokens[7].NextToken);
            // Each adjacent pair must point at the same objects in both directions, so the tokens
            // form one doubly linked chain.
            for (int i = 1; i < 8; i++)
            {
                Assert.Same(tokens[i], tokens[i - 1].NextToken);
                Assert.Same(tokens[i - 1], tokens[i].PreviousToken);
            }
            // Empty input yields no tokens at all.
            Assert.Empty(new CharacterTokenizer().Tokenize(string.Empty));
        }

        [Fact]
        public void TokenizeFollowsAChangedTable()
        {
            var table = new CharacterTypeTable();
            table.Assign('-', CharacterTokenTypes.Punctuation);
            // Every letter shares the Undefined token value, so this makes each letter a token.
            table.Assign('x', CharacterTokenTypes.SpecialCharacter);

            Assert.Equal(CharacterTokenTypes.Punctuation, table.GetTypeForCharacter('-'));
            // 'q' was never assigned directly; it takes the type given to 'x' through the token
            // value the two share.
            Assert.Equal(CharacterTokenTypes.SpecialCharacter, table.GetTypeForCharacter('q'));
            Assert.True(table.IsToken("q"));
            // The query returns the token values that carry the given type, listed here by their
            // enum names; Undefined is among them after the assignment to 'x'.
            Assert.Equal(new[] { "NullCharacter", "HighOrderCharacter", "HighOrderMaxAscii", "Undefined" },
                table.GetTokensForType(CharacterTokenTypes.SpecialCharacter).Select(e => e.Name));

            var tokens = new CharacterTokenizer(table).Tokenize("ab-c").ToList();
            // Unlike with the default table, letters no longer merge, so 'a' and 'b' come out as
            // separate tokens.
            Assert.Equal(new[] { "a", "b", "-", "c" }, tokens.Select(t => t.TokenValue));
            Assert.Equal(new[] { CharacterTokenTypes.SpecialCharacter, CharacterTokenTypes.SpecialCharacter,
                CharacterTokenTypes.Punctuation, CharacterTokenTypes.SpecialCharacter }, tokens.Select(t => t.TokenType).ToArray());
        }

        [Fact]
        public void TokenFactoryMapsEveryCharacterTokenBothWays()
        {
            // Stepping with ++ visits every integer value between the two enum members, and each
            // one must survive the trip to a character and back.
            for (var value = CharacterTokenValues.Dash; value <= CharacterTokenValues.HighOrderMaxAscii; value++)
                Assert.Equal(value, CharacterTokenFactory.GetTokenValue(CharacterTokenFactory.GetCharacterForToken(value)));

            Assert.Equal('\x80', CharacterTokenFactory.GetCharacterForToken(CharacterTokenValues.HighOrderCharacter));
            Assert.Equal(CharacterTokenValues.HighOrderMaxAscii, CharacterTokenFactory.GetTokenValue('\xFF'));
            Assert.Equal(CharacterTokenValues.NumericDigit, CharacterTokenFactory.GetTokenValue("7"));
            // A character beyond the range the factory maps, such as U+0128, falls back to
            // Undefined.
            Assert.Equal(CharacterTokenValues.Undefined, CharacterTokenFactory.GetTokenValue('\u0128'));
        }
    }
}
