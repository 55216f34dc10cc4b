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

        private static TreasureDetailManager m_Instance;

        public static TreasureDetailManager Singleton
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new TreasureDetailManager();
                return m_Instance;
            }
        }

        public void OpenTreasureDetail(object data, TreasureItemTemplate template, int type)
        {
            WindowManager.ToggleView(WINDOW_TREASURE_DETAIL, new object[] { data, template, type });
        }
    }
}
