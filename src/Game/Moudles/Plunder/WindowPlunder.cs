/*
 * Drives the plunder window: a treasure list, a compose area showing the selected treasure and up
 * to six fragment slots, a stamina label and a protection countdown. OnShow requests plunder info
 * and shows loading. The GC_REQ_PLUNDER_INFO reply initialises PlunderManager, fills the list and
 * picks the selection, and each selection change redraws the compose area through OnListChange.
 * Composing sends CG_GENERATE_TREASURE, and GC_GENERATE_RESULT removes the treasure, plays
 * staggered slot effects and then a compose effect. A coroutine then clears the effects and
 * requests info again, so the new list reselects the combined treasure. OnDestroy undoes the
 * subscriptions made in OnInitComponents and removes the countdown timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Audio;
using static Assets.Scripts.Core.Audio.EffectAudioDefine;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Core.World;
using Assets.Scripts.Core.World.RenderUI;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Config;
using Assets.Scripts.Game.Constant;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Message;
using Assets.Scripts.Game.Message.Data;
using Assets.Scripts.Game.Message.Message;
using Assets.Scripts.Game.Message.ModelLocator;
using Assets.Scripts.Game.Moudles.Shop;
using Assets.Scripts.Game.Template.item;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.Widget;
using UnityEngine;

namespace Assets.Scripts.Game.Moudles.Plunder
{
    class WindowPlunder : UIWindow
    {
        private UIList plunderList;

        private List<UIComposeItem> composeList;
        /// <summary>
        /// One effect per fragment slot, sized to match maxCount.
        /// </summary>
        private UIEffect[] itemEffect = new UIEffect[6];
        private UIEffect composeEffect;
        private Image composeImage;
        private UIPlus composeLabel;
        private UILabel typeLabel;
        private SimpleButton composeBtn;
        private IconButton protectBtn;
        private SimpleLabel timeLabel;

        /// <summary>
        /// Caps how many fragment slots are shown. composeList, itemEffect and the position tables
        /// all hold at most six entries, so this cannot grow on its own.
        /// </summary>
        private int maxCount = 6;
        private GameObject composeObj;
        private UIEffect uiEffect;
        /// <summary>
        /// The treasure currently selected in the list, set by OnListChange. It is read by compose,
        /// treasure detail and the effect timings.
        /// </summary>
        private TreasureItemTemplate itemTemplate;
        /// <summary>
        /// Countdown for the protection buff. Its handlers are detached in UpdateAvoidTime before
        /// any new clock is made.
        /// </summary>
        private TimerClock clock;
        private UIRestoreItem restoreItem;

        /// <summary>
        /// Slot layouts, one table per fragment count; entry i is the local position of slot i.
        /// OnListChange picks the table by count, and counts below 3 also use this one.
        /// </summary>
        Vector3[] threePos = new Vector3[]{
            new Vector3(0,205),
            new Vector3(230,-70),
            new Vector3(-230,-70),
        };

        Vector3[] fourPos = new Vector3[]{
            new Vector3(190,150),
            new Vector3(225,-95),
            new Vector3(-225,-95),
            new Vector3(-190,150)
            };

        Vector3[] fivePos = new Vector3[]{
            new Vector3(0,205),
            new Vector3(212,110),
            new Vector3(220,-110),
            new Vector3(-220,-110),
            new Vector3(-212,110)
            };

        Vector3[] sixPos = new Vector3[]{
            new Vector3(180,160),
            new Vector3(245,-10),
            new Vector3(200,-180),
            new Vector3(-200,-180),
            new Vector3(-245,-10),
            new Vector3(-180,160)
            };

        public WindowPlunder()
        {
            Load("Plunder/Window_Plunder");
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();
            RaidUIManager.Instance.Init();
            restoreItem = new UIRestoreItem(FindChildComponent<UILabel>("EnergyLabel"), 406, 407);
            AddChildMouseClickEvent("EnergyExtend", OnAddStamina);
            plunderList = FindChildComponent<UIList>("PlunderList");
            plunderList.Initialize<UIPlunderItem>();
            plunderList.onChange += OnListChange;
            // Change redraws the compose area for the new selection. Reposition asks the list to
            // move back to the selected index.
            plunderList.onReposition += OnResposition;

            composeList = new List<UIComposeItem>();
            for (int i = 0; i < maxCount; i++)
            {
                UIComposeItem item = new UIComposeItem(FindChild("UIComposeItem" + i));
                // Slots are taken from children UIComposeItem0 to UIComposeItem5, and each is
                // registered under its index.
                item.SetIndex(i);
                composeList.Add(item);
            }

            composeImage = FindChildComponent<Image>("Image_Compose");
            composeLabel = FindChildComponent<UIPlus>("Label_ComposeName");
            typeLabel = FindChildComponent<UILabel>("Label_ComposeType");
            composeBtn = FindChildComponent<SimpleButton>("SimpleButton_Compose");
            protectBtn = FindChildComponent<IconButton>("IconButton_OpenProtect");
            timeLabel = FindChildComponent<SimpleLabel>("SimpleLabel_ProtectTime");
            composeBtn.Label = Lang.GetValue(MoudleName.plunder, "btnCompose");
            timeLabel.Title = Lang.GetValue(MoudleName.plunder, "protectTime");

            composeObj = FindChild("Compose");
            uiEffect = new UIEffect(FindChild("UIEffect").transform);
            // Children ItemEffect0 to ItemEffect5 must exist.
            for(int i = 0; i < itemEffect.Length; i++)
            {
                string key = string.Format("ItemEffect{0}", i);
                itemEffect[i] = new UIEffect(FindChild(key).transform);
            }
            composeEffect = new UIEffect(FindChild("ComposeEffect").transform);
            AddMouseClickEvent(protectBtn.gameObject, OnOpenProtect);
            AddMouseClickEvent(composeBtn.gameObject, OnCompose);
            AddMouseClickEvent(composeImage.gameObject, OnTreasureDetail);
            var iconCloseBtn = FindChildComponent<IconButton>("IconButton_Close");
            AddMouseClickEvent(iconCloseBtn.gameObject, OnClose);
            NotificationManager.Instance.Subscribe(NotificationType.GC_REQ_PLUNDER_INFO, GC_REQ_PLUNDER_INFO);
            NotificationManager.Instance.Subscribe(NotificationType.GC_GENERATE_RESULT, GC_GENERATE_RESULT);
            // Appending 1 gives the keys "GC_BUFF_ADD1" and "GC_BUFF_REMOVE1". This matches buff
            // id 1, which UpdateAvoidTime reads. Either event refreshes the countdown.
            NotificationManager.Instance.Subscribe("GC_BUFF_ADD" + 1, UpdateAvoidTime);
            NotificationManager.Instance.Subscribe("GC_BUFF_REMOVE" + 1, UpdateAvoidTime);
            // The compose area stays hidden until the first info reply turns it on.
            composeObj.SetActive(false);
            UIModelLocator.Singleton.AddUI("btn_plunderclose", new UIPointObject(iconCloseBtn.gameObject, OnClose));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The timer is removed by the same name it was added under. The unsubscribes below use
            // the same keys and handlers as the subscriptions, so no callbacks reach the destroyed
            // window.
            TimerManager.Instance.Remove("PLUNDER_AVOID_CLOCK");
            NotificationManager.Instance.UnSubscribe(NotificationType.GC_REQ_PLUNDER_INFO, GC_REQ_PLUNDER_INFO);
            NotificationManager.Instance.UnSubscribe(NotificationType.GC_GENERATE_RESULT, GC_GENERATE_RESULT);
            NotificationManager.Instance.UnSubscribe("GC_BUFF_ADD" + 1, UpdateAvoidTime);
            NotificationManager.Instance.UnSubscribe("GC_BUFF_REMOVE" + 1, UpdateAvoidTime);
            uiEffect.Clear();
            if (restoreItem != null)
            {
                restoreItem.Destroy();
            }
        }

        private void OnAddStamina(object sender, EventArgs e)
        {
            WindowSimpleShop.OpenWindowBuyItem(2);
        }

        protected override void OnShow()
        {
            PlunderCGMessage.CG_REQ_PLUNDER_INFO();
            // Loading stays on until GC_REQ_PLUNDER_INFO turns it off with the same arguments.
            SetLoading(true, 5, true, false);
            UpdateAvoidTime(null);
            // Effects left from a compose that was cut short by closing the window are cleared, so
            // each opening starts without them.
            for (int i = 0; i < itemEffect.Length; i++)
            {
                if(itemEffect[i] != null)
                {
                    itemEffect[i].Clear();
                }
            }
            if(composeEffect != null)
            {
                composeEffect.Clear();
            }
        }

        private void GC_REQ_PLUNDER_INFO(MessageObject eb)
        {
            SetLoading(false, 5, true, false);
            composeObj.SetActive(true);

            PlunderManager.Singleton.Init();

            plunderList.SetDataProvider(PlunderManager.Singleton.treasureList);

            int composeIndex = PlunderManager.Singleton.GetComposeIndex;
            // Selection rule: the compose index from PlunderManager wins unless the window is
            // returning from a compose. After a compose, the entry whose id equals GetTreasureId
            // is chosen. Otherwise the first entry is selected.
            if (composeIndex != -1 && !PlunderManager.Singleton.IsPlunderResult)
            {
                plunderList.SelectedIndex = composeIndex;
            }
            else if (PlunderManager.Singleton.IsPlunderResult)
            {
                int resultIndex = 0;
                foreach (var item in PlunderManager.Singleton.treasureList)
                {
                    // Example: list [A, B, C] with GetTreasureId equal to C's id selects index 2
                    // and breaks before resultIndex reaches 3.
                    if (item.Id == PlunderManager.Singleton.GetTreasureId)
                    {
                        plunderList.SelectedIndex = resultIndex;
                        break;
                    }
                    resultIndex++;
                }
                // resultIndex reaches Count only when no item matched, for example when the
                // combined treasure has left the list; the first entry is then selected.
                if(resultIndex == PlunderManager.Singleton.treasureList.Count)
                {
                    plunderList.SelectedIndex = 0;
                }
                // The flag is reset so later replies fall back to the normal rule.
                PlunderManager.Singleton.IsPlunderResult = false;
            }
            else
            {
                plunderList.SelectedIndex = 0;
            }
            RemindFlagManager.Singleton.PlunderFlagChange();

            // Registered again on every reply. The callback takes a treasure id, selects the
            // matching entry and ends the current guide step. An unmatched id changes nothing.
            UIModelLocator.Singleton.AddUI("btn_plunderitem", new UIPointObject(plunderList.gameObject, null, 0, false, delegate(object o)
            {
                int id = (int)o;
                int index = 0;
                foreach (var item in PlunderManager.Singleton.treasureList)
                {
                    if(item.Id == id)
                    {
                        plunderList.SelectedIndex = index;
                        GuideManager.Singleton.End(true);
                        break;
                    }
                    index++;
                }
            }));
            // Besides triggering OnCompose, this entry's callback hides view 5503 whenever the
            // selected treasure cannot be composed.
            UIModelLocator.Singleton.AddUI("btn_plundercompose", new UIPointObject(composeBtn, OnCompose, 0.2f, false, delegate(object o)
             {
                 if (!PlunderManager.Singleton.IsCanCompose(plunderList.SelectedItem as TreasureItemTemplate))
                 {
                     WindowManager.HideWindow(5503);
                 }
             }));
        }

        private void OnResposition()
        {
            plunderList.MoveToIndex = plunderList.SelectedIndex;
        }

        #region composePart

        private void OnListChange()
        {
            // The id stored here is what GC_REQ_PLUNDER_INFO looks up to reselect the treasure
            // after a compose.
            itemTemplate = plunderList.SelectedItem as TreasureItemTemplate;
            PlunderManager.Singleton.GetTreasureId = itemTemplate.Id;
            composeImage.Source = ResourcePath.GetItemImage(itemTemplate.IconId.ToString());
            composeLabel.Text = itemTemplate.Name;
            composeLabel.Color = ColorType.GetColorByStar(itemTemplate.Star);
            typeLabel.text = EquipType.GetEquipNameBySubType(itemTemplate.SubType);

            bool canCompose = PlunderManager.Singleton.IsCanCompose(itemTemplate);

            // The glow effect is shown only for a composable treasure and is loaded on each such
            // selection.
            uiEffect.IsActive = canCompose;
            if (canCompose)
            {
                uiEffect.Load("eff_533_duobao", UIEffect.EffectLayerType.UI, false, 0.44f);
                uiEffect.SetShaderRenderQueue(3500);
            }

            int count = itemTemplate.Debris.Count;
            // Example: 7 fragments clamp to 6, so sixPos is used and the seventh fragment gets no
            // slot.
            count = count > maxCount ? maxCount : count;

            for (int i = 0; i < maxCount; i++)
            {
                UIComposeItem item = composeList[i];
                if (i < count)
                {
                    item.IsActive = true;
                    // Counts of 1 or 2 fall into the default case and use the first entries of
                    // threePos. For example, 2 fragments sit at (0,205) and (230,-70).
                    switch (count)
                    {
                        case 3:
                        default:
                            item.LocalPostion = threePos[i];
                            break;
                        case 4:
                            item.LocalPostion = fourPos[i];
                            break;
                        case 5:
                            item.LocalPostion = fivePos[i];
                            break;
                        case 6:
                            item.LocalPostion = sixPos[i];
                            break;
                    }
                    // Slots past count are hidden rather than cleared, so they keep stale data
                    // until reused.
                    item.SetData(itemTemplate.Debris[i]);
                }
                else
                {
                    item.IsActive = false;
                }
            }
        }

        private void UpdateAvoidTime(MessageObject eb = null)
        {
            BuffMsgData data = PlayerModelLocator.Singleton.GetBuffMsgData(1);
            // Without buff data the remaining time is 0. That hides the countdown and shows the
            // protect button.
            long leftServerTime = data != null ? data.deadLine - TimeUtils.GetServerTimeStampNow : 0;
            timeLabel.IsActive = leftServerTime > 0;
            protectBtn.gameObject.SetActive(leftServerTime <= 0);

            if (clock != null)
            {
                // Handlers come off the previous clock so it no longer writes to the label.
                clock.OnUpdate -= OnUpdateHandler;
                clock.OnComplete -= OnCompleteHandler;
            }

            if (leftServerTime > 0)
            {
                // The remaining value is scaled by 0.001 for the timer, e.g. 90000 left becomes
                // 90.
                clock = TimerManager.Instance.Add("PLUNDER_AVOID_CLOCK", leftServerTime * 0.001f,-1);
                clock.OnUpdate += OnUpdateHandler;
                clock.OnComplete += OnCompleteHandler;
                timeLabel.Content = clock.LeftTimeString;
            }
            else
            {
                // With no time left, the window reaches the same end state the countdown reaches
                // on completion.
                OnCompleteHandler();
            }
        }

        void OnUpdateHandler(float leftTime)
        {
            timeLabel.Content = clock.LeftTimeString;
        }

        void OnCompleteHandler()
        {
            timeLabel.IsActive = false;
            protectBtn.gameObject.SetActive(true);
        }

        private void GC_GENERATE_RESULT(MessageObject eb)
        {
            // MsgValue carries the combined treasure's id. It is removed from PlunderManager
            // before any effect plays.
            int treasureId = (int)eb.MsgValue;
            TreasureItemTemplate treasureTemplate = ItemManager.Singleton.GetTreasureTemplateById(treasureId);
            PlunderManager.Singleton.Remove(treasureTemplate);
            // The effect lock stays on until composeCall's inner delay releases it.
            GuideManager.Singleton.EffectStageLock(true);
            PlayComposeEffect(treasureTemplate);
            // Two timelines run side by side. PlayComposeEffect schedules the visuals, and the
            // coroutine waits past their end before refreshing data.
            StartCoroutine(ComposeEffect(treasureTemplate));
        }

        private void PlayComposeEffect(TreasureItemTemplate theItemTemplate)
        {
            // The slot count comes from the selected itemTemplate, matching the slots laid out by
            // OnListChange.
            int count = itemTemplate.Debris.Count;
            count = count > maxCount ? maxCount : count;
            int slotIndex = 0;

            // Each delayed call lights the next slot in turn; slotIndex is shared, so call order
            // rather than i picks the slot. With 4 slots they fire at 0, 0.2, 0.4 and 0.6 seconds.
            DelayManager.Callback slotCall = () =>
            {
                itemEffect[slotIndex].Load("eff_516_bwhc_kuang", UIEffect.EffectLayerType.TransparentFX, false, 0.44f);
                slotIndex++;
            };

            for (int i = 0; i < count; i++)
            {
                GameUtils.DelayExcute(0.2f * i, slotCall);
            }
            DelayManager.Callback composeCall = () =>
                {
                    composeEffect.Load("eff_516_bwhc_junguang", UIEffect.EffectLayerType.TransparentFX, false, 0.44f);
                    GameUtils.DelayExcute(1.0f, delegate
                     {
                        GuideManager.Singleton.EffectStageLock(false);
                        AudioManager.Instance.PlayEffectSound(AudioEffectSoundType.OnCardlevelup);
                        TipManager.Instance.Bubble(string.Format(Lang.GetValue(MoudleName.plunder, "composeSuccess"),
                            ColorType.GetColorByStar(theItemTemplate.Star, theItemTemplate.Name)), null, CSS.Styles.STYLE_WHITE_OUTLINE_BLACK_Label);
                     });
                };

            // The compose effect starts just after the last slot. For example, 4 slots start it at
            // 0.8 s, and the lock release, sound and bubble follow at 1.8 s.
            GameUtils.DelayExcute(0.2f * count, composeCall);
        }

        IEnumerator ComposeEffect(TreasureItemTemplate theItemTemplate)
        {
            uiEffect.IsActive = false;
            int count = itemTemplate.Debris.Count;
            count = count > maxCount ? maxCount : count;
            // For 4 slots this waits 2.6 s, which is 0.8 s after the bubble at 1.8 s.
            yield return new WaitForSeconds(0.2f * count + 1.8f);//播放动效使用时间
            for(int i = 0; i < itemEffect.Length; i++)
            {
                itemEffect[i].Clear();
            }
            composeEffect.Clear();
            // Setting the flag makes the next info reply reselect by GetTreasureId instead of
            // using the compose index.
            PlunderManager.Singleton.IsPlunderResult = true;
            PlunderCGMessage.CG_REQ_PLUNDER_INFO();
            RemindFlagManager.Singleton.PlunderFlagChange();
        }

        private void OnCompose(object sender, EventArgs e)
        {
            // A local check runs before sending. The result arrives later through
            // GC_GENERATE_RESULT; otherwise a tip is shown and nothing is sent.
            bool canCompose = PlunderManager.Singleton.IsCanCompose(itemTemplate);
            if (canCompose)
            {
                PlunderCGMessage.CG_GENERATE_TREASURE(itemTemplate.Id);
            }
            else
            { 
                TipManager.Instance.Bubble(Lang.GetValue(MoudleName.plunder, "composeTip"), null, CSS.Styles.STYLE_GREEN_TIP_Label);
            }
        }

        #endregion

        #region btn

        private void OnOpenProtect(object sender, EventArgs e)
        {
            WindowManager.ToggleView(5505);
        }

        private void OnTreasureDetail(object sender, EventArgs e)
        {
            // Details open for the selected treasure, passing null and 0 as given.
            TreasureDetailManager.Singleton.OpenTreasureDetail(null, itemTemplate, 0);
        }

        private void OnClose(object sender, EventArgs e)
        {
            // Closing sets the current window to 5601 rather than hiding this window directly.
            WindowManager.CurrentWindow = 5601;
        }

        #endregion
    }
}
