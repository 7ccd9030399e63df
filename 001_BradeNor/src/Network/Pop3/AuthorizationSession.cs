/*
 * Performs the POP3 sign-in steps over a socket client given at construction. User identification
 * sends a UserCommand carrying Credentials.UserIdentityValue, and security validation sends a
 * PassCommand carrying Credentials.SecurityValue. Each step returns the Success flag of the server
 * reply.
 */
using BradeNor.Network.Cnr;
using Obsaria.Network.Sockets;

namespace BradeNor.Network.Pop3
{
	public class AuthorizationSession : CnrAuthenticationSession
	{
		#region Private Fields

		private SocketsClient _client;

		#endregion

		#region Constructors

		public AuthorizationSession(SocketsClient client)
		{
			_client = client;
		}

		#endregion

		#region Dispose/Finalize

		protected override void Dispose(bool disposing)
		{
			if(!(Disposed) && disposing)
			{
			}

			// Drops the client reference whether or not disposing is true; the client itself is
			// not disposed here.
			_client = null;

			base.Dispose (disposing);
		}

		#endregion

		#region Overridden Operation Methods

		protected override bool PerformUserIdentification()
		{
			UserCommand command = null;
			Pop3Response response = null;

			command = new UserCommand(_client, Credentials.UserIdentityValue);

			((CnrCommandParameter<string>)command.Parameters["userId"]).DataContent = Credentials.UserIdentityValue;

			response = (Pop3Response)command.Execute();

			return response.Success;
		}

		protected override bool PerformSecurityValidation()
		{
			PassCommand command = null;
			Pop3Response response = null;

			command = new PassCommand(_client, Credentials.SecurityValue);

			// The cast throws InvalidCastException if Execute returns anything other than a
			// Pop3Response.
			response = (Pop3Response)command.Execute();

			return response.Success;
		}

		#endregion
	}
}
