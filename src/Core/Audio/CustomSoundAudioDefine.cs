/*
 * Kinds of custom sound; AudioManager maps Skill and Npc to their load folders.
 */
namespace Assets.Scripts.Core.Audio
{
    public class CustomSoundAudioDefine
    {
        public enum CustomSoundType
        {
            None = 0,
            Skill,
            Npc
        }
    }
}
