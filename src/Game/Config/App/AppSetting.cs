using Assets.Scripts.Game.Constant;

namespace Assets.Scripts.Game.Config.App
{
    public class AppSetting
    {
        public AppConstant.LocaleInfo.Language Language = AppConstant.LocaleInfo.Language.en_US;
        /// <summary>Every resource ships in the app, so nothing is written to the cache.</summary>
        public bool IsFullResApp;
        public string ResVersion;
        public string AppVersion = "1.0.0";
        public static bool IsShowLog;
    }

    public class ServiceSetting
    {
    }

    public class VersionSetting
    {
    }

    public class GameServerSetting
    {
        public string Host;
        public int Port;
    }
}
