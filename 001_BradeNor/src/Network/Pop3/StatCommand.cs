/*
 * Sends the POP3 STAT command over the client's socket and wraps the reply in a Pop3Response.
 */
using Obsaria.Network;
using Obsaria.Network.Sockets;
using BradeNor.Network.Cnr;

namespace BradeNor.Network.Pop3
{
	#region Stat Command
	/// <summary>
	/// Outgoing - STAT
	/// </summary>
	public class StatCommand : CnrSocketsCommandBase
	{

		/// <summary>
		/// Passes Pop3Commands.Stat to the base class as CommandValue, alongside the command name.
		/// </summary>
		public StatCommand(SocketsClient client) : base(client, "STAT", (int)Pop3Commands.Stat)
		{
		}

		/// <summary>
		/// Execute the command
		/// </summary>
		/// <returns></returns>
		public override BradeNor.Network.Cnr.CnrResponseBase Execute()
		{
			Pop3Response response = null;
			string request = RenderCommand() + "\r\n";
			string data = string.Empty;

			// Sends the request line and reads the reply up to its CRLF terminator.
			data = Client.SendAndReceive(request, "\r\n", 30);
	
			// A null or empty reply still yields a response, built with the parameterless
			// constructor, so Execute never returns null.
			if (data != null && data.Length > 0)
			{
				response = new Pop3Response(data);
			}
			else
			{
				response = new Pop3Response();
			}
			
			return response;
		}

		/// <summary>
		/// The context item is ignored because STAT takes no arguments.
		/// </summary>
		public override CnrResponseBase Execute(object executionContextItem)
		{
			return Execute();
		}

		protected override string RenderCommand()
		{
			return "STAT";
		}

		protected override string RenderCommand(CnrDataRendererBase renderer)
		{
			// The renderer must be a Pop3Renderer, or the cast throws InvalidCastException.
			return ((Pop3Renderer)renderer).RenderPop3Command(Pop3Commands.Stat);
		}

		protected override void ParseCommand(CnrDataParserBase parser, string originalData)
		{
		}

		public override void Clear()
		{
		}
	}
	#endregion
}
