/*
 * Stores each on/off setting in PlayerPrefs as the string "1" or "0" and reads any unset key as
 * on. A notification is posted only when a write actually changes the stored value.
 */
using Assets.Scripts.Core.Base;
using Assets.Scripts.Core.Manager;
using UnityEngine;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// The player's settings, kept in PlayerPrefs. A change is posted as
    /// "SETTING_CHANGEDNew" + name + "_1" with the new value.
    /// </summary>
    public class SettingManager
    {
        public static SettingManager Singleton
        {
            get { return SingletonProvider<SettingManager>.Instance; }
        }

        public bool OpenSound
        {
            get { return Get("OpenSound"); }
            set { Set("OpenSound", value); }
        }

        public bool OpenSoundEffect
        {
            get { return Get("OpenSoundEffect"); }
            set { Set("OpenSoundEffect", value); }
        }

        private bool Get(string name)
        {
            // Any stored value other than "1" reads as off.
            return PlayerPrefs.GetString(name, "1") == "1";
        }

        private void Set(string name, bool value)
        {
            // Returning on an equal value keeps listeners from hearing a change that did not
            // happen.
            if (Get(name) == value)
                return;
            PlayerPrefs.SetString(name, value ? "1" : "0");
            NotificationManager.Instance.Notify("SETTING_CHANGEDNew" + name + "_1", value);
        }
    }
}
