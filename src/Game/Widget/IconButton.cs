using UnityEngine;

namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// Marks an icon that is tapped as a button.
    /// </summary>
    public class IconButton : MonoBehaviour
    {
    }
}
