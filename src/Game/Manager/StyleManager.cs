using UnityEngine;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// Shared looks for screens.
    /// </summary>
    public class StyleManager
    {
        private static StyleManager m_Instance;

        public static StyleManager Singleton
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new StyleManager();
                return m_Instance;
            }
        }

        private StyleManager()
        {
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
