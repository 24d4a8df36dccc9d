/*
 * Tests the game's persistence in two ways. A ghost saved through SavegameManager is still there
 * after a restart of the player on the same data folder, and it is gone after deletion. A
 * PersistNode graph goes through PersistableDataEncoder, XML serialization and
 * PersistedDataDecoder. The test checks that values, shared references, a cycle, a shared list and
 * nulls come back intact. It also checks that the encode and decode hooks fire in order on each
 * side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using JalteVex.Garvavik;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    /// <summary>
    /// Only the [Savable] fields are encoded. calls is not one of them, so a decoded node records
    /// only its own decode hooks.
    /// </summary>
    public class PersistNode : IPersistEncodeNotifyable, IPersistDecodeNotifyable, IPersistCompleteNotifyable
    {
        [Savable] public string name;
        [Savable] public int count;
        [Savable] public float ratio;
        [Savable] public bool flag;
        [Savable] public PersistNode first;
        [Savable] public PersistNode second;
        [Savable] public PersistNode owner;
        [Savable] public List<PersistNode> children;
        [Savable] public List<int> numbers;
        [Savable] public string[] tags;
        public List<string> calls = new List<string>();

        public void PreDataGet() { calls.Add("PreDataGet"); }
        public void PostDataGet() { calls.Add("PostDataGet"); }
        public void EncodeComplete() { calls.Add("EncodeComplete"); }
        /// <summary>
        /// Creates the list if it is null, so the hook also works on an instance whose field
        /// initializer did not run.
        /// </summary>
        public void PreDataSet() { (calls = calls ?? new List<string>()).Add("PreDataSet"); }
        public void PostDataSet() { calls.Add("PostDataSet"); }
        public void DecodeComplete() { calls.Add("DecodeComplete"); }
    }

    public class PersistenceTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-persist-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The round-trip test never creates the folder, so it may not exist.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        // A run of the game from its start, offline: the managers' prefab brings the SavegameManager.
        SavegameManager StartGame(Player player)
        {
            player.Start();
            return GameplayAccesPoint.Instance.saveManager;
        }

        [Fact]
        public void GhostSavedThroughSavegameManagerLoadsBackAfterARestart()
        {
            // The same empty type list is passed to both save and load.
            Type[] includedTypes = new Type[0];
            using (Player player = new Player(new PlayerOptions { DataPath = dir, Output = new StringWriter() }))
            {
                StartGame(player).SaveGhostData(new GhostSaveData { ghostData = "0,1.5,2;1,1.75,2.5" }, includedTypes);
                // quit ends the first launch before the second player opens the same data folder.
                player.Execute("quit");
            }
            using (Player player = new Player(new PlayerOptions { DataPath = dir, Output = new StringWriter() }))
            {
                SavegameManager manager = StartGame(player);
                Assert.Equal("0,1.5,2;1,1.75,2.5", manager.LoadGhostData(includedTypes).ghostData);
                manager.DeleteGhostData();
                // After DeleteGhostData, loading returns null rather than an empty ghost.
                Assert.Null(manager.LoadGhostData(includedTypes));
            }
        }

        // The decoder finds types by their full name, as in the game's single script assembly;
        // the test's own types live in this assembly, so the name is resolved here.
        static Assembly ResolveTestType(object sender, ResolveEventArgs args)
        {
            // Returns this assembly only when it defines the requested name; otherwise it returns
            // null and leaves resolution to others.
            return typeof(PersistNode).Assembly.GetType(args.Name) != null ? typeof(PersistNode).Assembly : null;
        }

        static PersistNode RoundTrip(PersistNode root)
        {
            PersistDataPackage package = PersistableDataEncoder.EncodeDataPackage(root);
            string xml = SerializeAndEncryptHelper.SerializeXML(package);
            // The handler is attached only for the decode and removed in finally, even if decoding
            // throws, so it does not stay on the AppDomain for other tests.
            AppDomain.CurrentDomain.TypeResolve += ResolveTestType;
            try
            {
                return (PersistNode)PersistedDataDecoder.DecodeDataPackage(SerializeAndEncryptHelper.DeserializeXML<PersistDataPackage>(xml));
            }
            finally
            {
                AppDomain.CurrentDomain.TypeResolve -= ResolveTestType;
            }
        }

        [Fact]
        public void GraphWithSharedReferenceListAndCycleDecodesEqual()
        {
            // The backslash, the quotes, a comma inside a tag, an empty string and a null element
            // test the escaping and the handling of null.
            PersistNode root = new PersistNode { name = "root, with \\ and \"quotes\"", count = 42, ratio = 0.5f, flag = true, tags = new[] { "a,b", "", null } };
            PersistNode shared = new PersistNode { name = "shared", count = 7, owner = root };
            PersistNode child = new PersistNode { name = "", first = shared };
            root.first = shared;
            root.second = shared;
            // The list holds a reference to the same node as first and second, plus a null slot.
            root.children = new List<PersistNode> { child, shared, null };
            root.numbers = new List<int> { 3, 1, 2 };
            PersistNode leaf = new PersistNode { name = "leaf" };
            child.children = new List<PersistNode> { leaf };
            shared.children = child.children;

            PersistNode decoded = RoundTrip(root);

            Assert.Equal(new[] { "PreDataGet", "PostDataGet", "EncodeComplete" }, root.calls.ToArray());
            Assert.Equal("root, with \\ and \"quotes\"", decoded.name);
            Assert.Equal(42, decoded.count);
            Assert.Equal(0.5f, decoded.ratio);
            Assert.True(decoded.flag);
            Assert.Equal(new[] { "a,b", "", null }, decoded.tags);
            Assert.Equal(new List<int> { 3, 1, 2 }, decoded.numbers);
            Assert.Equal("shared", decoded.first.name);
            Assert.Same(decoded.first, decoded.second);
            Assert.Same(decoded.first, decoded.children[1]);
            Assert.Same(decoded.first, decoded.children[0].first);
            Assert.Same(decoded, decoded.first.owner);
            Assert.Equal("", decoded.children[0].name);
            Assert.Null(decoded.children[2]);
            // Only shared points back to root, making a cycle root→shared→root; root's own owner
            // stays null.
            Assert.Null(decoded.owner);
            Assert.Equal("leaf", decoded.first.children[0].name);
            Assert.Same(decoded.first.children, decoded.children[0].children);
            Assert.Equal(new[] { "PreDataSet", "PostDataSet", "DecodeComplete" }, decoded.calls.ToArray());
        }
    }
}
