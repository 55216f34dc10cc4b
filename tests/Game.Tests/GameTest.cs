using System;
using System.IO;
using System.Threading;
using Assets.Scripts.Core.Load;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Message;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test gets an empty scene, its own data folder and its own copy of the in-app files,
    /// whose settings point the game at what the test starts on this machine.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Temp = Directory.CreateTempSubdirectory("game-test").FullName;
        protected StandIn.GameServer Server;

        protected GameTest()
        {
            Engine.Reset();
            Application.persistentDataPath = Path.Combine(Temp, "data");
            Application.streamingAssetsPath = Path.Combine(Temp, "StreamingAssets");
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.Copy(Path.Combine(Application.dataPath, "StreamingAssets", "ver.txt"), Path.Combine(Application.streamingAssetsPath, "ver.txt"));
        }

        /// <summary>
        /// Starts the game as a scene would: "Main" with the start class, and "Reporter". The
        /// resource server is a folder (file://); the game server stand-in starts when a player
        /// file is given.
        /// </summary>
        protected void StartGame(string resFolder, string playerFile = null, bool fullResApp = false)
        {
            int port = 1;
            if (playerFile != null)
            {
                Server = new StandIn.GameServer(playerFile);
                port = Server.Start(0);
            }
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "settings.txt"),
                "resUrl=" + new Uri(resFolder).AbsoluteUri.TrimEnd('/') + "\ngameServerHost=localhost\ngameServerPort=" + port +
                "\nlanguage=en_US\nappVersion=1.0.0\nfullResApp=" + (fullResApp ? 1 : 0) + "\nshowLog=1\n");
            new GameObject("Reporter");
            new GameObject("Main").AddComponent<Main>();
            Engine.Step(1f / 30);
        }

        /// <summary>
        /// Runs frames until the condition holds; waits on the wall clock only for replies.
        /// </summary>
        protected static void RunUntil(Func<bool> condition, float maxSeconds = 5)
        {
            DateTime end = DateTime.Now.AddSeconds(maxSeconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(5);
                Engine.Step(1f / 30);
            }
        }

        protected static string RepoPath(string path)
        {
            return Path.GetFullPath(Path.Combine(Application.dataPath, "..", path));
        }

        public virtual void Dispose()
        {
            WindowManager.CurrentWindow = 0;
            NetClient.Instance.Close();
            ResourceManager.Instance.Destroy();
            DelayManager.Instance.Reset();
            if (Server != null)
                Server.Stop();
            Engine.Reset();
            Directory.Delete(Temp, true);
        }
    }
}
