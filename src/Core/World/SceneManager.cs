using System;
using Assets.Scripts.Core.Base;
using UnityEngine;

namespace Assets.Scripts.Core.World
{
    /// <summary>
    /// Keeps the loading screen's tip and progress bar.
    /// </summary>
    public class SceneManager
    {
        public string LoadingTip;
        public float LoadingProgress;

        public static SceneManager Instance
        {
            get { return SingletonProvider<SceneManager>.Instance; }
        }

        public void UpdateLoadingTip(string tip)
        {
            LoadingTip = tip;
            Debug.Log("loading: " + tip);
        }

        /// <summary>
        /// Moves the bar to progress (0 to 1); the bar would take duration seconds to get there.
        /// </summary>
        public void UpdateLoadingProgress(float progress, Action onEnd, float duration)
        {
            LoadingProgress = progress;
            if (onEnd != null)
                onEnd();
        }
    }
}
