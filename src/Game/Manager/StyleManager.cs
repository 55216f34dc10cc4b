using Assets.Scripts.Core.Base;
using UnityEngine;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// Shared looks for screens.
    /// </summary>
    public class StyleManager
    {
        public static StyleManager Singleton
        {
            get { return SingletonProvider<StyleManager>.Instance; }
        }

        /// <summary>
        /// Greys every sprite under go (go included, inactive ones too), or restores white.
        /// </summary>
        public void SetObjectGray(GameObject go, bool gray)
        {
            foreach (UISprite sprite in go.GetComponentsInChildren<UISprite>(true))
                sprite.color = gray ? Color.gray : Color.white;
        }
    }
}
