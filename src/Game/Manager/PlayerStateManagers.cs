using System.Collections.Generic;
using Assets.Scripts.Core.Base;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Message.ModelLocator;
using Assets.Scripts.Game.Template;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// Red-dot counts by activity, as the server pushes them.
    /// </summary>
    public class RemindFlagManager
    {
        public Dictionary<int, int> ActivityDic = new Dictionary<int, int>();
        /// <summary>The plunder red dot: some treasure can be combined.</summary>
        public bool PlunderFlag;

        public static RemindFlagManager Singleton
        {
            get { return SingletonProvider<RemindFlagManager>.Instance; }
        }

        public void PlunderFlagChange()
        {
            PlunderFlag = PlunderManager.Singleton.GetComposeIndex != -1;
        }
    }

    /// <summary>
    /// The activities that the server says are closed.
    /// </summary>
    public class ActivitysManager
    {
        public List<int> ClosedActivities = new List<int>();

        public static ActivitysManager Singleton
        {
            get { return SingletonProvider<ActivitysManager>.Instance; }
        }

        public bool IsCloseActivity(int id)
        {
            return ClosedActivities.Contains(id);
        }
    }

    /// <summary>
    /// The functions that open at a player level (Data/func_open).
    /// </summary>
    public class FuncOpenManager
    {
        private Dictionary<int, int> m_OpenLevels;

        public static FuncOpenManager Instance
        {
            get { return SingletonProvider<FuncOpenManager>.Instance; }
        }

        public bool IsFuncOpen(int id)
        {
            if (m_OpenLevels == null)
            {
                m_OpenLevels = new Dictionary<int, int>();
                foreach (string[] row in TableReader.Read("func_open"))
                    m_OpenLevels[int.Parse(row[0])] = int.Parse(row[1]);
            }
            int level;
            return m_OpenLevels.TryGetValue(id, out level) && PlayerModelLocator.Singleton.Level >= level;
        }
    }

    /// <summary>
    /// Item information belongs to the shop's item-info window, another module's.
    /// </summary>
    public class ShopManager
    {
        public const int WINDOW_ITEM_INFO = 4401;

        public static ShopManager Singleton
        {
            get { return SingletonProvider<ShopManager>.Instance; }
        }

        public void ShowItemInfo(int id, int type)
        {
            WindowManager.ToggleView(WINDOW_ITEM_INFO, new int[] { id, type });
        }
    }
}
