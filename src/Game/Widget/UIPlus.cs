using UnityEngine;

namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// Sets the text and colour of the UILabel on the same object.
    /// </summary>
    public class UIPlus : MonoBehaviour
    {
        public string Text
        {
            set { GetComponent<UILabel>().text = value; }
        }

        public Color Color
        {
            set { GetComponent<UILabel>().color = value; }
        }
    }
}
