/*
 * Pins down how RestService, over its HTTP client, treats server answers. Error answers become
 * WorkstationWebException, taking the code, server code and message from the task error headers
 * when present and otherwise from the body. Session errors lead to a new login and a repeat of the
 * request under the new token, and fatal answers make it call DisconnectFromEnvironment on the
 * environment service. Connected() builds the server, a RestService over a mocked
 * IEnvironmentService, and an environment marked connected, and Reply() builds answers with
 * optional error headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Moq;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Services.Rest;
using Workstation.Tests.Support;
using Workstation.ViewModel.Services;
using Xunit;

namespace Workstation.Tests.Environments
{
    /// <summary>The rules of the REST transport (RestService over WorkstationHttpClient) that every job rests on.</summary>
    public class TransportTests
    {
        /// <summary>
        /// The logins counter is captured by the login lambda, so logins get tok1, tok2 and so on
        /// in order; the session-error test relies on the second being tok2.
        /// </summary>
        private static (LocalServer, RestService, Mock<IEnvironmentService>, EnvironmentDTO) Connected(AuthenticationMode mode = AuthenticationMode.Standard)
        {
            var srv = new LocalServer();
            int logins = 0;
            srv.On("POST /api/auth/login", r => new LocalServer.Reply { Status = 204, Headers = { ["X-EVRELOR-AuthToken"] = "tok" + ++logins } });
            var env = RestSession.EnvironmentAt(srv.BaseUrl, mode);
            env.Status = ConnectionStatus.Connected;
            var environments = new Mock<IEnvironmentService>();
            return (srv, RestSession.Service(environments.Object), environments, env);
        }

        /// <summary>
        /// code and message go into the task error headers, which the first theory expects to win
        /// over the body.
        /// </summary>
        private static LocalServer.Reply Reply(int status, string body, string contentType = "application/json", string code = null, string message = null)
        {
            var reply = new LocalServer.Reply { Status = status, Body = body, ContentType = contentType };
            if (code != null) reply.Headers["X-EVRELOR-TaskErrorCode"] = code;
            if (message != null) reply.Headers["X-EVRELOR-TaskFailureMsg"] = message;
            return reply;
        }

        /// <summary>
        /// MIME encoded-word form (UTF-8, base64), as a header carries non-ASCII text; the third
        /// case expects it decoded.
        /// </summary>
        public static readonly string EncodedMessage = "=?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Objet introuvable é")) + "?=";

        /// <summary>
        /// Cases: code and server code from the JSON body; header code and message overriding the
        /// body, with server code 0; an encoded header message; and an HTML page on a 200 answer,
        /// which maps to a fixed code, server code 1 and a fixed message.
        /// </summary>
        [Theory]
        [InlineData(400, "{\"code\":\"ERR006\",\"message\":\"bad input\",\"iServerCode\":-2147024809}", "application/json", null, null, "ERR006", -2147024809, "bad input")]
        [InlineData(500, "{\"code\":\"ERR001\",\"message\":\"from the body\"}", "application/json", "ERR004", "plain header message", "ERR004", 0, "plain header message")]
        [InlineData(500, "", "application/json", "ERR004", "encoded", "ERR004", 0, "Objet introuvable é")]
        [InlineData(200, "<html><body>login</body></html>", "text/html", null, null, "Unexpected HTML response", 1, "The server returned and unexpected response")]
        public async Task ErrorAnswer_BecomesTheServersError(int status, string body, string contentType, string headerCode, string headerMessage,
            string restCode, int iServerCode, string message)
        {
            var (srv, rest, environments, env) = Connected();
            using var _ = srv;
            // The marker "encoded" is replaced by EncodedMessage, which cannot be written in
            // InlineData.
            srv.On("POST /api/objects", r => Reply(status, body, contentType, headerCode, headerMessage == "encoded" ? EncodedMessage : headerMessage));

            // (An HTML page counts as an error for a request that sends JSON.)
            var ex = await Assert.ThrowsAsync<WorkstationWebException>(() => rest.PostAsync<UserInfoDTO>("/api/objects", env, "{}"));

            // The tuple checks all three fields in one assertion.
            Assert.Equal((restCode, (RestIServerErrorCode)iServerCode, message), (ex.RestCode, ex.Code, ex.Message));
            // None of these errors may disconnect the environment.
            environments.Verify(e => e.DisconnectFromEnvironment(It.IsAny<EnvironmentDTO>()), Times.Never());
        }

        [Theory]
        [InlineData(1, 401, "{\"code\":\"ERR003\"}")]
        [InlineData(1, 401, "{\"code\":\"ERR009\"}")]
        [InlineData(1, 401, "{\"code\":\"ERR011\"}")]
        [InlineData(1, 401, "{\"code\":\"ERR012\"}")]
        [InlineData(1, 500, "{\"code\":\"ERR002\",\"iServerCode\":-2147209051}")]
        [InlineData(1, 500, "{\"code\":\"ERR002\",\"iServerCode\":-2147206924}")]
        [InlineData(-1, 401, "")]
        public async Task SessionError_LogsInAgain_AndRepeatsTheRequestWithTheNewSession(int authMode, int status, string body)
        {
            var mode = (AuthenticationMode)authMode; // (an enum of the program's assembly in InlineData keeps the case from being found)
            var (srv, rest, environments, env) = Connected(mode);
            using var _ = srv;
            int calls = 0;
            // Only the first call fails; the repeat after the new login succeeds.
            srv.On("GET /api/sessions/user", r => ++calls == 1 ? Reply(status, body) : Reply(200, "{\"id\":\"U1\"}"));

            var user = await rest.GetAsync<UserInfoDTO>(env, AdminRestServicesURI.GetUserInfo);

            Assert.Equal("U1", user.Id);
            // Two logins in all, and the repeated request carries tok2, the second login's token.
            Assert.Equal(2, srv.Requests.Count(r => r.PathAndQuery == "/api/auth/login"));
            Assert.Equal("tok2", srv.Requests.Last(r => r.PathAndQuery == "/api/sessions/user").Headers["X-EVRELOR-AuthToken"]);
            // In Basic mode the login also sends the user name and password as a Basic
            // Authorization header.
            if (mode == AuthenticationMode.Basic)
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("alice:pw")), srv.Requests.Last(r => r.PathAndQuery == "/api/auth/login").Headers["Authorization"]);
        }

        [Fact]
        public async Task SessionError_OnAMultipartForm_RepeatsTheFormUnderTheBoundaryItsHeaderNames()
        {
            var (srv, rest, environments, env) = Connected();
            using var _ = srv;
            int calls = 0;
            // The first post fails with a session error, and the repeat succeeds.
            srv.On("POST /servlet/taskProc", r => ++calls == 1 ? Reply(401, "{\"code\":\"ERR009\"}") : Reply(200, "{}"));

            await rest.PostMultipartFormAsync<JsonDataDTO>(SDKTasksURI.TaskProc, env, new ProjectDTO { Id = "P1" }, null,
                new Dictionary<string, string> { ["taskId"] = "demo" });

            var repeated = srv.Requests.Last(r => r.PathAndQuery.StartsWith("/servlet/taskProc"));
            // The boundary parameter may be quoted, so the quotes are trimmed before comparing.
            var boundary = MediaTypeHeaderValue.Parse(repeated.Headers["Content-Type"]).Parameters.Single(p => p.Name == "boundary").Value.Trim('"');
            // The repeated body must open with the boundary its own Content-Type header names, so
            // the form is not re-sent under a mismatched boundary.
            Assert.StartsWith("--" + boundary + "\r\n", repeated.Body);
            Assert.Contains("demo", repeated.Body);
        }

        [Theory]
        [InlineData(401, "")]
        [InlineData(502, "")]
        [InlineData(503, "")]
        [InlineData(500, "{\"code\":\"ERR013\",\"message\":\"unreachable\"}")]
        public async Task FatalAnswer_MarksTheEnvironmentDisconnected(int status, string body)
        {
            var (srv, rest, environments, env) = Connected();
            using var _ = srv;
            srv.On("GET /api/sessions/user", r => Reply(status, body));

            // Any exception will do; this test is about the disconnect.
            Assert.NotNull(await Record.ExceptionAsync(() => rest.GetAsync<UserInfoDTO>(env, AdminRestServicesURI.GetUserInfo)));

            // The disconnect must be asked for exactly once.
            environments.Verify(e => e.DisconnectFromEnvironment(env), Times.Once());
        }

        [Fact]
        public async Task SettingsTest_RejectedBasicLogin_LeavesTheEnvironmentConnected()
        {
            var (srv, rest, environments, env) = Connected(AuthenticationMode.Basic);
            using var _ = srv;
            // Unlike a 401 on an ordinary request, a rejected login during a settings test must
            // not disconnect the environment.
            srv.On("POST /api/auth/login", 401, "{\"code\":\"ERR003\",\"message\":\"bad credentials\"}");

            var test = await rest.TestEnvironmentSettings(env);

            Assert.NotEqual(ConnectionTestResultValue.AllTestPassed, test.Status);
            environments.Verify(e => e.DisconnectFromEnvironment(It.IsAny<EnvironmentDTO>()), Times.Never());
        }

        [Theory]
        [InlineData("<html><body>401 Authorization Required</body></html>", "text/html")]
        [InlineData("Unauthorized", "text/plain")]
        public async Task AuthModes_401WithABodyThatIsNotJson_FallBackToBasic(string body, string contentType)
        {
            using var srv = new LocalServer();
            // The 401 body is HTML or plain text, so it cannot be parsed as JSON.
            srv.On("GET /api/config/authModes", r => Reply(401, body, contentType));

            var info = await RestSession.Service().GetAuthenticationInformation(srv.BaseUrl);

            Assert.Equal(AuthenticationMode.Basic, Assert.Single(info.AvailableAuthenticationModes));
        }

        [Fact]
        public async Task PagedAnswer_TakesItsTotalFromTheHeader()
        {
            var (srv, rest, environments, env) = Connected();
            using var _ = srv;
            // The total comes in a lower-case header, separate from the body.
            srv.On("GET /api/users", r => new LocalServer.Reply { Body = "[{\"id\":\"U1\"}]", Headers = { ["x-evrelor-total-count"] = "42" } });

            var page = await rest.GetAsync<PaginationJsonDataDTO>(env, "/api/users");

            // Size comes from the header's 42, not from the one item in the body, and Data keeps
            // the body as raw text.
            Assert.Equal(42, page.Size);
            Assert.Equal("[{\"id\":\"U1\"}]", page.Data);
        }
    }
}
