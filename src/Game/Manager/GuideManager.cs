using Assets.Scripts.Core.Base;
namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// The beginners' guide, as far as the screens drive it.
    /// </summary>
    public class GuideManager
    {
        /// <summary>A guide step is running.</summary>
        public bool IsGuiding;
        /// <summary>The running step reached its goal when it ended.</summary>
        public bool IsFinished;
        /// <summary>The guide waits while a screen plays an effect.</summary>
        public bool IsStageLocked;

        public static GuideManager Singleton
        {
            get { return SingletonProvider<GuideManager>.Instance; }
        }

        public void End(bool finished)
        {
            IsGuiding = false;
            IsFinished = finished;
        }

        public void EffectStageLock(bool locked)
        {
            IsStageLocked = locked;
        }
    }
}
