using Assets.Scripts.Core.World.UI;

namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// One row of a UIList: it gets the row's data and its selected state.
    /// </summary>
    public class ListItem : UIView
    {
        private object data;
        private bool isSelected;

        public object Data
        {
            get { return data; }
            set
            {
                data = value;
                OnData();
            }
        }

        protected virtual void OnData()
        {
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnState();
            }
        }

        protected virtual void OnState()
        {
        }
    }
}
