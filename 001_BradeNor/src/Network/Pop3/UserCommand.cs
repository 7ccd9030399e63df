using BradeNor.Network.Cnr;
using Obsaria.Network.Sockets;

namespace BradeNor.Network.Pop3
{
    public class UserCommand : CnrSocketsCommandBase
    {
        /// <summary>
        /// Starts with an empty id, so RenderCommand gives "USER " with a trailing space until an
        /// id is set.
        /// </summary>
        public UserCommand(SocketsClient client)
            : base(client, "USER", (int)Pop3Commands.User)
        {
            Parameters.Add(new CnrCommandParameter<string>("userId", ""));
        }

        public UserCommand(SocketsClient client, string userIdentity)
            : base(client, "USER", (int)Pop3Commands.User)
        {
            Parameters.Add(new CnrCommandParameter<string>("userId", userIdentity));
        }

        public override CnrResponseBase Execute()
        {
            Pop3Response objReturn = null;
            // POP3 lines end in CRLF. The reply is read up to the first CRLF.
            string strRequest = RenderCommand() + "\r\n";
            string strResponse = string.Empty;

            strResponse = Client.SendAndReceive(strRequest, "\r\n", 30);

            // A null or empty reply gives an empty Pop3Response, so callers never receive null.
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
        /// For id "user1" this renders "USER user1", without the line ending that Execute adds.
        /// </summary>
        protected override string RenderCommand()
        {
            string strReturn = string.Empty;
            strReturn = "USER";

            if (Parameters["userId"] != null)
                strReturn = strReturn + " " + ((CnrCommandParameter<string>)Parameters["userId"]).DataContent;

            return strReturn;
        }

        protected override string RenderCommand(CnrDataRendererBase renderer)
        {
            string strReturn = string.Empty;

            strReturn = ((Pop3Renderer)renderer).RenderPop3Command(Pop3Commands.User);

            if (Parameters["userId"] != null)
                strReturn = strReturn + " " + ((CnrCommandParameter<string>)Parameters["userId"]).DataContent;

            return strReturn;
        }

        protected override void ParseCommand(CnrDataParserBase parser, string originalData)
        {
        }

        /// <summary>
        /// This empties the id but keeps the parameter, so RenderCommand still appends a space.
        /// </summary>
        public override void Clear()
        {
            if (Parameters["userId"] != null)
                ((CnrCommandParameter<string>)Parameters["userId"]).DataContent = string.Empty;
        }
    }
}
