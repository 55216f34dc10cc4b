using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Core.World.UI
{
    /// <summary>
    /// A view that WindowManager opens and hides; it can show a loading label while it waits.
    /// </summary>
    public class UIWindow : UIView
    {
        private GameObject loading;
        private int loadingCount;

        internal void Open()
        {
            OnShow();
        }

        internal void Close()
        {
            OnHide();
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        /// <summary>
        /// Shows or hides the "Loading" label; a shown label hides itself after timeout seconds.
        /// </summary>
        protected void SetLoading(bool show, float timeout, bool mask, bool delay)
        {
            if (loading == null)
            {
                loading = new GameObject("Loading");
                loading.transform.parent = ViewRoot.transform;
                loading.AddComponent<UILabel>().text = "Loading";
            }
            loading.SetActive(show);
            loadingCount++;
            if (show)
                StartCoroutine(HideLoading(loadingCount, timeout));
        }

        private IEnumerator HideLoading(int count, float timeout)
        {
            yield return new WaitForSeconds(timeout);
            // Only the latest call may hide the label.
            if (count == loadingCount && loading != null)
                loading.SetActive(false);
        }
    }
}
