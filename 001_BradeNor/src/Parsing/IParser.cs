/*
 * Extends the non-generic parser with typed parsing of one token collection or a list of them.
 */
using System.Collections.Generic;

using BradeNor.Tokenizers;

namespace BradeNor.Parsing {
    public interface IParser<T> : IParser {

        T Parse(RawTokenCollection tokenList);

        List<T> Parse(List<RawTokenCollection> listOfTokenLists);

    }

}
