/*
 * Starts the game from Unity's Start. The app manager is set up, the key=value settings file in
 * StreamingAssets fills the app and server settings, and logging is set up. Then the resource,
 * audio and voice managers start and the version update runs. When the update finishes, the client
 * connects to the configured server and the main city music starts. Each frame, Update drives the
 * resource, delay, timer and network managers.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Core.Audio;
using Assets.Scripts.Core.Load;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Game.Config.App;
using Assets.Scripts.Game.Constant;
using Assets.Scripts.Game.Message;
using UnityEngine;

/// <summary>
/// The game's start, on the scene's "Main" object: reads the settings, inits the managers, runs
/// the version update and then goes on into the game. Drives the managers every frame.
/// </summary>
public class Main : MonoBehaviour
{
    public const string SETTINGS_FILE = "settings.txt";

    void Start()
    {
        AppManager.Instance.Init();
        Dictionary<string, string> settings = ReadSettings();
        AppSetting appSetting = AppManager.Instance.AppSetting;
        // Each key read from settings must be present, or the dictionary throws. The language
        // value must match a Language enum name exactly.
        appSetting.Language = (AppConstant.LocaleInfo.Language)System.Enum.Parse(typeof(AppConstant.LocaleInfo.Language), settings["language"]);
        appSetting.AppVersion = settings["appVersion"];
        appSetting.IsFullResApp = settings["fullResApp"] == "1";
        AppSetting.IsShowLog = settings["showLog"] == "1";
        AppManager.Instance.GameServerSetting.Host = settings["gameServerHost"];
        AppManager.Instance.GameServerSetting.Port = int.Parse(settings["gameServerPort"]);
        // Logging is set up only after showLog and the other settings have been read.
        AppManager.Instance.InitLog();

        ResourceManager.Instance.Init();
        LoadConfig.RemoteUrl = settings["resUrl"];
        AudioManager.Instance.Init();
        VoiceManager.Instance.Init();
        UpdateManager.Instance.Start(OnUpdateEnd);
    }

    private static Dictionary<string, string> ReadSettings()
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, SETTINGS_FILE)))
        {
            int i = line.IndexOf('=');
            // Lines that start with # and lines with nothing before the '=' are skipped. Both
            // sides are trimmed, and a repeated key keeps its last value.
            if (i > 0 && !line.StartsWith("#"))
                settings[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
        }
        return settings;
    }

    private void OnUpdateEnd()
    {
        GameServerSetting server = AppManager.Instance.GameServerSetting;
        NetClient.Instance.Connect(server.Host, server.Port);
        AudioManager.Instance.SetBackgroundSoundType(BackgroundAudioDefine.AudioBackgroundSoundType.MainCity);
    }

    void Update()
    {
        ResourceManager.Instance.Update();
        DelayManager.Instance.Update();
        TimerManager.Instance.Update();
        NetClient.Instance.Update();
    }
}
