/*
 * Checks the game's core managers (app and device setup, background and effect audio, voice
 * recording and playback, resource loading and caching, the version update and delayed calls) by
 * starting the game, or only the objects a test needs, and then stepping game time with Engine.Run
 * and RunUntil. Every class derives from CoreTest. It supplies StartNoUpdate, which gives each
 * test its own server folder at the in-app version so that start-up ends at once. It also supplies
 * shortcuts that look up the background and per-sound audio sources in the scene on each access.
 * Classes that change process-wide state (SystemInfo and Application fields, the MICROPHONE_WAV
 * variable, the log switch) put it back in Dispose before the base clean-up runs. The loading
 * tests also bring up a local HTTP listener that holds requests and counts them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Assets.Scripts.Core.Audio;
using Assets.Scripts.Core.Load;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Core.World;
using Assets.Scripts.Game.Config.App;
using Assets.Scripts.Game.Manager;
using UnityEngine;
using Xunit;
using Bgm = Assets.Scripts.Core.Audio.BackgroundAudioDefine.AudioBackgroundSoundType;
using Lng = Assets.Scripts.Game.Constant.AppConstant.LocaleInfo.Language;
using Lvl = Assets.Scripts.Game.Constant.AppConstant.SettingLevelEnum;
using Ui = Assets.Scripts.Core.Audio.UISoundAudioDefine.AudioUISoundType;
using Custom = Assets.Scripts.Core.Audio.CustomSoundAudioDefine.CustomSoundType;

namespace Game.Tests;

/// <summary>
/// The static shortcuts read the live scene on each access, so Bg and Sounds reflect objects
/// created or destroyed since the last look. Sounds keeps only sources named AudioSource, which
/// leaves the background source out.
/// </summary>
public abstract class CoreTest : GameTest
{
    /// <summary>
    /// Folder that serves as the resource server once StartNoUpdate has run; tests drop files into
    /// it to make them downloadable.
    /// </summary>
    protected string Remote;
    protected static AudioManager Audio => AudioManager.Instance;
    protected static VoiceManager Voice => VoiceManager.Instance;
    protected static ResourceManager Res => ResourceManager.Instance;
    protected static AudioSource Bg => GameObject.Find("Main").transform.Find("BackgroundAudioSource").GetComponent<AudioSource>();
    protected static AudioSource[] Sounds => GameObject.Find("Main").GetComponentsInChildren<AudioSource>().Where(s => s.gameObject.name == "AudioSource").ToArray();
    /// <summary>
    /// Path.Combine returns an absolute second part unchanged, so InCache of an absolute path is
    /// that path itself and lies outside the cache.
    /// </summary>
    protected static string InCache(string path) => Path.Combine(LoadConfig.CacheUrl, path);

    // The resource server holds the in-app version, so the update ends at once and the music starts.
    protected void StartNoUpdate(bool fullRes = false)
    {
        Remote = Directory.CreateDirectory(Path.Combine(Temp, "remote")).FullName;
        File.Copy(Path.Combine(Application.streamingAssetsPath, "ver.txt"), Path.Combine(Remote, "ver.txt"), true);
        StartGame(Remote, fullResApp: fullRes);
        // Waiting for the background music is how a test knows that start-up and the update check
        // have finished.
        RunUntil(() => Bg.isPlaying);
    }
}

public class AppTests : CoreTest
{
    /// <summary>
    /// xUnit builds a new test object for each test, so these statics are captured before each test
    /// changes them and restored in Dispose; otherwise a faked model or memory size would leak into
    /// later tests.
    /// </summary>
    readonly (string, int, int, string, RuntimePlatform, bool) saved = (SystemInfo.deviceModel, SystemInfo.systemMemorySize,
        SystemInfo.processorCount, SystemInfo.deviceUniqueIdentifier, Application.platform, Application.isEditor);
    AppManager App => AppManager.Instance;

    public override void Dispose()
    {
        (SystemInfo.deviceModel, SystemInfo.systemMemorySize, SystemInfo.processorCount, SystemInfo.deviceUniqueIdentifier,
            Application.platform, Application.isEditor) = saved;
        // Restores the log switch that StartSetsUpTheAppFromThisMachine turns off.
        AppSetting.IsShowLog = true;
        base.Dispose();
    }

    [Fact]
    public void StartSetsUpTheAppFromThisMachine()
    {
        (Application.targetFrameRate, Application.runInBackground, Screen.sleepTimeout) = (0, false, 0);
        // The values set just above are the opposite of what start-up should set, so the later
        // assertion proves that StartNoUpdate changed them.
        StartNoUpdate();
        // The expected model is this machine's with spaces removed and lower-cased; "Standard PC"
        // would give "standardpc".
        Assert.Equal(SystemInfo.deviceModel.Replace(" ", "").ToLower(), App.DeviceModel);
        Assert.Equal((Environment.ProcessorCount, SystemInfo.systemMemorySize), (App.ProcessorCount, App.MemSize));
        Assert.Equal((30, true, SleepTimeout.NeverSleep), (Application.targetFrameRate, Application.runInBackground, Screen.sleepTimeout));
        Assert.Equal(Application.persistentDataPath + "/", App.ClientStoragePath);
        // The log viewer starts hidden with 3 circles; after IsShowLog is turned off, SetLog
        // deactivates the whole object.
        Reporter reporter = GameObject.Find("Reporter").GetComponent<Reporter>();
        Assert.Equal((false, 3), (reporter.show, reporter.numOfCircleToShow));
        AppSetting.IsShowLog = false;
        App.SetLog();
        Assert.False(reporter.gameObject.activeSelf);
    }

    /// <summary>
    /// Rows sit on both sides of each band edge: 512 and 513, 1024 and 1025, 3072 and 3073. 2048
    /// still gives HIGH, and a negative size falls into LOW. RefDpi is 250 in the rows with 4 or 1
    /// processors and 350 in those with 2.
    /// </summary>
    [Theory]
    [InlineData(200, 4, Lvl.LOW, 250)]
    [InlineData(512, 2, Lvl.LOW, 350)]
    [InlineData(513, 1, Lvl.MEDIUM, 250)]
    [InlineData(1024, 2, Lvl.MEDIUM, 350)]
    [InlineData(1025, 2, Lvl.HIGH, 350)]
    [InlineData(2048, 2, Lvl.HIGH, 350)]
    [InlineData(3072, 2, Lvl.ULTRA, 350)]
    [InlineData(3073, 2, Lvl.SUPER, 350)]
    [InlineData(-3584, 2, Lvl.LOW, 350)]
    public void MemoryBandsSetModeAndLowChecks(int mem, int cpus, Lvl mode, float dpi)
    {
        (SystemInfo.systemMemorySize, SystemInfo.processorCount) = (mem, cpus);
        // Init reads the faked memory size and processor count directly; no game start is needed.
        App.Init();
        // IsLower holds for LOW and MEDIUM by enum order, while IsLowestPhone holds only for LOW.
        Assert.Equal((mode, dpi, mode <= Lvl.MEDIUM, mode == Lvl.LOW), (App.MemMode, App.RefDpi, App.IsLower(), App.IsLowestPhone()));
    }

    /// <summary>
    /// Two model strings count as low; near-miss spellings and a generic PC model string do not.
    /// </summary>
    [Theory]
    [InlineData("Redmi Note 3", true)]
    [InlineData("Xiaomi MI 5", true)]
    [InlineData("Xiaomi MI 4", false)]
    [InlineData("Xiaomi-MI Note LTE", false)]
    [InlineData("Standard PC (Q35 + ICH9, 2009)", false)]
    public void LowDevicesAreFoundByModel(string model, bool low)
    {
        SystemInfo.deviceModel = model;
        App.Init();
        Assert.Equal(low, App.IsPubLowDevice);
    }

    /// <summary>
    /// An identifier is lower-cased, stripped of dashes and prefixed with "a", so "AB12-CD34" gives
    /// "aab12cd34". The four-character "1234" is replaced by an underscore and at least 13 digits
    /// of time.
    /// </summary>
    [Theory]
    [InlineData("AB12-CD34", "^aab12cd34$")]
    [InlineData("12345", "^a12345$")]
    [InlineData("1234", "^_[0-9]{13,}$")]
    public void DeviceIdIsTheIdentifierOrATime(string id, string expected)
    {
        SystemInfo.deviceUniqueIdentifier = id;
        Assert.Matches(expected, App.DeviceID);
    }

    /// <summary>
    /// Only Windows and macOS players outside the editor keep data beside the app in dataPath; in
    /// the editor and on Android the root is persistentDataPath.
    /// </summary>
    [Theory]
    [InlineData(RuntimePlatform.WindowsPlayer, false, true)]
    [InlineData(RuntimePlatform.OSXPlayer, false, true)]
    [InlineData(RuntimePlatform.WindowsPlayer, true, false)]
    [InlineData(RuntimePlatform.Android, false, false)]
    public void StorageIsBesideTheAppOnDesktopPlayers(RuntimePlatform platform, bool editor, bool besideApp)
    {
        (Application.platform, Application.isEditor) = (platform, editor);
        string root = (besideApp ? Application.dataPath : Application.persistentDataPath) + "/";
        // The login-user folder is the root plus "Data//", with the double slash kept.
        Assert.Equal((root, root + "Data//"), (App.ClientStoragePath, App.ClientLoginUserStoragePath));
    }
}

public class AudioTests : CoreTest
{
    /// <summary>
    /// Clip names of the per-sound sources, in the order they sit under Main.
    /// </summary>
    static string[] Clips => Sounds.Select(s => s.clip.name).ToArray();

    [Theory]
    [InlineData(Bgm.MainCity, "music_city", 1f)]
    [InlineData(Bgm.OnBattle, "music_battle1", 0.7f)]
    [InlineData(Bgm.OnBattle2, "music_battle2", 0.7f)]
    [InlineData(Bgm.OnRaid, "music_raid", 0.7f)]
    [InlineData(Bgm.OnArena, "music_arena", 1f)]
    [InlineData(Bgm.LogIn, "music_bang", 1f)]
    public void EachTrackLoopsItsClipAtItsVolume(Bgm type, string clip, float volume)
    {
        StartNoUpdate();
        Audio.SetBackgroundSoundType(type);
        Engine.Run(3);
        Assert.Equal((clip, volume, true), (Bg.clip.name, Bg.volume, Bg.isPlaying));
    }

    [Fact]
    public void SameTrackIsNotRestartedStopBgClears()
    {
        StartNoUpdate();
        // A source stopped by hand leaves the manager's track choice in place, so asking for the
        // same track again does not restart it. Once StopBg has cleared the clip, the same request
        // plays again.
        Bg.Stop();
        Audio.SetBackgroundSoundType(Bgm.MainCity);
        Assert.False(Bg.isPlaying);
        Audio.StopBg();
        Assert.Null(Bg.clip);
        Audio.SetBackgroundSoundType(Bgm.MainCity);
        Assert.True(Bg.isPlaying);
    }

    [Fact]
    public void UIEffectAndCustomSoundsPlay()
    {
        StartNoUpdate();
        // Each call creates its own source named AudioSource under Main; OnClick plays ui_tab and
        // OnReward plays ui_reward.
        Audio.PlayUISound(Ui.OnClick);
        Audio.PlayEffectSound(EffectAudioDefine.AudioEffectSoundType.OnReward);
        Audio.PlayCustomSound("skill_hit", Custom.Skill);
        Assert.Equal(new[] { "ui_tab", "ui_reward", "skill_hit" }, Clips);
        Assert.All(Sounds, s => Assert.True(s.isPlaying));
    }

    [Theory]
    [InlineData(Lng.en_US, "ui_tab")]
    [InlineData(Lng.vi_VN, "ui_tab")]
    [InlineData(Lng.zh_CN, "npc_greet")]
    public void NpcLinesSkippedForEnAndViAndClearPrevious(Lng language, string left)
    {
        StartNoUpdate();
        Audio.PlayUISound(Ui.OnClick);
        AppManager.Instance.AppSetting.Language = language;
        Audio.PlayCustomSound("npc_greet", Custom.Npc, true);
        AppManager.Instance.AppSetting.Language = Lng.en_US;
        // For English and Vietnamese the NPC line is dropped and the earlier click remains; for
        // Chinese the line plays and the click's source is gone.
        Assert.Equal(new[] { left }, Clips);
    }

    [Fact]
    public void FinishedSourcesPurgedAtFiveOrOnSetVolume()
    {
        StartNoUpdate();
        for (int i = 0; i < 6; i++)
            Audio.PlayUISound(Ui.OnClick);
        // Trace: six clicks give six sources while all are still playing. After 0.6 s all have
        // finished, and the next click removes them, leaving only its own source. After another
        // 0.6 s, one finished source is not purged by a click, which gives two. Destruction acts
        // at once in the stub, so the counts change within the call.
        Assert.Equal(6, Sounds.Length);
        Engine.Run(0.6f);
        Audio.PlayUISound(Ui.OnClick);
        Assert.Single(Sounds);
        Engine.Run(0.6f);
        Audio.PlayUISound(Ui.OnClick);
        Assert.Equal(2, Sounds.Length);
        Audio.SetVolume(0.3f);
        Audio.SetBgVolume(0.4f);
        // SetVolume also purges the finished source. Effect and background volumes are separate:
        // 0.3 goes to effect sources and GetVolume, while 0.4 goes only to the background.
        Assert.Equal((0.3f, 0.3f, 0.4f), (Assert.Single(Sounds).volume, Audio.GetVolume(), Bg.volume));
        Audio.PlayUISound(Ui.OnClick);
        // A source created after SetVolume starts at the new volume.
        Assert.Equal(0.3f, Sounds[1].volume);
    }

    [Fact]
    public void SettingsMuteAndUnmuteMusicAndEffects()
    {
        // With effects stored as off before start, a click creates no source at all.
        PlayerPrefs.SetString("OpenSoundEffect", "0");
        StartNoUpdate();
        SettingManager settings = SettingManager.Singleton;
        Audio.PlayUISound(Ui.OnClick);
        Assert.Empty(Sounds);
        settings.OpenSoundEffect = true;
        Audio.PlayUISound(Ui.OnClick);
        // Turning effects off mutes the existing source, and the effect and custom sounds that
        // follow create no source, so a single muted source remains. Turning music off mutes the
        // background and stores "0" in the prefs.
        settings.OpenSoundEffect = false;
        Audio.PlayEffectSound(EffectAudioDefine.AudioEffectSoundType.OnReward);
        Audio.PlayCustomSound("skill_hit", Custom.Skill);
        Assert.True(Assert.Single(Sounds).mute);
        settings.OpenSoundEffect = true;
        Assert.False(Sounds[0].mute);
        settings.OpenSound = false;
        Assert.Equal((true, "0"), (Bg.mute, PlayerPrefs.GetString("OpenSound")));
        settings.OpenSound = true;
        Assert.False(Bg.mute);
        // A destroyed manager no longer follows the settings.
        Audio.Destroy();
        settings.OpenSound = false;
        Assert.False(Bg.mute);
    }
}

public class VoiceTests : CoreTest
{
    /// <summary>
    /// Recording is stopped and the microphone file unset, since the environment variable is
    /// process-wide and would give the next test a microphone.
    /// </summary>
    public override void Dispose()
    {
        Voice.StopRecord();
        Environment.SetEnvironmentVariable("MICROPHONE_WAV", null);
        base.Dispose();
    }

    // The microphone stand-in hears an 8 kHz mono PCM16 WAV of a ramp.
    short[] Mic(int seconds)
    {
        // A ramp rising from -16000 in steps of 8 that restarts every 4000 samples, half a second
        // at 8 kHz; sample 3999 is 3999 × 8 - 16000 = 15992.
        short[] samples = Enumerable.Range(0, seconds * 8000).Select(i => (short)(i % 4000 * 8 - 16000)).ToArray();
        string file = Path.Combine(Temp, "mic.wav");
        using (BinaryWriter w = new BinaryWriter(File.Create(file)))
        {
            // RIFF, WAVE, fmt: PCM, 1 channel, 8000 Hz, 16000 bytes/s, 2-byte blocks, 16 bits; then data and its size.
            w.Write(Convert.FromHexString("524946460000000057415645666D74201000000001000100401F0000803E00000200100064617461"));
            // Data size in bytes, two per sample: 3 seconds give 24000 samples and 48000 bytes.
            w.Write(samples.Length * 2);
            foreach (short s in samples)
                w.Write(s);
        }
        // Recording reads the file this variable names; with the variable unset, IsCanRecord is
        // false.
        Environment.SetEnvironmentVariable("MICROPHONE_WAV", file);
        return samples;
    }

    (long id, byte[] bytes, float seconds) Record(float seconds)
    {
        (long, byte[], float) got = default;
        // got stays at its default (null bytes, 0 seconds) if the recorder never calls back.
        Voice.StartRecord((id, bytes, s) => got = (id, bytes, s));
        Engine.Run(seconds);
        Voice.StopRecord();
        return got;
    }

    // Time stays at 0 until the test steps it.
    static void InitWithoutMain()
    {
        // An object named Main is all Voice.Init needs, so these tests run without starting the
        // game.
        new GameObject("Main");
        Voice.Init();
    }

    [Fact]
    public void RecordingGivesEncodedVoiceAndDuration()
    {
        short[] heard = Mic(3);
        StartNoUpdate();
        // 2.5 s of game time give a reported duration within 50 ms of it.
        var (_, bytes, seconds) = Record(2.5f);
        Assert.InRange(seconds, 2.45f, 2.55f);
        float length = Voice.PlayVoice(bytes);
        // Playback keeps whole 160-sample frames (20 ms at 8 kHz), so it can be up to one frame
        // shorter; 0.021 leaves a little room over the 0.020.
        Assert.InRange(length, seconds - 0.021f, seconds);
        // Four leading bytes, then 324 bytes per frame: 2.5 s is 20000 samples, which is 125
        // frames and 4 + 125 × 324 = 40504 bytes.
        Assert.Equal(4 + (int)(length * 8000 / 160) * 324, bytes.Length);
        float[] played = new float[Voice.RecordAudio.clip.samples];
        Voice.RecordAudio.clip.GetData(played, 0);
        // Each played sample equals the heard PCM16 sample divided by 32768, so the voice
        // round-trips without loss from the very first sample.
        for (int i = 0; i < played.Length; i++)
            Assert.Equal(heard[i] / 32768f, played[i], 0.0001f);
    }

    [Fact]
    public void WholeFramesKeepTheLastFrame()
    {
        Mic(3);
        InitWithoutMain();
        byte[] got = null;
        Voice.StartRecord((id, bytes, s) => got = bytes);
        // Two seconds end exactly on a frame boundary: 2 × 8000 / 160 = 100 frames, the last one
        // kept, and playback lasts exactly 2 s.
        Engine.Run(2, 0.5f);
        Voice.StopRecord();
        Assert.Equal(4 + 100 * (320 + 4), got.Length);
        Assert.Equal(2f, Voice.PlayVoice(got));
    }

    [Fact]
    public void NothingWithoutMicrophoneOrUnderOneSecondAndTheTimerStopsAtTen()
    {
        StartNoUpdate();
        List<float> left = new List<float>();
        float seconds = 0;
        Action<long, byte[], float> callBack = (id, bytes, s) => seconds = s;
        // MICROPHONE_WAV is not set yet, so 11 s of recording give no clip.
        Assert.False(Voice.IsCanRecord);
        Voice.StartRecord(callBack);
        Engine.Run(11);
        Voice.StopRecord();
        Assert.Null(Voice.RecordAudio.clip);
        Mic(12);
        Voice.StartRecord(callBack);
        // Half a second is under one second and reports nothing; the zero checked later also
        // covers this recording.
        Engine.Run(0.5f);
        Voice.StopRecord();
        // The second callback gets the time left once a second: nine calls by 10 s, the first near
        // 9 s left. Recording ends on its own at 10 s, between the runs to 9.9 s and 10.1 s, with
        // no StopRecord.
        Voice.StartRecord(callBack, left.Add);
        Engine.Run(9.9f);
        Assert.Equal(0, seconds);
        Engine.Run(0.2f);
        Assert.InRange(seconds, 10f, 10.05f);
        Assert.Equal(9, left.Count);
        Assert.InRange(left[0], 8.9f, 9f);
    }

    [Fact]
    public void SavedVoiceIsReadAndPlayedById()
    {
        Mic(3);
        StartNoUpdate();
        var (id, bytes, seconds) = Record(1.5f);
        Voice.SaveVoice(id, bytes);
        // SaveVoice writes the bytes to the id's local path, and ReadVoice returns them from
        // there.
        Assert.Equal(bytes, File.ReadAllBytes(Voice.GetLocalCachePathOfAudioID(id)));
        Assert.Equal(bytes, Voice.ReadVoice(id));
        Voice.PlayVoice(id);
        Assert.True(Voice.IsPlaying());
        Assert.InRange(Voice.RecordAudio.clip.length, seconds - 0.021f, seconds);
        Engine.Run(seconds);
        // id ^ 1 flips the lowest bit, which gives a different id with no file. The earlier
        // playback has run its length by now, so nothing plays and ReadVoice gives null.
        Voice.PlayVoice(id ^ 1);
        Assert.Equal((false, null), (Voice.IsPlaying(), Voice.ReadVoice(id ^ 1)));
    }

    /// <summary>
    /// Each row is a byte string and the length PlayVoice must return; only the last row is
    /// accepted and plays a single sample, 1/8000 s.
    /// </summary>
    [Theory]
    [InlineData("", 0f)]
    [InlineData("010000", 0f)]
    [InlineData("FFFFFFFF", 0f)]
    [InlineData("0A0000000102", 0f)]
    [InlineData("02000000010205000000", 0f)]
    [InlineData("020000000102FEFFFFFF", 0f)]
    [InlineData("02000000010202000000", 1 / 8000f)]
    public void MalformedVoiceGivesZero(string hex, float length)
    {
        InitWithoutMain();
        Assert.Equal(length, Voice.PlayVoice(Convert.FromHexString(hex)));
    }

    [Fact]
    public void CleanupKeepsNewestFifteenRemoteAndNoLocal()
    {
        InitWithoutMain();
        // The folder that holds remote voice files; 20 remote files, 3 local ones and an unrelated
        // file are written.
        string dir = Directory.CreateDirectory(Path.GetDirectoryName(Voice.GetCachePathOfAudioID(1))).FullName;
        for (int i = 1; i <= 20; i++)
            File.WriteAllText(Voice.GetCachePathOfAudioID(i), "");
        for (int i = 1; i <= 3; i++)
            File.WriteAllText(Voice.GetLocalCachePathOfAudioID(i), "");
        File.WriteAllText(Voice.GetCachePathOfFileName("other.txt"), "");
        // What must remain: ids 6 to 20, the fifteen highest and also the last written, with
        // nine-digit names, plus other.txt. Ordinal order puts "Audio-" before "other.txt" because
        // capital A sorts before lower-case o.
        string[] kept = Enumerable.Range(6, 15).Select(i => $"Audio-{i:000000000}.au").Append("other.txt").ToArray();
        // A second Reset must change nothing.
        for (int run = 0; run < 2; run++)
        {
            Voice.Reset();
            Assert.Equal(kept, Directory.GetFiles(dir).Select(Path.GetFileName).Order(StringComparer.Ordinal));
        }
    }
}

public class LoadTests : CoreTest
{
    [Fact]
    public void LoadResGivesInAppOrCachedFileAndErrorsWhenMissing()
    {
        StartNoUpdate();
        // a.txt exists only in the app; b.txt is also cached, and the cached copy wins; c.bin
        // exists nowhere at first.
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "a.txt"), "in app");
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "b.txt"), "in app");
        Res.SaveTextToCache("b.txt", "cached");
        List<string> got = new List<string>();
        // Byte data shows as its length, so the two bytes of c.bin appear as 2, and a null after
        // Error adds nothing.
        Action<string, LoaderEvent, object> callBack = (path, e, data) => got.Add(path + e + (data is byte[] b ? b.Length : data));
        Res.LoadRes("a.txt", FileType.res_text, callBack);
        Res.LoadRes("b.txt", FileType.res_text, callBack);
        Res.LoadRes("c.bin", FileType.res_bytes, callBack);
        RunUntil(() => got.Count == 3);
        // An earlier Error does not block the path: once the file is on the server it loads, and
        // it is also written to the cache.
        File.WriteAllBytes(Path.Combine(Remote, "c.bin"), new byte[] { 1, 2 });
        Res.LoadRes("c.bin", FileType.res_bytes, callBack);
        RunUntil(() => got.Count == 4);
        Assert.Equal(new[] { "a.txtFinishin app", "b.txtFinishcached", "c.binError", "c.binFinish2" }, got);
        Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(InCache("c.bin")));
    }

    [Fact]
    public void AtMostFourLoadAtOnceAndAPathIsAskedOnce()
    {
        StartNoUpdate();
        // Binding to port 0 gets a free port from the system; the listener is stopped so that
        // HttpListener can take that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string url = LoadConfig.RemoteUrl = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using HttpListener http = new HttpListener();
        http.Prefixes.Add(url + "/");
        http.Start();
        ConcurrentQueue<HttpListenerContext> held = new ConcurrentQueue<HttpListenerContext>();
        // Requests are only queued here, never answered, so each download stays open until the
        // loop below replies.
        Task.Run(async () =>
        {
            while (http.IsListening)
                held.Enqueue(await http.GetContextAsync());
        });
        List<string> got = new List<string>();
        Action<string, LoaderEvent, object> callBack = (path, e, data) => got.Add(path.Replace(url, "") + "=" + data);
        // Seven paths with f0 twice, then the same web URL twice: seven distinct requests in all.
        foreach (string path in new[] { "f0", "f1", "f2", "f3", "f4", "f5", "f0" })
            Res.LoadRes(path, FileType.res_text, callBack);
        Res.LoadWebUrl(url + "/w", FileType.res_text, callBack);
        Res.LoadWebUrl(url + "/w", FileType.res_text, callBack);
        // Once four have arrived, 300 ms of real time and a second of game time pass and the count
        // is still four, which shows the cap.
        RunUntil(() => held.Count == 4);
        Task.Delay(300).Wait();
        Engine.Run(1);
        Assert.Equal(4, held.Count);
        int asked = 0;
        RunUntil(() =>
        {
            // Each held request is answered with its own path, which becomes the loaded text.
            for (; held.TryDequeue(out HttpListenerContext c); asked++)
            {
                c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(c.Request.Url.AbsolutePath));
                c.Response.Close();
            }
            // Nine callbacks in all, from seven LoadRes and two LoadWebUrl calls; the duplicates
            // get their own callbacks.
            return got.Count == 9;
        });
        // No Engine step follows, yet f1 is already in got at the next check, so a repeated path
        // completes within the call without a new request.
        Res.LoadRes("f1", FileType.res_text, callBack);
        Assert.Equal(7, asked);
        Assert.Equal(new[] { "/w=/w", "/w=/w", "f0=/f0", "f0=/f0", "f1=/f1", "f1=/f1", "f2=/f2", "f3=/f3", "f4=/f4", "f5=/f5" }, got.Order());
        Assert.Equal("/f3", File.ReadAllText(InCache("f3")));
    }

    [Fact]
    public void CacheWritesAndDeletesWorkInTheCache()
    {
        StartNoUpdate();
        Res.SaveToCache("d/x.bin", new byte[] { 7 });
        Res.SaveTextToCache("d/y.txt", "héllo");
        Assert.Equal((7, "héllo"), (File.ReadAllBytes(InCache("d/x.bin")).Single(), File.ReadAllText(InCache("d/y.txt"))));
        Res.DeleteCache("d/x.bin");
        Assert.Equal((false, true), (File.Exists(InCache("d/x.bin")), File.Exists(InCache("d/y.txt"))));
        // DeleteCache removes a whole folder as well as a single file.
        Res.DeleteCache("d");
        Assert.False(Directory.Exists(InCache("d")));
        // A file named blocked sits where a folder is needed, so writing blocked/z fails and shows
        // the Disk Full! tip.
        File.WriteAllText(InCache("blocked"), "");
        Res.SaveToCache("blocked/z", new byte[1]);
        Assert.Equal("Disk Full!", GameObject.Find("UIRoot").transform.Find("Tip_Bubble").GetComponent<UILabel>().text);
    }

    [Theory]
    [InlineData("../out.txt", false)]
    [InlineData(null, false)]
    [InlineData("in.txt", true)]
    public void PathsOutOfCacheOrFullResAppWriteNothing(string path, bool fullRes)
    {
        StartNoUpdate(fullRes);
        // null is swapped for an absolute path in Temp, which lies outside the cache.
        path ??= Path.Combine(Temp, "out.txt");
        // "../out.txt" resolves to one folder above the cache.
        string target = Path.GetFullPath(InCache(path));
        Res.SaveToCache(path, new byte[1]);
        Res.SaveTextToCache(path, "x");
        // The first two rows write nothing because the path leaves the cache; the third because
        // the app has full resources.
        Assert.False(File.Exists(target));
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.WriteAllText(target, "keep");
        // DeleteCache must not remove a file at such a path either.
        Res.DeleteCache(path);
        Assert.True(File.Exists(target));
    }
}

public class UpdateTests : CoreTest
{
    [Fact]
    public void NewerVersionDownloadsChangedAndNewFilesThenCityMusic()
    {
        // The server folder in the repository plays the remote side, holding a newer ver.txt and
        // the listed files.
        string server = RepoPath("stubs/ResServer");
        StartGame(server);
        RunUntil(() => Bg.isPlaying);
        foreach (string file in new[] { "ver.txt", "notice/notice.txt", "notice/event.txt" })
            Assert.Equal(File.ReadAllText(Path.Combine(server, file)), File.ReadAllText(InCache(file)));
        // Loading progress reaches 1 and the city track plays once the update has ended.
        Assert.Equal(("music_city", 1f), (Bg.clip.name, SceneManager.Instance.LoadingProgress));
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData("0.9.9", false)]
    [InlineData("1.0.0", true)]
    [InlineData("1.1.0", true)]
    public void EqualVersionsEndAtOnceNewerAppClearsCache(string storedApp, bool kept)
    {
        // No stored value behaves like an older app version.
        if (storedApp != null)
            PlayerPrefs.SetString("AppVersion", storedApp);
        string old = Path.Combine(Application.persistentDataPath, "sgvercache", "old.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(old));
        File.WriteAllText(old, "");
        StartNoUpdate();
        // Less than 0.3 s of game time passed before the music started, so the update ended
        // without a download.
        Assert.True(Time.time < 0.3f);
        // The in-app version is 1.0.0: a stored version that is missing or older clears the old
        // cache file, while an equal or newer one keeps it. Either way nothing is downloaded and
        // 1.0.0 is stored.
        Assert.Equal((kept, false, "1.0.0"), (File.Exists(old), File.Exists(InCache("ver.txt")), PlayerPrefs.GetString("AppVersion")));
    }

    [Fact]
    public void FailedDownloadOffersARetry()
    {
        string server = Directory.CreateDirectory(Path.Combine(Temp, "server")).FullName;
        // The server announces a newer version and two files but holds only ver.txt, so
        // downloading news.txt fails.
        File.WriteAllText(Path.Combine(server, "ver.txt"), "Ver:1.0.1|FileCount:2\nnotice/notice.txt|1001|25\nnews.txt|5|2\n");
        StartGame(server);
        Transform tip = null;
        // UIRoot may not exist yet, hence the null-conditional.
        RunUntil(() => (tip = GameObject.Find("UIRoot")?.transform.Find("Tip_ReUpdate")) != null);
        Assert.Equal("Failed to download news", SceneManager.Instance.LoadingTip);
        // Another second of game time does not start the music while the download stands failed.
        Engine.Run(1);
        Assert.False(Bg.isPlaying);
        File.WriteAllText(Path.Combine(server, "news.txt"), "hi");
        // Tap returns true for the retry tip, and the retried update now fetches news.txt.
        Assert.True(UICamera.Tap(tip.gameObject));
        RunUntil(() => Bg.isPlaying);
        // The tip has been destroyed, which makes it convert to false.
        Assert.False(tip);
        Assert.Equal(("hi", false), (File.ReadAllText(InCache("news.txt")), File.Exists(InCache("notice/notice.txt"))));
    }
}

public class TimeTests : CoreTest
{
    [Fact]
    public void DelayedCallsComeAfterTheirTimeOnce()
    {
        StartNoUpdate();
        int game = 0, real = 0;
        // Each timer fires once when its time is due: the first at 1 s, the second, created with
        // one more true, at 2 s.
        DelayManager.Instance.Create(() => game++, true).Start(1);
        DelayManager.Instance.Create(() => real++, true, true).Start(2);
        Engine.Run(0.9f);
        // Trace: nothing at 0.9 s, the 1 s call at 1.1 s, the 2 s call by 4.1 s, and neither
        // repeats.
        Assert.Equal((0, 0), (game, real));
        Engine.Run(0.2f);
        Assert.Equal((1, 0), (game, real));
        Engine.Run(3);
        Assert.Equal((1, 1), (game, real));
        // A call that destroys its own timer leaves the later timers running.
        Timer own = null;
        // own is read when the call runs, after the assignment has completed.
        own = DelayManager.Instance.Create(() => DelayManager.Instance.Destroy(own), true);
        own.Start(1);
        DelayManager.Instance.Create(() => game++, true).Start(1);
        Engine.Run(1.1f);
        Assert.Equal(2, game);
    }

    [Fact]
    public void UVScrollFollowsGameTimeAndSpeeds()
    {
        // No game start is needed; the scroll follows game time alone.
        GameObject go = new GameObject("Water");
        // The Renderer keeps the Material it first creates, so this reference sees the offsets the
        // script writes.
        Material material = go.AddComponent<Renderer>().material;
        UVScroll scroll = go.AddComponent<UVScroll>();
        (scroll.scrollSpeedX, scroll.scrollSpeedY) = (0.2f, -0.1f);
        Engine.Run(2, 0.5f);
        // Offset is speed times elapsed game time: 0.2 × 2 = 0.4 and -0.1 × 2 = -0.2.
        Assert.Equal((0.4f, -0.2f), (material.GetTextureOffset("_MainTex").x, material.GetTextureOffset("_MainTex").y));
        scroll.scrollSpeedX = 1;
        Engine.Step(0.5f);
        // The offset is recomputed from total time, not accumulated: after the speed change it is
        // 1 × 2.5 s = 2.5, not 0.4 + 0.5.
        Assert.Equal(2.5f, material.GetTextureOffset("_MainTex").x);
    }
}
