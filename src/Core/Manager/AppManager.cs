/*
 * Holds app-wide settings and facts about the device, and configures the Unity player at startup.
 * Init sets screen rotation, frame rate, cache size and touch options, and reads SystemInfo into
 * lowercase strings without spaces. It also derives a memory tier and a reference DPI from memory
 * size and processor count, flags devices by model name, creates the setting objects and logs a
 * summary. MemMode, IsLower, IsLowestPhone and the setting objects are only meaningful after Init.
 * Static members give client time and network reachability, and InitLog and SetLog manage the
 * in-game log reporter.
 */
using Assets.Scripts.Core.Base;
using UnityEngine;
using Assets.Scripts.Game.Constant;
using Assets.Scripts.Game.Config.App;


namespace Assets.Scripts.Core.Manager
{
    public class AppManager : BaseManager
    {
        /// <summary>
        /// AppSetting exists from construction; the other three settings stay null until Init
        /// creates them.
        /// </summary>
        public AppSetting AppSetting = new AppSetting();
        public ServiceSetting ServiceSetting;
        public VersionSetting RemoteVersion;
        public GameServerSetting GameServerSetting;

        public static string BUILDIN_CONFIG_PATH = string.Empty;

		public static AppManager Instance
		{
			get
			{
				return SingletonProvider<AppManager>.Instance;
			}
		}

        public string DeviceToken
        {
            get;
            set;
        }

        public string DeviceModel
        {
            get;
            private set;
        }
        public string DeviceName
        {
            get;
            private set;
        }
        public int DeviceType
        {
            get;
            private set;
        }

        public string GraphicsDeviceName
        {
            get;
            private set;
        }
        public int MemSize
        {
            get;
            private set;
        }
        public bool IsMemThresholdMode
        {
            get;
            set;
        }
        public int ProcessorCount
        {
            get;
            private set;
        }
        public float RefDpi
        {
            get;
            private set;
        }

        public AppConstant.SettingLevelEnum MemMode
        {
            get;
            private set;
        }
        public bool IsPubLowDevice
        {
            get;
            set;
        }

        /// <summary>
        /// Whole seconds elapsed since the fixed start time below, measured against UtcNow; the int
        /// cast drops the fraction.
        /// </summary>
        public static int ClientTimeSec
        {
            get
            {
                System.DateTime UtcStartTime = new System.DateTime(1970, 1, 1);
                return (int)(System.DateTime.UtcNow - UtcStartTime).TotalSeconds;
            }
        }

        /// <summary>
        /// The same measure in milliseconds, keeping the fraction.
        /// </summary>
        public static double ClientTimeMSec
        {
            get
            {
                System.DateTime UtcStartTime = new System.DateTime(1970, 1, 1);
                return (System.DateTime.UtcNow - UtcStartTime).TotalMilliseconds;
            }
        }

        /// <summary>
        /// is v network open
        /// </summary>
        public static bool HasNetwork
        {
            get
            {
                return Application.internetReachability != NetworkReachability.NotReachable;
            }
        }
        /// <summary>
        /// is use mobile network(3g/4g)
        /// </summary>
        public static bool IsCarrierData
        {
            get
            {
                return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
            }
        }

        /// <summary>
        /// Prefixes the system identifier with a. If the result is five characters or fewer, it is
        /// replaced by an underscore and a value from the local clock: its ticks are offset by a
        /// constant and divided by 10000 to give milliseconds. Hyphens are then removed and the
        /// result is lowercased.
        /// </summary>
        public string DeviceID
        {
            get
            {
                string deviceId = SystemInfo.deviceUniqueIdentifier;
                try
                {
                    deviceId = "a" + SystemInfo.deviceUniqueIdentifier;
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }

                if (deviceId.Length <= 5)
                {
                    deviceId = "_" +
                               decimal.ToInt64(
                                               decimal.Divide(System.DateTime.Now.Ticks - 621355968000000000, new decimal(10000)))
                                      .ToString();
                }
                deviceId = deviceId.Replace("-", string.Empty).ToLower();
                return deviceId;
            }
        }
        /// <summary>
        /// Desktop player builds outside the editor store files next to the application data; the
        /// editor and every other platform use persistentDataPath. The result always ends with a
        /// slash.
        /// </summary>
        public string ClientStoragePath
        {
            get
            {
                string p = string.Empty;
                if (UnityEngine.Application.platform == RuntimePlatform.OSXPlayer ||
                    UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    if (!Application.isEditor)
                    {
                        p = Application.dataPath + "/";
                    }
                    else
                    {
                        p = Application.persistentDataPath + "/";
                    }
                }
                else
                {
                    p = Application.persistentDataPath + "/";
                }
                return p;
            }
        }

        /// <summary>
        /// Appends Data/ and one more slash to ClientStoragePath, so the result ends in Data//.
        /// </summary>
        public string ClientLoginUserStoragePath
        {
            get
            {
                
                return ClientStoragePath + "Data/"+ "/";
            }
        }




        public override void Init()
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Application.runInBackground = true;
            Application.targetFrameRate = 30;
            // Unity's cache limit is set to 800 MiB.
            Caching.maximumAvailableDiskSpace = 800L*1024L*1024L;
            Input.multiTouchEnabled = false;
            DeviceModel = SystemInfo.deviceModel.Replace(" ", string.Empty).ToLower();
            DeviceName = SystemInfo.deviceName.Replace(" ", string.Empty).ToLower();
            DeviceType = 2;
            GraphicsDeviceName = SystemInfo.graphicsDeviceName.Replace(" ", string.Empty).ToLower();
            ProcessorCount = SystemInfo.processorCount;
            // A reported size of zero or less is added to 4096, so -1024 becomes 3072 and 0
            // becomes 4096.
            MemSize = SystemInfo.systemMemorySize <= 0 ? 4096 + SystemInfo.systemMemorySize : SystemInfo.systemMemorySize;

