/*
 * Shared settings and small types for loading: the base locations a file can come from, file
 * kinds, where a file is read from, loader events and states, and a record of one listed resource.
 */
namespace Assets.Scripts.Core.Load
{
    public static class LoadConfig
    {
        /// <summary>The files shipped inside the app.</summary>
        public static string InAppUrl;
        /// <summary>The folder that keeps downloaded files.</summary>
        public static string CacheUrl;
        /// <summary>The resource server.</summary>
        public static string RemoteUrl;
    }

    public enum FileType
    {
        res_text,
        res_bytes
    }

    public enum FileLoadType
    {
        res_inApp,
        res_inCache,
        res_inGameServer,
        res_inOtherServer
    }

    public enum LoaderEvent
    {
        Finish,
        Error
    }

    /// <summary>
    /// Loader.Loading reports Loading, Loaded or Error and Loader.Parse reports Finish;
    /// ResItem.CompleteHandler fires only on Finish or Error.
    /// </summary>
    public enum LoaderState
    {
        Loading,
        Loaded,
        Error,
        Slow,
        Finish
    }

    public class ResInfo
    {
        public string Path;
        public int Md5;
        public int Size;

        public ResInfo(string path, int md5, int size)
        {
            Path = path;
            Md5 = md5;
            Size = size;
        }
    }
}
