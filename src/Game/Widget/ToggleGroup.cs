/*
 * Turns the child SimpleButtons found at Awake into tabs: a click sets SelectIndex to that
 * button's position. OnChange fires only when the index actually changes. Because the index starts
 * at 0, a first click on the first button fires nothing.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// Tabs: a tap on the n-th child SimpleButton selects index n.
    /// </summary>
    public class ToggleGroup : MonoBehaviour
    {
        public event Action OnChange;

        private int selectIndex;

        public int SelectIndex
        {
            get { return selectIndex; }
            set
            {
                if (selectIndex == value)
                    return;
                selectIndex = value;
                if (OnChange != null)
                    OnChange();
            }
        }

        private void Awake()
        {
            SimpleButton[] btns = GetComponentsInChildren<SimpleButton>();
            for (int i = 0; i < btns.Length; i++)
            {
                // The loop variable is copied so that each click handler keeps its own index
                // instead of sharing i.
                int index = i;
                UIEventListener.Get(btns[i].gameObject).onClick += delegate { SelectIndex = index; };
            }
        }
    }
}
