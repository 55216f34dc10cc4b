/*
 * Turns a reward's type, id and count into the icon path, name and count a reward item shows. For
 * items, the item table is read on first use and kept in a static dictionary keyed by each row's
 * first column; row columns 1 and 2 give the name and image. Gold, diamond and stamina take a
 * localized name and an icon path built from the type's name.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Config;
using Assets.Scripts.Game.Template;
using Assets.Scripts.Game.UI;

namespace Assets.Scripts.Game.Moudles.Reward
{
    public static class RewardConstent
    {
        /// <summary>The reward types of Data/reward.</summary>
        public enum RewardType
        {
            Item = 1,
            Gold = 2,
            Diamond = 3,
            Stamina = 4
        }
    }

    public enum RewardStyle
    {
        Normal
    }

    /// <summary>
    /// What a reward shows: its icon, name and count. Items take theirs from Data/item, the other
    /// types from their type.
    /// </summary>
    public class RewardData
    {
        private static Dictionary<int, string[]> items;

        public string Source;
        public string Name;
        public int Count;

        public RewardData(RewardConstent.RewardType type, int id, int count)
        {
            Count = count;
            if (type == RewardConstent.RewardType.Item)
            {
                if (items == null)
                {
                    items = new Dictionary<int, string[]>();
                    // If two rows share an id, the later row replaces the earlier one.
                    foreach (string[] row in TableReader.Read("item"))
                        items[int.Parse(row[0])] = row;
                }
                // An id that is not in the item table throws KeyNotFoundException here.
                string[] item = items[id];
                Name = item[1];
                Source = ResourcePath.GetItemImage(item[2]);
            }
            else
            {
                Name = Lang.GetValue("reward", type.ToString());
                // For example, Gold gives the icon path "Icon/gold".
                Source = "Icon/" + type.ToString().ToLower();
            }
        }
    }
}
