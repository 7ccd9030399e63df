using System;
using BradeNor.Network.Cnr;
using Obsaria.Network.Sockets;

namespace BradeNor.Network.Pop3
{
	/// <summary>
	/// Provides a client for connecting to and authenticating with a pop3 server.
	/// </summary>
	public class Pop3Client : DisposableObjectBase
	{
		#region Events ----------------------------------------------------

		/// <summary>
		/// called when the client has sent the user identity fragment down to the pop3 server
		/// </summary>
		public event CnrAuthenticationEventHandler UserIdentitySent;

		/// <summary>
		/// called when the client has sent the user identity fragment down to the pop3 server and the pop3 server
		/// has returned a positive acknowledgement.
		/// string parameter is the returned pop3 server response string
		/// </summary>
		public event CnrAuthenticationEventHandler UserIdentityAccepted;

		/// <summary>
		/// called when the client has sent the user identity fragment down to the pop3 server and the pop3 server
		/// has returned a negative acknowledgement.
		/// string parameter is the returned pop3 server response string
		/// </summary>
		public event CnrAuthenticationEventHandler UserIdentityRejected;

		/// <summary>
		/// called when the client has sent the password fragment down to the pop3 server
		/// </summary>
		public event CnrAuthenticationEventHandler UserPasswordSent;

		/// <summary>
		/// called when the client has sent the password fragment down to the pop3 server and the pop3 server
		/// has returned a positive acknowledgement.
		/// string parameter is the returned pop3 server response string
		/// </summary>
		public event CnrAuthenticationEventHandler UserPasswordAccepted;

		/// <summary>
		/// called when the client has sent the password fragment down to the pop3 server and the pop3 server
		/// has returned a negative acknowledgement.
		/// string parameter is the returned pop3 server response string
		/// </summary>
		public event CnrAuthenticationEventHandler UserPasswordRejected;

		/// <summary>
		/// called before any authentication call to the pop3 server when credentials are required but not
		/// entered via this client.
		/// </summary>
		public event CnrAuthenticationRequiredEventHandler QueryCredentials;

		#endregion


		#region Construction and Destruction ------------------------------

		/// <summary>
		/// Class constructor.  Instantiates any resources required for object operation.
		/// </summary>
		public Pop3Client()
		{
			_credentials = new CnrCredentials();
		}

		/// <summary>
		/// Releases all resources used by the object.
		/// </summary>
		/// <param name="disposing">Flag notifying whether to release managed resources or not</param>
		protected override void Dispose(bool disposing)
		{
			if((!Disposed) && disposing)
			{
				if(_credentials != null)
					_credentials.Dispose();
				if(_client != null)
					_client.Dispose();
				if(_authSession != null)
					_authSession.Dispose();
			}

			_credentials = null;
			_client = null;
			_authSession = null;
			base.Dispose(disposing);
		}

		#endregion


		#region Public Properties -----------------------------------------

		/// <summary>
		/// Public accessor to the client's credentials.
		/// </summary>
		public CnrCredentials Credentials
		{
			get
			{
				return _credentials;
			}
		}

		#endregion


		#region Public Methods --------------------------------------------

