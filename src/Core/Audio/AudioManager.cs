/*
 * Plays game sound through AudioSource components placed under the scene object named "Main": one
 * looping source for background music and a new, short-lived source for each UI, effect or custom
 * sound. Clips come from per-category caches keyed by enum value or by a type-and-name string. On
 * a miss, a clip is loaded through AssetsManager from a path that GetPathByType reads by
 * reflection from the matching *AudioDefine singleton. Init must run before any other call,
 * because it builds the caches and the background source and applies the saved mute settings.
 * Reset tears down the one-shot sources and caches and drops the setting subscriptions, while
 * volume and mute flags are read whenever a new sound starts.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core.Base;
using Assets.Scripts.Core.Load;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Game.Constant;
using Assets.Scripts.Game.Manager;

namespace Assets.Scripts.Core.Audio
{
    public class AudioManager : BaseManager
    {
        /// <summary>
        /// Parent of every source this class creates; Init finds it by name, so a "Main" object
        /// must exist in the scene at that point.
        /// </summary>
        private GameObject m_AudioSourceRoot;
        private LruCacheHelper<UISoundAudioDefine.AudioUISoundType, AudioClip> m_UISoundClipStore;
        private LruCacheHelper<EffectAudioDefine.AudioEffectSoundType, AudioClip> m_EffectSoundClipStore;
        private LruCacheHelper<string, AudioClip> m_CustomSoundClipStore;
        private LruCacheHelper<BackgroundAudioDefine.AudioBackgroundSoundType, AudioClip> m_BackgroundSoundClipStore;


        /// <summary>
        /// Used as both arguments for the three non-background caches, and as the count of tracked
        /// sources at which AudioPlaySound sweeps finished ones.
        /// </summary>
        private int m_StoreSizeMax = 5;

        /// <summary>
        /// One-shot sources still tracked; finished ones are not removed when they end but later,
        /// by ClearAudioStore.
        /// </summary>
        private List<AudioSource> m_AudioSourceStore;
        private AudioSource m_BgAudioSource;
        /// <summary>
        /// Applied to each new one-shot source in AudioPlaySound; m_fBgVolume stays 0 until
        /// SetBgVolume or SetBackgroundSoundType sets it.
        /// </summary>
        private float m_fVolume = 1;
        private float m_fBgVolume = 0;
        /// <summary>
        /// True while effects are switched off; PlayUISound, PlayEffectSound and PlayCustomSound
        /// return at once while it is set, so no source is created.
        /// </summary>
        private bool m_bIsMute = false;

        public static AudioManager Instance
        {
            get { return SingletonProvider<AudioManager>.Instance; }
        }

        public override void Init()
        {
            m_UISoundClipStore = new LruCacheHelper<UISoundAudioDefine.AudioUISoundType, AudioClip>(m_StoreSizeMax, m_StoreSizeMax);
            m_EffectSoundClipStore = new LruCacheHelper<EffectAudioDefine.AudioEffectSoundType, AudioClip>(m_StoreSizeMax, m_StoreSizeMax);
            m_CustomSoundClipStore = new LruCacheHelper<string, AudioClip>(m_StoreSizeMax, m_StoreSizeMax);
            m_BackgroundSoundClipStore = new LruCacheHelper<BackgroundAudioDefine.AudioBackgroundSoundType, AudioClip>(2, 2);

            m_AudioSourceStore = new List<AudioSource>();

            // A missing "Main" object leaves this null, and the transform access below then
            // throws.
            m_AudioSourceRoot = GameObject.Find("Main");

            GameObject backgroundSoundGo = new GameObject();
            backgroundSoundGo.transform.parent = m_AudioSourceRoot.transform;
            backgroundSoundGo.name = "BackgroundAudioSource";
            backgroundSoundGo.transform.localPosition = Vector3.zero;
            
            m_BgAudioSource = backgroundSoundGo.AddComponent<AudioSource>();
            // Adds an AudioListener on the background object, which Unity needs to hear any of the
            // sources.
            backgroundSoundGo.AddComponent<AudioListener>();

            // These run after the background source exists because MuteBackgroundSound writes to
            // it; both calls also write the value back into SettingManager.
            MuteBackgroundSound(SettingManager.Singleton.OpenSound);
            MuteEffect(SettingManager.Singleton.OpenSoundEffect);
            // Setting changes arrive as messages whose MsgValue is cast straight to bool (true
            // means sound on).
            NotificationManager.Instance.Subscribe("SETTING_CHANGEDNewOpenSound_1", MuteBackgroundChange);
            NotificationManager.Instance.Subscribe("SETTING_CHANGEDNewOpenSoundEffect_1", MuteEffectChange);
        }

        public override void Reset()
        {
            if (m_AudioSourceStore != null)
            {
                // DestroyImmediate removes each one-shot object at once rather than at frame end,
                // and the list is then emptied.
                for (int i = 0; i < m_AudioSourceStore.Count; i++ )
                {
                    UnityEngine.Object.DestroyImmediate(m_AudioSourceStore[i].gameObject);
                }

                m_AudioSourceStore.Clear();
            }

            // The background source object stays; only its clip is stopped and cleared.
            StopBg();
            ClearClipByList();

            // Removes the same handlers Init added, so calling Init again after Reset does not
            // register them twice.
            NotificationManager.Instance.UnSubscribe("SETTING_CHANGEDNewOpenSound_1", MuteBackgroundChange);
            NotificationManager.Instance.UnSubscribe("SETTING_CHANGEDNewOpenSoundEffect_1", MuteEffectChange);
        }

        public override void Destroy()
        {
            Reset();
        }

        private void ClearClipByList()
        {
            if(m_UISoundClipStore != null)
                m_UISoundClipStore.Clear();

            if (m_EffectSoundClipStore != null)
                m_EffectSoundClipStore.Clear();

            if (m_CustomSoundClipStore != null)
                m_CustomSoundClipStore.Clear();

            if (m_BackgroundSoundClipStore != null)
                m_BackgroundSoundClipStore.Clear();
        }

        public void SetVolume(float volume)
        {
            m_fVolume = volume;  

            // Finished sources are swept first, so only those still playing get the new volume;
            // sources created later take m_fVolume in AudioPlaySound.
            ClearAudioStore();
            foreach (var elem in m_AudioSourceStore)
            {
                elem.volume = m_fVolume;
            }
        }

        public void SetBgVolume(float volume)
        {
            m_fBgVolume = volume;
            // Writes to the background source directly, so Init must have run first.
            m_BgAudioSource.volume = m_fBgVolume;
        }

        void MuteBackgroundChange(MessageObject msg)
        {
            MuteBackgroundSound((bool)msg.MsgValue);    
        }

        void MuteEffectChange(MessageObject msg)
        {
            MuteEffect((bool)msg.MsgValue);
        }

        public void MuteBackgroundSound(bool openStatus)
        {
            // openStatus true means sound on, so mute is its inverse; the value is then saved so
            // the setting and the source agree.
            m_BgAudioSource.mute = !openStatus;
            Logger.Log("m_BgAudioSource.mute:" + m_BgAudioSource.mute);
            
            //save the status
            SettingManager.Singleton.OpenSound = openStatus;
        }

        public void MuteEffect(bool openStatus)
        {
            // Only sources still playing after the sweep are muted here; new sounds are blocked by
            // the m_bIsMute checks in the Play methods instead.
            m_bIsMute = !openStatus;

            ClearAudioStore();
            foreach (var elem in m_AudioSourceStore)
            {
                elem.mute = !openStatus;
                Logger.Log("elem.mute:" + elem.mute);
            }

            //save the status
            SettingManager.Singleton.OpenSoundEffect = openStatus;
        }

        public void ResetBackgroundSoundPitch()
        {
            if (m_BgAudioSource != null)
            {
                m_BgAudioSource.pitch = 1f;
            }
        }

        public float GetVolume()
        {
            return m_fVolume;
        }

        public float GetBgVolume()
        {
            return m_fBgVolume;
        }

        public void PlayUISound(UISoundAudioDefine.AudioUISoundType type)
        {
            if (m_bIsMute)
                return;
          
            // A null clip, from None or from a failed load, plays nothing.
            AudioClip clip = GetAudioClipByType(type);
            if (null != clip)
            {
                AudioPlaySound(clip);
            }
        }

        public void PlayEffectSound(EffectAudioDefine.AudioEffectSoundType type)
        {
            if (m_bIsMute)
                return;

            AudioClip clip = GetAudioClipByType(type);
            if (null != clip)
            {
                AudioPlaySound(clip);
            }
        }

        public void PlayCustomSound(string musicName,CustomSoundAudioDefine.CustomSoundType type,bool isClearPre= false)
        {
            if (m_bIsMute)
                return;

            // NPC voice clips are skipped entirely when the app language is en_US or vi_VN.
            if (type == CustomSoundAudioDefine.CustomSoundType.Npc)
            {
                if (AppManager.Instance.AppSetting.Language == AppConstant.LocaleInfo.Language.en_US || AppManager.Instance.AppSetting.Language == AppConstant.LocaleInfo.Language.vi_VN)
                {
                    return;
                }
            }

            AudioClip clip = GetAudioClipByPath(musicName,type);
            if (null != clip)
            {
                // With isClearPre, every tracked one-shot source is stopped and removed before the
                // new one starts, but only when a clip was found.
                if (isClearPre)
                    DestoryAudioStore();
                AudioPlaySound(clip);
            }
        }

        public void SetBackgroundSoundType(BackgroundAudioDefine.AudioBackgroundSoundType type)
        {
            // Battle, second battle and raid music play at 0.7 volume and everything else at full
            // volume; the volume changes even if the clip then fails to load.
            if (type == BackgroundAudioDefine.AudioBackgroundSoundType.OnBattle || type == BackgroundAudioDefine.AudioBackgroundSoundType.OnBattle2 || type == BackgroundAudioDefine.AudioBackgroundSoundType.OnRaid)
            {
                SetBgVolume(0.7f);
            }
            else
            {
                SetBgVolume(1f);
            }

            AudioClip clip = GetAudioClipByType(type);
            if (null != clip)
            {
                AudioPlayBg(clip);
            }
        }

        /// <summary>
        /// None is never loaded. A null from the cache counts as a miss and falls through to
        /// AssetsManager, and a loaded clip is cached. A failed load returns null without caching,
        /// so the load is tried again on the next call.
        /// </summary>
        private AudioClip GetAudioClipByType(UISoundAudioDefine.AudioUISoundType type)
        {
            if (type == UISoundAudioDefine.AudioUISoundType.None)
                return null;

            AudioClip clip = m_UISoundClipStore.Get(type);
            if (clip != null)
                return clip;
           
            clip = AssetsManager.Instance.LoadAudioClip(GetPathByType(type));
            if (null != clip)
            {
                m_UISoundClipStore.Add(type, clip);
                return clip;
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the UI variant, against the background cache.
        /// </summary>
        private AudioClip GetAudioClipByType(BackgroundAudioDefine.AudioBackgroundSoundType type)
        {
            if (type == BackgroundAudioDefine.AudioBackgroundSoundType.None)
                return null;

            AudioClip clip = m_BackgroundSoundClipStore.Get(type);
            if (clip != null)
                return clip;

            clip = AssetsManager.Instance.LoadAudioClip(GetPathByType(type));
            if (null != clip)
            {
                m_BackgroundSoundClipStore.Add(type, clip);
                return clip;
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the UI variant, against the effect cache.
        /// </summary>
        private AudioClip GetAudioClipByType(EffectAudioDefine.AudioEffectSoundType type)
        {
            if (type == EffectAudioDefine.AudioEffectSoundType.None)
                return null;
            
            AudioClip clip = m_EffectSoundClipStore.Get(type);
            if (clip != null)
                return clip;
            
            clip = AssetsManager.Instance.LoadAudioClip(GetPathByType(type));
            if (null != clip)
            {
                m_EffectSoundClipStore.Add(type, clip);
                return clip;
            }
            return null;
        }

        /// <summary>
        /// Custom clips are cached by type and name, so a skill and an NPC clip with the same name
        /// keep their own entries.
        /// </summary>
        private AudioClip GetAudioClipByPath(string path,CustomSoundAudioDefine.CustomSoundType type)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            // The enum prints its member name, so type Npc with name "hello" gives the key
            // "Npc/hello".
            AudioClip clip = m_CustomSoundClipStore.Get(type + "/" + path);
            if (clip != null)
                return clip;

            string customPath = string.Empty;
            // Skill names load from "skill/<name>" and Npc names from "npc/<name>".
            if (type == CustomSoundAudioDefine.CustomSoundType.Skill)
                customPath = "skill";
            else if (type == CustomSoundAudioDefine.CustomSoundType.Npc)
                customPath = "npc";
                
            clip = AssetsManager.Instance.LoadAudioClip(customPath + "/" + path);
            if (null != clip)
            {
                m_CustomSoundClipStore.Add(type + "/" + path, clip);
                return clip;
            }

            return null;
        }

        private void AudioPlayBg(AudioClip clip)
        {
            // Passing the current clip does nothing, so repeated calls with the same track do not
            // restart it. A new clip is set to loop, and Play is called only if the source is not
            // already playing.
            if (m_BgAudioSource.clip != clip)
            {
                m_BgAudioSource.clip = clip;
                m_BgAudioSource.loop = true;

                if (m_BgAudioSource.isPlaying)
                    return;
                m_BgAudioSource.Play();
            }   
        }

        public void StopBg()
        {
            if (m_BgAudioSource == null)
                return;

            m_BgAudioSource.Stop();
            // Clearing the clip makes the next AudioPlayBg treat any clip as new, including the
            // one just stopped.
            m_BgAudioSource.clip = null;
        }

        private void AudioPlaySound(AudioClip clip)
        {
            // At five or more tracked sources, finished ones are swept; if all of them are still
            // playing, none is removed and the list grows past five.
            if (m_AudioSourceStore.Count >= m_StoreSizeMax)
            {
                ClearAudioStore();
            }

            // Each sound gets a fresh GameObject and source, so several sounds can play at once.
            GameObject soundGo = new GameObject();
            soundGo.transform.parent = m_AudioSourceRoot.transform;
            soundGo.name = "AudioSource";
            soundGo.transform.localPosition = Vector3.zero;

            AudioSource audioSource = soundGo.AddComponent<AudioSource>();
            audioSource.clip = clip;
            audioSource.volume = m_fVolume;
            audioSource.Play();

            m_AudioSourceStore.Add(audioSource);
        }

        void ClearAudioStore()
        {
            // The index advances only past kept entries, because RemoveAt shifts the next entry
            // into slot i; Unity carries out Destroy at the end of the frame.
            for (int i = 0; i < m_AudioSourceStore.Count; )
            {
                if (m_AudioSourceStore[i].isPlaying == false)
                {
                    AudioSource elem = m_AudioSourceStore[i];
                    m_AudioSourceStore.RemoveAt(i);
                    UnityEngine.GameObject.Destroy(elem.gameObject);
                }
                else
                    i++;
            }
        }

        void DestoryAudioStore()
        {
            for (int i = 0; i < m_AudioSourceStore.Count; )
            {
                // Unity's bool conversion is false for a source whose object is already destroyed.
                // Such entries are skipped and stay in the list, while each live source is stopped
                // and removed.
                if (m_AudioSourceStore[i])
                {
                    AudioSource elem = m_AudioSourceStore[i];
                    elem.Stop();
                    m_AudioSourceStore.RemoveAt(i);
                    UnityEngine.GameObject.Destroy(elem.gameObject);
                }
                else
                    i++;
            }
        }

        /// <summary>
        /// Reflection finds a public field named exactly like the enum member; for example,
        /// OnBattle reads "music/music_battle1". An enum member with no same-named field leaves fi
        /// null.
        /// </summary>
        public string GetPathByType(BackgroundAudioDefine.AudioBackgroundSoundType type)
        {
            BackgroundAudioDefine audio = BackgroundAudioDefine.Singleton;
            FieldInfo fi = audio.GetType().GetField(type.ToString(), BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);

            return (string)fi.GetValue(audio);
        }

        /// <summary>
        /// Same reflection lookup; for example, OnTab gives "sound/ui_tab".
        /// </summary>
        public string GetPathByType(EffectAudioDefine.AudioEffectSoundType type)
        {
            EffectAudioDefine audio = EffectAudioDefine.Singleton;
            FieldInfo fi = audio.GetType().GetField(type.ToString(), BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);

            return (string)fi.GetValue(audio);
        }

        /// <summary>
        /// Same reflection lookup; for example, OnClick gives "sound/ui_tab".
        /// </summary>
        public string GetPathByType(UISoundAudioDefine.AudioUISoundType type)
        {
            UISoundAudioDefine audio = UISoundAudioDefine.Singleton;
            FieldInfo fi = audio.GetType().GetField(type.ToString(), BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);

            return (string)fi.GetValue(audio);
        }
    }//end of AudioManager
}
