/*
 * Signs players in and out through GigyaCommunicator inside a running player and records every
 * callback as one line of text in answers. Each Player is started with a user name, which then
 * shows up as the signed-in user's first name and provider UID. Login and friends callbacks arrive
 * only after frames are run, so the tests call RunFrames(2) before checking. Both players in one
 * test share the data folder and the answers list, which is how the second user finds the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    // Sign-in through GigyaCommunicator and the Java binding's stand-in, driven by the player.
    public class SignInTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-signin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each entry is the callback's success flag and status, plus the first name and platform
        /// for user callbacks, joined by spaces.
        /// </summary>
        readonly List<string> answers = new List<string>();
        List<GigyaUser> friends;

        Player Start(string user)
        {
            var player = new Player(new PlayerOptions { DataPath = dir, User = user, Output = new StringWriter() });
            player.Start();
            player.Execute("wait 1");
            return player;
        }

        GigyaCommunicator Communicator()
        {
            return UnityEngine.Object.FindObjectOfType<GigyaCommunicator>();
        }

        void OnUser(bool succesfull, string status, GigyaUser user, GigyaLoginPlatform platform)
        {
            // A null user leaves the name empty, which gives two spaces, as in "False " +
            // NOT_LOGGED_IN + "  None".
            answers.Add(succesfull + " " + status + " " + (user == null ? "" : user.FirstName) + " " + platform);
        }

        void OnFriends(bool succesfull, string status, List<GigyaUser> received)
        {
            answers.Add(succesfull + " " + status);
            friends = received;
        }

        void OnDone(bool succesfull, string status)
        {
            answers.Add(succesfull + " " + status);
        }

        public void Dispose()
        {
            // Recursively deletes the folder shared by every player this test started.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LoginWithAProviderSignsInThePlayersUser()
        {
            using (Player player = Start("alice"))
            {
                GigyaCommunicator gigya = Communicator();
                // Two providers are offered, and the answer reports Twitter, the first one listed.
                gigya.Login("twitter,facebook", "Choose", OnUser);
                // The answer is not given during the Login call. It comes on a later frame.
                Assert.Empty(answers);
                player.RunFrames(2);
                Assert.Equal(new[] { "True OK alice Twitter" }, answers);
                Assert.True(gigya.IsLoggedIn);
                Assert.Equal(GigyaUserType.self, gigya.User.UserType);
                Assert.Equal("alice", gigya.User.providerUID);
            }
        }

        [Fact]
        public void CancelledLoginFailsWithItsCodeAndLeavesTheUserSignedOut()
        {
            using (Player player = Start("alice"))
            {
                GigyaCommunicator gigya = Communicator();
                // Makes the next login fail as cancelled. The answer's status then starts with the
                // code 200001 and a comma.
                GigyaBinding.TestOnlyCancelNextLogin();
                gigya.Login("facebook", "Choose", OnUser);
                player.RunFrames(2);
                Assert.StartsWith("False 200001,", answers[0]);
                Assert.False(gigya.IsLoggedIn);
                Assert.Null(gigya.User);
            }
        }

        [Fact]
        public void AnotherUserStartsSignedOutAndFindsTheFirstAmongFriends()
        {
            using (Player player = Start("alice"))
            {
                Communicator().Login("facebook", "Choose", OnUser);
                player.RunFrames(2);
                player.Execute("quit");
            }
            using (Player player = Start("bob"))
            {
                GigyaCommunicator gigya = Communicator();
                // Bob has not logged in yet in this folder, so auto-login answers with no user and
                // the platform None.
                gigya.AutoLogin(OnUser);
                player.RunFrames(2);
                gigya.Login("facebook", "Choose", OnUser);
                player.RunFrames(2);
                gigya.GetFriends(OnFriends);
                player.RunFrames(2);
                // answers still holds alice's login from the first player, so the list has four
                // entries.
                Assert.Equal(new[] { "True OK alice Facebook", "False " + GigyaCommunicator.NOT_LOGGED_IN + "  None", "True OK bob Facebook", "True OK" }, answers);
                Assert.Equal("alice", friends[0].FirstName);
                Assert.True(friends[0].IsSiteUID);
                Assert.Single(friends);
            }
        }

        [Fact]
        public void AfterLogoutCallsAnswerNotLoggedIn()
        {
            using (Player player = Start("alice"))
            {
                GigyaCommunicator gigya = Communicator();
                gigya.Login("facebook", "Choose", OnUser);
                player.RunFrames(2);
                gigya.Logout(OnDone);
                player.RunFrames(2);
                gigya.GetFriends(OnFriends);
                gigya.Logout(OnDone);
                // After logout, GetFriends and Logout answer at once with NOT_LOGGED_IN, without
                // any frames being run.
                Assert.Equal(new[] { "True OK alice Facebook", "True OK", "False " + GigyaCommunicator.NOT_LOGGED_IN, "False " + GigyaCommunicator.NOT_LOGGED_IN }, answers);
                Assert.False(gigya.IsLoggedIn);
            }
        }

        [Fact]
        public void LogoutWithoutACallbackSignsOut()
        {
            // Going offline logs out this way.
            using (Player player = Start("alice"))
            {
                GigyaCommunicator gigya = Communicator();
                gigya.Login("facebook", "Choose", OnUser);
                player.RunFrames(2);
                // A null callback is accepted, and the sign-out still completes over the next
                // frames.
                gigya.Logout(null);
                player.RunFrames(2);
                Assert.False(gigya.IsLoggedIn);
                Assert.Null(gigya.User);
            }
        }
    }
}
