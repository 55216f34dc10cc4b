using Assets.Scripts.Core.Base;
using System.Collections.Generic;
using Assets.Scripts.Game.Template.item;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// The fragments owned (from the server) and the treasures they make.
    /// </summary>
    public class PlunderManager
    {
        /// <summary>Fragment id -> count owned, as the server last told.</summary>
        public Dictionary<int, int> ChipDic = new Dictionary<int, int>();

        /// <summary>The treasures of which a fragment is owned, in table order.</summary>
        public List<TreasureItemTemplate> treasureList = new List<TreasureItemTemplate>();

        /// <summary>The treasure last selected.</summary>
        public int GetTreasureId { get; set; }

        /// <summary>Set after a combine: the next refresh selects GetTreasureId again.</summary>
        public bool IsPlunderResult { get; set; }

        public static PlunderManager Singleton
        {
            get { return SingletonProvider<PlunderManager>.Instance; }
        }

        public void Init()
        {
            treasureList = ItemManager.Singleton.TreasureList.FindAll(t => t.Debris.Exists(id => GetChipCount(id) > 0));
        }

        public int GetChipCount(int id)
        {
            int count;
            ChipDic.TryGetValue(id, out count);
            return count;
        }

        public bool IsCanCompose(TreasureItemTemplate template)
        {
            return template.Debris.TrueForAll(id => GetChipCount(id) > 0);
        }

        /// <summary>The index of the first combinable treasure, or -1.</summary>
        public int GetComposeIndex
        {
            get { return treasureList.FindIndex(IsCanCompose); }
        }

        /// <summary>Spends one of each fragment, as the server did on the combine.</summary>
        public void Remove(TreasureItemTemplate template)
        {
            foreach (int id in template.Debris)
                ChipDic[id] = GetChipCount(id) - 1;
        }
    }
}
