using BradeNor.Network.Cnr;
using System;
using Obsaria.Network.Sockets;

namespace BradeNor.Network.Pop3
{
	/// <summary>
	/// Represents the pop3 NOOP command.
	/// </summary>
	public class NoopCommand : CnrSocketsCommandBase
	{
		#region Construction and Destruction ------------------------------

		/// <summary>
		/// Default constructor.  
		/// </summary>
		/// <param name="client">the sockets client connected to the pop3 server</param>
        public NoopCommand(SocketsClient client) 
            : base(client, "NOOP", (int)Pop3Commands.Noop)
        {
	    }

        #endregion


		#region Implementation of CnrCommandBase Methods ------------------

        /// <summary>
        /// Execute method that sends the data down the socket and parses
        /// the response
        /// </summary>
        /// <returns>Pop3Response instance</returns>
        public override CnrResponseBase Execute()
        {
			Pop3Response response = null;
			// POP3 commands end with CRLF; the reply is read up to the first CRLF, with a timeout
			// of 30 passed to SendAndReceive.
			string pop3Command = RenderCommand() + "\r\n";
            string responseText = string.Empty;

			// get a response from the Pop3 server
			// and load it into a Pop3Response object
			responseText = Client.SendAndReceive(pop3Command, "\r\n", 30);
			// A null or empty reply gives a default response with a positive code instead of
			// attempting to parse nothing.
			if((responseText != null) && (responseText.Length > 0))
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
        /// Execute method that sends the data down the socket and parses
        /// the response
        /// </summary>
        /// <param name="executionContextItem">context when execute command is from different thread</param>
        /// <returns>Pop3Response instance</returns>
        public override CnrResponseBase Execute(object executionContextItem) 
        {
            // The context item is ignored, so this overload behaves exactly like Execute().
            return Execute();
        }

		/// <summary>
		/// Renders client command instances into a Pop3 command string.
		/// Uses the default renderer
		/// </summary>
		/// <returns>String representation of the Pop3 command</returns>
		protected override string RenderCommand()
		{
			// Returns a fixed string; the renderer overload is not used when the command is sent.
			return "NOOP";
		}

		/// <summary>
		/// Renders client command instances into a Pop3 command string
		/// Uses the renderer provided
		/// </summary>
		/// <param name="renderer">the renderer to use to create the output.</param>
		/// <returns>String representation of the Pop3 command</returns>
		protected override string RenderCommand(CnrDataRendererBase renderer)
		{
			Pop3Renderer asRenderer = (Pop3Renderer) renderer;
			return asRenderer.RenderPop3Command(Pop3Commands.Noop);
		}

		/// <summary>
		/// Parses response commands information.
		/// </summary>
		/// <param name="parser">the parser object to use.</param>
		/// <param name="originalData">data to parse.</param>
		protected override void ParseCommand(CnrDataParserBase parser, string originalData)
		{
		}

		/// <summary>
		/// Resets object to base state
		/// </summary>
		public override void Clear()
		{
		}

		#endregion
	}
}
