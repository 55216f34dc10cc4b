/*
 * Holds the load path of each effect sound as a public string field named after its
 * AudioEffectSoundType member, served through one lazily created instance. AudioManager reads a
 * field by the enum member's name, so a member added to the enum needs a field with the same name.
 */
using Assets.Scripts.Core.Utils;

namespace Assets.Scripts.Core.Audio
{
    public class EffectAudioDefine
    {
        public enum AudioEffectSoundType
        {
            None = 0,
            Default,
            OnBattleWin,
            OnBattleLose,
            OnBattleBoyDie,
            OnBattleGirlDie,
            OnCardlevelup,
            OnDuanzao,
            OnReward,
            OnStar,
            OnTab,
            OnBattleEnd
        }

        public string None = string.Empty;

        public string Default = "sound/sound_battlewin";

        public string OnBattleWin = "sound/sound_win";
        public string OnBattleLose = "sound/sound_lose";
        public string OnBattleBoyDie = "sound/sound_boy_die";
        public string OnBattleGirlDie = "sound/sound_girl_die";

        public string OnCardlevelup = "sound/ui_cardlevelup";
        public string OnDuanzao = "sound/ui_duanzao";
        public string OnReward = "sound/ui_reward";
        public string OnStar = "sound/ui_star";
        public string OnTab = "sound/ui_tab";

        public string OnBattleEnd = "sound/sound_end";

        /// <summary>
        /// Created on first access; the private constructor leaves Singleton as the only way to get
        /// an instance, and AudioManager reads its field values from it.
        /// </summary>
        private static EffectAudioDefine m_Instance;

        public static EffectAudioDefine Singleton
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new EffectAudioDefine();
                return m_Instance;
            }
        }

        private EffectAudioDefine()
        {

        }
    }
}
