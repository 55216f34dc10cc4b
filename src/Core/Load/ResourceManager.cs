/*
 * Loads resources through a three-stage pipeline driven once per frame by Update. Requests enter
 * waitList, at most four run at a time in downList, and finished downloads move to parseList,
 * where they are parsed in arrival order. LoadRes keys each request by path in mResItemDic so
 * repeat requests join the existing item, while LoadWebUrl checks the three lists for a pending
 * load of the same path. Init must run before any load call, since it creates the lists and sets
 * the roots that the cache write and delete helpers build on, and those helpers refuse paths that
 * resolve outside the cache folder.
 */
using Assets.Scripts.Core.Base;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Core.World;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Logger = Assets.Scripts.Core.Utils.Logger;


namespace Assets.Scripts.Core.Load
{
    public class ResourceManager : BaseManager
    {
        /// <summary>
        /// Items created by LoadRes, keyed by the requested path. An entry stays until
        /// DeleteCacheItem or Destroy, so later requests for that path reuse it instead of loading
        /// again. Loads started by LoadWebUrl are never added here.
        /// </summary>
        private Dictionary<string, ResItem> mResItemDic;

		public static ResourceManager Instance
		{
			get
			{
				return SingletonProvider<ResourceManager>.Instance;
			}
		}
        /// <summary>
        /// Each collection is created only if missing, so calling Init again keeps queued loads and
        /// stored items. CacheUrl is a fixed subfolder of persistentDataPath, and every cache write
        /// and delete below resolves its paths against it.
        /// </summary>
        public override void Init()
        {
            if (mResItemDic == null)
            {
                mResItemDic = new Dictionary<string, ResItem>();
            }

            if (waitList == null)
            {
                waitList = new Queue<Loader>();
            }
            if (downList == null)
            {
                downList = new List<Loader>();
            }

            if (parseList == null)
            {
                parseList = new List<Loader>();
            }
            LoadConfig.InAppUrl = Application.streamingAssetsPath;
            LoadConfig.CacheUrl = Path.Combine(Application.persistentDataPath, "sgvercache");
            Debug.Log(LoadConfig.InAppUrl + "--" + LoadConfig.CacheUrl + "--" +
                      Caching.maximumAvailableDiskSpace);
        }

        /// <summary>
        /// Requests not yet started, taken in arrival order.
        /// </summary>
        Queue<Loader> waitList;
        /// <summary>
        /// Loaders that have started and are polled every frame; Update starts a new one only while
        /// this holds fewer than four.
        /// </summary>
        List<Loader> downList;
        /// <summary>
        /// Loaders whose download finished, waiting for Parse in the order they arrived.
        /// </summary>
        List<Loader> parseList;

        public override void Update()
        {
            // Before Init the lists are null, so the pipeline does nothing.
            if (downList == null || waitList == null || parseList == null)
            {
                return;
            }
            // At most one loader starts per frame. With ten queued and none running, it takes four
            // frames to reach the cap of four, and the rest start as running ones finish.
            if (downList.Count < 4 && waitList.Count > 0)
            {
                Loader loader = waitList.Dequeue();
                loader.LoadStart();
                downList.Add(loader);
            }

            // Finished and failed loaders are collected first and removed after the loop, because
            // removing from downList while enumerating it would throw.
            List<Loader> tempList = new List<Loader>();
            foreach (Loader item in downList)
            {
                LoaderState state = item.Loading();
                if (state == LoaderState.Loaded)
                {
                    tempList.Add(item);
                    parseList.Add(item);
                }
                else if (state == LoaderState.Error)
                {
                    // A failed loader leaves downList without going to parseList.
                    tempList.Add(item);
                }
            }
            foreach (Loader item in tempList)
            {
                downList.Remove(item);
            }

            // Parsing stops at the first loader that reports Slow or Finish, so at most one loader
            // leaves parseList per frame. A loader returning any other state lets the loop move on
            // to the next one in the same frame.
            tempList = new List<Loader>();
            foreach (Loader item in parseList)
            {
                LoaderState state = item.Parse();
                if (state == LoaderState.Slow)
                {
                    break;
                }
                else if (state == LoaderState.Finish)
                {
                    tempList.Add(item);
                    break;
                }
            }
            foreach (Loader item in tempList)
            {
                parseList.Remove(item);
            }
        }

