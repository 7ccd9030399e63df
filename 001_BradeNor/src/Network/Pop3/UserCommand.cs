/*
 * Sends the POP3 USER command with the user name held in a string parameter keyed "userId", and
 * wraps the one-line reply in a Pop3Response.
 */
using BradeNor.Network.Cnr;
using Obsaria.Network.Sockets;

namespace BradeNor.Network.Pop3
{
    public class UserCommand : CnrSocketsCommandBase
    {
        public UserCommand(SocketsClient client)
            : base(client, "USER", (int)Pop3Commands.User)
        {
            // The name is stored as empty, so sending from this constructor without setting it
            // renders "USER " with a trailing space.
            Parameters.Add(new CnrCommandParameter<string>("userId", ""));
        }

        public UserCommand(SocketsClient client, string userIdentity)
            : base(client, "USER", (int)Pop3Commands.User)
        {
            Parameters.Add(new CnrCommandParameter<string>("userId", userIdentity));
        }

        public override CnrResponseBase Execute()
        {
            Pop3Response response = null;
            string request = RenderCommand() + "\r\n";
            string responseText = string.Empty;

            // For example, user name "user1" sends "USER user1" plus CRLF and waits for one
            // CRLF-ended line; an empty reply gives an empty Pop3Response.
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
            return this.Execute();
        }

        protected override string RenderCommand()
        {
            string commandText = string.Empty;
            commandText = "USER";

            // The null check skips the argument if nothing is stored under the key; a present but
            // empty value still adds the space.
            if (Parameters["userId"] != null)
                commandText = commandText + " " + ((CnrCommandParameter<string>)Parameters["userId"]).DataContent;

            return commandText;
        }

        protected override string RenderCommand(CnrDataRendererBase renderer)
        {
            string commandText = string.Empty;

            commandText = ((Pop3Renderer)renderer).RenderPop3Command(Pop3Commands.User);

            if (Parameters["userId"] != null)
                commandText = commandText + " " + ((CnrCommandParameter<string>)Parameters["userId"]).DataContent;

            return commandText;
        }

        protected override void ParseCommand(CnrDataParserBase parser, string originalData)
        {
        }

        public override void Clear()
        {
            // Keeps the parameter and blanks its value, so a later render gives "USER " rather
            // than dropping the argument.
            if (Parameters["userId"] != null)
                ((CnrCommandParameter<string>)Parameters["userId"]).DataContent = string.Empty;
        }
    }
}
