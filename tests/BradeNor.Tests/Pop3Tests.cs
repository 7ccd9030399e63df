/*
 * Exercises a POP3 client against a live local server: signing in with good, wrong and queried
 * credentials, counting mail, and sending a NOOP over the client's own socket. It then checks how
 * responses and response codes parse and render with no connection. The Winsock collection keeps
 * these tests from running in parallel with the socket tests that share it.
 */
using System;
using System.Reflection;
using BradeNor.Network.Cnr;
using BradeNor.Network.Pop3;
using Obsaria.Network.Sockets;
using Xunit;

namespace BradeNor.Tests
{
    /// <summary>
    /// Against the Dovecot that test.sh starts on 127.0.0.1:110: user "test", password "secret",
    /// three messages.
    /// </summary>
    [Collection("Winsock")]
    public class Pop3Tests
    {
        [Fact]
        public void ClientSignsInAndCountsTheMail()
        {
            using (var client = new Pop3Client())
            {
                client.Credentials.UserIdentityValue = "test";
                client.Credentials.SecurityValue = "secret";
                Assert.True(client.StandardConnect("127.0.0.1"));
                Assert.Equal(3, client.GetMailCount());
                // The socket is read from the private _client field by reflection so a command can
                // be sent directly on the signed-in session. If that field is renamed, GetField
                // returns null and this line throws.
                var socket = (SocketsClient)typeof(Pop3Client).GetField("_client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
                Assert.True(((Pop3Response)new NoopCommand(socket).Execute()).Success);
                client.Disconnect();
                // After Disconnect the count reads 0, not the server's figure.
                Assert.Equal(0, client.GetMailCount());
            }
        }

        [Fact]
        public void WrongPasswordFailsTheSignIn()
        {
            using (var client = new Pop3Client())
            {
                client.Credentials.UserIdentityValue = "test";
                client.Credentials.SecurityValue = "wrong";
                Assert.False(client.StandardConnect("127.0.0.1"));
            }
        }

        [Fact]
        public void MissingCredentialsAreQueried()
        {
            using (var client = new Pop3Client())
            {
                string askedFor = null;
                // The handler records the user name it was offered, which the assertion below
                // expects to be empty because none was set. It then fills in both values.
                client.QueryCredentials += (s, e) => { askedFor = e.UserIdentityValue; e.UserIdentityValue = "test"; e.UserPasswordValue = "secret"; };
                Assert.True(client.StandardConnect("127.0.0.1"));
                Assert.Equal(string.Empty, askedFor);
                Assert.Equal(3, client.GetMailCount());
                client.Disconnect();
            }
            using (var client = new Pop3Client())
            {
                // Nobody to ask: the query is cancelled and the sign-in fails.
                Assert.False(client.StandardConnect("127.0.0.1"));
            }
        }

        class StatProbe : StatCommand
        {
            /// <summary>
            /// Null is passed to the base constructor because only rendering is exercised, and this
            /// test shows rendering works without a connection.
            /// </summary>
            public StatProbe() : base(null) { }
            public string RenderWith(CnrDataRendererBase renderer) { return RenderCommand(renderer); }
        }

        [Fact]
        public void ResponsesRenderTheirStatusLine()
        {
            // A "-ERR" line parses as a failure. ResponseData keeps the text with the status word
            // and the trailing line break removed, and Render gives back only the status word.
            var refused = new Pop3Response("-ERR [AUTH] Authentication failed.\r\n");
            Assert.False(refused.Success);
            Assert.Equal("[AUTH] Authentication failed.", refused.ResponseData);
            Assert.Equal("-ERR", refused.Render());
            Assert.Equal("+OK", new PositiveResponseCode().Render());
            // A negative code renders its description after a space, or the bare status word when
            // the description is null.
            Assert.Equal("-ERR no such message", new NegativeResponseCode { Description = "no such message" }.Render());
            Assert.Equal("-ERR", new NegativeResponseCode { Description = null }.Render());
            // After Clear, both ToString and RenderErrorCodeValue give an empty string. Rendering
            // through a renderer then raises no RenderingException.
            var cleared = new PositiveResponseCode();
            cleared.Clear();
            Assert.Equal(string.Empty, cleared.ToString());
            Assert.Equal(string.Empty, cleared.RenderErrorCodeValue());
            Exception renderFailure = null;
            cleared.RenderingException += (s, e) => renderFailure = e.ExceptionInstance;
            Assert.Equal(string.Empty, cleared.RenderErrorCodeValue(new Pop3Renderer()));
            Assert.Null(renderFailure);
            Assert.Equal("STAT", new StatProbe().RenderWith(new Pop3Renderer()));
        }
    }
}
