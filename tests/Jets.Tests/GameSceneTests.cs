/*
 * Tests the game scene through a level that each test writes as JSON to
 * scenes/AmsterdamScene.scene under the run's folder. The level has to be written before a player
 * starts. Chunk, Box, Pickup and StreetLayout build JSON objects by string concatenation.
 * WriteLevel assembles them around one repeating street chunk, Street01, and one intro chunk for
 * each of six missions. Play and PlayFromGameSetup start a player, sign in as a guest and return
 * the JetsGameState. WaitForGameplay then steps frames until the mission leaves its intro. Tests
 * drive the game with player.Execute commands and assert on game objects, the screen dump, the
 * run's output and the saved backend file.
 */
using System;
using System.IO;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// The game scene, reached from the game set-up's Play as a guest, against the server stand-in. The level is
    /// scene content the project does not ship: each test writes a small AmsterdamScene of its own.
    /// </summary>
    public class GameSceneTests : IDisposable
    {
        readonly GameRun run = new GameRun();
        /// <summary>
        /// Set by StartPlayer and used by every Execute and RunFrames call that follows.
        /// </summary>
        Player player;
        /// <summary>
        /// Read by WriteLevel as Street01's extra children, so it must be set before WriteLevel is
        /// called. Any text placed here must begin with ", ", because it is appended after the
        /// Snappoints child.
        /// </summary>
        string streetContent = "";

        public void Dispose()
        {
            run.Dispose();
        }

        // A chunk of 40 units along z, an intro chunk when a mission is given; content adds children.
        static string Chunk(string name, string mission, string content = "")
        {
            // A null mission gives a repeating chunk. Any other value gives an intro chunk tagged
            // with that mission type.
            string info = mission == null ? "{\"placement\": \"repeat\"}" : "{\"missionType\": \"" + mission + "\", \"placement\": \"intro\"}";
            // Only intro chunks get a Mission child and an IntroCamera child with a Camera.
            string intro = mission == null ? "" : ", {\"name\": \"Mission\"}, {\"name\": \"IntroCamera\", \"components\": [{\"type\": \"Camera\"}]}";
            return "{\"name\": \"" + name + "\", \"components\": [{\"type\": \"ResourceChunkInfo\", \"fields\": " + info + "}], \"children\": ["
                + "{\"name\": \"Snappoints\", \"children\": [{\"name\": \"SnappointStart\"}, {\"name\": \"SnappointEnd\", \"components\": [{\"type\": \"Transform\", \"fields\": {\"localPosition\": {\"x\": 0, \"y\": 0, \"z\": 40}}}]}]}"
                + intro + content + "]}";
        }

        static string Box(string name, string layer, bool trigger, float x, float y, float z, string extra = "")
        {
            // The coordinates are concatenated as floats. The callers pass whole numbers, so 25f
            // is written as 25. Extra components are appended after the BoxCollider and must start
            // with ", ".
            return "{\"name\": \"" + name + "\", \"layer\": \"" + layer + "\", \"components\": [{\"type\": \"Transform\", \"fields\": {\"localPosition\": {\"x\": " + x + ", \"y\": " + y + ", \"z\": " + z + "}}}, "
                + "{\"type\": \"BoxCollider\", \"fields\": {\"isTrigger\": " + (trigger ? "true" : "false") + "}}" + extra + "]}";
        }

        // The pickup's info sits on the parent of its trigger, as the stamps mission reads it.
        static string Pickup(string classification, float z)
        {
            // The pickup sits at height 1 and the given z. Its trigger is a child box on the
            // Pickups layer at the pickup's own origin.
            return "{\"name\": \"" + classification + "\", \"components\": [{\"type\": \"Transform\", \"fields\": {\"localPosition\": {\"x\": 0, \"y\": 1, \"z\": " + z + "}}}, "
                + "{\"type\": \"ResourcePickupInfo\", \"fields\": {\"classification\": \"" + classification + "\"}}], \"children\": [" + Box("Trigger", "Pickups", true, 0, 0, 0) + "]}";
        }

        // The street's layout: one spawnpoint of the group (Pickups, Props) 20 along the street, which the world fills from
        // the level's resources of that kind.
        static string StreetLayout(string group, float x, string info)
        {
            // The result starts with ", " so it can be stored directly as streetContent. The info
            // component is appended after the spawnpoint's Transform.
            return ", {\"name\": \"Layouts\", \"children\": [{\"name\": \"Layout1\", \"children\": [{\"name\": \"" + group + "\", \"children\": [{\"name\": \"Spawnpoint\", \"components\": ["
                + "{\"type\": \"Transform\", \"fields\": {\"localPosition\": {\"x\": " + x + ", \"y\": 1, \"z\": 20}}}, " + info + "]}]}]}]}";
        }

        // A prop the street's layout spawns: a trigger box with the prop's own component.
        void WritePropLevel(string name, string component)
        {
            // The spawnpoint takes classification "undefined" and probability "always", so the
            // street places the prop on every pass.
            streetContent = StreetLayout("Props", 0, "{\"type\": \"PropSpawnPointInfo\", \"fields\": {\"classifications\": [\"undefined\"], \"probability\": \"always\"}}");
            // ResourceProps holds the template box at the origin, carrying ResourcePropInfo plus
            // the component under test.
            WriteLevel("{\"name\": \"ResourceProps\", \"children\": [" + Box(name, "Default", true, 0, 0, 0, ", {\"type\": \"ResourcePropInfo\"}, {\"type\": \"" + component + "\"}") + "]}");
        }

        void WriteLevel(params string[] objects)
        {
            string chunks = Chunk("Street01", null, streetContent);
            // This list covers the six missions that EachMissionStartsWithItsIntroThenGameplay
            // runs, so each has an intro chunk.
            foreach (string mission in new[] { "collectStamps", "survival", "aerobatics", "hitBreakables", "hitAndRun_Pigeon", "allInOne" })
            {
                chunks += ", " + Chunk("Intro_" + mission, mission);
            }
            // Extra objects go after ChunkCollections at the top level. An empty call adds
            // nothing, so the scene holds just the camera and the chunks.
            string scene = "[{\"name\": \"Main Camera\", \"tag\": \"MainCamera\", \"components\": [{\"type\": \"Camera\"}]}, "
                + "{\"name\": \"ChunkCollections\", \"children\": [{\"name\": \"Street\", \"components\": [{\"type\": \"ResourceChunkCollectionInfo\", \"fields\": {\"type\": \"street\"}}], \"children\": [" + chunks + "]}]}"
                + (objects.Length > 0 ? ", " + string.Join(", ", objects) : "") + "]";
            // CreateDirectory does nothing when the folder already exists, and WriteAllText
            // replaces any earlier scene.
            Directory.CreateDirectory(Path.Combine(run.Dir, "scenes"));
            File.WriteAllText(Path.Combine(run.Dir, "scenes", "AmsterdamScene.scene"), scene);
        }

        Player StartPlayer()
        {
            // Kept in the field so the helpers and the test body drive the same player.
            player = run.Start();
            return player;
        }

        JetsGameState GameState()
        {
            JetsGameState game = GameplayAccesPoint.Instance.jetsGameState;
            // A null game state means the scene was never reached. The run's output is used as the
            // failure message.
            Assert.True(game != null, run.Output.ToString());
            return game;
        }

        // Guest, Practice, Amsterdam, the stamps mission, no power-up, Play.
        JetsGameState PlayFromGameSetup()
        {
            StartPlayer();
            // Each click is followed by a wait so the next screen is up before the next click.
            foreach (string line in new[] { "wait 6", "click r_BtnGuest", "wait 6", "click r_BtnCarouselLeft", "wait 3", "click ams", "wait 2", "click collectStamps", "wait 2", "click None", "wait 2", "click r_BtnPlay", "wait 3" })
            {
                player.Execute(line);
            }
            return GameState();
        }

        // Signed in as a guest, the game starts with these choices as Play in the game set-up starts it; with an
        // opponent's session it is a challenge of a friend's.
        JetsGameState Play(MissionType mission, PowerUpTypes powerUp = PowerUpTypes.None, GameSessionData opponent = null)
        {
            StartPlayer();
            player.Execute("wait 6");
            player.Execute("click r_BtnGuest");
            player.Execute("wait 6");
            // Writing the menu choices directly skips the game set-up screens. The opponent id is
            // "friend" only when an opponent session is given, otherwise null.
            UnityEngine.Object.FindObjectOfType<UserDataManager>().menuChoices = new UserMenuChoices { cityType = CityType.ams, missionType = mission, powerupType = powerUp,
                opponentGigyaID = opponent != null ? "friend" : null, opponentGameSession = opponent };
            // Entering AmsterdamGameState starts the game with the choices just written.
            UnityEngine.Object.FindObjectOfType<StateManager>().SetState<AmsterdamGameState>();
            player.Execute("wait 3");
            return GameState();
        }

        void WaitForGameplay(JetsGameState game)
        {
            // Steps one frame at a time, for at most 300 frames, stopping as soon as the mission
            // flow reaches gameplay. The assertion after the loop fails if it never does.
            for (int i = 0; i < 300 && game.missionController.GetCurrentMissionState() != MissionFlowState.gameplay; i++)
            {
                player.RunFrames(1);
            }
            Assert.Equal(MissionFlowState.gameplay, game.missionController.GetCurrentMissionState());
        }

        [Fact]
        public void IntroPlaysThenThePlaneFliesWithTheHud()
        {
            WriteLevel();
            JetsGameState game = PlayFromGameSetup();
            // The intro is checked right after Play, before WaitForGameplay runs any frames.
            Assert.Equal(MissionFlowState.intro, game.missionController.GetCurrentMissionState());
            Assert.Contains("r_UIRoot/MissionIntroGuiState/r_TxtMissionIntro", player.Execute("screen"));

            WaitForGameplay(game);
            player.Execute("wait 1");
            Assert.Equal(AirplaneState.flyingNormal, game.playerController.currentState);
            float z = game.playerController.playerTransform.position.z;
            player.Execute("wait 1");
            // The plane must cover more than 5 units along z in one second of flight.
            Assert.True(game.playerController.playerTransform.position.z > z + 5, run.Output.ToString());
            Assert.Contains("r_UIRoot/HUDGuiState/r_PauseButton", player.Execute("screen"));
        }

        [Theory]
        [InlineData(MissionType.collectStamps)]
        [InlineData(MissionType.survival)]
        [InlineData(MissionType.aerobatics)]
        [InlineData(MissionType.hitBreakables)]
        [InlineData(MissionType.hitAndRun_Pigeon)]
        [InlineData(MissionType.allInOne)]
        public void EachMissionStartsWithItsIntroThenGameplay(MissionType mission)
        {
            WriteLevel();
            JetsGameState game = Play(mission);
            Assert.Equal(mission, game.missionController.GetCurrentMissionType());
            Assert.Equal(MissionFlowState.intro, game.missionController.GetCurrentMissionState());
            WaitForGameplay(game);
            player.Execute("wait 2");
            Assert.Equal(AirplaneState.flyingNormal, game.playerController.currentState);
            // Any "[Exception]" in the run's output fails the test, even when the game kept
            // running.
            Assert.True(!run.Output.ToString().Contains("[Exception]"), run.Output.ToString());
        }

        [Fact]
        public void AerobaticsRingFlownThroughScores()
        {
            // The ring is a trigger that the street spawns at x 0, in the plane's path, so flying
            // straight through it is enough.
            WritePropLevel("Ring", "FlyThroughTrigger");
            JetsGameState game = Play(MissionType.aerobatics);
            WaitForGameplay(game);
            player.Execute("wait 8");
            // One pass through the ring scores exactly 1, and the HUD's player-one label shows the
            // same score.
            Assert.Equal(1, GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.missionCurrentScore);
            Assert.Contains("r_P1MissionScoreLabel \"1\"", player.Execute("screen"));
        }

        [Fact]
        public void BreakableBoxBoostedThroughScores()
        {
            WritePropLevel("BreakableBox", "BreakableObject");
            JetsGameState game = Play(MissionType.hitBreakables);
            WaitForGameplay(game);
            // The box stands 60 along; the boost starts 15 before it (a game's first double tap takes a third tap).
            while (game.playerController.playerTransform.position.z < 45)
            {
                player.RunFrames(1);
            }
            player.Execute("tap 640 360");
            player.Execute("tap 640 360");
            player.Execute("tap 640 360");
            player.Execute("wait 3");
            Assert.Equal(1, GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.missionCurrentScore);
            // Boosting through the box scores it and leaves the plane flying normally rather than
            // crashed.
            Assert.Equal(AirplaneState.flyingNormal, game.playerController.currentState);
        }

        [Fact]
        public void PigeonCaughtOnItsPerchScores()
        {
            string[] perches = new string[4];
            for (int i = 0; i < perches.Length; i++)
            {
                // The four perches stand at z 40, 80, 120 and 160 (40 + 40 × i), all at x 0.
                perches[i] = "{\"name\": \"Perch\", \"components\": [{\"type\": \"Transform\", \"fields\": {\"localPosition\": {\"x\": 0, \"y\": 1, \"z\": " + (40 + 40 * i) + "}}}, "
                    + "{\"type\": \"HitAndRunTarget\", \"fields\": {\"type\": \"hitAndRun_Pigeon\"}}]}";
            }
            WriteLevel(perches);
            JetsGameState game = Play(MissionType.hitAndRun_Pigeon);
            WaitForGameplay(game);
            player.Execute("wait 10");
            // Only a positive score is required, not a count of pigeons.
            Assert.True(GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.missionCurrentScore > 0, run.Output.ToString());
        }

        [Fact]
        public void AllInOneBarrelRollsScoreUnderItsOverlayAndTheSecondInARowShowsTheComboPopup()
        {
            WriteLevel();
            JetsGameState game = Play(MissionType.allInOne);
            WaitForGameplay(game);
            // The overlay's clone is parented to the HUD's transform.
            Assert.Equal(game.guiState.hud.transform, GameObject.Find("r_AllInOneOverlay(Clone)").transform.parent);
            // With nothing in the level to aim at, the objective is a barrel roll: two quick steps up (then back down).
            foreach (string line in new[] { "swipe 640 300 640 500", "swipe 640 300 640 500", "wait 1", "swipe 640 500 640 300", "swipe 640 500 640 300", "wait 1", "swipe 640 300 640 500", "swipe 640 300 640 500" })
            {
                player.Execute(line);
            }
            // Each barrel roll scores one, so the two rolls give 2.
            Assert.Equal(2, GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.missionCurrentScore);
            Assert.Contains("r_UIRoot/r_MissionIncentivePopup(Clone)/r_TxtMissionIncentive \"Done!\"", player.Execute("screen"));
        }

        [Fact]
        public void MultiplierPowerUpMultipliesTheStamps()
        {
            // A single stamp at z 20 is the only pickup in the level.
            WriteLevel(Pickup("stampBlue", 20));
            JetsGameState game = Play(MissionType.collectStamps, PowerUpTypes.Multiplier);
            WaitForGameplay(game);
            // Clicking the power-up container uses the chosen power-up.
            player.Execute("click r_PowerupButtonContainer");
            player.Execute("wait 4");
            // With the Multiplier active, that one stamp counts as 10.
            Assert.Equal(10, GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.stampsCollected);
        }

        [Fact]
        public void ShieldTakesTheCrashAndTheFlightGoesOn()
        {
            // A solid (non-trigger) wall at z 25 stands in the plane's path at x 0.
            WriteLevel(Box("Wall", "Default", false, 0, 1, 25));
            JetsGameState game = Play(MissionType.collectStamps, PowerUpTypes.Shield);
            WaitForGameplay(game);
            player.Execute("click r_PowerupButtonContainer");
            // The soap bubble's renderer is checked right after activation, before any further
            // frames run.
            Assert.True(GameObject.Find("r_SoapBubble(Clone)").GetComponentInChildren<Renderer>().enabled);
            player.Execute("wait 4");
            // The shield absorbs the crash, so the single life remains, no revive screen opens and
            // the game is not paused.
            Assert.Equal(1, GameplayAccesPoint.Instance.gameSessionDataController.playerLivesHandler.Lives);
            Assert.False(game.IsGameplayPaused);
            Assert.DoesNotContain("ReviveGuiState", player.Execute("screen"));
            Assert.Equal(AirplaneState.flyingNormal, game.playerController.currentState);
        }

        [Fact]
        public void MagnetPullsAStampFromTwoLanesAside()
        {
            // The street's layout spawns a stamp two lanes aside, from the stamp under ResourcePickups.
            streetContent = StreetLayout("Pickups", 4, "{\"type\": \"PickupSpawnPointInfo\", \"fields\": {\"classification\": \"stampBlue\"}}");
            // The template stamp sits at z 0 under ResourcePickups. The street spawns its own copy
            // at x 4.
            WriteLevel("{\"name\": \"ResourcePickups\", \"children\": [" + Pickup("stampBlue", 0) + "]}");
            JetsGameState game = Play(MissionType.collectStamps, PowerUpTypes.CoinMagnet);
            WaitForGameplay(game);
            player.Execute("click r_PowerupButtonContainer");
            // The vacuum visual must be active right after the power-up is used.
            Assert.True(GameObject.Find("r_VacuumVisual(Clone)").activeSelf);
            player.Execute("wait 8");
            Assert.True(GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.stampsCollected > 0, run.Output.ToString());
        }

        [Fact]
        public void IntroSeenBeforeIsSkippedByATap()
        {
            WriteLevel();
            StartPlayer();
            // The flag is written while a first player runs. That player is disposed, and Play
            // then starts a new one that reads the flag.
            PlayerPrefs.SetInt("intro_collectStamps", 1);
            player.Dispose();
            player = null;
            JetsGameState game = Play(MissionType.collectStamps);
            Assert.Equal(MissionFlowState.intro, game.missionController.GetCurrentMissionState());
            // The assertion follows the tap with no wait, so a single tap must switch to gameplay
            // at once.
            player.Execute("tap 640 360");
            Assert.Equal(MissionFlowState.gameplay, game.missionController.GetCurrentMissionState());
            Assert.Equal(AirplaneState.flyingNormal, game.playerController.currentState);
        }

        [Fact]
        public void DoubleTapBoosts()
        {
            WriteLevel();
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            player.Execute("wait 1");
            // The game compares a game's first press with the origin, so the first double tap takes a third tap.
            player.Execute("tap 640 360");
            player.Execute("tap 640 360");
            player.Execute("tap 640 360");
            player.Execute("wait 0.5");
            // Within half a second of the taps, one boost is counted, the boost motion is still
            // running and the camera's percentage has risen above 0.
            Assert.Equal(1, GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.boostsUsed);
            Assert.True(game.playerController.motionHandler.CheckBoostMotionBusy());
            Assert.True(game.cameraController.GetPercentage() > 0);
        }

        [Fact]
        public void SwipesSteerOneLaneAndTwoUpRollThePlane()
        {
            WriteLevel();
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            player.Execute("wait 1");
            // The steering target's x is read before the swipe, so the expected value after the
            // swipe is exactly one unit size to the right.
            float x = game.playerController.motionHandler.airplaneMoveToTarget.x;
            player.Execute("swipe 400 360 800 360");
            player.Execute("wait 1");
            Assert.Equal(x + GlobalGameplaySettings.Values.World.UnitSize, game.playerController.motionHandler.airplaneMoveToTarget.x);

            // Two quick steps up roll the plane.
            player.Execute("swipe 640 300 640 500");
            player.Execute("swipe 640 300 640 500");
            // The roll is busy straight after the second swipe and has ended a second later.
            Assert.True(game.playerController.motionHandler.CheckBarrelRollBusy());
            player.Execute("wait 1");
            Assert.False(game.playerController.motionHandler.CheckBarrelRollBusy());
        }

        [Fact]
        public void PauseStopsTheFlightAndContinueResumesAfterTheCountdown()
        {
            WriteLevel();
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            player.Execute("wait 1");
            player.Execute("click r_PauseButton");
            Assert.True(game.IsGameplayPaused);
            float z = game.playerController.playerTransform.position.z;
            player.Execute("wait 2");
            // While paused, the plane's z must not change at all over two seconds.
            Assert.Equal(z, game.playerController.playerTransform.position.z);
            Assert.Contains("r_ContinueButton", player.Execute("screen"));

            player.Execute("click r_ContinueButton");
            player.Execute("wait 1.5");
            // Continue starts a countdown that shows "2" after 1.5 seconds. After 3 more seconds
            // the game is running again.
            Assert.Contains("r_CountdownTextFront \"2\"", player.Execute("screen"));
            player.Execute("wait 3");
            Assert.False(game.IsGameplayPaused);
            Assert.True(game.playerController.playerTransform.position.z > z);
        }

        [Fact]
        public void BackButtonPausesAndResumesTheFlight()
        {
            WriteLevel();
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            // Escape toggles the pause: the first press pauses, and the second resumes after the
            // countdown covered by "wait 4".
            player.Execute("key Escape");
            Assert.True(game.IsGameplayPaused);
            Assert.Contains("r_ContinueButton", player.Execute("screen"));
            player.Execute("wait 1");
            player.Execute("key Escape");
            player.Execute("wait 4");
            Assert.False(game.IsGameplayPaused);
            Assert.DoesNotContain("r_ContinueButton", player.Execute("screen"));
        }

        [Fact]
        public void StampPickedUpCountsOnTheHud()
        {
            WriteLevel(Pickup("stampBlue", 20));
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            player.Execute("wait 4");
            // In the stamps mission one stamp raises both the stamp count and the mission score to
            // 1.
            Assert.Equal(1, GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.stampsCollected);
            Assert.Equal(1, GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.missionCurrentScore);
            Assert.Contains("r_StampScoreLabel \"1\"", player.Execute("screen"));
        }

        [Fact]
        public void CrashWithWingsIsRevivedAndFliesOn()
        {
            // Five wings at z 10, 12, 14, 16 and 18 are collected before the wall at z 25.
            WriteLevel(Pickup("wing", 10), Pickup("wing", 12), Pickup("wing", 14), Pickup("wing", 16), Pickup("wing", 18), Box("Wall", "Default", false, 0, 1, 25));
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            player.Execute("wait 4");
            // The crash takes the only life. Accepting the revive restores one life and leaves the
            // wing count at 0.
            Assert.Equal(0, GameplayAccesPoint.Instance.gameSessionDataController.playerLivesHandler.Lives);
            player.Execute("click r_BtnAccept");
            Assert.Equal(1, GameplayAccesPoint.Instance.gameSessionDataController.playerLivesHandler.Lives);
            Assert.Equal(0, GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.wingsCollected);
            player.Execute("wait 4");
            Assert.False(game.IsGameplayPaused);
            Assert.Equal(AirplaneState.flyingNormal, game.playerController.currentState);
            float z = game.playerController.playerTransform.position.z;
            player.Execute("wait 1");
            Assert.True(game.playerController.playerTransform.position.z > z);
        }

        [Fact]
        public void SurvivalTimerPickupAddsTimeAndTimeUpEndsTheGame()
        {
            WriteLevel(Pickup("missionTimer", 20));
            JetsGameState game = Play(MissionType.survival);
            WaitForGameplay(game);
            player.Execute("wait 4");
            // Picking up the timer at z 20 shows "+5" on the HUD's time label.
            Assert.Equal("+5", game.guiState.hud.timeAddedLabel.text);
            Assert.Contains("r_TimerLabel \"00:", player.Execute("screen"));
            Assert.True(GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.missionCurrentScore > 20);
            // Waits a second at a time, for up to 40 seconds, until the time-up screen offers
            // Decline.
            for (int i = 0; i < 40 && !player.Execute("screen").Contains("r_BtnDecline"); i++)
            {
                player.Execute("wait 1");
            }
            // Global game time must exceed 30 seconds by then, which includes the 5 seconds the
            // pickup added.
            Assert.True(GameSpeedController.globalGameTime > 30);
            player.Execute("click r_BtnDecline");
            player.Execute("wait 2");
            Assert.Contains("r_BtnMainMenu", player.Execute("screen"));
        }

        // The sound that the chunk's listener named Bell plays, while it lasts.
        static AudioSource BellSound()
        {
            // Scans every AudioSource on each call and returns the first one whose parent is named
            // Bell, or null if there is none.
            foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            {
                if (source.transform.parent != null && source.transform.parent.name == "Bell")
                {
                    return source;
                }
            }
            return null;
        }

        [Fact]
        public void FlyingThroughAChunksEventTriggerPlaysItsListenersSound()
        {
            // The trigger sits 10 into Street01 and dispatches the key "Bell". The Bell listener
            // answers that key with the BellRing audio.
            streetContent = ", " + Box("BellTrigger", "Default", true, 0, 1, 10, ", {\"type\": \"WorldTriggerDispatcher\", \"fields\": {\"EventKey\": \"Bell\"}}")
                + ", {\"name\": \"Bell\", \"components\": [{\"type\": \"AudioEventListener\", \"fields\": {\"EventKeys\": [\"Bell\"], \"AudioData\": {\"name\": \"BellRing\", \"volume\": 1, \"pitch\": 1}}}]}";
            WriteLevel();
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            // No bell sound exists before the plane reaches the trigger.
            Assert.Null(BellSound());
            // Steps up to 300 frames until the sound source appears.
            for (int i = 0; i < 300 && BellSound() == null; i++)
            {
                player.RunFrames(1);
            }
            AudioSource bell = BellSound();
            Assert.NotNull(bell);
            // Only the end of the clip's name is compared.
            Assert.EndsWith("BellRing", bell.clip.name);
            // The plane's z when the sound first appears must lie between 49 and 52.
            Assert.InRange(game.playerController.playerTransform.position.z, 49f, 52f);
        }

        [Fact]
        public void ChallengersGhostIsReplayed()
        {
            WriteLevel();
            // The opponent's session scores 7 and carries the ghost track that is replayed.
            GameSessionData opponent = new GameSessionData { missionType = MissionType.collectStamps, missionCurrentScore = 7, ghostData = "p;0;1;0;1;0;0;0;0;1\np;1;1;4;1;10;0;0;0;1\n" };
            JetsGameState game = Play(MissionType.collectStamps, PowerUpTypes.None, opponent);
            WaitForGameplay(game);
            player.RunFrames(15);
            // After 15 frames, the object tagged "Ghost" must lie within x 1..3 and z 2.5..7.5.
            Vector3 ghost = GameObject.FindGameObjectWithTag("Ghost").transform.position;
            Assert.InRange(ghost.x, 1f, 3f);
            Assert.InRange(ghost.z, 2.5f, 7.5f);
            // The opponent's score of 7 shows in the HUD's player-two label.
            Assert.Contains("r_P2MissionScoreLabel \"7\"", player.Execute("screen"));
        }

        [Fact]
        public void CrashWithoutWingsEndsInGameOverAndTheSessionIsSaved()
        {
            WriteLevel(Box("Wall", "Default", false, 0, 1, 25));
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            player.Execute("wait 4");
            // The crash without wings pauses the game and offers Decline.
            Assert.True(game.IsGameplayPaused);
            Assert.Contains("r_BtnDecline", player.Execute("screen"));
            player.Execute("click r_BtnDecline");
            player.Execute("wait 3");
            string screen = player.Execute("screen");
            Assert.Contains("r_BtnMainMenu", screen);
            string saved = File.ReadAllText(Path.Combine(run.Dir, "backend", "backend.json"));
            // The session is read from the backend's saved JSON: the first user must have exactly
            // one session, with a nonzero GhostId.
            var sessions = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.Linq.JObject.Parse(saved)["Users"][0]["Sessions"];
            Assert.Single(sessions);
            Assert.NotEqual(0, (int)sessions[0]["GhostId"]);
        }

        [Fact]
        public void GameOverWhoseSaveTheServerRefusesStillOffersItsButtons()
        {
            WriteLevel(Box("Wall", "Default", false, 0, 1, 25));
            JetsGameState game = Play(MissionType.collectStamps);
            WaitForGameplay(game);
            // The server starts again without its data, so it no longer knows the guest.
            run.Server.Dispose();
            Directory.Delete(Path.Combine(run.Dir, "backend"), true);
            run.StartServer();
            // The crash and the session save happen only after the restarted server has lost its
            // data.
            player.Execute("wait 4");
            player.Execute("click r_BtnDecline");
            player.Execute("wait 5");
            // Execute is expected to return an empty string for the main menu click even though
            // the save was refused.
            Assert.Equal("", player.Execute("click r_BtnMainMenu"));
        }
    
        // The whole path from the start: guest, main menu, game set-up, Play, the game, pause, back to the main menu.
        [Fact]
        public void FirstLevelGainedAtGameOverFillsTheBarAndUnlocksTheNextMission()
        {
            // A hundred stamps in a row give the stamps mission its first level (100 XP), then the wall ends the flight.
            string[] level = new string[101];
            // The stamps lie one unit apart, at z 10 through 109.
            for (int i = 0; i < 100; i++)
            {
                level[i] = Pickup("stampBlue", 10 + i);
            }
            // The wall at z 120 comes after the last stamp, so every stamp is collected before the
            // crash.
            level[100] = Box("Wall", "Default", false, 0, 1, 120);
            WriteLevel(level);
            JetsGameState game = PlayFromGameSetup();
            WaitForGameplay(game);
            // Waits up to 30 seconds for the crash screen's Decline.
            for (int i = 0; i < 30 && !player.Execute("screen").Contains("r_BtnDecline"); i++)
            {
                player.Execute("wait 1");
            }
            player.Execute("click r_BtnDecline");
            string screen = "";
            // Then polls the screen once a second, for up to 20 seconds, until the unlock overlay
            // appears.
            for (int i = 0; i < 20 && !screen.Contains("UnlockOverlayGuiState"); i++)
            {
                player.Execute("wait 1");
                screen = player.Execute("screen");
            }
            Assert.Contains("r_UIRoot/UnlockOverlayGuiState/r_TxtTitle \"New mission unlocked!\"", screen);
            Assert.Contains("r_UIRoot/UnlockOverlayGuiState/r_TxtSubtitle \"Pigeon chase\"", screen);
            Assert.Contains("r_ExperienceBar/r_TxtLowLevel \"1\"", screen);
        }

        [Fact]
        public void PlayAgainAfterGameOverOpensTheGameSetupWithTheSameCityAndMission()
        {
            WriteLevel(Box("Wall", "Default", false, 0, 1, 25));
            JetsGameState game = PlayFromGameSetup();
            WaitForGameplay(game);
            player.Execute("wait 4");
            player.Execute("click r_BtnDecline");
            player.Execute("wait 5");
            // Execute is expected to return an empty string when it clicks Play Again.
            Assert.Equal("", player.Execute("click r_BtnPlayAgain"));
            player.Execute("wait 6");

            // The city and the mission are picked again as they were; the power-up, used up, is chosen anew.
            string screen = player.Execute("screen");
            Assert.Contains("r_SelectionStackElement_2/r_TxtChoice \"Amsterdam\"", screen);
            Assert.Contains("r_SelectionStackElement_3/r_TxtChoice \"Stamp collector\"", screen);
            // The carousel offers None, because the power-up choice starts over.
            Assert.Contains("r_CarouselContainer/None [Button]", screen);
            // The menu choices still hold the stamps mission after the game.
            Assert.Equal(MissionType.collectStamps, UnityEngine.Object.FindObjectOfType<UserDataManager>().menuChoices.missionType);
        }

        [Fact]
        public void PausedGameLeftForTheMainMenu()
        {
            WriteLevel();
            JetsGameState game = PlayFromGameSetup();
            WaitForGameplay(game);
            player.Execute("click r_PauseButton");
            player.Execute("click r_MainMenuButton");
            player.Execute("wait 1");
            // Leaving the game asks for a confirmation, which r_Btn_Accept gives.
            player.Execute("click r_Btn_Accept");
            player.Execute("wait 6");
            Assert.Contains("r_UIRoot/MainMenuState", player.Execute("screen"));
            // After returning to the main menu the game state is gone, and the output must contain
            // no exception.
            Assert.Null(GameplayAccesPoint.Instance.jetsGameState);
            Assert.True(!run.Output.ToString().Contains("[Exception]"), run.Output.ToString());
        }
    }
}