            // The tiers cover every integer, so AUTO is always replaced. Up to 512 is LOW, up to
            // 1024 MEDIUM, up to 2048 HIGH, up to 3072 ULTRA, and anything above is SUPER; for
            // example, 1536 gives HIGH and 3072 gives ULTRA.
            MemMode = AppConstant.SettingLevelEnum.AUTO;
            if (MemSize <= 512)
            {
                MemMode = AppConstant.SettingLevelEnum.LOW;
            }
            else if (MemSize > 512 && MemSize <= 1024)
            {
                MemMode = AppConstant.SettingLevelEnum.MEDIUM;
            }
            else if (MemSize > 1024 && MemSize <= 2048)
            {
                MemMode = AppConstant.SettingLevelEnum.HIGH;
            }
            else if (MemSize > 2048 && MemSize <= 3072)
            {
                MemMode = AppConstant.SettingLevelEnum.ULTRA;
            }
            else if (MemSize > 3072)
            {
                MemMode = AppConstant.SettingLevelEnum.SUPER;
            }



            // Must run after DeviceModel is set, since it matches against that value.
            CheckPubDevice();

            // 350 needs at least two processors and more than 256 MB of memory; otherwise the
            // value is 250.
            RefDpi = (ProcessorCount >= 2 && MemSize > 256) ? 350 : 250;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            ServiceSetting = new ServiceSetting();
            RemoteVersion = new VersionSetting();
            GameServerSetting = new GameServerSetting();
            PrintGlobalSetting();
        }
		/// <summary>
		/// Compares by the enum's underlying values, so it is true for MEDIUM and every member
		/// whose value is lower.
		/// </summary>
		public bool IsLower()
		{
			if (MemMode <= AppConstant.SettingLevelEnum.MEDIUM)
				return true;
			return false;
		}
		
		public bool IsLowestPhone()
		{
			if (MemMode == AppConstant.SettingLevelEnum.LOW)
				return true;
			return false;
		}

        /// <summary>
        /// Matches the model name by substring. The first list exempts models: if the model with
        /// hyphens removed contains any entry, the flag stays false. Otherwise any second-list
        /// entry, lowercased, found in the model sets the flag true. That second check keeps
        /// hyphens, and short entries such as mi or m1 match any model containing those letters,
        /// such as one ending in mi2.
        /// </summary>
        void CheckPubDevice()
        {
            IsPubLowDevice = false;
            string[] pubLowDevies = new string[]
                                        {
                                            "xiaomimi4",
                                            "xiaomiminote"
                                        };
            for (int i = 0; i < pubLowDevies.Length; i++)
            {
                string target = pubLowDevies[i].ToLower();
                string model = DeviceModel.Replace("-", string.Empty).ToLower();
                if (model.IndexOf(target, System.StringComparison.Ordinal) != -1)
                {
                    return;
                }
            }
            string[] lowDeviceArr = new string[]
                                        {
                                            "MI",
                                            "HM",
                                            "M1",
                                            "M2",
                                            "REDMI",
                                            "HUAWEI",
                                            "XIAOMI",
                                            "SAMSUNG"
                         
                                        };
            for (int i = 0; i < lowDeviceArr.Length; i++)
            {
                string target = lowDeviceArr[i].ToLower();
                if (DeviceModel.IndexOf(target, System.StringComparison.Ordinal) != -1)
                {
                    IsPubLowDevice = true;
                    return;
                }
            }
        }
        /// <summary>
        /// Runs only while Reporter is unset and logging is on. It expects a scene object named
        /// Reporter, reuses that object's component or adds one, and starts it hidden.
        /// </summary>
        public void InitLog()
        {
            if (Reporter == null && AppSetting.IsShowLog)
            {
               GameObject reporterObj =  GameObject.Find("Reporter");
               Reporter = reporterObj.GetComponent<Reporter>();
               if (Reporter == null)
               {
                   Reporter = reporterObj.AddComponent<Reporter>();
               }
                

                Reporter.show = false;
                Reporter.numOfCircleToShow = 3;
            }
        }
        /// <summary>
        /// Has no effect until InitLog has set Reporter; after that, the reporter object is shown
        /// or hidden to follow IsShowLog.
        /// </summary>
        public void SetLog()
        {
            if (Reporter == null)
            {
                return;
            }
            Reporter.gameObject.SetActive(AppSetting.IsShowLog);
        }
        public Reporter Reporter;
        public override void Update()
        { 
           
        }

        public override void Reset()
        {
        }

        public override void Destroy()
        {
        }

        /// <summary>
        /// Builds one multi-line message from the values set by Init and logs it in a single call.
        /// </summary>
        public void PrintGlobalSetting()
        {
            string msg = "---system setting---";
            msg += "\nDevice model: " + DeviceModel;
            msg += "\nDevice type: " + DeviceType;
            msg += "\nGraphics device name: " + GraphicsDeviceName;
            msg += "\nResolution: " + Screen.width + "*" + Screen.height;
            msg += "\nRef dpi: " + RefDpi;
            msg += "\nProcessor count: " + ProcessorCount;
            msg += "\nMem size: " + MemSize;
            msg += "\nMem mode: " + MemMode;
            msg += "\n--------------------";
            Debug.Log(msg);
        }
    }
}
