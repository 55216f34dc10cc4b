/*
 * Opens the plunder window (5501) for a player with given fragment counts and checks several parts
 * of it: the treasure list, the compose panel, the combine sequence, the shield countdown, and the
 * buttons that hand off to other windows. Open turns a space-separated spec into player-file
 * lines, waits for the player's properties, then waits for the window's Loading object to hide.
 * The path helpers all resolve from the stored window root and throw on a missing path. Tests that
 * expect absence therefore call window.Find directly and compare with null.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Core.World;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Message.ModelLocator;
using Assets.Scripts.Game.Template.item;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlunderTests : GameTest
    {
        /// <summary>
        /// Open sets this, and every helper below resolves its path from it.
        /// </summary>
        private Transform window;

        // Starts the game for a player with these fragments (id:count) and lines; opens the window.
        private void Open(string lines)
        {
            string player = Path.Combine(Temp, "player.txt");
            // Example: "2001:1 buff=1:600" becomes fragment=2001:1 and buff=1:600. Every player
            // then gets the same two prop lines, which EnergyLabel shows as 45/100.
            File.WriteAllLines(player, lines.Split(' ').Select(l => l.Contains('=') ? l : "fragment=" + l).Append("prop=406:45").Append("prop=407:100"));
            // Clearing the properties stops the wait on property 407 from passing on a value from
            // an earlier start.
            PlayerModelLocator.Singleton.Properties.Clear();
            StartGame(RepoPath("stubs/ResServer"), player);
            RunUntil(() => PlayerModelLocator.Singleton.GetProperty(407) > 0);
            WindowManager.ToggleView(5501);
            window = GameObject.Find("UIRoot").transform.Find("Window_Plunder");
            // Shown resolves through window, so window must be assigned before this line.
            RunUntil(() => !Shown("Loading"));
        }

        private GameObject Find(string path)
        {
            return window.Find(path).gameObject;
        }

        private string Text(string path)
        {
            return Find(path).GetComponent<UILabel>().text;
        }

        private UISprite Sprite(string path)
        {
            return Find(path).GetComponent<UISprite>();
        }

        private bool Shown(string path)
        {
            return Find(path).activeSelf;
        }

        private static string Slot(int i)
        {
            return "Compose/UIComposeItem" + i;
        }

        [Fact]
        public void OpenListsTreasuresOfOwnedFragmentsAndSelectsTheFirstCombinable()
        {
            // Item0 and Item1 come from these fragments. Only Item1 can be combined, so it starts
            // out selected.
            Open("2011:1 2031:1 2032:1 2033:1 2034:1 2035:1 2036:1");
            Assert.Equal("45/100", Text("EnergyLabel"));
            Assert.Null(window.Find("PlunderList/Item2"));
            Assert.Equal("frame_star4", Sprite("PlunderList/Item0/Sprite_Frame").spriteName);
            Assert.False(Shown("PlunderList/Item0/Sprite_Compose"));
            Assert.True(Shown("PlunderList/Item1/Sprite_Compose"));
            Assert.True(Shown("PlunderList/Item1/Sprite_Select"));
            Assert.Equal("Star Compass", Text("Compose/Label_ComposeName"));
            Assert.Equal("Defence treasure", Text("Compose/Label_ComposeType"));
            Assert.Equal("Icon/Item/31004", Sprite("Compose/Image_Compose").spriteName);
            // Slot positions depend on the selected treasure. Here slot 5 is at (-180,160), while
            // the four-slot treasure below puts slot 3 at (-190,150) and hides slot 4.
            Assert.Equal(new Vector3(-180, 160), window.Find(Slot(5)).localPosition);
            Assert.Equal("eff_533_duobao", window.Find("Compose/UIEffect").GetChild(0).name);

            // Four slots, counts, grey at zero.
            UICamera.Tap(Find("PlunderList/Item0"));
            Assert.Equal("Ancient Mirror", Text("Compose/Label_ComposeName"));
            Assert.Equal(new Color(0.8f, 0.2f, 1f), Find("Compose/Label_ComposeName").GetComponent<UILabel>().color);
            // The effect shows only for a treasure that can be combined.
            Assert.False(Shown("Compose/UIEffect"));
            Assert.Equal(new Vector3(-190, 150), window.Find(Slot(3)).localPosition);
            Assert.False(Shown(Slot(4)));
            Assert.Equal("1", Text(Slot(0) + "/Label_Count"));
            Assert.Equal("0", Text(Slot(1) + "/Label_Count"));
            Assert.Equal(Color.white, Sprite(Slot(0) + "/Image_Item").color);
            Assert.Equal(Color.gray, Sprite(Slot(1) + "/Image_Item").color);

            // A slot with fragments opens 5502 with that fragment's template. An empty slot opens
            // 5503 with just its id.
            UICamera.Tap(Find(Slot(0)));
            Assert.Equal(5502, WindowManager.CurrentWindow);
            Assert.Equal(2011, ((TreasureDebrisTemplate)WindowManager.CurrentArg).Id);
            UICamera.Tap(Find(Slot(1)));
            Assert.Equal(5503, WindowManager.CurrentWindow);
            Assert.Equal(2012, WindowManager.CurrentArg);
        }

        [Fact]
        public void SelectsTheFirstWhenNoneCombines()
        {
            Open("2011:1 2001:1");
            Assert.True(Shown("Compose"));
            Assert.True(Shown("PlunderList/Item0/Sprite_Select"));
        }

        [Theory]
        [InlineData(2, "Ancient Mirror")]
        [InlineData(1, "Jade Seal")]
        public void CombinePlaysEffectsThenSelectsTheTreasureOrTheFirst(int first, string selected)
        {
            // first is the count of fragment 2011. With 2, one copy is left after combining and
            // the treasure stays selected. With 1, the treasure leaves the list and the first item
            // becomes selected.
            Open("2001:1 2011:" + first + " 2012:1 2013:1 2014:1");
            Assert.Equal("Ancient Mirror", Text("Compose/Label_ComposeName"));
            Assert.True(RemindFlagManager.Singleton.PlunderFlag);
            Transform[] effects = Enumerable.Range(0, 4).Select(i => window.Find(Slot(i) + "/ItemEffect" + i)).ToArray();
            Transform centre = window.Find("Compose/ComposeEffect");
            UICamera.Tap(Find("Compose/SimpleButton_Compose"));
            RunUntil(() => effects[0].childCount > 0);
            // The stage stays locked while the effects play and is unlocked by the time the
            // combine tip shows.
            Assert.True(GuideManager.Singleton.IsStageLocked);
            Assert.Equal("eff_516_bwhc_kuang", effects[0].GetChild(0).name);
            // The slot effects start one after another; each later slot is still empty when the
            // previous one starts.
            for (int i = 1; i < 4; i++)
            {
                Assert.Equal(0, effects[i].childCount);
                RunUntil(() => effects[i].childCount > 0);
            }
            // The centre effect starts only after all four slot effects.
            Assert.Equal(0, centre.childCount);
            RunUntil(() => centre.childCount > 0);
            Assert.Equal("eff_516_bwhc_junguang", centre.GetChild(0).name);
            RunUntil(() => TipManager.UIRoot.Find("Tip_Bubble"));
            Assert.Equal("[cc33ff]Ancient Mirror[-] combined!", TipManager.UIRoot.Find("Tip_Bubble").GetComponent<UILabel>().text);
            Assert.Contains(GameObject.Find("Main").GetComponentsInChildren<AudioSource>(), a => a.isPlaying && a.clip.name == "ui_cardlevelup");
            Assert.False(GuideManager.Singleton.IsStageLocked);

            // The window asks again; the reply selects the treasure.
            RunUntil(() => effects[0].childCount == 0 && centre.childCount == 0);
            // IsPlunderResult is set when the window asks again after the effects clear, and it is
            // cleared once the reply is handled.
            Assert.True(PlunderManager.Singleton.IsPlunderResult);
            RunUntil(() => !PlunderManager.Singleton.IsPlunderResult);
            Assert.Equal(selected, Text("Compose/Label_ComposeName"));
            Assert.Equal("1", Text(Slot(0) + "/Label_Count"));
            Assert.False(RemindFlagManager.Singleton.PlunderFlag);
            // The treasure stays listed only when a spare copy of 2011 remains.
            Assert.Equal(first == 2, Shown("PlunderList/Item1"));
        }

        [Fact]
        public void CombineWithAFragmentMissingOnlyTips()
        {
            // Fragment 2014 is absent, so combining only shows a green tip, and no slot effect
            // starts even after 3 s.
            Open("2011:1 2012:1 2013:1");
            UICamera.Tap(Find("Compose/SimpleButton_Compose"));
            UILabel tip = TipManager.UIRoot.Find("Tip_Bubble").GetComponent<UILabel>();
            Assert.Equal("Fragments missing: collect them all to combine.", tip.text);
            Assert.Equal(Color.green, tip.color);
            Engine.Run(3);
            Assert.Equal(0, window.Find(Slot(0) + "/ItemEffect0").childCount);
        }

        [Fact]
        public void ShieldHidesProtectAndCountsDownUntilTheDeadline()
        {
            // A buff 1 line hides the protect button and shows a countdown that changes within two
            // seconds.
            Open("2001:1 buff=1:600");
            Assert.False(Shown("IconButton_OpenProtect"));
            Assert.Equal("Shield ends in", Text("SimpleLabel_ProtectTime/Label_Title"));
            string left = Text("SimpleLabel_ProtectTime/Label_Content");
            Engine.Run(2);
            Assert.NotEqual(left, Text("SimpleLabel_ProtectTime/Label_Content"));

            // Removing or adding buff 1 on the server updates the window live. A 30 s buff hides
            // protect until Engine.Run(30) runs the countdown out, and then the button returns.
            Server.RemoveBuff(1);
            RunUntil(() => Shown("IconButton_OpenProtect"));
            Assert.False(Shown("SimpleLabel_ProtectTime"));
            Server.AddBuff(1, 30);
            RunUntil(() => !Shown("IconButton_OpenProtect"));
            Assert.True(Shown("SimpleLabel_ProtectTime"));
            Engine.Run(30);
            Assert.True(Shown("IconButton_OpenProtect"));
            Assert.False(Shown("SimpleLabel_ProtectTime"));
        }

        [Fact]
        public void ButtonsHandOffAndTheGuideSelectsATreasure()
        {
            Open("2001:1 2011:1");
            // The energy and protect buttons only open other windows (4402 with argument 2, and
            // 5505).
            UICamera.Tap(Find("EnergyExtend"));
            Assert.Equal(4402, WindowManager.CurrentWindow);
            Assert.Equal(2, WindowManager.CurrentArg);
            UICamera.Tap(Find("IconButton_OpenProtect"));
            Assert.Equal(5505, WindowManager.CurrentWindow);

            // UIDic maps guide keys to the objects and actions that this window registers.
            var targets = UIModelLocator.Singleton.UIDic;
            Assert.Same(Find("IconButton_Close"), targets["btn_plunderclose"].Target);
            Assert.Same(Find(Slot(5)), targets["btn_composeitem5"].Target);
            GuideManager.Singleton.IsGuiding = true;
            // Action(1004) does not end guiding. Action(1002) selects Ancient Mirror and ends it.
            targets["btn_plunderitem"].Action(1004);
            Assert.True(GuideManager.Singleton.IsGuiding);
            targets["btn_plunderitem"].Action(1002);
            Assert.Equal("Ancient Mirror", Text("Compose/Label_ComposeName"));
            Assert.False(GuideManager.Singleton.IsGuiding);

            UICamera.Tap(Find("IconButton_Close"));
            Assert.Equal(5601, WindowManager.CurrentWindow);
            // Closing opens 5601 and destroys the window. Unity's bool conversion of a destroyed
            // object gives false.
            Assert.False(window);
        }
    }
}
