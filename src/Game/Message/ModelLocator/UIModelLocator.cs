using Assets.Scripts.Core.Base;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Game.Message.ModelLocator
{
    /// <summary>
    /// What the guide can point at: a GameObject or a widget, its click handler, the delay
    /// before pointing, a flag, and an action that the guide calls with its argument.
    /// </summary>
    public class UIPointObject
    {
        public object Target;
        public EventHandler Click;
        public float Delay;
        public bool Flag;
        public Action<object> Action;

        public UIPointObject(object target, EventHandler click, float delay = 0, bool flag = false, Action<object> action = null)
        {
            Target = target;
            Click = click;
            Delay = delay;
            Flag = flag;
            Action = action;
        }
    }

    /// <summary>
    /// The guide's targets by key; a screen registers them as it builds.
    /// </summary>
    public class UIModelLocator
    {
        public Dictionary<string, UIPointObject> UIDic = new Dictionary<string, UIPointObject>();

        public static UIModelLocator Singleton
        {
            get { return SingletonProvider<UIModelLocator>.Instance; }
        }

        public void AddUI(string key, UIPointObject point)
        {
            UIDic[key] = point;
        }
    }
}
