/*
 * Runs game components inside a Player whose data and Resources folders are private to each test.
 * The prefab JSON written by WriteResource creates the JetsAssetPreloader. One test shows progress
 * over the frames; the other has no paths and never completes. Friend invites are added, and a
 * second launch on the same data folder still finds them.
 */
using System;
using System.IO;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    // Game code run by the player on the engine stand-in.
    public class PlayerTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-player-" + Guid.NewGuid().ToString("N"));
        readonly StringWriter output = new StringWriter();

        Player Start()
        {
            var player = new Player(new PlayerOptions { DataPath = Path.Combine(dir, "data"), ResourcesPath = Path.Combine(dir, "Resources"), Output = output });
            player.Start();
            return player;
        }

        void WriteResource(string path, string text)
        {
            // Intermediate folders are created, so nested paths such as Data/a.txt can be written
            // directly.
            string file = Path.Combine(dir, "Resources", path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void PreloaderFromItsPrefabLoadsEachPathOverTheFramesThenCompletes()
        {
            WriteResource("Data/a.txt", "a");
            WriteResource("Data/b.xml", "<b/>");
            // The paths leave out the file extension, and the second uses a backslash after JSON
            // unescaping, so both separators are exercised.
            WriteResource("Preloader.prefab", "{\"name\": \"Preloader\", \"components\": [{\"type\": \"JetsAssetPreloader\", \"fields\": {\"ScannedResourcePaths\": [\"Data/a\", \"Data\\\\b\"]}}]}");
            using (Player player = Start())
            {
                var preloader = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Preloader"))).GetComponent<JetsAssetPreloader>();
                player.RunFrames(1);
                // After one frame, one of the two paths is loaded: 1 of 2 gives 0.5.
                Assert.Equal(0.5f, preloader.progress);
                Assert.False(preloader.isComplete);
                player.Execute("wait 0.1");
                Assert.Equal(1f, preloader.progress);
                Assert.True(preloader.isComplete);
            }
        }

        [Fact]
        public void PreloaderWithoutPathsLogsAndNeverCompletes()
        {
            WriteResource("Preloader.prefab", "{\"name\": \"Preloader\", \"components\": [{\"type\": \"JetsAssetPreloader\"}]}");
            using (Player player = Start())
            {
                var preloader = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Preloader"))).GetComponent<JetsAssetPreloader>();
                // A full second passes, yet the preloader without paths is still not complete.
                player.Execute("wait 1");
                Assert.False(preloader.isComplete);
                Assert.Contains("[Error] JetsAssetPreloader error: No paths found to preload!", output.ToString());
            }
        }

        [Fact]
        public void PendingFriendInvitesSurviveARestart()
        {
            using (Player player = Start())
            {
                new FriendInviteController().AddFriendToList("fb-1");
                // quit lets the invite list be saved before the next launch reads it.
                player.Execute("quit");
            }
            using (Player player = Start())
            {
                Assert.True(new FriendInviteController().HasPendingInvite("fb-1"));
                // Only the invited ID counts as pending.
                Assert.False(new FriendInviteController().HasPendingInvite("fb-2"));
            }
        }
    }
}
