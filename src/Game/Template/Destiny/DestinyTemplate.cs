namespace Assets.Scripts.Game.Template.Destiny
{
    public class DestinyTemplate
    {
        public int Id;
        /// <summary>The node lit before this one (0 for the first).</summary>
        public int PreId;
        /// <summary>The chapter.</summary>
        public int SuperId;
        /// <summary>The kind of star, which picks the node's sprite.</summary>
        public int SuperStarId;
        public string Desc;
    }
}
