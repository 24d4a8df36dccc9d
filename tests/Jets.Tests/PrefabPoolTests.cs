/*
 * Fetches world objects from a PrefabPool component and sends them back with
 * PrefabPool.ReturnToPool. Each test writes an empty Crate prefab into a private Resources folder.
 * An object that came from the pool comes back inactive and parented under the pool, with extra
 * components removed, and the next Fetch hands out that same instance. An object that never came
 * from a pool is destroyed instead.
 */
using System;
using System.IO;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    // World objects come from a PrefabPool and go back to it through their resettable pool component.
    public class PrefabPoolTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-pool-" + Guid.NewGuid().ToString("N"));

        Player Start()
        {
            string file = Path.Combine(dir, "Resources", "Prefabs", "Crate.prefab");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{\"name\": \"Crate\", \"components\": []}");
            var player = new Player(new PlayerOptions { DataPath = Path.Combine(dir, "data"), ResourcesPath = Path.Combine(dir, "Resources"), Output = new StringWriter() });
            player.Start();
            return player;
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ReturnedObjectIsStoredStrippedAndFetchedAgain()
        {
            using (Player player = Start())
            {
                PrefabPool pool = new GameObject("Pool").AddComponent<PrefabPool>();
                GameObject crate = pool.Fetch("Crate");
                BasicResettablePoolComponent poolComponent = crate.GetComponent<BasicResettablePoolComponent>();
                int stored = 0;
                poolComponent.Stored = component => stored++;
                // Added after the fetch, so the return is expected to remove it while keeping the
                // pool component.
                crate.AddComponent<ChunkLODGroup>();

                PrefabPool.ReturnToPool(crate);
                // The return completes within this frame.
                player.RunFrames(1);

                Assert.Equal(1, stored);
                Assert.False(crate.activeSelf);
                Assert.Same(pool.transform, crate.transform.parent);
                Assert.Equal(1, pool.GetStoredPrefabCountByKey("Crate"));
                Assert.Null(crate.GetComponent<ChunkLODGroup>());
                Assert.NotNull(crate.GetComponent<BasicResettablePoolComponent>());

                // The stored instance is reused, not a new copy, and the stored count drops back
                // to 0.
                Assert.Same(crate, pool.Fetch("Crate"));
                Assert.True(crate.activeSelf);
                Assert.Equal(0, pool.GetStoredPrefabCountByKey("Crate"));
            }
        }

        [Fact]
        public void ObjectFromNoPoolIsDestroyedOnReturn()
        {
            using (Player player = Start())
            {
                GameObject loose = new GameObject("Loose");
                loose.AddComponent<BasicResettablePoolComponent>();

                PrefabPool.ReturnToPool(loose);
                player.RunFrames(1);

                // Unity's overloaded == reports a destroyed object as null, while Assert.Null
                // would check only the reference.
                Assert.True(loose == null);
            }
        }
    }
}
