namespace Assets.Scripts.Game.Constant
{
    public class AppConstant
    {
        /// <summary>
        /// Device levels from the lowest up; AppManager.IsLower reads the first three as low.
        /// </summary>
        public enum SettingLevelEnum
        {
            AUTO = 0,
            LOW,
            MEDIUM,
            HIGH,
            ULTRA,
            SUPER
        }

        public class LocaleInfo
        {
            public enum Language
            {
                zh_CN,
                zh_TW,
                en_US,
                vi_VN,
                th_TH
            }
        }
    }
}
