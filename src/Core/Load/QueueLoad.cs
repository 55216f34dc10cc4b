using System;
using System.Collections.Generic;

namespace Assets.Scripts.Core.Load
{
    /// <summary>
    /// Downloads a list of files from the resource server and keeps each in the cache under its
    /// path on that server. Reports progress in percent, and the end once every file is in.
    /// </summary>
    public class QueueLoad
    {
        private Action<string, LoaderEvent, object> m_FileCallBack;
        private Action<LoaderEvent> m_CompleteCallBack;
        private Action<float> m_ProgressCallBack;
        private List<string> m_Urls = new List<string>();
        private int m_Loaded;
        private bool m_Failed;

        public void AddCallBack(Action<string, LoaderEvent, object> fileCallBack, Action<LoaderEvent> completeCallBack, Action<float> progressCallBack)
        {
            m_FileCallBack = fileCallBack;
            m_CompleteCallBack = completeCallBack;
            m_ProgressCallBack = progressCallBack;
        }

        public void SetLoadList(List<string> urls)
        {
            m_Urls = urls;
        }

        /// <summary>
        /// isCache and isParse go to each download; without ignoreError the first failure ends
        /// the queue without its end callback.
        /// </summary>
        public void Load(bool isCache, bool isParse, bool ignoreError)
        {
            m_Loaded = 0;
            m_Failed = false;
            foreach (string url in m_Urls)
            {
                ResourceManager.Instance.LoadWebUrl(url, FileType.res_bytes, delegate(string path, LoaderEvent eventType, object data)
                {
                    OnFileLoaded(path, eventType, data, ignoreError);
                }, isCache, isParse);
            }
        }

        private void OnFileLoaded(string path, LoaderEvent eventType, object data, bool ignoreError)
        {
            if (m_Failed)
                return;
            if (eventType == LoaderEvent.Finish)
                ResourceManager.Instance.SaveToCache(path.Substring(LoadConfig.RemoteUrl.Length + 1), (byte[])data);
            if (m_FileCallBack != null)
                m_FileCallBack(path, eventType, data);
            if (eventType == LoaderEvent.Error && !ignoreError)
            {
                m_Failed = true;
                return;
            }
            m_Loaded++;
            if (m_ProgressCallBack != null)
                m_ProgressCallBack(m_Loaded * 100f / m_Urls.Count);
            if (m_Loaded == m_Urls.Count && m_CompleteCallBack != null)
                m_CompleteCallBack(LoaderEvent.Finish);
        }
    }
}
