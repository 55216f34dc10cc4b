// Plain stand-in for the game's server: one player's state from a file, replies computed from it (message ids: src/Game/Message/MessageHandler.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIn
{
    public class GameServer
    {
        private readonly object gate = new object();
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        // Player state
        private int level;
        private int destiny;
        private bool vipSign;
        private long seqId;
        private bool charged;
        private readonly int[] signed = new int[3];
        private readonly bool[] signedToday = new bool[3];
        private readonly List<KeyValuePair<int, long>> props = new List<KeyValuePair<int, long>>();
        private readonly List<int> closed = new List<int>();
        private readonly Dictionary<int, int> fragments = new Dictionary<int, int>();
        private readonly Dictionary<int, long> buffs = new Dictionary<int, long>(); // seconds until Start, then deadline ms

        // Tables
        private readonly int[] signDays = new int[3];
        private readonly Dictionary<int, int[]> treasures;

        public GameServer(string playerFile)
        {
            foreach (string raw in File.ReadAllLines(playerFile))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line.StartsWith("#") || eq < 0)
                {
                    continue;
                }
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1).Trim();
                string[] pair = value.Split(':');
                switch (key)
                {
                    case "level": level = int.Parse(value); break;
                    case "destiny": destiny = int.Parse(value); break;
                    case "vipSign": vipSign = value == "1"; break;
                    case "seqId": seqId = long.Parse(value); break;
                    case "sign1": signed[1] = int.Parse(value); break;
                    case "sign2": signed[2] = int.Parse(value); break;
                    case "prop": props.Add(new KeyValuePair<int, long>(int.Parse(pair[0]), long.Parse(pair[1]))); break;
                    case "fragment": AddFragment(int.Parse(pair[0]), int.Parse(pair[1])); break;
                    case "buff": buffs[int.Parse(pair[0])] = long.Parse(pair[1]); break;
                    case "closedActivity": closed.AddRange(value.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse)); break;
                    default: Log("unknown player key " + key); break;
                }
            }
            string data = FindDataDir();
            string[][] signRows = ReadTable(Path.Combine(data, "sign.txt")).ToArray();
            signDays[1] = signRows.Count(r => r[0] == "1");
            signDays[2] = signRows.Count(r => r[0] == "2");
            treasures = ReadTable(Path.Combine(data, "treasure.txt"))
                .ToDictionary(r => int.Parse(r[0]), r => r[5].Split(';').Select(int.Parse).ToArray());
        }

        public int Start(int port)
        {
            lock (gate)
            {
                long startMs = NowMs();
                foreach (int id in buffs.Keys.ToList())
                {
                    buffs[id] = startMs + buffs[id] * 1000;
                }
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
            }
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            lock (gate)
            {
                listener.Stop();
                foreach (TcpClient c in clients)
                {
                    c.Close();
                }
                clients.Clear();
            }
        }

        // Billing credit: only a test's own code calls this.
        public void CreditTopUp()
        {
            lock (gate)
            {
                charged = true;
                Send(null, 6, null);
                Send(null, 13, WriteFlags);
            }
        }

        public void AddBuff(int buffId, int seconds)
        {
            lock (gate)
            {
                long deadline = NowMs() + seconds * 1000L;
                buffs[buffId] = deadline;
                Send(null, 11, w => { w.Write(buffId); w.Write(deadline); });
            }
        }

        public void RemoveBuff(int buffId)
        {
            lock (gate)
            {
                buffs.Remove(buffId);
                Send(null, 12, w => w.Write(buffId));
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient c;
                try
                {
                    c = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                c.NoDelay = true;
                lock (gate)
                {
                    clients.Add(c);
                    Send(c, 1, WritePlayerData);
                }
                new Thread(() => ReadLoop(c)) { IsBackground = true }.Start();
            }
        }

        private void ReadLoop(TcpClient c)
        {
            try
            {
                BinaryReader r = new BinaryReader(c.GetStream());
                while (true)
                {
                    int length = r.ReadInt32();
                    short id = r.ReadInt16();
                    byte[] body = r.ReadBytes(length - 2);
                    lock (gate)
                    {
                        Handle(c, id, new BinaryReader(new MemoryStream(body)));
                    }
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException))
                {
                    Log("client dropped: " + e.Message);
                }
            }
            lock (gate)
            {
                clients.Remove(c);
            }
            c.Close();
        }

        private void Handle(TcpClient c, short id, BinaryReader r)
        {
            switch (id)
            {
                case 2:
                    Send(c, 3, w =>
                    {
                        w.Write(vipSign);
                        w.Write(2);
                        WriteSign(w, 1, 0);
                        WriteSign(w, 2, 0);
                        w.Write(seqId);
                    });
                    break;
                case 4: Sign(c, r.ReadByte()); break;
                case 7: Send(c, 8, WriteFragments); break;
                case 9: Generate(c, r.ReadInt32()); break;
                default: Log("unknown message id " + id); break;
            }
        }

        private void Sign(TcpClient c, int t)
        {
            if ((t != 1 && t != 2) || !CanSign(t) || (t == 2 && !charged))
            {
                Log("sign refused: type " + t);
                return;
            }
            signed[t]++;
            signedToday[t] = true;
            if (t == 2)
            {
                charged = false;
            }
            Send(c, 5, w => WriteSign(w, t, signed[t]));
            Send(null, 13, WriteFlags);
        }

        private void Generate(TcpClient c, int id)
        {
            int[] debris;
            if (!treasures.TryGetValue(id, out debris) || !Array.TrueForAll(debris, d => Count(d) >= 1))
            {
                Log("generate refused: treasure " + id);
                return;
            }
            foreach (int d in debris)
            {
                AddFragment(d, -1);
            }
            Send(c, 10, w => w.Write(id));
        }

        private bool CanSign(int t)
        {
            return !signedToday[t] && signed[t] < signDays[t];
        }

        // Only counts above 0 are kept.
        private void AddFragment(int debrisId, int n)
        {
            n += Count(debrisId);
            fragments.Remove(debrisId);
            if (n > 0)
            {
                fragments[debrisId] = n;
            }
        }

        private int Count(int debrisId)
        {
            return fragments.GetValueOrDefault(debrisId);
        }

        private void WriteSign(BinaryWriter w, int t, int pickedDayIndex)
        {
            w.Write((byte)t);
            w.Write(signed[t]);
            w.Write(CanSign(t));
            w.Write(t == 2 && charged);
            w.Write(pickedDayIndex);
        }

        private void WriteFlags(BinaryWriter w)
        {
            w.Write(2);
            w.Write(100);
            w.Write(CanSign(1) ? 1 : 0);
            w.Write(101);
            w.Write(CanSign(2) && charged ? 1 : 0);
        }

        private void WriteFragments(BinaryWriter w)
        {
            w.Write(fragments.Count);
            foreach (KeyValuePair<int, int> f in fragments)
            {
                w.Write(f.Key);
                w.Write(f.Value);
            }
        }

        private void WritePlayerData(BinaryWriter w)
        {
            w.Write(NowMs());
            w.Write(level);
            w.Write(destiny);
            w.Write(props.Count);
            foreach (KeyValuePair<int, long> p in props)
            {
                w.Write(p.Key);
                w.Write(p.Value);
            }
            w.Write(closed.Count);
            foreach (int id in closed)
            {
                w.Write(id);
            }
            WriteFlags(w);
            w.Write(buffs.Count);
            foreach (KeyValuePair<int, long> b in buffs)
            {
                w.Write(b.Key);
                w.Write(b.Value);
            }
        }

        // Frame: int32 length (= 2 + body), int16 id, body; to one client, or to all when to is null.
        private void Send(TcpClient to, short id, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0);
            w.Write(id);
            body?.Invoke(w);
            ms.Position = 0;
            w.Write((int)ms.Length - 4);
            foreach (TcpClient c in to == null ? clients.ToArray() : new[] { to })
            {
                try
                {
                    c.GetStream().Write(ms.ToArray());
                }
                catch (Exception e)
                {
                    Log("send failed: " + e.Message);
                }
            }
        }

        private static IEnumerable<string[]> ReadTable(string path)
        {
            return File.ReadAllLines(path).Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Trim().Split(','));
        }

        // The client's Assets/Resources/Data, above the current directory or else above the program.
        private static string FindDataDir()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
                    {
                        return Path.Combine(d.FullName, "Assets", "Resources", "Data");
                    }
                }
            }
            throw new DirectoryNotFoundException("no Assets folder above " + Directory.GetCurrentDirectory());
        }

        private static long NowMs()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private static void Log(string message)
        {
            Console.Error.WriteLine("game server: " + message);
        }
    }
}
