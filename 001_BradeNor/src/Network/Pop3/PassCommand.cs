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
