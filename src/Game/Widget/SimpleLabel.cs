using UnityEngine;

namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// A title and a content text, in the child labels "Label_Title" and "Label_Content".
    /// </summary>
    public class SimpleLabel : MonoBehaviour
    {
        public string Title
        {
            set { transform.Find("Label_Title").GetComponent<UILabel>().text = value; }
        }

        public string Content
        {
            set { transform.Find("Label_Content").GetComponent<UILabel>().text = value; }
        }

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }
    }
}
