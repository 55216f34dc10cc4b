using Assets.Scripts.Core.Manager;

namespace Assets.Scripts.Game.Manager
{
    public static class GameUtils
    {
        /// <summary>
        /// Calls back once after the given seconds of game time.
        /// </summary>
        public static void DelayExcute(float seconds, DelayManager.Callback callback)
        {
            DelayManager.Instance.Create(callback, true).Start(seconds);
        }
    }
}
