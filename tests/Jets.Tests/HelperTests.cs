/*
 * Tests that look up UI components by name, store gameplay settings through PlayerPrefs and load
 * localized text dictionaries, each inside a started Player whose data and resources live in a
 * fresh temporary directory. Start builds that Player with its output written to a StringWriter,
 * each test disposes it through a using block, and Dispose removes the directory afterwards. The
 * settings test starts two Players one after the other, so the stored value has to survive a
 * restart.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    // The game's lookups by name, its stored settings and its dictionary, on the engine stand-in.
    public class HelperTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so the Guid gives each test its own
        /// directory.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-helpers-" + Guid.NewGuid().ToString("N"));

        Player Start()
        {
            var player = new Player(new PlayerOptions { DataPath = dir, ResourcesPath = dir, Output = new StringWriter() });
            player.Start();
            return player;
        }

        public void Dispose()
        {
            // The recursive delete also removes files the Player or a test wrote inside the
            // directory.
            Directory.Delete(dir, true);
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        [Fact]
        public void ChildIsFoundByNameUnderInactiveParentsDepthFirst()
        {
            using (Start())
            {
                var root = new GameObject("r_Root");
                var hidden = Child(root, "r_Hidden");
                hidden.SetActive(false);
                // This label sits two levels deep under a deactivated parent in the first subtree,
                // so finding it shows that inactive parents are searched too.
                Child(Child(hidden, "r_Row"), "r_Label").AddComponent<Text>().text = "deep, first subtree";
                Child(root, "r_Label").AddComponent<Text>().text = "shallow, second subtree";

                // The deeper label wins over the shallow one because the first subtree is searched
                // fully before the second.
                Assert.Equal("deep, first subtree", UGuiHelper.GetComponentInChild<Text>(root, "r_Label").text);
                // The root itself is not matched, only its descendants.
                Assert.Null(UGuiHelper.GetComponentInChild<Text>(root, "r_Root"));
                Assert.Null(UGuiHelper.GetComponentInChild<Text>(root, "r_Missing"));
            }
        }

        [Fact]
        public void SettingsAreStoredEncryptedAndReadBackAfterARestart()
        {
            string xml;
            using (Player player = Start())
            {
                GlobalGameplaySettings.Values = new GlobalGameplaySettings();
                GlobalGameplaySettings.Values.IAP.SmallWingsPackAmount = 123;
                xml = GlobalGameplaySettings.GetXML();
                GlobalGameplaySettings.StoreToDisk(xml);
                // The stored value does not contain the field name as plain text, so the raw XML
                // is not what ends up in PlayerPrefs.
                Assert.DoesNotContain("SmallWingsPackAmount", PlayerPrefs.GetString("GlobalGameplaySettings"));
                player.Execute("quit");
            }
            using (Start())
            {
                GlobalGameplaySettings.Values = new GlobalGameplaySettings();
                string stored = GlobalGameplaySettings.LoadFromDisk();
                Assert.Equal(xml, stored);
                GlobalGameplaySettings.SetXML(stored);
                Assert.Equal(123, GlobalGameplaySettings.Values.IAP.SmallWingsPackAmount);

                // A value that StoreToDisk did not produce makes LoadFromDisk return null.
                PlayerPrefs.SetString("GlobalGameplaySettings", "not what StoreToDisk wrote");
                Assert.Null(GlobalGameplaySettings.LoadFromDisk());
                // Malformed XML throws, and the next assertion shows that Values keeps its earlier
                // contents.
                Assert.Throws<InvalidOperationException>(() => GlobalGameplaySettings.SetXML("<GlobalGameplaySettings>"));
                Assert.Equal(123, GlobalGameplaySettings.Values.IAP.SmallWingsPackAmount);
                // Values is static, so it is reset here to keep 123 from reaching later tests.
                GlobalGameplaySettings.Values = new GlobalGameplaySettings();
            }
        }

        [Fact]
        public void DictionaryXmlIsReadIntoStringDataDictionaryWithPlatformTexts()
        {
            // The file goes under Data in dir, which serves as the resources path given in Start.
            string file = Path.Combine(dir, "Data", "English.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<StringDataDictionary><StringData><Name>English</Name><Children>"
                + "<StringData><Key>Hello</Key><Text>Hello, pilot</Text></StringData>"
                + "<StringData><Name>Menu</Name><Children><StringData><Key>Play</Key><Text>Play</Text><Android>Tap to play</Android></StringData></Children></StringData>"
                + "</Children></StringData></StringDataDictionary>");
            using (Start())
            {
                StringDataDictionary dictionary = DictionaryHelper.LoadFromResources(SystemLanguage.English, RuntimePlatform.Android);
                Assert.Equal("Hello, pilot", DictionaryHelper.GetText(dictionary, "Hello"));
                // The nested Name "Menu" makes the key "Menu.Play", and on Android its Android
                // text replaces Text.
                Assert.Equal("Tap to play", DictionaryHelper.GetText(dictionary, "Menu.Play"));
                // With false as the third argument, a missing key gives an empty string.
                Assert.Equal(string.Empty, DictionaryHelper.GetText(dictionary, "Missing", false));
            }
        }

        [Fact]
        public void SpreadsheetRowsAreReadAsKeyAndLanguageColumn()
        {
            using (Start())
            {
                StringDataDictionary dictionary = DictionaryHelper.ParseGoogleSpreadsheetData(Newtonsoft.Json.Linq.JArray.Parse("[[\"\", \"English\"], [\"Hello\", \"Hello, pilot\"], [\"Play\", \"Play\"]]"));
                // Three rows give two entries because the first row is a header naming the
                // language column.
                Assert.Equal(2, dictionary.StringData.Children.Count);
                Assert.Equal("Hello, pilot", DictionaryHelper.GetText(dictionary, "Hello"));
            }
        }
    }
}
