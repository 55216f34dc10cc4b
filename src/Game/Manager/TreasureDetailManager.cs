/*
 * Opens or closes the treasure detail window through WindowManager. The caller's data, the
 * treasure template and a type are passed as one object array in that order.
 */
using Assets.Scripts.Core.Base;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Template.item;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// Treasure details belong to the treasure detail window, another module's.
    /// </summary>
    public class TreasureDetailManager
    {
        public const int WINDOW_TREASURE_DETAIL = 5504;

        public static TreasureDetailManager Singleton
        {
            get { return SingletonProvider<TreasureDetailManager>.Instance; }
        }

        public void OpenTreasureDetail(object data, TreasureItemTemplate template, int type)
        {
            WindowManager.ToggleView(WINDOW_TREASURE_DETAIL, new object[] { data, template, type });
        }
    }
}
