using System;
using System.Collections.Generic;
using System.IO;

namespace Assets.Scripts.Core.Load
{
    /// <summary>
    /// One file to load: where it comes from, who waits for it, and what it gave.
    /// </summary>
    public class ResItem
    {
        public string path;
        public string loadUrl;
        public string fullLoadUrl;
        public FileType FileType;
        public FileLoadType LoadType;
        public bool IsParse = true;
        public bool IsCache;
        public LoaderState State = LoaderState.Loading;
        public object Data;

        private List<Action<string, LoaderEvent, object>> m_CallBacks = new List<Action<string, LoaderEvent, object>>();

        public ResItem(FileType fileType, string path, Action<string, LoaderEvent, object> callBack, bool isCache)
        {
            this.FileType = fileType;
            this.path = path;
            this.IsCache = isCache;
            AddCallBack(callBack);
        }

        /// <summary>
        /// A file in the cache wins over the in-app copy; an in-app file is never asked of the
        /// resource server.
        /// </summary>
        public static ResItem GetResItem(FileType fileType, string path, Action<string, LoaderEvent, object> callBack, bool isCache, bool isInApp)
        {
            ResItem item = new ResItem(fileType, path, callBack, isCache);
            string cacheUrl = Path.Combine(LoadConfig.CacheUrl, path);
            string inAppUrl = Path.Combine(LoadConfig.InAppUrl, path);
            if (File.Exists(cacheUrl))
            {
                item.LoadType = FileLoadType.res_inCache;
                item.loadUrl = cacheUrl;
            }
            else if (isInApp || File.Exists(inAppUrl))
            {
                item.LoadType = FileLoadType.res_inApp;
                item.loadUrl = inAppUrl;
            }
            else
            {
                item.LoadType = FileLoadType.res_inGameServer;
                item.loadUrl = LoadConfig.RemoteUrl + "/" + path;
            }
            item.fullLoadUrl = item.loadUrl;
            return item;
        }

        public void AddCallBack(Action<string, LoaderEvent, object> callBack)
        {
            if (callBack != null)
                m_CallBacks.Add(callBack);
        }

        /// <summary>
        /// Once the item is finished or failed, every callback it holds is called once.
        /// </summary>
        public void CompleteHandler()
        {
            if (State != LoaderState.Finish && State != LoaderState.Error)
                return;
            var callBacks = m_CallBacks.ToArray();
            m_CallBacks.Clear();
            foreach (var callBack in callBacks)
            {
                callBack(path, State == LoaderState.Finish ? LoaderEvent.Finish : LoaderEvent.Error, Data);
            }
        }
    }
}