        public override void Destroy()
        {
            if (mResItemDic != null)
            {
                mResItemDic.Clear();
            }
            if (waitList != null)
            {
                waitList.Clear();
            }
            if (downList != null)
            {
                downList.Clear();
            }
            if (parseList != null)
            {
                parseList.Clear();
            }
        }

        /// <summary>
        /// Loads a packaged, cached or game-server resource once per path. A second request for the
        /// same path adds its callback to the existing item and runs CompleteHandler on it, without
        /// queuing another load. The path must be non-empty and Init must have run.
        /// </summary>
        public void LoadRes(string path, FileType fileType, Action<string, LoaderEvent, object> callBack,
                            bool isParse = true,bool isInApp=false)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            ResItem resItem = null;
            if (mResItemDic.TryGetValue(path, out resItem))
            {
                resItem.AddCallBack(callBack);

                resItem.CompleteHandler();
            }
            else
            {
                // If GetResItem cannot build an item, the request is dropped and the callback is
                // never called.
                resItem = ResItem.GetResItem(fileType, path, callBack, true,isInApp);
                if (resItem == null)
                {
                    return;
                }
                resItem.IsParse = isParse;
                // The item is registered before it is queued, so requests for the same path made
                // while it is still loading join this item.
                mResItemDic.Add(path, resItem);

                // Only these three load types are queued; for any other LoadType the item is
                // stored but no loader is created.
                switch (resItem.LoadType)
                {
                    case FileLoadType.res_inApp:

                        waitList.Enqueue(new Loader(resItem));
                        break;
                    case FileLoadType.res_inCache:
                        waitList.Enqueue(new Loader(resItem));
                        break;
                    case FileLoadType.res_inGameServer:
                        waitList.Enqueue(new Loader(resItem));

                        break;
                }
            }
        }