		/// <summary>
		/// Basic and most common Pop3 Connection.
		/// Standard Connect Routine for establishing, authenticating, and
		/// placing a Pop3 session into the Transaction State for manipulating
		/// user spool files on the server
		/// </summary>
		/// <param name="mailServerName">IP Address or name of the pop3 server</param>
		public bool StandardConnect(string mailServerName)
		{
			bool returnValue = false;
			QuitCommand quit = null;

			// if session already up ...
			if(_client != null)
				Disconnect();

			// create an instance of the sockets layer client.
			_client = new SocketsClient();

			// the Pop3 server sends its CRLF-terminated greeting as soon as the socket connects;
			// it is read into the buffer.
			_buffer = string.Empty;
			// Uses the standard POP3 port 110; if the connection fails, the socket client is
			// disposed and the method returns false.
			if(_client.Connect(mailServerName, 110))
			{
				// receive CRLF-terminated data.
				_buffer = _client.WaitForStringData("\r\n", 10);

				// create an instance of the authorization session object.
				_authSession = new AuthorizationSession(_client);

				// copy credentials into the authorization session object
				_authSession.Credentials.UserIdentityValue = _credentials.UserIdentityValue;
				// The credentials are copied into the session at connect time, so later changes to
				// Credentials only take effect on the next connect.
				_authSession.Credentials.SecurityValue = _credentials.SecurityValue;

				// register for events when user credentials are not supplied in Credentials member.
				_authSession.QueryCredentials += new CnrAuthenticationRequiredEventHandler(this.HandleCredentialsQuery);

				// authenticate credentials with the pop3 server
				returnValue = _authSession.ExecuteAuthentication();
				// On a failed sign-in, QUIT is sent before the socket is closed, and the client is
				// left with no session, so GetMailCount returns 0.
				if(returnValue == false)
				{
					// end the session with the pop3 server
					quit = new QuitCommand(_client);
					quit.Execute();
					_authSession.Dispose();
					_authSession = null;

					_client.Close();
					_client.Dispose();
					_client = null;
				}
			}
			else
			{
                if (_client != null)
                    _client.Dispose();

                _client = null;
			}
			
			return returnValue;
		}

		/// <summary>
		/// Gets called when more data arrives on the socket back to pop3 server
		/// </summary>
		/// <param name="sender">client handling the data recieve</param>
		/// <param name="e">arguments contain data</param>
		private void HandleClientDataRecieved(object sender, DataReceivedEventArgs e)
		{
			// Appends to the greeting buffer; the buffer is reset to empty before each connect.
			_buffer += e.DataRecieved;
		}

		/// <summary>
		/// Ends a connection with the Pop3 Server
		/// </summary>
		public void Disconnect()
		{
			QuitCommand quit = null;
			
			// if session is up ...
			if(_client != null)
			{
				// cleanup Pop3 and end Pop3 Session
				quit = new QuitCommand(_client);
				quit.Execute();
				// Assumes a session exists whenever a client exists, which StandardConnect keeps
				// true because it creates both together and clears both together.
				_authSession.Dispose();
				_authSession = null;

				// close and clean up the TCP/IP Socket 
				_client.Close();
                _client.Dispose();
                _client = null;
			}
		}

		/// <summary>
		/// Calls the STAT command to get the number of mail messages
		/// currently in mail spool (raw count, no statistics)
		/// </summary>
		/// <returns>number of messages in mail store</returns>
		public int GetMailCount()
		{
			StatCommand stat = null;
			Pop3Response response = null;
			string[] data = null;
			int returnValue = 0;

			// if we are still connected ...
			if(_client != null)
			{
				// get the mail count
				stat = new StatCommand(_client);
				// The cast assumes the stat command returns a Pop3Response.
				response = (Pop3Response) stat.Execute();

				// parse response parts out
				if(response.Success)
				{
					// A STAT reply body holds the count first and the total size second; for
					// example "2 320" gives a count of 2.
					data = response.ResponseData.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if(data != null && data.Length > 0)
					{
						// Convert.ToInt32 throws FormatException if the first field is not
						// numeric.
						returnValue = System.Convert.ToInt32(data[0]);
					}
				}
				else
					returnValue = -1;

				// cleanup and return
				response.Dispose();
				stat.Dispose();
			}
			return returnValue;
		}

		private void HandleCredentialsQuery(object sender, CnrAuthenticationRequiredEventArgs e)
		{
			if(QueryCredentials == null)
			{
				// With no handler attached, the credentials request is cancelled instead of being
				// left unanswered.
				e.Cancel = true;
			}
			else
			{
				QueryCredentials(this, e);
			}
		}

		#endregion


		#region Private Constants and Data --------------------------------

		SocketsClient _client = null;
		AuthorizationSession _authSession = null;
		CnrCredentials _credentials = null;
		string _buffer = null;

		#endregion
	}
}
