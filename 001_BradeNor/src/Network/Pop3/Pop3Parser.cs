/*
 * Parses POP3 reply lines by splitting them at the first space; the text after that space becomes
 * a Pop3Response's ResponseData. Command parsing returns null, and the parameter methods throw
 * NotSupportedException.
 */
using System;
using BradeNor.Network.Cnr;

namespace BradeNor.Network.Pop3
{
    public sealed class Pop3Parser : CnrDataParserBase
    {
        public Pop3Parser()
        {
        }

        public override CnrCommandBase ParseProtocolCommandString(string originalCommandString)
        {
            return null;
        }

        public override CnrResponseBase ParseProtocolResponseString(string originalResponseString)
        {
            Pop3Response response = null;
            String[] data = null;

            data = ParseProtocolDataIntoParts(originalResponseString);

            response = new Pop3Response();
            // data always has two elements, so data[1] exists even when there is no space. The
            // status token in data[0] is not stored on the response.
            response.ResponseData = data[1];

            return response;
        }

        public override string[] ParseProtocolDataIntoParts(string originalDataString)
        {
            String[] results = null;
            Int32 index = -1;

            // Every CR and LF is removed, not only a trailing pair, so multi-line text is joined
            // into one line. A null string throws NullReferenceException here.
            originalDataString = originalDataString.Replace("\r", String.Empty);
            originalDataString = originalDataString.Replace("\n", String.Empty);

            results = new String[2];

            // Example: "+OK 2 320" splits into "+OK" and "2 320"; "+OK" alone gives "+OK" and an
            // empty string.
            index = originalDataString.IndexOf(" ");
            if (index == -1)
            {
                results[0] = originalDataString;
                results[1] = String.Empty;
            }
            else
            {
                results[0] = originalDataString.Substring(0, index);
                results[1] = originalDataString.Substring(index + 1, originalDataString.Length - (index + 1));
            }

            return results;
        }

        public override string GetParameterName(string originalParameterData)
        {
            throw new NotSupportedException();
        }

        public override object GetParameterValue(string originalParameterData)
        {
            throw new NotSupportedException();
        }
    }
}
