/*
 * Opens the destiny window (2101) for a player placed at a given node and checks how the chapter
 * view draws that node. The checks cover which of the five node sprites are lit, where the
 * selection marker and its effect sit, and when each node's tip shows. Open writes a minimal
 * player file and waits for the player's DestinyId to arrive. It also spreads the prefab's nodes
 * apart before the window opens.
 */
using System.IO;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Message.ModelLocator;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DestinyTests : GameTest
    {
        // Starts the game for a player at that node and opens the window as the Player does.
        private Transform Open(int destiny, string chapter = "Destiny_Temple1")
        {
            string player = Path.Combine(Temp, "player.txt");
            File.WriteAllText(player, "level=30\ndestiny=" + destiny + "\n");
            // A value left over from an earlier test could already equal destiny and end the wait
            // at once, so it is reset first.
            PlayerModelLocator.Singleton.DestinyId = -1;
            StartGame(RepoPath("stubs/ResServer"), player);
            RunUntil(() => PlayerModelLocator.Singleton.DestinyId == destiny);
            // Lays the nodes out as the art would, so positions tell them apart.
            GameObject prefab = Resources.Load<GameObject>("Destiny/" + chapter);
            // Spacing the nodes 100 apart on x gives each one a distinct position, so the marker's
            // position identifies a single node.
            for (int i = 0; i < 5; i++)
                prefab.transform.Find("BollItem" + i).localPosition = new Vector3(100 * i, 0, 0);
            WindowManager.ToggleView(2101);
            return GameObject.Find("UIRoot").transform.Find("Window_Destiny/" + chapter);
        }

        /// <summary>
        /// In these cases 103 lights nodes 0 to 2 and marks node 3. 105 lights all five and hides
        /// the marker. 0 lights none and marks node 0.
        /// </summary>
        [Theory]
        [InlineData(103, "Destiny_Temple1", 3, 3)]
        [InlineData(105, "Destiny_Temple1", 5, -1)]
        [InlineData(0, "Destiny_Temple1", 0, 0)]
        [InlineData(202, "Destiny_Temple2", 2, 2)]
        public void ShowsTheChapterOfTheCurrentNode(int destiny, string chapter, int lit, int marked)
        {
            Transform view = Open(destiny, chapter);
            // These are the star sprite suffixes expected for each node of each chapter.
            string[] stars = chapter == "Destiny_Temple1" ? new[] { "1", "2", "1", "3", "4" } : new[] { "2", "1", "3", "2", "4" };
            for (int i = 0; i < 5; i++)
            {
                UISprite boll = view.Find("BollItem" + i + "/Sprite_Boll").GetComponent<UISprite>();
                Assert.Equal("destiny_star" + stars[i], boll.spriteName);
                // Nodes below lit are white and the rest are grey.
                Assert.Equal(i < lit ? Color.white : Color.gray, boll.color);
            }
            Transform marker = view.Find("Sprite_Select");
            Assert.Equal(marked >= 0, marker.gameObject.activeSelf);
            Transform effect = view.Find("UIEffect");
            Assert.Equal("eff_521_tianming", effect.GetChild(0).name);
            if (marked >= 0)
            {
                Assert.Equal(new Vector3(100 * marked, 0, 0), marker.position);
                // The effect sits on the marker.
                Assert.Equal(marker.position, effect.position);
            }
        }

        [Fact]
        public void TipsShowOnChapterEndAndOnTapForFourSeconds()
        {
            Transform view = Open(103);
            // At node 103, only the chapter's last node shows its tip when the window opens.
            for (int i = 0; i < 5; i++)
                Assert.Equal(i == 4, view.Find("BollItem" + i + "/Destiny_Tip").gameObject.activeSelf);

            Transform tip = view.Find("BollItem1/Destiny_Tip");
            Assert.True(UICamera.Tap(view.Find("BollItem1").gameObject));
            Assert.True(tip.gameObject.activeSelf);
            Assert.Equal("Defence +20", tip.Find("Label_ActiveAtrr").GetComponent<UILabel>().text);
            // A tapped tip starts at zero scale and reaches full scale by 3 s. It is still shown
            // at 3.9 s and gone by 4.1 s.
            Assert.Equal(Vector3.zero, tip.localScale);
            Engine.Run(3);
            Assert.Equal(Vector3.one, tip.localScale);
            Engine.Run(0.9f);
            Assert.True(tip.gameObject.activeSelf);
            Engine.Run(0.2f);
            Assert.False(tip.gameObject.activeSelf);

            // Tapping again restarts the timer. With taps at 0 s and 3 s, the tip is still up at 5
            // s and gone at 8 s.
            Assert.True(UICamera.Tap(view.Find("BollItem1").gameObject));
            Engine.Run(3);
            Assert.True(UICamera.Tap(view.Find("BollItem1").gameObject));
            Engine.Run(2);
            Assert.True(tip.gameObject.activeSelf);
            Engine.Run(3);
            Assert.False(tip.gameObject.activeSelf);

            WindowManager.ToggleView(2101);
            // With IsLight set, reopening leaves the chapter-end tip hidden. The finally block
            // restores the singleton so later tests start with false.
            DestinyManager.Singleton.IsLight = true;
            try
            {
                WindowManager.ToggleView(2101);
                Assert.False(GameObject.Find("UIRoot").transform.Find("Window_Destiny/Destiny_Temple1/BollItem4/Destiny_Tip").gameObject.activeSelf);
            }
            finally
            {
                DestinyManager.Singleton.IsLight = false;
            }
        }
    }
}
