/*
 * Holds the load path of each background track as a public string field named after its
 * AudioBackgroundSoundType member, served through one lazily created instance. AudioManager finds
 * each field by the enum member's name, so the two lists of names must match.
 */
using Assets.Scripts.Core.Utils;

namespace Assets.Scripts.Core.Audio
{
    public class BackgroundAudioDefine
    {
        public enum AudioBackgroundSoundType
        {
            None = 0,
            Default,
            LogIn,
            MainCity,
            OnBattle,
            OnBattle2,
            OnRaid,
            OnArena,
            OnBang
        }

        /// <summary>
        /// None maps to no path; AudioManager returns before it would look this field up.
        /// </summary>
        public string None = string.Empty;

        public string Default ="music/music_city";
        public string LogIn = "music/music_bang";
        /// <summary>
        /// LogIn and OnBang share one file, as do Default and MainCity, but AudioManager caches
        /// them under separate enum keys.
        /// </summary>
        public string OnBang = "music/music_bang";

        public string MainCity = "music/music_city";
        public string OnBattle = "music/music_battle1";
        public string OnBattle2 = "music/music_battle2";

        public string OnRaid = "music/music_raid";
        public string OnArena = "music/music_arena";
        
        private static BackgroundAudioDefine m_Instance;

        public static BackgroundAudioDefine Singleton
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new BackgroundAudioDefine();
                return m_Instance;
            }
        }

        private BackgroundAudioDefine()
        {

        }
    }
}
