using Assets.Scripts.Core.Base;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// The raid screens' manager; those screens are another module's, so Init has nothing to set up here.
    /// </summary>
    public class RaidUIManager : BaseManager
    {
        public static RaidUIManager Instance
        {
            get { return SingletonProvider<RaidUIManager>.Instance; }
        }
    }
}
