/*
 * Shows one fragment slot of the compose area, wrapping a scene object it is handed rather than
 * loading its own. SetData looks up the fragment template and the player's owned count, then draws
 * the icon and count, greying the icon and hiding the count background when none are owned. A
 * click opens one of two views, chosen by that owned count. SetIndex registers the slot with
 * UIModelLocator under a key built from its index. SetData must run before any click, since the
 * click handler reads the template it stores.
 */
using Assets.Scripts.Core.World;
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Config;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Message.ModelLocator;
using Assets.Scripts.Game.Template.item;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.Widget;
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Moudles.Plunder
{
    class UIComposeItem : UIView
    {
        Image itemImage;
        UISprite countBgSprite;
        UILabel countLabel;

        TreasureDebrisTemplate treasureDebrisTemplate;

        /// <summary>
        /// True when the owned count is zero. It is written by SetData and read on click to choose
        /// between view 5503 and view 5502.
        /// </summary>
        bool isNone;

        public UIComposeItem(GameObject obj)
        {
            ViewRoot = obj;
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();
            itemImage = FindChildComponent<Image>("Image_Item");
            countLabel = FindChildComponent<UILabel>("Label_Count");
            countBgSprite = FindChildComponent<UISprite>("Sprite_CountBg");
            AddMouseClickEvent(ViewRoot, OnShowItemDetail);
        }

        public void SetData(int templateId)
        {
            treasureDebrisTemplate = ItemManager.Singleton.GetTreasureDebrisTemplate(templateId);
            int count = PlunderManager.Singleton.GetChipCount(templateId);
            itemImage.Source = ResourcePath.GetItemImage(treasureDebrisTemplate.IconId.ToString());
            countLabel.text = count.ToString();
            // Example: a count of 0 sets isNone, which hides the count background, greys the icon
            // and makes a click open view 5503. A count of 3 shows "3" on its background in full
            // colour.
            isNone = count == 0;
            countBgSprite.gameObject.SetActive(!isNone);
            StyleManager.Singleton.SetObjectGray(itemImage.gameObject, isNone);
        }

        private void OnShowItemDetail(object sender, EventArgs e)
        {
            if (isNone)
            {
                // With none owned, only the template id is passed. Otherwise the whole template
                // object goes to view 5502.
                WindowManager.ToggleView(5503, treasureDebrisTemplate.Id);
            }
            else
            {
                WindowManager.ToggleView(5502, treasureDebrisTemplate);
            }
        }

        internal void SetIndex(int i)
        {
            // Each slot gets its own key, e.g. index 2 gives "btn_composeitem2". It is registered
            // with the same click handler and the value 0.2.
            UIModelLocator.Singleton.AddUI("btn_composeitem" + i, new UIPointObject(ViewRoot, OnShowItemDetail, 0.2f));
        }
    }
}
