namespace Assets.Scripts.Game.Template.sign
{
    public class SignTemplate
    {
        public int SignType;
        /// <summary>The day, 1-based.</summary>
        public int SignIndex;
        public int RewardId;
        /// <summary>The reward is doubled from VipLevel on.</summary>
        public bool VipDouble;
        public int VipLevel;
    }
}
