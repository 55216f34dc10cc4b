/*
 * Wraps one root GameObject. Assigning ViewRoot, directly or through Load, runs OnInitComponents
 * once so subclasses can find their children. Lookups search the root's hierarchy depth-first by
 * name, clicks attach through NGUI's UIEventListener, and coroutines run on a ViewHost component
 * added to the root. Destroy runs OnDestroy once and destroys the root.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Core.World.UI
{
    /// <summary>
    /// A piece of screen around one root object, loaded from a view or handed over by its owner.
    /// </summary>
    public class UIView
    {
        private GameObject viewRoot;
        private bool inited;
        private bool destroyed;

        // Runs the view's coroutines, so they stop with the root.
        private class ViewHost : MonoBehaviour
        {
        }

        public GameObject ViewRoot
        {
            get { return viewRoot; }
            set
            {
                viewRoot = value;
                // Init runs only for the first non-null root; a later root replaces it without a
                // second OnInitComponents.
                if (viewRoot != null && !inited)
                {
                    inited = true;
                    OnInitComponents();
                }
            }
        }

        protected void Load(string path)
        {
            GameObject root = Object.Instantiate(Resources.Load<GameObject>(path));
            // The clone takes the last path segment as its name, so UI/Daily/WindowDaily becomes
            // WindowDaily; a path with no slash is kept whole.
            root.name = path.Substring(path.LastIndexOf('/') + 1);
            ViewRoot = root;
        }

        protected virtual void OnInitComponents()
        {
        }

        public GameObject FindChild(string name)
        {
            return FindChild(viewRoot.transform, name);
        }

        /// <summary>
        /// A child's whole subtree is searched before its next sibling, so the first match in that
        /// order wins; the root itself is never matched.
        /// </summary>
        private static GameObject FindChild(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                    return child.gameObject;
                GameObject found = FindChild(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public T FindChildComponent<T>(string name) where T : Component
        {
            GameObject go = FindChild(name);
            return go != null ? go.GetComponent<T>() : null;
        }

        public void AddMouseClickEvent(GameObject go, EventHandler handler)
        {
            // Handlers are added with +=, so attaching twice runs the handler twice; the sender is
            // this view.
            UIEventListener.Get(go).onClick += delegate { handler(this, EventArgs.Empty); };
        }

        public void AddChildMouseClickEvent(string name, EventHandler handler)
        {
            AddMouseClickEvent(FindChild(name), handler);
        }

        public bool IsActive
        {
            get { return viewRoot.activeSelf; }
            set { viewRoot.SetActive(value); }
        }

        public Vector3 LocalPostion
        {
            get { return viewRoot.transform.localPosition; }
            set { viewRoot.transform.localPosition = value; }
        }

        public void Show(Transform parent)
        {
            viewRoot.transform.parent = parent;
            viewRoot.SetActive(true);
        }

        /// <summary>
        /// The host is added on first use and reused after; it lives on the root, so destroying the
        /// root stops its coroutines.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            ViewHost host = viewRoot.GetComponent<ViewHost>();
            if (host == null)
                host = viewRoot.AddComponent<ViewHost>();
            return host.StartCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            ViewHost host = viewRoot.GetComponent<ViewHost>();
            if (host != null)
                host.StopAllCoroutines();
        }

        public void Destroy()
        {
            if (destroyed)
                return;
            // Set before OnDestroy so a second Destroy, even one from inside OnDestroy, does
            // nothing.
            destroyed = true;
            OnDestroy();
            if (viewRoot != null)
                Object.Destroy(viewRoot);
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