        /// <summary>
        /// Loads an absolute URL. Duplicates are found by scanning the pending lists through
        /// IsNotFinished rather than mResItemDic, so a call made after the same URL has finished
        /// loading loads it again.
        /// </summary>
        public void LoadWebUrl(string path, FileType fileType, Action<string, LoaderEvent, object> callBack,
                               bool isCache = false, bool isParse = true)
        {
            Logger.Log(path);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (!IsNotFinished(path, callBack))
            {
                ResItem resItem = new ResItem(fileType, path, callBack, isCache);
                resItem.LoadType = FileLoadType.res_inOtherServer;
                resItem.loadUrl = path;
                // The request URL gets a ?v= query built from the local time to the second, so
                // requests made in different seconds use different URLs, while loadUrl keeps the
                // bare path.
                resItem.fullLoadUrl = path + "?v=" + DateTime.Now.ToString("yyyyMMddHHmmss");
                resItem.IsParse = isParse;
                waitList.Enqueue(new Loader(resItem));
            }
        }
        /// <summary>
        /// Finds the first loader, in waitList, downList or parseList, whose item has exactly this
        /// path, attaches callBack to it and returns true. With no match, or with all lists empty,
        /// it returns false and changes nothing.
        /// </summary>
        bool IsNotFinished(string path, Action<string, LoaderEvent, object> callBack)
        {
            foreach (var item in waitList)
            {
                if (item.ResItem.path.Equals(path))
                {
                    item.ResItem.AddCallBack(callBack);
                    return true;
                }
            }
            foreach (var item in downList)
            {
                if (item.ResItem.path.Equals(path))
                {
                    item.ResItem.AddCallBack(callBack);
                    return true;
                }
            }

            foreach (var item in parseList)
            {
                if (item.ResItem.path.Equals(path))
                {
                    item.ResItem.AddCallBack(callBack);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Forgets the in-memory item for path so the next LoadRes creates and queues a fresh one;
        /// files on disk are not touched.
        /// </summary>
        public void DeleteCacheItem(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (mResItemDic.ContainsKey(path))
            {
                mResItemDic.Remove(path);
            }
        }

        /// <summary>
        /// Reads the whole file at loadUrl into a buffer sized from the stream length, passes the
        /// buffer through Decrypt and returns it. File.OpenRead throws if the file is missing.
        /// </summary>
        public byte[] LoadFromLocalOrCache(FileLoadType loadType, string loadUrl)
        {
            using (Stream stream = File.OpenRead(loadUrl))
            {
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                Decrypt(bytes);
                return bytes;
            }
        }

        private byte[] Decrypt(byte[] b)
        {
            return b;
        }

        /// <summary>
        /// Normalizes both paths with GetFullPath and strips trailing separators before comparing,
        /// so relative segments are resolved first. A path matches when it equals the cache root or
        /// starts with the root plus a separator: with root /p/sgvercache, /p/sgvercache/a/b
        /// passes, while /p/sgvercache2/a and /p/sgvercache/../x do not. Any exception from path
        /// handling counts as outside.
        /// </summary>
        private static bool IsInCacheFolder(string path)
        {
            try
            {
                string root = Path.GetFullPath(string.IsNullOrEmpty(LoadConfig.CacheUrl) ? "." : LoadConfig.CacheUrl)
                                  .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path)
                                  .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return full == root || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes data to CacheUrl/loadUrl, creating missing folders and overwriting any existing
        /// file. Nothing is written in a full-resource app, or when the combined path leaves the
        /// cache folder. A rooted loadUrl is caught by that check as well, because Path.Combine
        /// then returns loadUrl itself.
        /// </summary>
        public void SaveToCache(string loadUrl, byte[] data)
        {
            if (AppManager.Instance.AppSetting.IsFullResApp)
            {
                return;
            }
            string path = Path.Combine(LoadConfig.CacheUrl, loadUrl);
            if (!IsInCacheFolder(path))
            {
                Debug.Log("SaveToCache skipped:" + loadUrl);
                return;
            }

            string tempPath = Path.GetDirectoryName(path);

            try
            {
                if (tempPath != null && !Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                using (FileStream fs = File.Create(path))
                {
                    fs.Write(data, 0, data.Length);
                }
            }
            catch (Exception ex)
            {
                // Any exception from folder creation or writing shows this same tip and is
                // otherwise swallowed.
                TipManager.Instance.Bubble("Disk Full!", null, CSS.Styles.STYLE_GREEN_TIP_Label, null);
            }
        }

        /// <summary>
        /// Text counterpart of SaveToCache, with the same skips and error tip; the content is
        /// written as UTF-8.
        /// </summary>
        public void SaveTextToCache(string loadUrl, string content)
        {
            if (AppManager.Instance.AppSetting.IsFullResApp)
            {
                return;
            }
            string path = Path.Combine(LoadConfig.CacheUrl, loadUrl);
            if (!IsInCacheFolder(path))
            {
                Debug.Log("SaveTextToCache skipped:" + loadUrl);
                return;
            }

            string tempPath = Path.GetDirectoryName(path);

            try
            {
                if (tempPath != null && !Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                File.WriteAllText(path, content, System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                TipManager.Instance.Bubble("Disk Full!", null, CSS.Styles.STYLE_GREEN_TIP_Label, null);
            }
        }

        /// <summary>
        /// 删除缓存的资源
        /// </summary>
        /// <param name="loadUrl"></param>
        public void DeleteCache(string loadUrl)
        {
            if (AppManager.Instance.AppSetting.IsFullResApp)
            {
                return;
            }

            try
            {
                string path = Path.Combine(LoadConfig.CacheUrl, loadUrl);
                // An empty loadUrl resolves to the cache root itself, which passes this check, so
                // DeleteCache(string.Empty) removes the whole cache folder.
                if (!IsInCacheFolder(path))
                {
                    Debug.Log("delete Error");
                    return;
                }
                // A folder is deleted with all its contents, otherwise a single file is deleted if
                // it exists; a missing path does nothing.
                if (Directory.Exists(path))
                {
                    Debug.Log("DeleteCache Dir:" + path);
                    Directory.Delete(path, true);
                }
                if (File.Exists(path))
                {
                    Debug.Log("DeleteCache File:" + path);
                    File.Delete(path);
                }
            } catch (Exception ex)
            {
                Debug.Log("delete Error");
            }
        }
    }
}
