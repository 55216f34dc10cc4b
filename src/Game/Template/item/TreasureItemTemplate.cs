using System.Collections.Generic;

namespace Assets.Scripts.Game.Template.item
{
    /// <summary>
    /// A treasure (Data/treasure), combined from one of each of its fragments.
    /// </summary>
    public class TreasureItemTemplate
    {
        public int Id;
        public string Name;
        public int IconId;
        public int Star;
        public int SubType;
        /// <summary>The fragments' ids, 3 to 6 of them.</summary>
        public List<int> Debris = new List<int>();
    }

    /// <summary>
    /// A treasure fragment (Data/treasure_debris).
    /// </summary>
    public class TreasureDebrisTemplate
    {
        public int Id;
        public int IconId;
    }
}
