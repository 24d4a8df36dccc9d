/*
 * Drives BackendManager calls against the BackendServer that GameRun starts in this process,
 * advancing engine frames by hand so that each reply arrives on a later frame. Every test resets
 * EngineHost, maps the backend host to the run's port and adds a fresh BackendManager component.
 * Dispose stops the server and resets the engine again. Answer records each callback as its
 * response type and compact JSON, so the tests can compare exact strings. The tests cover the
 * cipher round trip, settings data, the need to log in, a failed call retried with DirectCall, and
 * an outdated client version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// BackendManager against the server stand-in, with the engine's host map pointing the game's backend host at it.
    /// </summary>
    public class BackendManagerTests : IDisposable
    {
        readonly GameRun run = new GameRun();
        readonly BackendManager backend;
        /// <summary>
        /// Holds one entry per callback, in arrival order, so Assert.Single can check that a call
        /// answered exactly once.
        /// </summary>
        readonly List<KeyValuePair<BackendManager.ResponseType, string>> answers = new List<KeyValuePair<BackendManager.ResponseType, string>>();

        public BackendManagerTests()
        {
            // EngineHost is static, so it is reset before the host map is filled to keep earlier
            // tests' objects and mappings out; parallel test runs are turned off for the same
            // reason.
            EngineHost.Reset();
            EngineHost.Options.Hosts["jetsbe.example"] = "http://127.0.0.1:" + run.Port;
            backend = new GameObject("BackendManager").AddComponent<BackendManager>();
        }

        public void Dispose()
        {
            run.Dispose();
            EngineHost.Reset();
        }

        /// <summary>
        /// The tests give each backend call two frames, after which its reply has reached the
        /// callback.
        /// </summary>
        static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                EngineHost.RunFrame();
        }

        void Answer(BackendManager.ResponseType responseType, object responseData)
        {
            // Formatting.None gives compact text such as [{"message_count":0}], which the
            // assertions match exactly; a response that is not a JToken throws here.
            answers.Add(new KeyValuePair<BackendManager.ResponseType, string>(responseType, ((JToken)responseData).ToString(Newtonsoft.Json.Formatting.None)));
        }

        void LogIn()
        {
            backend.LoginUser("device", "alice", Answer, true);
            RunFrames(2);
            // The login's own reply is cleared so that later Assert.Single checks see only the
            // call under test.
            answers.Clear();
        }

        [Fact]
        public void EncryptionTesterRoundTripsThroughTheBackendCipher()
        {
            StringWriter output = new StringWriter();
            EngineHost.Output = output;
            EncryptionTester tester = new GameObject("EncryptionTester").AddComponent<EncryptionTester>();
            // The non-ASCII character makes the round trip go through multi-byte UTF-8.
            tester.testString = "{\"call\":\"GetMessages\",\"user_hash\":\"ä\"}";

            RunFrames(1);

            Assert.Contains("Test complete. Succes? True", output.ToString());
            // The logged ciphertext must differ from the plaintext.
            Assert.DoesNotContain("Encrypted: " + tester.testString, output.ToString());
        }

        [Fact]
        public void SettingsReplyReachesTheCallbackOnALaterFrameAsData()
        {
            JObject reply = null;
            BackendManager.ResponseType type = BackendManager.ResponseType.Error;
            backend.GetGlobalGameplaySettings("1.0.0", (responseType, responseData) => { type = responseType; reply = (JObject)responseData; });
            // Still null right after the call, which shows the reply is not delivered
            // synchronously.
            Assert.Null(reply);

            RunFrames(2);

            Assert.Equal(BackendManager.ResponseType.Data, type);
            Assert.Equal(1, (int)reply["data_version"]);
            // The data field is Base64 of UTF-8 XML, which must equal what
            // GlobalGameplaySettings.GetXML returns; GameRun gives the server that same method.
            string xml = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)reply["data"]));
            Assert.Equal(GlobalGameplaySettings.GetXML(), xml);
        }

        [Fact]
        public void CallsAfterLoginNameTheLoggedInUser()
        {
            // Before any login the same call answers Error.
            backend.CheckMessages(Answer, false);
            RunFrames(2);
            Assert.Equal(BackendManager.ResponseType.Error, Assert.Single(answers).Key);

            LogIn();
            backend.CheckMessages(Answer, false);
            RunFrames(2);

            Assert.Equal(BackendManager.ResponseType.SUCCESS, Assert.Single(answers).Key);
            Assert.Equal("[{\"message_count\":0}]", answers[0].Value);
        }

        [Fact]
        public void FailedReplyRaisesOnFailedResponseReceivedAndDirectCallSendsTheCallAgain()
        {
            LogIn();
            List<string> events = new List<string>();
            Dictionary<string, object> failedCall = null;
            BackendManager.RequestResponseDelegate failedCallback = null;
            backend.OnInputLock += () => events.Add("lock");
            backend.OnInputUnlock += () => events.Add("unlock");
            backend.OnFailedResponseReceived += (callback, call) => { events.Add("failed"); failedCallback = callback; failedCall = call; };
            // With the server gone, the next request fails.
            run.Server.Dispose();

            backend.GetMessages(Answer, false);
            RunFrames(2);

            // The failure raised neither input lock nor unlock and did not reach Answer; the
            // handler was given the failed call's dictionary and callback.
            Assert.Equal(new[] { "failed" }, events);
            Assert.Equal("GetMessages", failedCall["call"]);
            Assert.Empty(answers);

            // The new server uses the same port and data folder, so the logged-in user is still
            // known.
            run.StartServer();
            backend.DirectCall(failedCall, failedCallback);
            RunFrames(2);

            // The resent call is wrapped in lock then unlock, after the earlier failed event.
            Assert.Equal(new[] { "failed", "lock", "unlock" }, events);
            Assert.Equal(BackendManager.ResponseType.Ok, Assert.Single(answers).Key);
            Assert.Equal("[]", answers[0].Value);
        }

        [Fact]
        public void OutdatedVersionRaisesOnServerStatusInvalidInsteadOfTheCallback()
        {
            List<BackendManager.VersionsState> states = new List<BackendManager.VersionsState>();
            backend.OnServerStatusInvalid += states.Add;

            // Versions "1.0.0" gets data; "0.9.0" is reported Outdated through the event, and
            // Answer is never called.
            backend.GetGlobalGameplaySettings("0.9.0", Answer);
            RunFrames(2);

            Assert.Equal(new[] { BackendManager.VersionsState.Outdated }, states);
            Assert.Empty(answers);
        }
    }
}
