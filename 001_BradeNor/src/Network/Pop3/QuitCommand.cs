/*
 * Sends the POP3 QUIT command over the socket client and wraps the reply line in a Pop3Response.
 */
using Obsaria.Network.Sockets;
using BradeNor.Network.Cnr;

namespace BradeNor.Network.Pop3
{
    public class QuitCommand : CnrSocketsCommandBase
    {
        public QuitCommand(SocketsClient client)
            : base(client, "QUIT", (int)Pop3Commands.Quit)
        {
        }

        public override CnrResponseBase Execute()
        {
            Pop3Response response = null;
            string request = RenderCommand() + "\r\n";
            string responseText = string.Empty;

            // Waits for a reply ending in CRLF, with the client's limit of 30. A null or empty
            // reply yields an empty Pop3Response rather than null, so callers always get an
            // object.
            responseText = Client.SendAndReceive(request, "\r\n", 30);

            if (responseText != null && responseText.Length > 0)
            {
                response = new Pop3Response(responseText);
            }

            else
            {
                response = new Pop3Response();
            }

            return response;
        }

        public override CnrResponseBase Execute(object executionContextItem)
        {
            // The context item is ignored; both overloads behave the same.
            return this.Execute();
        }

        protected override string RenderCommand()
        {
            return "QUIT";
        }


        protected override string RenderCommand(CnrDataRendererBase renderer)
        {
            // Only this form goes through Pop3Renderer; Execute uses the literal from the
            // parameterless overload.
            return ((Pop3Renderer)renderer).RenderPop3Command(Pop3Commands.Quit);
        }

        protected override void ParseCommand(CnrDataParserBase parser, string originalData)
        {
        }

        public override void Clear()
        {
        }
    }
}
