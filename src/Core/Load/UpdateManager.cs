/*
 * Checks downloaded resources against a remote version list at startup and fetches what changed.
 * Start requests the remote version file through LoadWebUrl and the local one through LoadRes.
 * Each callback parses its text into a VerInfo and calls CheckVerion, which acts only once both
 * are present, so arrival order does not matter. When the remote version is higher, entries that
 * are new or whose Md5 differs are downloaded through a QueueLoad, and the remote version text is
 * then saved into the cache. Each branch of CheckVerion ends in the callback given to Start, and a
 * load error offers a retry that reruns Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Assets.Scripts.Core.Base;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Core.World;
using Assets.Scripts.Game.Config.App;
using Assets.Scripts.Game.UI;
using UnityEngine;
using Logger = Assets.Scripts.Core.Utils.Logger;


namespace Assets.Scripts.Core.Load
{
    public class UpdateManager : BaseManager
    {
        /// <summary>
        /// 版本文件
        /// </summary>
        public const string VersionFile = "ver.txt";
        /// <summary>
        /// 版本资源路径
        /// </summary>
        public const string VersionPath = "ver";
        private VerInfo serverInfo;
        /// <summary>
        /// Raw remote text, kept so it can be written to the cache unchanged once the update
        /// finishes.
        /// </summary>
        string serverInfoContent;
        private VerInfo localInfo;
        Action updateEndCallBack;


        public static UpdateManager Instance
        {
            get
            {
                return SingletonProvider<UpdateManager>.Instance;
            }
        }


        public VerInfo LocalInfo
        {
            get
            {
                return localInfo;
            }
        }

        /// <summary>
        /// Resets both version infos to null first, so CheckVerion waits for this round's two loads
        /// rather than using values from an earlier run; this matters when ReLoad calls Start
        /// again.
        /// </summary>
        public void Start(Action endCallBack)
        {
            SceneManager.Instance.UpdateLoadingTip(Lang.GetValue(MoudleName.preLoading, "updateVersion"));
            updateEndCallBack = endCallBack;
            serverInfo = null;
            localInfo = null;
            Action<string, LoaderEvent, object> loadFileCallBack = delegate(string path, LoaderEvent eventType, object data)
            {
                LoadFileCallBack(path, eventType, data);

                if (eventType == LoaderEvent.Finish)
                {
                    Logger.Log("serverInfo loaded");
                    serverInfoContent = data as string; 
                    serverInfo = ParseVersionFile(serverInfoContent);
                    CheckVerion();
                }
            };
            string url = LoadConfig.RemoteUrl + "/" + VersionFile;
            ResourceManager.Instance.LoadWebUrl(url, FileType.res_text, loadFileCallBack,false);


			// The local load is requested after the remote one is queued; whichever finishes
			// second triggers the comparison.
			LoadLocalInfo(CheckVerion);
        }

		/// <summary>
		/// Before loading, ClearLocalInfo may wipe the cache when the app version has increased.
		/// The loaded version becomes AppSetting.ResVersion before completeCallBack runs.
		/// </summary>
		public void LoadLocalInfo(Action completeCallBack)
		{
			ClearLocalInfo();
			Action<string, LoaderEvent, object> loadFileCallBack = delegate(string path, LoaderEvent eventType, object data) {
				LoadFileCallBack(path, eventType, data);

				if(eventType == LoaderEvent.Finish)
				{
					Logger.Log("localInfo loaded");
					localInfo = ParseVersionFile(data as string);
					AppManager.Instance.AppSetting.ResVersion = localInfo.Ver;
					if(completeCallBack != null)
						completeCallBack();
				}
			};
            // Dropping the in-memory item makes LoadRes create a new item and read the file again,
            // instead of handing back the result of an earlier load, such as one made before a
            // retry or an update.
            ResourceManager.Instance.DeleteCacheItem(VersionFile);
            ResourceManager.Instance.LoadRes(VersionFile, FileType.res_text, loadFileCallBack,true, true);
		}

		/// <summary>
		/// Compares the running app version with the one saved at the last launch, which defaults
		/// to 0.0.0. A higher app version, such as 1.3.0 against 1.2.0, or any valid version
		/// against the default on a first launch, clears Unity's asset cache and the whole cache
		/// folder. The current version is saved afterwards either way.
		/// </summary>
		void ClearLocalInfo()
		{
			string appVersion = PlayerPrefs.GetString("AppVersion","0.0.0");
			Debug.Log ("appVersion:"+appVersion);
			if(CompareVersion(AppManager.Instance.AppSetting.AppVersion,appVersion) == 1)
			{
				Caching.CleanCache ();
				SceneManager.Instance.UpdateLoadingTip(Lang.GetValue(MoudleName.preLoading, "firstExtractRes"));
				ResourceManager.Instance.DeleteCache (string.Empty);
			}
			PlayerPrefs.SetString("AppVersion",AppManager.Instance.AppSetting.AppVersion);
		}

        /// <summary>
        /// Retry entry used by the error tip; it reruns the whole check with the original end
        /// callback.
        /// </summary>
        void ReLoad()
        {
            Start(updateEndCallBack);
        }

        /// <summary>
        /// Does nothing until both infos are loaded. An update runs only when the remote version
        /// compares strictly higher, so an equal or lower remote version ends the check at once.
        /// </summary>
        void CheckVerion()
        {
            if (serverInfo == null || LocalInfo == null)
            {
                return;
            }

            if (serverInfo.Ver != LocalInfo.Ver && CompareVersion(serverInfo.Ver, LocalInfo.Ver) == 1)
            {
                Debug.Log("update start");
                Action<float> progressCallback = delegate(float progress)
                {
                    // The reported progress is divided by 100 before it is shown.
                    SceneManager.Instance.UpdateLoadingProgress(progress / 100, null, 0.1f);
                };

                Action<LoaderEvent> filesCompleteCallback = delegate(LoaderEvent eventType)
                {
                    Logger.Log("update loaded");
                    SceneManager.Instance.UpdateLoadingTip(Lang.GetValue(MoudleName.preLoading, "updateFinish"));
                    // The remote version text is saved only after the file queue completes, and
                    // the stored item is dropped so a later LoadRes reads the new file.
                    ResourceManager.Instance.SaveTextToCache(VersionFile, serverInfoContent);
                    ResourceManager.Instance.DeleteCacheItem(VersionFile);
                    UpdateEnd();
                };

                List<string> urls = new List<string>();
                // Each remote entry key serves as the path both on the remote server and under the
                // cache folder. An entry is queued when the local list lacks it or its Md5
                // differs; entries found only in the local list are left alone.
                foreach (var item in serverInfo.FileMd5Lists)
                {
                    string path = item.Key;
                    string url = LoadConfig.RemoteUrl + "/" + item.Key;
                    string loadUrl = Path.Combine(LoadConfig.CacheUrl, path);

                    // A missing cached file is only logged; whether it is queued depends solely on
                    // the two version lists.
                    if (!File.Exists(loadUrl))
                    {
                        Logger.Log(item.Key);
                    }
                    ResInfo localResInfo = null;
                    LocalInfo.FileMd5Lists.TryGetValue(item.Key, out localResInfo);
                    if (localResInfo != null)
                    {
                        if (localResInfo.Md5 != item.Value.Md5)
                        {
                            urls.Add(url);
                            Logger.Log("update:" + path);
                        }
                        else
                        {
                            Logger.Log("same:" + path);
                        }
                    }
                    else
                    {
                        urls.Add(url);
                        Logger.Log("add:" + path);
                    }
                }

                if (urls.Count > 0)
                {
                    SceneManager.Instance.UpdateLoadingTip(Lang.GetValue(MoudleName.preLoading, "updateRes"));
                    SceneManager.Instance.UpdateLoadingProgress(0, null, 0);
                    Logger.Log(LoadConfig.RemoteUrl);
                    QueueLoad queueLoad = new QueueLoad();
                    queueLoad.AddCallBack(LoadFileCallBack, filesCompleteCallback, progressCallback);
                    queueLoad.SetLoadList(urls);
                    queueLoad.Load(false, false, false);
                }
                else
                {
                    UpdateEnd();
                }
            }
            else
            {
                UpdateEnd();
            }
        }

        /// <summary>
        /// Shared by both version loads and the file queue. On an error it shows the failed file's
        /// name without its extension and offers ReLoad as the retry.
        /// </summary>
        void LoadFileCallBack(string path, LoaderEvent eventType, object data)
        {
            Debug.Log("eventType:" + eventType + " path:" + path + "data:"+data);
            if (eventType == LoaderEvent.Error)
            {
                string name = Path.GetFileNameWithoutExtension(path);
                SceneManager.Instance.UpdateLoadingTip(Lang.GetValue(MoudleName.preLoading, "updateResFail", new object[] {name}));
                TipManager.Instance.OnFailReUpdate(ReLoad);
            }
        }

        /// <summary>
        /// Expects a header line such as Ver:1.2.3|FileCount:2, which splits into version 1.2.3 and
        /// count 2, then one path|number|number line per file. Splitting on both line endings with
        /// empty entries removed accepts LF and CRLF text. A repeated path keeps its last line, and
        /// a null or empty text yields an empty VerInfo whose Ver is null.
        /// </summary>
        VerInfo ParseVersionFile(string txt)
        {
            VerInfo info = new VerInfo();
            if (string.IsNullOrEmpty(txt))
            {
                return info;
            }
            string[] lines = txt.Split(new string[] {"\n", "\r"}, StringSplitOptions.RemoveEmptyEntries);

            foreach (var item in lines)
            {
                if (item.IndexOf("Ver:", StringComparison.Ordinal) == 0)
                {
                    string[] tempLines = item.Split(new string[] {"Ver:", "|FileCount:"},
                                                    StringSplitOptions.RemoveEmptyEntries);
                    info.Ver = tempLines[0];
                    info.Count = int.Parse(tempLines[1]);
                }
                else
                {
                    // Any line not starting with Ver: must have at least three fields, and the
                    // second and third must be integers, or the parse throws.
                    string[] tempLines = item.Split('|');
                    info.FileMd5Lists[tempLines[0]] = new ResInfo(tempLines[0], int.Parse(tempLines[1]),
                                                                  int.Parse(tempLines[2]));
                }
            }
            return info;
        }

        /// <summary>
        /// Compares dot-separated versions numerically, part by part, and returns 1, -1 or 0;
        /// either side with fewer than two parts gives 0. For example, 1.10 against 1.9 gives 1,
        /// since 10 &gt; 9. When all shared parts are equal, the longer version wins: 1.0.0 against
        /// 1.0 reaches j = 2 with only the first side having a part there, so it returns 1. A
        /// non-numeric part throws from int.Parse.
        /// </summary>
        public static int CompareVersion(string ver1, string ver2)
        {
            //"1.0.0" "1.0"
            string[] firstV = ver1.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
            string[] secondV = ver2.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);
            if (firstV.Length < 2 || secondV.Length < 2)
            {
                Debug.Log("Wrong version format");
                return 0;
            }
            for (int i = Mathf.Max(firstV.Length, secondV.Length), j = 0; j < i; j++)
            {
                if (j < firstV.Length && j == secondV.Length)
                {
                    return 1;
                }
                else if (j == firstV.Length && j < secondV.Length)
                {
                    return -1;
                }

                if (int.Parse(firstV[j]) > int.Parse(secondV[j]))
                {
                    return 1;
                }
                else if (int.Parse(firstV[j]) < int.Parse(secondV[j]))
                {
                    return -1;
                }
            }

            return 0;
        }

        void UpdateEnd()
        {
            if (updateEndCallBack != null)
            {
                updateEndCallBack();
            }
        }


        /// <summary>
        /// Parsed version file. Count is the header value and is not checked against the number of
        /// entries in FileMd5Lists.
        /// </summary>
        public class VerInfo
        {
            public string Ver;
            public int Count;

            public Dictionary<string, ResInfo> FileMd5Lists = new Dictionary<string, ResInfo>();
        }
    }

}
