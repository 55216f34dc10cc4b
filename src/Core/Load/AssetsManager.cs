/*
 * Gives one shared AssetsManager through SingletonProvider; LoadAudioClip fetches an AudioClip by
 * its path under a Resources folder.
 */
using Assets.Scripts.Core.Base;
using UnityEngine;

namespace Assets.Scripts.Core.Load
{
    public class AssetsManager
    {
        public static AssetsManager Instance
        {
            get { return SingletonProvider<AssetsManager>.Instance; }
        }

        public AudioClip LoadAudioClip(string path)
        {
            return Resources.Load<AudioClip>(path);
        }
    }
}
