/*
 * Runs a ServiceClient against a local HttpListener that answers exactly one request per Answer
 * call, then checks what reached the server and what the client made of the reply. Each test
 * queues an answer, starts a request, and pumps EngineLoop frames in RunFrames until the request's
 * task completes. Answer's background task stores the path, trace header and form body in fields
 * before it writes the response, so they are already set by the time the client's task can finish.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.Core.ServiceClient.Exceptions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// xUnit never runs tests of the same collection in parallel, and EngineLoop is reset and
    /// ticked through static calls shared by all of them.
    /// </summary>
    [Collection("EngineLoop")]
    public class ServiceClientTests : IDisposable
    {
        public class Reply
        {
            public string token;
            public int count;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _serverUrl;
        private string _path;
        private NameValueCollection _form;
        private string _traceHeader;

        public ServiceClientTests()
        {
            // Binding port 0 lets the OS pick a free port; the probe is stopped at once so the
            // HttpListener can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            // This is the client's base URL, so a resource such as "/User/Login/" reaches the
            // server as "/api/User/Login/".
            _serverUrl = "http://127.0.0.1:" + port + "/api";
            EngineLoop.Reset();
            EngineLoop.Tick();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        // Answers the next request with the status and body, keeping what it was sent.
        private void Answer(int status, string body)
        {
            Task.Run(async () =>
            {
                HttpListenerContext context = await _listener.GetContextAsync();
                _path = context.Request.Url.AbsolutePath;
                _traceHeader = context.Request.Headers["sentry-trace"];
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    _form = HttpUtility.ParseQueryString(await reader.ReadToEndAsync());
                }
                context.Response.StatusCode = status;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            });
        }

        /// <summary>
        /// Waits at most 500 frames of one tick plus a 5 ms sleep, about 2.5 s plus tick time.
        /// GetAwaiter().GetResult() rethrows a faulted task's own exception, not an
        /// AggregateException, which lets Assert.Throws&lt;ServiceClientException&gt; match.
        /// </summary>
        private static T RunFrames<T>(Task<T> task)
        {
            for (int frame = 0; frame < 500 && !task.IsCompleted; frame++)
            {
                EngineLoop.Tick();
                Thread.Sleep(5);
            }
            Assert.True(task.IsCompleted, "the request did not finish within 500 frames");
            return task.GetAwaiter().GetResult();
        }

        private ServiceClient ClientWithToken(string token)
        {
            var handler = new CydavikApiRequestHandler(_serverUrl);
            // Both context variables reappear server-side inside the JSON of the form's "context"
            // field, beside the request arguments in "args".
            handler.SetContextVariable("client_info", new Dictionary<string, string> { { "application", "reading" } });
            handler.SetContextVariable("token", token);
            var client = new ServiceClient();
            client.SetHandler("default", handler);
            return client;
        }

        [Fact]
        public void ARequestCarriesPathPayloadContextAndHookHeaderAndReadsTheAnswer()
        {
            ServiceClient client = ClientWithToken("token-1");
            // The hook sets a header on each outgoing request of the "default" middleware; the
            // server side records it in _traceHeader.
            client.GetMiddleware("default").AddRequestHook((request, handler) => request.SetRequestHeader("sentry-trace", "trace-1"), -1);
            Answer(200, "{\"token\": \"token-2\", \"count\": 3}");

            Reply reply = RunFrames(client.Request<Reply>("/User/Login/", new Dictionary<string, string> { { "username", "ann" } }));

            Assert.Equal("/api/User/Login/", _path);
            Assert.Equal("ann", (string)JObject.Parse(_form["args"])["username"]);
            JObject context = JObject.Parse(_form["context"]);
            Assert.Equal("token-1", (string)context["token"]);
            Assert.Equal("reading", (string)context["client_info"]["application"]);
            Assert.Equal("trace-1", _traceHeader);
            Assert.Equal("token-2", reply.token);
            Assert.Equal(3, reply.count);
        }

        [Fact]
        public void AnErrorStatusBecomesServiceClientExceptionWithTheStatusAndWhatTheServerSaid()
        {
            ServiceClient client = ClientWithToken("wrong");
            Answer(401, "Incorrect email or password");

            // The 401 reply's plain-text body becomes the exception's Message unchanged.
            var exception = Assert.Throws<ServiceClientException>(() => RunFrames(client.Request<Reply>("/User/ValidateLogin/")));

            Assert.Equal(401, exception.StatusCode);
            Assert.Equal("Incorrect email or password", exception.Message);
        }
    }
}
