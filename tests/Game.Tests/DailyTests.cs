/*
 * Drives the check-in window through the real UI against a local StandIn.GameServer that is fed
 * from a player file. Connect writes the sample player plus any extra lines, then waits until the
 * player model reports a change. OpenWindow toggles window 1801 and waits for the first day row.
 * The static helpers find, read and tap objects under UIRoot by path. The tests check which state
 * objects each row shows, the label text, and the reward tip, so every path here must match the
 * window's hierarchy.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Message;
using Assets.Scripts.Game.Message.ModelLocator;
using Assets.Scripts.Game.Widget;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The check-in window (1801) as the Player opens it, against the game server stand-in.
    /// </summary>
    public class DailyTests : GameTest
    {
        /// <summary>
        /// These are prefixes. Callers append an index or a child, so Day + "3" is the fourth day
        /// row and Day + "3/Vip" is a child of that row.
        /// </summary>
        private const string Day = "Window_Daily/Content_Day/List/Item", Vip = "Window_Daily/Content_Vip/List/Item";
        private const string Menu = "Window_Daily/MenuGroup/", Tip = "Window_PrizeTip";

        // The sample player with extra lines (later keys win); the game starts on the first call,
        // later calls move the client to a new server.
        private void Connect(params string[] lines)
        {
            // A random name gives each call its own file inside the test's folder, and Dispose
            // deletes that folder.
            string file = Path.Combine(Temp, Path.GetRandomFileName());
            File.WriteAllText(file, File.ReadAllText(RepoPath("stubs/GameServer/player.txt")) + "\n" + string.Join("\n", lines));
            // RunUntil below waits on this flag. Subscribing before the connection starts means an
            // early notification is not missed.
            bool ready = false;
            Action<MessageObject> onData = m => ready = true;
            NotificationManager.Instance.Subscribe(PlayerModelLocator.PROPERTY_CHANGED, onData);
            // The first call starts the whole game with its own server. Later calls stop that
            // server, start a new one on the port that Start(0) returns, and point the existing
            // NetClient at it.
            if (Server == null)
                StartGame(RepoPath("stubs/ResServer"), file);
            else
            {
                Server.Stop();
                Server = new StandIn.GameServer(file);
                NetClient.Instance.Connect("localhost", Server.Start(0));
            }
            RunUntil(() => ready);
            // Unsubscribing stops this lambda from setting a dead flag on later notifications.
            NotificationManager.Instance.UnSubscribe(PlayerModelLocator.PROPERTY_CHANGED, onData);
        }

        private static void OpenWindow()
        {
            // ToggleView also closes an open window, so callers must make sure 1801 is shut before
            // calling this.
            WindowManager.ToggleView(1801);
            // Rows are filled from the server's reply, so a shown first row means the data has
            // arrived.
            RunUntil(() => Shown(Day + "0"));
        }

        private static GameObject Obj(string path)
        {
            // Searches under UIRoot only and returns null for a missing path, so absence can be
            // asserted.
            Transform t = GameObject.Find("UIRoot").transform.Find(path);
            return t != null ? t.gameObject : null;
        }

        /// <summary>
        /// activeSelf ignores the parent's state, so only the object's own flag counts.
        /// </summary>
        private static bool Shown(string path) => Obj(path) != null && Obj(path).activeSelf;
        /// <summary>
        /// Labels are joined with single spaces in hierarchy order; a day row reads, for example,
        /// "Day 4 VIP 3 double Gold x10000".
        /// </summary>
        private static string Texts(string path) => string.Join(" ", Obj(path).GetComponentsInChildren<UILabel>().Select(l => l.text));
        private static void Tap(string path) => Assert.True(UICamera.Tap(Obj(path)), path);

        // The state objects that a row shows.
        private static string State(string row) =>
            string.Join(",", new[] { "SimpleButton_Charge", "SimpleButton_Ok", "Finish", "NoOpen" }.Where(n => Shown(row + "/" + n)));

        /// <summary>
        /// Reads one entry per grid child named Reward0, Reward1 and so on. A doubled claim lists
        /// the same reward twice.
        /// </summary>
        private static string Rewards()
        {
            Transform grid = Obj(Tip + "/Grid").transform;
            return string.Join(",", Enumerable.Range(0, grid.childCount).Select(i => Texts(Tip + "/Grid/Reward" + i)));
        }

        private static void Claim(string row)
        {
            // The tip is created from the server's reply, so once it exists the row's new state
            // can be checked.
            Tap(row + "/SimpleButton_Ok");
            RunUntil(() => Obj(Tip) != null);
        }

        [Fact]
        public void OpenShowsEverydayRowsFromTheServer()
        {
            Connect();
            OpenWindow();
            // With the sample player, rows 0 and 1 are finished, row 2 can be claimed and row 3 is
            // not open yet.
            Assert.Equal(new[] { "Finish", "Finish", "SimpleButton_Ok", "NoOpen" }, Enumerable.Range(0, 4).Select(i => State(Day + i)));
            Assert.Equal("Day 4 VIP 3 double Gold x10000", Texts(Day + "3"));
            Assert.True(Shown(Day + "3/Vip"));
            Assert.False(Shown(Day + "2/Vip"));
            // Exactly seven day rows exist, indexes 0 to 6.
            Assert.True(Shown(Day + "6") && !Shown(Day + "7"));
            // The list scrolls to index 2, which is the claimable row.
            Assert.Equal(2, Obj("Window_Daily/Content_Day/List").GetComponent<UIList>().MoveToIndex);
            Assert.False(Shown("Window_Daily/Content_Day/Loading") || Shown("Window_Daily/Content_Vip"));
            Assert.True(Shown(Menu + "Btn_Vip") && Shown(Menu + "Btn_Daily/daily_falg0"));
            Assert.False(Shown(Menu + "Btn_Vip/daily_falg1"));
        }

        [Fact]
        public void ClaimDoublesFromTheVipLevelAndLeavesTheRewardTable()
        {
            Connect("sign1=3");
            OpenWindow();
            Claim(Day + "3");
            Assert.Equal("Finish", State(Day + "3"));
            Assert.Equal("Check-in reward claimed. VIP 3: reward doubled.", Texts(Tip + "/Label_Content"));
            Assert.Equal("Gold x10000,Gold x10000", Rewards());
            Tap(Tip);
            Assert.Null(Obj(Tip));
            // The same day on a new server where the player is below the day's VIP level.
            Connect("sign1=3", "prop=418:2");
            // Connect leaves the open window in place, so it is toggled shut before OpenWindow
            // reopens it and asks the new server.
            WindowManager.ToggleView(1801);
            OpenWindow();
            Claim(Day + "3");
            Assert.Equal("Check-in reward claimed.", Texts(Tip + "/Label_Content"));
            Assert.Equal("Gold x10000", Rewards());
        }

        [Fact]
        public void VipTabWaitsForATopUpThenClaims()
        {
            Connect();
            OpenWindow();
            Tap(Menu + "Btn_Vip");
            Assert.False(Shown("Window_Daily/Content_Day"));
            Assert.Equal("SimpleButton_Charge", State(Vip + "0"));
            Assert.Equal("NoOpen", State(Vip + "1"));
            Assert.Equal("Diamonds x100", Texts(Vip + "0/Item1"));
            Assert.Equal("Stamina Potion x5", Texts(Vip + "0/Item2"));
            Assert.Equal("", Texts(Vip + "1/Item2"));
            // The charge button opens window 4701 with argument 1 instead of claiming.
            Tap(Vip + "0/SimpleButton_Charge");
            Assert.Equal(4701, WindowManager.CurrentWindow);
            Assert.Equal(1, WindowManager.CurrentArg);
            // CreditTopUp changes only the server's state, and the row becomes claimable only
            // after the client hears of it, hence the wait.
            Server.CreditTopUp();
            RunUntil(() => State(Vip + "0") == "SimpleButton_Ok");
            Claim(Vip + "0");
            Assert.Equal("Finish", State(Vip + "0"));
            Assert.Equal("VIP check-in reward claimed.", Texts(Tip + "/Label_Content"));
            Assert.Equal("Diamonds x100,Stamina Potion x5", Rewards());
        }

        [Theory]
        [InlineData("vipSign=0")]
        [InlineData("level=10")]
        [InlineData("closedActivity=101")]
        public void VipTabHiddenUnlessServerFunctionAndActivityAllow(string line)
        {
            // Any one of these lines is enough to hide the VIP tab.
            Connect(line);
            OpenWindow();
            Assert.False(Shown(Menu + "Btn_Vip"));
        }

        [Fact]
        public void ReopenAsksTheServerAgain()
        {
            Connect();
            OpenWindow();
            WindowManager.ToggleView(1801);
            Assert.Null(Obj("Window_Daily"));
            // Handled while the window is closed: only the server's answer can tell of it.
            Server.CreditTopUp();
            // The remind flag for activity 101 changes while no window is open, and waiting on it
            // makes the reopen come after that message.
            RunUntil(() => RemindFlagManager.Singleton.ActivityDic[101] == 1);
            OpenWindow();
            Assert.True(Shown(Menu + "Btn_Vip/daily_falg1"));
            Tap(Menu + "Btn_Vip");
            Assert.Equal("SimpleButton_Ok", State(Vip + "0"));
        }
    }
}
