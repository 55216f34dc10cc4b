/*
 * Takes one ResItem through its load. LoadStart reads in-app and cached files at once through
 * ResourceManager and starts a WWW request for anything else. Loading returns Loading while the
 * request runs, Loaded once bytes exist, and otherwise marks the item failed and fires its
 * callbacks. Parse needs those bytes, so it belongs after Loaded; it stores them, or their UTF-8
 * text, in the item and fires the callbacks.
 */
using System;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Core.Load
{
    /// <summary>
    /// Loads one ResItem: in-app and cached files are read from disk, the rest is downloaded.
    /// </summary>
    public class Loader
    {
        public ResItem ResItem;
        private WWW m_Www;
        private byte[] m_Bytes;

        public Loader(ResItem resItem)
        {
            ResItem = resItem;
        }

        public void LoadStart()
        {
            if (ResItem.LoadType == FileLoadType.res_inApp || ResItem.LoadType == FileLoadType.res_inCache)
            {
                try
                {
                    // A read that throws leaves m_Bytes null, so the next Loading call reports
                    // Error.
                    m_Bytes = ResourceManager.Instance.LoadFromLocalOrCache(ResItem.LoadType, ResItem.loadUrl);
                }
                catch (Exception e)
                {
                    Debug.Log("load error:" + ResItem.loadUrl + " " + e.Message);
                }
            }
            else
            {
                m_Www = new WWW(ResItem.fullLoadUrl);
            }
        }

        public LoaderState Loading()
        {
            if (m_Www != null)
            {
                if (!m_Www.isDone)
                    return LoaderState.Loading;
                // On a download error the bytes are not taken, so the null check below sends it
                // down the error path.
                if (m_Www.error == null)
                    m_Bytes = m_Www.bytes;
                m_Www.Dispose();
                m_Www = null;
            }
            if (m_Bytes != null)
                return LoaderState.Loaded;

            ResItem.State = LoaderState.Error;
            // Any failure, local or remote, drops the cache entry under the item's path before the
            // callbacks run.
            ResourceManager.Instance.DeleteCacheItem(ResItem.path);
            ResItem.CompleteHandler();
            return LoaderState.Error;
        }

        public LoaderState Parse()
        {
            // Only server downloads with IsCache set are written to the cache; in-app and cached
            // files are not written back.
            if (ResItem.IsCache && ResItem.LoadType == FileLoadType.res_inGameServer)
                ResourceManager.Instance.SaveToCache(ResItem.path, m_Bytes);
            // Text is decoded only when IsParse is set, and a leading byte order mark is stripped;
            // otherwise Data holds the raw byte array.
            if (ResItem.IsParse && ResItem.FileType == FileType.res_text)
                ResItem.Data = Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
            else
                ResItem.Data = m_Bytes;
            ResItem.State = LoaderState.Finish;
            ResItem.CompleteHandler();
            return LoaderState.Finish;
        }
    }
}
