using UnityEngine;

namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// A button whose text is the UILabel in its children.
    /// </summary>
    public class SimpleButton : MonoBehaviour
    {
        public string Label
        {
            set { GetComponentsInChildren<UILabel>(true)[0].text = value; }
        }

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }
    }
}
