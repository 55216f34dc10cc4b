/*
 * Keeps a pool of ListItem views under this object, made by the factory that Initialize stores;
 * Initialize must be called before SetDataProvider. SetDataProvider grows the pool to the list's
 * size, shows and fills one item per entry, hides the rest and then raises onReposition. A click
 * on an item sets SelectedIndex, which marks only that item as selected and raises onChange when
 * the index lies within the current entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// A list of ListItem rows, one per entry of the data provider; a tap on a row selects it.
    /// </summary>
    public class UIList : MonoBehaviour
    {
        public Action onChange;
        public Action onReposition;

        private Func<ListItem> create;
        private List<ListItem> items = new List<ListItem>();
        private int selectedIndex = -1;
        private int count;

        public int MoveToIndex { get; set; }

        public void Initialize<T>(int count = 0) where T : ListItem, new()
        {
            create = delegate { return new T(); };
            for (int i = 0; i < count; i++)
                MakeItem().IsActive = false;
        }

        private ListItem MakeItem()
        {
            // The index is taken before the item is added, so it equals the item's position in the
            // pool; its click handler captures it.
            int index = items.Count;
            ListItem item = create();
            item.Show(transform);
            item.ViewRoot.name = "Item" + index;
            NGUITools.AddWidgetCollider(item.ViewRoot);
            UIEventListener.Get(item.ViewRoot).onClick += delegate { SelectedIndex = index; };
            items.Add(item);
            return item;
        }

        public void SetDataProvider<T>(List<T> list)
        {
            count = list.Count;
            while (items.Count < count)
                MakeItem();
            for (int i = 0; i < items.Count; i++)
            {
                items[i].IsActive = i < list.Count;
                if (i < list.Count)
                    items[i].Data = list[i];
            }
            if (onReposition != null)
                onReposition();
        }

        public void UpdateItemData(int index, object data)
        {
            items[index].Data = data;
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                for (int i = 0; i < items.Count; i++)
                    items[i].IsSelected = i == value;
                // An index past the entries selects nothing.
                if (onChange != null && value >= 0 && value < count)
                    onChange();
            }
        }

        public object SelectedItem
        {
            // With 3 entries but 5 pooled items, index 4 gives null, because hidden items still
            // hold their old data.
            get { return selectedIndex >= 0 && selectedIndex < count ? items[selectedIndex].Data : null; }
        }
    }
}
