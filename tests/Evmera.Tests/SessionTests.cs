using System;
using System.Linq;
using Evmera.Communication;
using Evmera.Communication.Models;
using UnityEngine.SceneManagement;
using Xunit;
using Sdk = Evmera.Evmera;

namespace Evmera.Tests
{
    public class SessionTests : HostTest
    {
        [Fact]
        public void Start_LogsInAndRaisesStartEvent()
        {
            var server = StartServer();
            var started = 0;
            Action onStart = () => started++;
            Sdk.StartEvent += onStart;
            try
            {
                LoadScene();
                Assert.True(StepUntil(() => started > 0));
            }
            finally
            {
                Sdk.StartEvent -= onStart;
            }
            var login = Received(server).Single(r => r.StartsWith("login "));
            Assert.Contains($"\"applicationKey\":\"{EnvironmentSettings.ApplicationKey}\"", login);
            Assert.Contains("\"sdkVersion\":\"1.0.1b1\"", login);
            Assert.True(Sdk.Session.IsActive);
        }

        [Fact]
        public void LoginRefusedOrServerDownOrNotAnswered_FailsActivation_AndCleansUp()
        {
            SetApplicationKey("evmera-example", FreePort());
            AssertActivationFails();

            using (var portal = new ScriptedServer(FreePort()) { LoginBody = "<html>Sign in to the network</html>" })
            {
                SetApplicationKey("evmera-example", portal.Port);
                AssertActivationFails();
            }

            var server = StartServer();
            SetApplicationKey("unknown-game", ServerPort);
            AssertActivationFails();
            Assert.Equal(1, Count(server, "login"));
            Assert.Empty(Errors);
        }

        static void AssertActivationFails()
        {
            LoadScene();
            Assert.True(StepUntil(() => Sdk.Session == null));
            Assert.True(Sdk.GameObject == null);
            Assert.True(Sdk.MBEventsManager == null);
        }

        [Fact]
        public void Heartbeat_KeepsTheSessionAlive_AndItsExpiryRestartsWithANewLogin()
        {
            var server = StartSdkOnScriptedServer();
            var session = Sdk.Session;

            Step(4f);
            Assert.True(server.Count("heartbeat") >= 3);
            Assert.Same(session, Sdk.Session);

            server.Status = endpoint => endpoint == "heartbeat" ? 404 : 200;
            Assert.True(StepUntil(() => server.Count("login") == 2));
            Assert.True(StepUntil(Started));
            Assert.NotSame(session, Sdk.Session);
        }

        [Fact]
        public void RequestErrors_NetworkAndServerErrorsRetryThreeTimes_400IsASessionError_Other4xxFailAtOnce()
        {
            var server = StartSdkOnScriptedServer();

            foreach (var (status, attempts) in new[] { (0, 4), (503, 4), (404, 1) })
            {
                server.Status = endpoint => endpoint == "ads" ? status : 200;
                var before = server.Count("ads");
                AdModel[] ads = null;
                AdRequest.Send(new UnitData[0], received => ads = received);
                Assert.True(StepUntil(() => ads != null));
                Assert.Empty(ads);
                Assert.Equal(attempts, server.Count("ads") - before);
            }

            server.Status = endpoint => endpoint == "ads" ? 400 : 200;
            var sessionErrors = 0;
            Action onSessionError = () => sessionErrors++;
            Request.SessionErrorEvent += onSessionError;
            try
            {
                AdRequest.Send(new UnitData[0], received => Assert.Fail("a session error hands back no ads"));
                Assert.True(StepUntil(() => sessionErrors > 0));
            }
            finally
            {
                Request.SessionErrorEvent -= onSessionError;
            }
            Assert.True(StepUntil(() => server.Count("login") == 2 && Started()));
            Assert.Equal(1, sessionErrors);
        }

        [Fact]
        public void Cookies_OfAResponseGoWithTheNextRequest_AndASceneChangeBeforeLoginDropsThem()
        {
            var server = StartSdkOnScriptedServer();
            Step(1.2f);
            Assert.Equal("heartbeat evmera=login", server.Requests.First(r => r.StartsWith("heartbeat ")));

            LoadScene();
            LoadScene();
            Step(0.1f);
            Assert.Contains("login evmera=heartbeat", server.Requests);
            Assert.Contains("login ", server.Requests);
        }

        [Fact]
        public void NewScene_TearsDownWithASummaryAndStartsAgain_AnAdditiveSceneDoesNot()
        {
            var server = StartServer();
            var unit = CreateUnit("Billboard", 0f);
            LoadScene();
            Assert.True(StepUntil(() => Events.Contains("activated Billboard")));
            var sdkObject = Sdk.GameObject;

            LoadScene(LoadSceneMode.Additive);
            Step(0.5f);
            Assert.Same(sdkObject, Sdk.GameObject);
            Assert.Equal(1, Count(server, "login"));

            // Unity unloads the old scene, its units with their ads' stages, before it tells of the new one.
            UnityEngine.Object.DestroyImmediate(unit.gameObject);
            LoadScene();
            Assert.True(StepUntil(() => Count(server, "login") == 2 && Started()));
            Assert.True(sdkObject == null);
            Assert.Contains(Received(server), r => r.StartsWith("summary ") && r.Contains("\"adId\":\"sky-video\""));
        }
    }
}
