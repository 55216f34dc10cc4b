/*
 * Holds the load path of each UI sound as a public string field named after its AudioUISoundType
 * member, served through one lazily created instance that AudioManager reads fields from by name.
 */
using Assets.Scripts.Core.Utils;

namespace Assets.Scripts.Core.Audio
{
    public class UISoundAudioDefine
    {
        public enum AudioUISoundType
        {
            None = 0,
            Default,
            OnClick
        }

        public string None = string.Empty;

        /// <summary>
        /// Default and OnClick load the same file, but AudioManager caches them under separate enum
        /// keys.
        /// </summary>
        public string Default = "sound/ui_tab";

        public string OnClick = "sound/ui_tab";

        private static UISoundAudioDefine m_Instance;

        public static UISoundAudioDefine Singleton
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new UISoundAudioDefine();
                return m_Instance;
            }
        }

        private UISoundAudioDefine()
        {

        }
    }
}
