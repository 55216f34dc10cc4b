/*
 * Opens the reward popup, either from a reward id, in which case its template's reward list is
 * used, or from a reward list directly. A static field holds the popup on screen, and opening a
 * new popup destroys the one it holds first. OnDestroy clears the field only when it still points
 * at the popup being destroyed, so tearing down an older popup cannot clear a newer one.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.World;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Template.reward;
using UnityEngine;

namespace Assets.Scripts.Game.Moudles.Reward
{
    /// <summary>
    /// A popup under the UIRoot with a title, a text and one item per reward; a tap closes it.
    /// A new popup replaces the one still shown.
    /// </summary>
    public class WindowPrizeTip : UIWindow
    {
        private static WindowPrizeTip current;

        public static void OpenPrizeTip(int rewardId, string title, string content)
        {
            OpenPrizeTip(RewardManager.Instance.GetRewardTemplateById(rewardId).Rewards, title, content);
        }

        public static void OpenPrizeTip(List<RewardInfo> rewards, string title, string content)
        {
            if (current != null)
                current.Destroy();
            current = new WindowPrizeTip(rewards, title, content);
            current.Show(TipManager.UIRoot);
            current.Open();
        }

        private WindowPrizeTip(List<RewardInfo> rewards, string title, string content)
        {
            Load("Reward/Window_PrizeTip");
            FindChildComponent<UILabel>("Label_Title").text = title;
            FindChildComponent<UILabel>("Label_Content").text = content;
            Transform grid = FindChild("Grid").transform;
            for (int i = 0; i < rewards.Count; i++)
            {
                // The items show a name and count but have no info tap. They are named Reward0,
                // Reward1 and so on, in list order.
                UIRewardItem item = new UIRewardItem(grid, true, true, RewardStyle.Normal, false);
                item.ViewRoot.name = "Reward" + i;
                // The table's integer type is cast to RewardType, so 1 gives Item and 3 gives
                // Diamond.
                item.SetData((RewardConstent.RewardType)rewards[i].RewardType, rewards[i].Id, rewards[i].Count);
            }
            AddMouseClickEvent(ViewRoot, delegate { Destroy(); });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (current == this)
                current = null;
        }
    }
}
