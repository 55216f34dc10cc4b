/*
 * Renders one row of the treasure list for a UIList, loading its own prefab. OnData draws the
 * icon, a frame chosen by star rating, and a marker shown only when PlunderManager reports the
 * treasure can be composed. OnState tracks selection separately, showing the highlight sprite from
 * IsSelected. Data is expected to be a TreasureItemTemplate.
 */
using Assets.Scripts.Game.Config;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Template;
using Assets.Scripts.Game.Template.item;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.Widget;
using UnityEngine;

namespace Assets.Scripts.Game.Moudles.Plunder
{
    class UIPlunderItem : ListItem
    {
        Image imageItem;

        UISprite selectSprite;

        UISprite composeSprite;

        UISprite frameSprite;

        public UIPlunderItem()
        {
            Load("Plunder/UIPlunderItem");
        }

        protected override void OnInitComponents()
        {
            base.OnInitComponents();

            imageItem = FindChildComponent<Image>("Image_Icon");
            selectSprite = FindChildComponent<UISprite>("Sprite_Select");
            composeSprite = FindChildComponent<UISprite>("Sprite_Compose");
            frameSprite = FindChildComponent<UISprite>("Sprite_Frame");
        }

        protected override void OnData()
        {
            base.OnData();
            if (Data == null)
            {
                // With no data the row returns early. The icon, frame and compose marker then keep
                // whatever they last showed.
                return;
            }
            TreasureItemTemplate itemTemplate = Data as TreasureItemTemplate;

            imageItem.Source = ResourcePath.GetItemImage(itemTemplate.IconId.ToString());
            frameSprite.spriteName = ColorType.GetFrameByStar(itemTemplate.Star);
            bool canCompose = PlunderManager.Singleton.IsCanCompose(itemTemplate);
            // Availability is read from PlunderManager each time data is bound. A change in
            // fragment counts only shows once the row is rebound.
            composeSprite.gameObject.SetActive(canCompose);
        }

        protected override void OnState()
        {
            base.OnState();
            // Selection is redrawn through OnState rather than OnData, so moving the selection
            // does not reload the icon.
            selectSprite.gameObject.SetActive(IsSelected);
        }
    }
}
