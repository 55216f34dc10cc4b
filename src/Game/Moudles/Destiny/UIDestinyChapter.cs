/*
 * Draws one destiny chapter as five ball items loaded from a prefab chosen by type. SetData takes
 * the chapter's templates from DestinyManager for a super id and passes one to each ball along
 * with the current id. Each ball greys itself out when not yet reached, and calls the chapter back
 * when it is the next one after the current. That callback moves the chapter's select sprite and
 * effect onto it. Each ball has its own DestinyTip, which shows the template's description and
 * hides itself four seconds after being played by a click.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.World;
using Assets.Scripts.Core.World.RenderUI;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Template.Destiny;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.Widget;
using UnityEngine;

namespace Assets.Scripts.Game.Moudles.Destiny
{
    class UIDestinyChapter : UIView
    {
        private List<UIDestinyItem> itemList;
        private UISprite selectSprite;

        private UIEffect uiEffect;

        public UIDestinyChapter(int type)
        {
            // The prefab name ends in the type number, so each chapter type loads its own layout.
            Load("Destiny/Destiny_Temple" + type);
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();
            itemList = new List<UIDestinyItem>();
            // Exactly five balls are expected, as children BollItem0 to BollItem4.
            for (int i = 0; i < 5; i++)
            {
                UIDestinyItem item = new UIDestinyItem(FindChild("BollItem" + i));
                itemList.Add(item);
            }
            selectSprite = FindChildComponent<UISprite>("Sprite_Select");
            uiEffect = new UIEffect(FindChild("UIEffect").transform); 
        }


        public void SetData(int CurrentId, int SuperId)
        {
            // The select marker is hidden first and appears again only if some ball calls
            // ShowSelectEffect.
            selectSprite.gameObject.SetActive(false);
            List<DestinyTemplate> datas = DestinyManager.Singleton.GetDestinyList(SuperId);
            int i = 0;
            int size = itemList.Count;
            foreach (DestinyTemplate destinyTemplate in datas)
            {
                // Templates past the fifth are ignored. With fewer than five, the remaining balls
                // keep whatever they showed before.
                if (i < size)
                {
                    UIDestinyItem item = itemList[i];
                    item.SetData(CurrentId, destinyTemplate, ShowSelectEffect);
                }
                i++;
            }
        }

        /// <summary>
        /// Moves the select sprite and the effect onto the ball that triggered the callback, using
        /// world positions.
        /// </summary>
        private void ShowSelectEffect(GameObject obj)
        {
            selectSprite.gameObject.SetActive(true);
            selectSprite.transform.position = obj.transform.position;
            uiEffect.Transform.position = obj.transform.position;
        }

        public void ShowCurrentEffect()
        {
            // Loads the effect at the spot set by the last ShowSelectEffect call.
            uiEffect.Load("eff_521_tianming", UIEffect.EffectLayerType.TransparentFX, false, 0.44f);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clears the loaded effect along with the view.
            uiEffect.Clear();
        }
    }

    class UIDestinyItem : UIView
    {
        private UISprite bollSprite;
        private UISprite selectSprite;
        private DestinyTip tip;

        private DestinyTemplate destinyTemplate;

        public UIDestinyItem(GameObject obj)
        {
            ViewRoot = obj;
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();
            bollSprite = FindChildComponent<UISprite>("Sprite_Boll");
            tip = new DestinyTip();
            // The tip is created as a child of this ball and placed just above it.
            tip.Show(ViewRoot.transform);
            tip.LocalPostion = new Vector3(10, 85, 0);

            NGUITools.AddWidgetCollider(ViewRoot);
            AddMouseClickEvent(ViewRoot, OnClickInfo);
        }

        public  void SetData(int CurrentId, DestinyTemplate template, System.Action<GameObject> OnShowSelectEffect)
        {
            destinyTemplate = template;
            bollSprite.spriteName = DestinyManager.Singleton.GetDestinyByType(template.SuperStarId);
            // With CurrentId 12, templates with Id up to 12 are lit, and the one whose PreId is 12
            // is the next step and gets the select effect.
            bool isLightDestiny = template.Id <= CurrentId;
            bool isSelect = template.PreId == CurrentId;
            StyleManager.Singleton.SetObjectGray(ViewRoot, !isLightDestiny);
            if (isSelect && OnShowSelectEffect != null)
            {
                OnShowSelectEffect.Invoke(ViewRoot);
            }

            bool canTip = DestinyManager.Singleton.IsChapterEnd(template);
            // While DestinyManager reports IsLight, every tip starts hidden; otherwise only
            // chapter-end templates show their tip up front.
            if (DestinyManager.Singleton.IsLight)
            {
                tip.IsActive = false;
            }
            else
            {
                tip.IsActive = canTip;
            }

            tip.Text = destinyTemplate.Desc;
        }

        private void OnClickInfo(object sender, System.EventArgs e)
        {
            // A click always shows the tip, whatever SetData decided.
            tip.IsActive = true;
            tip.Text = destinyTemplate.Desc;
            tip.Play();
        }
    }

    class DestinyTip : UIView
    {
        private UILabel activeAttrLabel;
        private TweenScale tweenScale;

        public DestinyTip()
        {
            Load("Destiny/Destiny_Tip");
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();
            activeAttrLabel = FindChildComponent<UILabel>("Label_ActiveAtrr");
            tweenScale = ViewRoot.GetComponent<TweenScale>();
          }

        public string Text
        {
            set { activeAttrLabel.text = value; }
        }

        public void Play()
        {
            // Resets the scale tween before playing it forward, so each click replays the pop-in
            // from the start.
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();
            // Every call stops the earlier timer, so the tip hides 4 seconds after the last click.
            StopAllCoroutines();
            StartCoroutine(PlayerComplete());
        }

        private IEnumerator PlayerComplete()
        {
            // The wait runs on this view's coroutine; it is cancelled only when Play is called
            // again.
            yield return new WaitForSeconds(4f);
            IsActive = false;
        }
    }
}
