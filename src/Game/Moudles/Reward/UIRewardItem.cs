/*
 * Shows one reward under a given parent. The constructor loads and shows the prefab, which sets
 * the icon and label fields through OnInitComponents, then hides the name or count label as asked.
 * SetData keeps the type and id for the tap handler and fills the widgets from a RewardData. With
 * showInfo, the icon gets a collider and a click handler that asks ShopManager for that reward's
 * info.
 */
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Widget;
using UnityEngine;

namespace Assets.Scripts.Game.Moudles.Reward
{
    /// <summary>
    /// One reward's icon, name and count under a holder object; a tap on the icon can open the
    /// item info.
    /// </summary>
    public class UIRewardItem : UIView
    {
        private Image iconImage;
        private UILabel nameLabel;
        private UILabel countLabel;
        private RewardConstent.RewardType type;
        private int id;

        public UIRewardItem(Transform parent, bool showName, bool showCount, RewardStyle style, bool showInfo)
        {
            Load("Reward/UIRewardItem");
            Show(parent);
            // The labels used here are set in OnInitComponents, so this relies on that method
            // having run during Load or Show.
            nameLabel.gameObject.SetActive(showName);
            countLabel.gameObject.SetActive(showCount);
            if (showInfo)
            {
                // The icon is given a collider so that it can receive the click.
                NGUITools.AddWidgetCollider(iconImage.gameObject);
                AddMouseClickEvent(iconImage.gameObject, OnClickIcon);
            }
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();
            iconImage = FindChildComponent<Image>("Image_Icon");
            nameLabel = FindChildComponent<UILabel>("Label_Name");
            countLabel = FindChildComponent<UILabel>("Label_Count");
        }

        public void SetSize(int size)
        {
            iconImage.width = size;
            iconImage.height = size;
        }

        public void SetData(RewardConstent.RewardType type, int id, int count)
        {
            this.type = type;
            this.id = id;
            RewardData data = new RewardData(type, id, count);
            iconImage.Source = data.Source;
            nameLabel.text = data.Name;
            // The count is shown with a leading x: a count of 5 shows as "x5".
            countLabel.text = "x" + data.Count;
        }

        private void OnClickIcon(object sender, System.EventArgs e)
        {
            ShopManager.Singleton.ShowItemInfo(id, (int)type);
        }
    }
}
