/*
 * Keeps a label showing two player properties as value/max. The constructor subscribes to player
 * property changes and fills the label right away. Every change notification rewrites the label,
 * whichever property changed. Destroy must be called to unsubscribe.
 */
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Game.Message.ModelLocator;

namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// Shows two player values as "value/max" on a label, kept current until Destroy.
    /// </summary>
    public class UIRestoreItem
    {
        private UILabel label;
        private int valueId;
        private int maxId;

        public UIRestoreItem(UILabel label, int valueId, int maxId)
        {
            this.label = label;
            this.valueId = valueId;
            this.maxId = maxId;
            NotificationManager.Instance.Subscribe(PlayerModelLocator.PROPERTY_CHANGED, OnChanged);
            OnChanged(null);
        }

        private void OnChanged(MessageObject msg)
        {
            PlayerModelLocator player = PlayerModelLocator.Singleton;
            // For example, values 20 and 100 show as "20/100".
            label.text = player.GetProperty(valueId) + "/" + player.GetProperty(maxId);
        }

        public void Destroy()
        {
            NotificationManager.Instance.UnSubscribe(PlayerModelLocator.PROPERTY_CHANGED, OnChanged);
        }
    }
}
