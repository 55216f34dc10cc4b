using System;
using Assets.Scripts.Core.Base;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.UI;
using UnityEngine;

namespace Assets.Scripts.Core.World
{
    /// <summary>
    /// Floating tips and the retry prompt, shown under the scene's UIRoot.
    /// </summary>
    public class TipManager
    {
        private const float BUBBLE_SECONDS = 2f;

        public static TipManager Instance
        {
            get { return SingletonProvider<TipManager>.Instance; }
        }

        public static Transform UIRoot
        {
            get
            {
                GameObject root = GameObject.Find("UIRoot");
                return (root ? root : new GameObject("UIRoot")).transform;
            }
        }

        /// <summary>
        /// Shows text for a moment under parent (the UIRoot when null), then calls onEnd.
        /// </summary>
        public void Bubble(string text, Transform parent, string style, Action onEnd = null)
        {
            GameObject bubble = NewLabel("Tip_Bubble", text, parent);
            bubble.GetComponent<UILabel>().color = style == CSS.Styles.STYLE_GREEN_TIP_Label ? Color.green : Color.white;
            GameUtils.DelayExcute(BUBBLE_SECONDS, delegate
            {
                UnityEngine.Object.Destroy(bubble);
                if (onEnd != null)
                    onEnd();
            });
        }

        /// <summary>
        /// Tells that the update failed; a tap on the prompt closes it and retries.
        /// </summary>
        public void OnFailReUpdate(Action retry)
        {
            GameObject prompt = NewLabel("Tip_ReUpdate", Lang.GetValue(MoudleName.preLoading, "retry"), null);
            NGUITools.AddWidgetCollider(prompt);
            UIEventListener.Get(prompt).onClick = delegate
            {
                UnityEngine.Object.Destroy(prompt);
                retry();
            };
        }

        private GameObject NewLabel(string name, string text, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent ? parent : UIRoot;
            go.AddComponent<UILabel>().text = text;
            return go;
        }
    }
}
