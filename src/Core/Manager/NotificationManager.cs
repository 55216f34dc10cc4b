/*
 * Routes named messages to handlers: Subscribe files a handler under a name in a shared
 * dictionary, UnSubscribe drops it, and Notify wraps the name and value in one MessageObject and
 * hands that same object to each handler of the name, in subscription order.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Base;

namespace Assets.Scripts.Core.Manager
{
    public class MessageObject
    {
        public string MsgName;
        public object MsgValue;
    }

    /// <summary>
    /// Posts named notifications to the handlers subscribed to that name.
    /// </summary>
    public class NotificationManager
    {
        private Dictionary<string, List<Action<MessageObject>>> m_Handlers = new Dictionary<string, List<Action<MessageObject>>>();

        public static NotificationManager Instance
        {
            get { return SingletonProvider<NotificationManager>.Instance; }
        }

        public void Subscribe(string name, Action<MessageObject> handler)
        {
            List<Action<MessageObject>> list;
            if (!m_Handlers.TryGetValue(name, out list))
            {
                list = new List<Action<MessageObject>>();
                m_Handlers[name] = list;
            }
            // A handler already under this name is not added twice, so it runs once per Notify.
            if (!list.Contains(handler))
                list.Add(handler);
        }

        public void UnSubscribe(string name, Action<MessageObject> handler)
        {
            List<Action<MessageObject>> list;
            if (m_Handlers.TryGetValue(name, out list))
                list.Remove(handler);
        }

        public void Notify(string name, object value = null)
        {
            List<Action<MessageObject>> list;
            // A name nobody subscribed to is ignored; a name whose list has become empty runs no
            // handlers.
            if (!m_Handlers.TryGetValue(name, out list))
                return;
            MessageObject msg = new MessageObject { MsgName = name, MsgValue = value };
            // A handler may unsubscribe while the notification is posted.
            foreach (var handler in list.ToArray())
            {
                handler(msg);
            }
        }
    }
}
