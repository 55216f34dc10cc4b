/*
 * Shows the daily sign-in tab as a scrolling list, one UIDayItem row per sign template of type 1.
 * ContentDay fills the list from SignManager on the first Show and rewrites the rows in place on
 * later calls. Each row reads its day's state from SignManager to pick which of the sign button,
 * done mark or not-open mark is visible, and shows the first reward of the day's reward template.
 * A click on the sign button sends a sign request for the row's sign type. UIDayRewardItem is a
 * separate single-reward view that opens item info when its image is clicked.
 */
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Core.World;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Moudles.Reward;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.Widget;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core.World.RenderUI;
using Assets.Scripts.Game.Template.reward;
using Assets.Scripts.Game.Template.sign;

namespace Assets.Scripts.Game.Moudles.Daily
{
    class ContentDay : UIWindow
    {
        private UIList list;
        /// <summary>
        /// True until the first Show gives the list its data provider; after that, Show updates
        /// existing rows instead.
        /// </summary>
        private bool isFirst;

        public ContentDay(GameObject obj)
        {
            ViewRoot = obj;
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();
            list = FindChildComponent<UIList>("List");
            list.Initialize<UIDayItem>(15);
            // Every list reposition scrolls back to the current sign-in day.
            list.onReposition += onReposition;
            isFirst = true;
            // The loading state turned on here is turned off at the start of Show.
            SetLoading(true, 5, true, false);
        }

        internal void Show()
        {
            SetLoading(false, 5, true, false);
            // Type 1 is the daily list; ContentVip and WindowDaily.GC_SIGN_RESULT use 2 for the
            // VIP list.
            List<SignTemplate> datas = SignManager.Singleton.GetSignTemplateList(1);
            if (isFirst)
            {
                list.SetDataProvider<SignTemplate>(datas);
                isFirst = false;
            }
            else
            {
                // Row i is rewritten with template i, so each row's OnData runs again against the
                // current SignManager state. The list is not given new data here, so onReposition
                // is called directly to scroll back to the current day.
                int i = 0;
                foreach (SignTemplate signTemplate in datas)
                {
                    list.UpdateItemData(i, signTemplate);
                    i++;
                }
                onReposition();
            }
        }


        private void onReposition()
        {
            // GetSignIndex counts from 1 and list rows from 0, so a sign index of 3 scrolls to row
            // 2.
            list.MoveToIndex = SignManager.Singleton.GetSignIndex(1) - 1;
        }
    }

    /// <summary>
    /// One row of the daily list, bound to a SignTemplate through Data.
    /// </summary>
    class UIDayItem : ListItem
    {
        private UILabel timesLabel;
        private GameObject vipReward;
        private UILabel vipLabel;
        private UIRewardItem rewardItem;
        private Transform itemTrans;
        private SimpleButton okBtn;
        private GameObject finishObj;
        private GameObject noOpenObj;
        private SignTemplate signTemplate;

        public UIDayItem()
        {
            Load("Daily/UIDayItem");
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();

            timesLabel = FindChildComponent<UILabel>("Label_Times");
            vipReward = FindChild("Vip");
            vipLabel = FindChildComponent<UILabel>("Label_Vip");
            itemTrans = FindChild("Item").transform;
            rewardItem = new UIRewardItem(itemTrans, true, true, RewardStyle.Normal, true);
            rewardItem.SetSize(95);
            okBtn = FindChildComponent<SimpleButton>("SimpleButton_Ok");
            finishObj = FindChild("Finish");
            noOpenObj = FindChild("NoOpen");

            okBtn.Label = Lang.GetValue(MoudleName.sign, "btnSign");

            AddMouseClickEvent(okBtn.gameObject, OnClickSign);
            
            // Blank, hidden defaults until OnData fills the row.
            timesLabel.text = string.Empty;
            vipReward.SetActive(false);
            vipLabel.text = string.Empty;
            okBtn.IsActive = false;
            finishObj.SetActive(false);
            noOpenObj.SetActive(false);
        }

        protected override void OnData()
        {
            base.OnData();
            // ContentDay.Show only ever feeds these rows SignTemplate values.
            signTemplate = Data as SignTemplate;
            timesLabel.text = Lang.GetValue(MoudleName.sign, "day", signTemplate.SignIndex);
            // The VIP badge shows only for templates flagged VipDouble; its label is set either
            // way.
            vipReward.SetActive(signTemplate.VipDouble);
            vipLabel.text = Lang.GetValue(MoudleName.sign, "vipDouble", signTemplate.VipLevel);
            RewardTemplate rewardTemplate = RewardManager.Instance.GetRewardTemplateById(signTemplate.RewardId);
            // Only the first reward is displayed, so every daily template's reward list must hold
            // at least one entry.
            RewardInfo info = rewardTemplate.Rewards[0];
            rewardItem.SetData((RewardConstent.RewardType)info.RewardType, info.Id, info.Count);
            // The state is read from SignManager for this day's type and index, so the buttons
            // change only after SignManager is updated and OnData runs again.
            int state = SignManager.Singleton.GetSignState(signTemplate.SignType, signTemplate.SignIndex);
            // A state other than these three hides all three.
            okBtn.IsActive = state == SignManager.STATE_CAN_SIGN;
            finishObj.SetActive(state == SignManager.STATE_DONE);
            noOpenObj.SetActive(state == SignManager.STATE_NOT_OPEN);
        }

        private void OnClickSign(object sender, System.EventArgs e)
        {
                // Only the sign type is sent. WindowDaily updates SignManager and redraws the rows
                // when GC_SIGN_RESULT arrives.
                Message.Message.SignCGMessage.CG_SIGN((byte)signTemplate.SignType);
        }
    }

    /// <summary>
    /// Shows one reward (icon, name, count) on an existing object and opens that item's info when
    /// clicked.
    /// </summary>
    class UIDayRewardItem : UIView
    {
        private Image itemImage;
        private UILabel nameLabel;
        private UILabel countLabel;
        private RewardInfo rewardInfo;

        public UIDayRewardItem(GameObject obj)
        {
            ViewRoot = obj;
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();
            itemImage = FindChildComponent<Image>("Image_Item");
            nameLabel = FindChildComponent<UILabel>("Label_ItemName");
            countLabel = FindChildComponent<UILabel>("Label_ItemCount");
            // The image gets a collider so that the click handler added on the next line can
            // receive clicks.
            NGUITools.AddWidgetCollider(itemImage.gameObject);
            AddMouseClickEvent(itemImage.gameObject, OnClickItem);
        }

        internal void SetData(RewardInfo rewardInfo)
        {
            this.rewardInfo = rewardInfo;
            // RewardData turns the raw type, id and count into the icon source, name and count
            // shown below.
            RewardData rewardData = new RewardData((RewardConstent.RewardType)rewardInfo.RewardType, rewardInfo.Id, rewardInfo.Count);
            itemImage.Source = rewardData.Source;
            nameLabel.text = rewardData.Name;
            countLabel.text = rewardData.Count.ToString();
        }

        private void OnClickItem(object sender, System.EventArgs e)
        {
            // Opens info for the reward given to the most recent SetData call.
            ShopManager.Singleton.ShowItemInfo(rewardInfo.Id, rewardInfo.RewardType);
        }
    }
}
