using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.Core.ServiceClient.Exceptions;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace CYDAVIK.Tests
{
    // The app's ServiceClient signing in against the server stand-in (started here on 127.0.0.1 with Assets/Server).
    [Collection("EngineLoop")]
    public class ServerStandInTests : IDisposable
    {
        private readonly BackendServer _server;
        private readonly CydavikApiRequestHandler _handler;
        private readonly ServiceClient _client = new ServiceClient();

        public ServerStandInTests()
        {
            EngineLoop.Reset();
            EngineLoop.Tick();
            _server = new BackendServer(Path.Combine(EngineLoop.AssetsRoot, "Server")) { Log = null };
            _handler = new CydavikApiRequestHandler(_server.Url);
            _handler.SetContextVariable("client_info", new Dictionary<string, string> { { "application", "reading" } });
            _client.SetHandler("default", _handler);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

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

        private Task<JObject> Login(string email, string password)
        {
            var credential = new Dictionary<string, object>
            {
                { "credential", new Dictionary<string, string> { { "username", email }, { "password", password }, { "username_type", "email" } } }
            };
            return _client.Request<JObject>("/User/Login/", credential);
        }

        [Fact]
        public void TheRightPasswordGivesATokenThatSignsInAgain()
        {
            JObject login = RunFrames(Login("parent@example.com", "reading123"));

            _handler.SetContextVariable("token", (string)login["token"]);
            JObject again = RunFrames(_client.Request<JObject>("/User/ValidateLogin/", new Dictionary<string, string>()));

            Assert.Equal("parent", (string)login["user_info"]["user_type"]);
            Assert.Equal(5, (int)login["user_info"]["profile_info"][0]["attributes"]["picture_password"]);
            Assert.Equal((string)login["user_info"]["user_id"], (string)again["user_info"]["user_id"]);
        }

        [Fact]
        public void AWrongPasswordOrTokenIsRefusedWithTheMessageTheLoginShows()
        {
            var wrongPassword = Assert.Throws<ServiceClientException>(() => RunFrames(Login("parent@example.com", "not-the-password")));
            _handler.SetContextVariable("token", "no-such-token");
            var wrongToken = Assert.Throws<ServiceClientException>(() => RunFrames(_client.Request<JObject>("/User/ValidateLogin/", new Dictionary<string, string>())));

            Assert.Equal(401, wrongPassword.StatusCode);
            Assert.Equal("Incorrect email or password", wrongPassword.Message);
            Assert.Equal(401, wrongToken.StatusCode);
        }
    }
}
