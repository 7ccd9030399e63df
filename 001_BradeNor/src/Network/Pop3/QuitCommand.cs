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

        /// <summary>
        /// The same send and receive pattern as UserCommand. An empty reply gives an empty
        /// Pop3Response instead of null.
        /// </summary>
        public override CnrResponseBase Execute()
        {
            Pop3Response objReturn = null;
            string strRequest = RenderCommand() + "\r\n";
            string strResponse = string.Empty;

            strResponse = Client.SendAndReceive(strRequest, "\r\n", 30);

            if (strResponse != null && strResponse.Length > 0)
            {
                objReturn = new Pop3Response(strResponse);
            }

            else
            {
                objReturn = new Pop3Response();
            }

            return objReturn;
        }

        /// <summary>
        /// The context is ignored.
        /// </summary>
        public override CnrResponseBase Execute(object executionContextItem)
        {
            return this.Execute();
        }

        protected override string RenderCommand()
        {
            return "QUIT";
        }


        protected override string RenderCommand(CnrDataRendererBase renderer)
        {
            // The renderer must be a Pop3Renderer, otherwise the cast throws.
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
