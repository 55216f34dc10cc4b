/*
 * Hosts the daily and VIP sign-in tabs behind a toggle group and connects them to server
 * notifications. On show it subscribes to sign info, sign result and charge sync notifications,
 * then requests sign info. Each reply updates the shared SignManager, then OnChange activates the
 * selected tab and calls its Show so the rows read the new state. A sign result also opens a prize
 * tip listing what was won. Hiding or destroying the window destroys both tab contents and drops
 * the subscriptions.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Manager;
using UnityEngine;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Widget;
using Assets.Scripts.Game.Constant;
using Assets.Scripts.Game.Message.Data;
using Assets.Scripts.Game.Message.ModelLocator;
using Assets.Scripts.Game.Moudles.Reward;
using Assets.Scripts.Game.Template.reward;
using Assets.Scripts.Game.Template.sign;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.Manager;

namespace Assets.Scripts.Game.Moudles.Daily
{
    public class WindowDaily : UIWindow
    {
        private ToggleGroup menuGroup;
        /// <summary>
        /// Index 0 is the daily tab button, index 1 the VIP tab button.
        /// </summary>
        private SimpleButton[] btns;
        private ContentDay contentDay;
        private ContentVip contentVip;

        private UISprite dailyFlag0;
        private UISprite dailyFlag1;

        public WindowDaily()
        {
            Load("Daily/Window_Daily");
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();

            menuGroup = FindChildComponent<ToggleGroup>("MenuGroup");
            menuGroup.OnChange += OnChange;
            btns = menuGroup.GetComponentsInChildren<SimpleButton>();
            contentDay = new ContentDay(FindChild("Content_Day"));
            contentVip = new ContentVip(FindChild("Content_Vip"));

            btns[0].Label = Lang.GetValue(MoudleName.sign, "btnDaily");
            btns[1].Label = Lang.GetValue(MoudleName.sign, "btnVip");
            // The VIP tab stays hidden until GC_SIGN_INFO decides whether it is available.
            btns[1].IsActive = false;

            dailyFlag0 = FindChildComponent<UISprite>("daily_falg0");
            dailyFlag1 = FindChildComponent<UISprite>("daily_falg1");
        }
        /// <summary>
        /// Each flag shows only when its activity count in RemindFlagManager is above zero; a
        /// missing key hides it.
        /// </summary>
        public void SetDailyTabFlagState()
        {
			if (RemindFlagManager.Singleton.ActivityDic.ContainsKey(Const_Activity.ACTIVITY_ID_100))
			{
				dailyFlag0.gameObject.SetActive(RemindFlagManager.Singleton.ActivityDic[Const_Activity.ACTIVITY_ID_100] > 0);
			}
			else
			{
                dailyFlag0.gameObject.SetActive(false);
			}
			if (RemindFlagManager.Singleton.ActivityDic.ContainsKey(Const_Activity.ACTIVITY_ID_101))
			{
				dailyFlag1.gameObject.SetActive(RemindFlagManager.Singleton.ActivityDic[Const_Activity.ACTIVITY_ID_101] > 0);
			}
			else
			{
                dailyFlag1.gameObject.SetActive(false);
			}
        }
        protected override void OnShow()
        {
            base.OnShow();
            // The subscriptions come before the request on the next lines, so the reply always has
            // a handler.
            NotificationManager.Instance.Subscribe(NotificationType.GC_SIGN_INFO, GC_SIGN_INFO);
            NotificationManager.Instance.Subscribe(NotificationType.GC_SIGN_RESULT, GC_SIGN_RESULT);
            NotificationManager.Instance.Subscribe(NotificationType.GC_SIGN_CHARGE_SYNC, GC_SIGN_CHARGE_SYNC);
            Message.Message.SignCGMessage.CG_REQUEST_SIGN_INFO();
            this.SetDailyTabFlagState();
        }

        private void GC_SIGN_INFO(MessageObject eb)
        {
            // The payload is an array in fixed order: a has-info flag, the sign info list, then a
            // sequence id.
            object[] datas = (object[]) eb.MsgValue;
            bool hasSignInfo = (bool)datas[0];
            List<SignInfoData> signInfos = (List<SignInfoData>) datas[1];
            long seqId = (long) datas[2];
            // The VIP tab needs three things: the server's flag, function 33 open, and activity
            // 101 not closed.
            hasSignInfo = hasSignInfo && FuncOpenManager.Instance.IsFuncOpen(33) && !ActivitysManager.Singleton.IsCloseActivity(Const_Activity.ACTIVITY_ID_101);
            btns[1].IsActive = hasSignInfo;
            // SignManager is updated before any redraw, because the rows read their state from it.
            SignManager.Singleton.InitInfo(signInfos, seqId);
            // Selection is reset to the daily tab. If it is already there, OnChange is called
            // directly to redraw; otherwise the selection change goes through menuGroup, which
            // OnChange is subscribed to.
            if (menuGroup.SelectIndex == 0) OnChange();
            else menuGroup.SelectIndex = 0;
        }

        private void GC_SIGN_RESULT(MessageObject eb)
        {
            SignInfoData info = (SignInfoData) eb.MsgValue;
            SignManager.Singleton.UpdateInfo(info);
            // Redraws the visible tab first so the row's new state shows under the prize tip.
            OnChange();

            List<SignTemplate> datas = SignManager.Singleton.GetSignTemplateList(info.signType);
            // pickedDayIndex counts from 1: day 3 reads datas[2].
            SignTemplate signTemplate = datas[info.pickedDayIndex - 1];
            if (info.signType == 1)
            {
                List <RewardInfo> rewardDatas = new List<RewardInfo>(RewardManager.Instance.GetRewardTemplateById(signTemplate.RewardId).Rewards);
                string content = Lang.GetValue(MoudleName.sign, "rewardSucc1");
                // The doubled reward applies only when the template is VipDouble and its VipLevel
                // is no higher than player property 418. For example, VipLevel 2 with the property
                // at 3 qualifies; at 1 it does not.
                if (signTemplate.VipDouble && signTemplate.VipLevel <= PlayerModelLocator.Singleton.GetProperty(418))
                {
                    content += Lang.GetValue(MoudleName.sign, "rewardVip", signTemplate.VipLevel);
                    // Added to a copy, so the template's own reward list stays as it is.
                    rewardDatas.Add(rewardDatas[0]);
                }
                WindowPrizeTip.OpenPrizeTip(rewardDatas, string.Empty, content);
            }
            else if (info.signType == 2)
            {
                // The VIP tip is built from the whole reward template by id, with no doubling.
                // Sign types other than 1 and 2 show no tip.
                WindowPrizeTip.OpenPrizeTip(signTemplate.RewardId, string.Empty, Lang.GetValue(MoudleName.sign, "rewardSucc2"));
            }
        }

        private void GC_SIGN_CHARGE_SYNC(MessageObject eb)
        {
            // After a charge sync, SignManager recomputes states and the visible tab redraws; for
            // example, a charge row can turn into a sign row.
            SignManager.Singleton.UpdateChargeState();
            OnChange();
        }

        /// <summary>
        /// Only the selected tab is active and refreshed; any index other than 0 shows the VIP tab.
        /// </summary>
        private void OnChange()
        {
            contentDay.IsActive = menuGroup.SelectIndex == 0;
            contentVip.IsActive = menuGroup.SelectIndex == 1;
            if (menuGroup.SelectIndex == 0) contentDay.Show();
            else contentVip.Show();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            contentDay.Destroy();
            contentVip.Destroy();
            NotificationManager.Instance.UnSubscribe(NotificationType.GC_SIGN_INFO, GC_SIGN_INFO);
            NotificationManager.Instance.UnSubscribe(NotificationType.GC_SIGN_RESULT, GC_SIGN_RESULT);
            NotificationManager.Instance.UnSubscribe(NotificationType.GC_SIGN_CHARGE_SYNC, GC_SIGN_CHARGE_SYNC);
        }

        /// <summary>
        /// Cleans up the same way as OnDestroy; OnShow subscribes again the next time the window
        /// opens.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();

            contentDay.Destroy();
            contentVip.Destroy();
            NotificationManager.Instance.UnSubscribe(NotificationType.GC_SIGN_INFO, GC_SIGN_INFO);
            NotificationManager.Instance.UnSubscribe(NotificationType.GC_SIGN_RESULT, GC_SIGN_RESULT);
            NotificationManager.Instance.UnSubscribe(NotificationType.GC_SIGN_CHARGE_SYNC, GC_SIGN_CHARGE_SYNC);
        }
    }
}
