using BradeNor.Network.Cnr;
using Obsaria.Network.Sockets;

namespace BradeNor.Network.Pop3
{
    /// <summary>
    /// The POP3 PASS command, which sends the password after USER has been accepted.
    /// </summary>
    public class PassCommand : CnrSocketsCommandBase
    {
        public PassCommand(SocketsClient client, string password)
            : base(client, "PASS", (int)Pop3Commands.Pass)
        {
            Parameters.Add(new CnrCommandParameter<string>("password", password));
        }

        /// <summary>
        /// The same send and receive pattern as UserCommand. An empty reply gives an empty
        /// Pop3Response instead of null.
        /// </summary>
        public override CnrResponseBase Execute()
        {
            Pop3Response response = null;
            string request = RenderCommand() + "\r\n";
            string responseText = string.Empty;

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

        /// <summary>
        /// The context is ignored.
        /// </summary>
        public override CnrResponseBase Execute(object executionContextItem)
        {
            return this.Execute();
        }

        /// <summary>
        /// For password "secret" this renders "PASS secret", without the line ending that Execute
        /// adds.
        /// </summary>
        protected override string RenderCommand()
        {
            return "PASS " + ((CnrCommandParameter<string>)Parameters["password"]).DataContent;
        }

        protected override string RenderCommand(CnrDataRendererBase renderer)
        {
            return ((Pop3Renderer)renderer).RenderPop3Command(Pop3Commands.Pass) + " " + ((CnrCommandParameter<string>)Parameters["password"]).DataContent;
        }

        protected override void ParseCommand(CnrDataParserBase parser, string originalData)
        {
        }

        /// <summary>
        /// This empties the password but keeps the parameter.
        /// </summary>
        public override void Clear()
        {
            ((CnrCommandParameter<string>)Parameters["password"]).DataContent = string.Empty;
        }
    }
}
