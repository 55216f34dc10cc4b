/*
 * Shows the VIP sign-in tab as a list of UIVipItem rows, one per sign template of type 2. The list
 * is filled and refreshed the same way as the daily tab. Each row shows up to two rewards from its
 * reward template. SignManager's state picks one of charge button, sign button, done mark or
 * not-open mark. The charge button opens another window, and the sign button sends a sign request
 * for the row's type.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Core.World;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Widget;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.Moudles.Reward;
using Assets.Scripts.Game.Template.reward;
using Assets.Scripts.Game.Template.sign;

namespace Assets.Scripts.Game.Moudles.Daily
{
    class ContentVip : UIWindow
    {
        private UIList list;
        /// <summary>
        /// Decides between setting the data provider on the first Show and updating rows in place
        /// on later calls.
        /// </summary>
        private bool isFirst;

        public ContentVip(GameObject obj)
        {
            ViewRoot = obj;
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();

            list = FindChildComponent<UIList>("List");
            list.Initialize<UIVipItem>(15);
            list.onReposition += onReposition;
            isFirst = true;
            SetLoading(true, 5, true, false);
        }


        internal void Show()
        {
            SetLoading(false, 5, true, false);
            // Type 2 is the VIP sign-in list.
            List<SignTemplate> datas = SignManager.Singleton.GetSignTemplateList(2);
            if (isFirst)
            {
                list.SetDataProvider<SignTemplate>(datas);
                isFirst = false;
            }
            else
            {
                // Rewrites rows in place so OnData picks up the latest states, then scrolls again
                // because the list is not given new data.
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
            // The 1-based sign index becomes a 0-based row: index 1 scrolls to the top row.
            list.MoveToIndex = SignManager.Singleton.GetSignIndex(2) - 1;
        }
    }

    /// <summary>
    /// One row of the VIP list. It differs from the daily row by having a second reward slot and a
    /// charge button.
    /// </summary>
    class UIVipItem : ListItem
    {
        private UILabel timesLabel;
        private UIRewardItem rewardItem1;
        private UIRewardItem rewardItem2;
        private Transform itemTrans1;
        private Transform itemTrans2;
        private SimpleButton chargeBtn;
        private SimpleButton okBtn;
        private GameObject finishObj;
        private GameObject noOpenObj;
        private SignTemplate signTemplate;

        public UIVipItem()
        {
            Load("Daily/UIVipItem");
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();

            timesLabel = FindChildComponent<UILabel>("Label_Times");
            itemTrans1 = FindChild("Item1").transform;
            itemTrans2 = FindChild("Item2").transform;
            rewardItem1 = new UIRewardItem(itemTrans1, true, true, RewardStyle.Normal, true);
            rewardItem2 = new UIRewardItem(itemTrans2, true, true, RewardStyle.Normal, true);
            rewardItem1.SetSize(95);
            rewardItem2.SetSize(95);
            chargeBtn = FindChildComponent<SimpleButton>("SimpleButton_Charge");
            okBtn = FindChildComponent<SimpleButton>("SimpleButton_Ok");
            finishObj = FindChild("Finish");
            noOpenObj = FindChild("NoOpen");

            chargeBtn.Label = Lang.GetValue(MoudleName.sign, "btnCharge");
            okBtn.Label = Lang.GetValue(MoudleName.sign, "btnSign");

            AddMouseClickEvent(chargeBtn.gameObject, OnClickCharge);
            AddMouseClickEvent(okBtn.gameObject, OnClickSign);
        }


        protected override void OnData()
        {
            base.OnData();
            signTemplate = Data as SignTemplate;
            timesLabel.text = Lang.GetValue(MoudleName.sign, "day", signTemplate.SignIndex);
            
            RewardTemplate rewardTemplate = RewardManager.Instance.GetRewardTemplateById(signTemplate.RewardId);
           
            // The first reward is always shown, so each VIP template needs at least one reward.
            RewardInfo info = rewardTemplate.Rewards[0];
            rewardItem1.SetData((RewardConstent.RewardType)info.RewardType, info.Id, info.Count);

            // The second slot is shown only when there are two or more rewards; any past the
            // second are not displayed. Hiding it explicitly keeps a reused row from showing an
            // earlier template's second reward.
            if (rewardTemplate.Rewards.Count > 1)
            {
                rewardItem2.IsActive = true;
                info = rewardTemplate.Rewards[1];
                rewardItem2.SetData((RewardConstent.RewardType) info.RewardType, info.Id, info.Count);
            }
            else
            {
                rewardItem2.IsActive = false;
            }

            int state = SignManager.Singleton.GetSignState(signTemplate.SignType, signTemplate.SignIndex);
            // While a top-up is needed, only the charge button is shown.
            chargeBtn.IsActive = state == SignManager.STATE_CHARGE;
            okBtn.IsActive = state == SignManager.STATE_CAN_SIGN;
            finishObj.SetActive(state == SignManager.STATE_DONE);
            noOpenObj.SetActive(state == SignManager.STATE_NOT_OPEN);
        }

        private void OnClickCharge(object sender, System.EventArgs e)
        {
            // Toggles window 4701 through WindowManager. WindowDaily refreshes these rows when
            // GC_SIGN_CHARGE_SYNC arrives.
            WindowManager.ToggleView(4701, 1);
            
        }

        private void OnClickSign(object sender, System.EventArgs e)
        { 
                // The result comes back through WindowDaily's GC_SIGN_RESULT handler, which
                // updates SignManager and redraws.
                Message.Message.SignCGMessage.CG_SIGN((byte)signTemplate.SignType);
        }
    }
}
