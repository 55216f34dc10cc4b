using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.World.UI
{
    /// <summary>
    /// Opens and hides windows by id. Ids missing from Windows belong to other modules and are
    /// only handed off (logged and kept as CurrentWindow).
    /// </summary>
    public static class WindowManager
    {
        /// <summary>
        /// Window id -> factory; the factory gets the argument of ToggleView.
        /// </summary>
        public static readonly Dictionary<int, Func<object, UIWindow>> Windows = new Dictionary<int, Func<object, UIWindow>>
        {
            { 1801, arg => new Assets.Scripts.Game.Moudles.Daily.WindowDaily() },
            { 2101, arg => new Assets.Scripts.Game.Moudles.Destiny.WindowDestiny() },
            { 5501, arg => new Assets.Scripts.Game.Moudles.Plunder.WindowPlunder() },
        };

        private static readonly Dictionary<int, UIWindow> m_Open = new Dictionary<int, UIWindow>();
        private static int m_Current;
        private static object m_CurrentArg;

        public static int CurrentWindow
        {
            get { return m_Current; }
            set
            {
                // Hides every open window of ours, so closing works after a hand-off too.
                foreach (int id in new List<int>(m_Open.Keys))
                {
                    if (id != value)
                        HideWindow(id);
                }
                if (!m_Open.ContainsKey(value))
                    Open(value, null);
            }
        }

        public static object CurrentArg
        {
            get { return m_CurrentArg; }
        }

        public static void ToggleView(int id, object arg = null)
        {
            if (m_Open.ContainsKey(id))
                HideWindow(id);
            else
                Open(id, arg);
        }

        public static void HideWindow(int id)
        {
            UIWindow window;
            if (!m_Open.TryGetValue(id, out window))
                return;
            m_Open.Remove(id);
            window.Close();
            window.Destroy();
        }

        private static void Open(int id, object arg)
        {
            m_Current = id;
            m_CurrentArg = arg;
            Func<object, UIWindow> factory;
            if (!Windows.TryGetValue(id, out factory))
            {
                Debug.Log("WindowManager: window " + id + " is another module's, arg: " + arg);
                return;
            }
            UIWindow window = factory(arg);
            m_Open[id] = window;
            window.Show(TipManager.UIRoot);
            window.Open();
        }
    }
}
