/*
 * Forwards a message to Unity's Debug.Log.
 */
namespace Assets.Scripts.Core.Utils
{
    public static class Logger
    {
        public static void Log(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }
    }
}
