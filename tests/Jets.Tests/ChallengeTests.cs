using System;
using UnityEngine;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// Challenges between two users of the sign-in stand-in, played from the game's start: Versus picks a friend to
    /// challenge, Challenges lists what friends sent, to accept or decline.
    /// </summary>
    public class ChallengeTests : IDisposable
    {
        readonly GameRun run = new GameRun();

        public void Dispose()
        {
            run.Dispose();
        }

        // Bob has signed in once, so the sign-in stand-in gives him to Alice as a friend; Alice opens Versus.
        void AliceOpensVersusWithBobKnown()
        {
            run.StartAtMainMenu("bob");
            run.Player.Dispose();
            run.StartAtMainMenu("alice");
            run.Run("click r_BtnCarouselCenter", "wait 3");
        }

        // Alice challenges Bob in Amsterdam's stamps mission; her game is saved as the game over saves it, with her
        // score and ghost. Then Bob opens his challenges.
        void BobOpensAlicesChallenge()
        {
            AliceOpensVersusWithBobKnown();
            run.Run("click r_TapElement", "wait 3", "click ams", "wait 2", "click collectStamps", "wait 2", "click None", "wait 2");
            GameplayAccesPoint.Instance.gameSessionDataController = new GameObject("Session").AddComponent<GameSessionDataController>();
            GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession = new GameSessionData { missionType = MissionType.collectStamps, missionCurrentScore = 42, ghostData = "alice's flight" };
            GameRun.Find<UserDataManager>().SaveSessionDataToDatabase((succesfull, challengeId, wings, message) => Assert.True(succesfull));
            run.Run("wait 1");
            run.Player.Dispose();
            run.StartAtMainMenu("bob");
            // The third launch opens the rate prompt over the menu.
            run.Run("click r_BtnRemindLater", "wait 1", "click r_BtnCarouselRight", "wait 2", "click r_BtnCarouselRight", "wait 3");
            Assert.Contains("ChallengeFriendElement(Clone)/r_TxtName \"Beat alice\"", run.Screen());
        }

        [Fact]
        public void FriendPickedInVersusOpensTheGameSetupWithTheirChallenge()
        {
            AliceOpensVersusWithBobKnown();
            Assert.Contains("FriendSelectGuiState/r_ContentMask/r_ContentHolder/PlayingFriendElement(Clone)/r_TxtName \"bob\"", run.Screen());
            run.Run("click r_TapElement", "wait 3");
            string screen = run.Screen();
            Assert.Contains("GameSetupGuiState/r_header \"Challenge\"", screen);
            Assert.Contains("r_SelectionStackElement_1/r_TxtChoice \"bob\"", screen);
            Assert.True(GameRun.Find<UserDataManager>().menuChoices.isChallenger);
        }

        // The sign-in stand-in's friends all play, so an invite goes out through the Facebook invite button.
        [Fact]
        public void FacebookInviteFromVersusIsSent()
        {
            AliceOpensVersusWithBobKnown();
            run.Run("click r_BtnFacebookInvite", "wait 1");
            Assert.Contains("ChoicePopup(Clone)/r_Txt_Message \"Your invite is sent.\"", run.Screen());
        }

        [Fact]
        public void ChallengeAcceptedOpensTheGameSetupWithItsChoicesLockedAndTheGhostDownloaded()
        {
            BobOpensAlicesChallenge();
            Assert.Contains("ChallengeFriendElement(Clone)/r_TxtScore \"42\"", run.Screen());
            run.Run("click r_TapElement", "wait 1", "click r_Btn_Accept", "wait 3");
            string screen = run.Screen();
            Assert.Contains("r_SelectionStackElement_1/r_TxtChoice \"alice\"", screen);
            Assert.Contains("r_SelectionStackElement_2/r_TxtChoice \"Amsterdam\"", screen);
            Assert.Contains("r_SelectionStackElement_3/r_TxtChoice \"Stamp collector\"", screen);
            Assert.DoesNotContain("r_BtnEdit", screen);
            UserMenuChoices choices = GameRun.Find<UserDataManager>().menuChoices;
            Assert.False(choices.isChallenger);
            Assert.Equal("alice's flight", choices.opponentGameSession.ghostData);
        }

        [Fact]
        public void ChallengeDeclinedLeavesTheListAndTheServerForgetsIt()
        {
            BobOpensAlicesChallenge();
            run.Run("click r_Btn_Decline", "wait 1");
            Assert.DoesNotContain("ChallengeFriendElement", run.Screen());
            run.Run("click r_BtnClose", "wait 3", "click r_BtnCarouselRight", "wait 3");
            string screen = run.Screen();
            Assert.Contains("FriendSelectGuiState/r_Select a friend \"Challenges\"", screen);
            Assert.DoesNotContain("ChallengeFriendElement", screen);
        }
    }
}
