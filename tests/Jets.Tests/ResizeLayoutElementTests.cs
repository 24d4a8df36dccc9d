/*
 * Builds a friend-list row by hand inside a running player. It checks that ResizeLayoutElement
 * animates the row's LayoutElement.preferredHeight from 100 to 200 and back as the player's clock
 * advances.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityPlayer;
using Xunit;

namespace Jets.Tests
{
    // A friend's row in the friend list grows and shrinks by a tween over the frames.
    public class ResizeLayoutElementTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a fresh temp folder named with a 32-digit hex GUID, so each
        /// player's data starts empty.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "jets-resize-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The folder is deleted only if it exists, so Dispose does not throw when nothing was
            // written.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RowExpandsOverItsAnimationThenTheNextToggleCollapsesIt()
        {
            using (Player player = new Player(new PlayerOptions { DataPath = dir, Output = new StringWriter() }))
            {
                player.Start();
                player.Execute("wait 1");
                GameObject list = new GameObject("List", typeof(RectTransform));
                new GameObject("Content", typeof(RectTransform)).transform.SetParent(list.transform);
                GameObject row = new GameObject("Row", typeof(RectTransform), typeof(LayoutElement));
                row.transform.SetParent(list.transform.GetChild(0));
                // 100 is the height the row starts at, and it must return to that height after
                // collapsing.
                row.GetComponent<LayoutElement>().preferredHeight = 100f;
                ResizeLayoutElement resize = row.AddComponent<ResizeLayoutElement>();

                resize.Toggle(true, false, true);
                player.Execute("wait 0.25");
                float halfway = row.GetComponent<LayoutElement>().preferredHeight;
                // At 0.25 s the height must lie strictly between the two ends, so the change is
                // spread over frames rather than made in one jump. By 0.55 s it has reached 200.
                Assert.InRange(halfway, 101f, 199f);
                player.Execute("wait 0.3");
                Assert.Equal(200f, row.GetComponent<LayoutElement>().preferredHeight);

                resize.Toggle();
                player.Execute("wait 0.6");
                Assert.Equal(100f, row.GetComponent<LayoutElement>().preferredHeight);
            }
        }
    }
}
