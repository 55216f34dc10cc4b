/*
 * Loads the treasure and fragment tables on first use and caches them, so each table is read at
 * most once per manager instance. Treasures are kept as a list in table order and searched
 * linearly by id. Fragments are kept in a dictionary keyed by id, and an unknown id yields null
 * rather than an exception.
 */
using Assets.Scripts.Core.Base;
using System.Collections.Generic;
using Assets.Scripts.Game.Template;
using Assets.Scripts.Game.Template.item;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// The treasure and fragment tables (Data/treasure, Data/treasure_debris).
    /// </summary>
    public class ItemManager
    {
        private List<TreasureItemTemplate> m_Treasures;
        private Dictionary<int, TreasureDebrisTemplate> m_Debris;

        public static ItemManager Singleton
        {
            get { return SingletonProvider<ItemManager>.Instance; }
        }

        /// <summary>
        /// Every treasure, in table order.
        /// </summary>
        public List<TreasureItemTemplate> TreasureList
        {
            get
            {
                if (m_Treasures == null)
                {
                    m_Treasures = new List<TreasureItemTemplate>();
                    foreach (string[] row in TableReader.Read("treasure"))
                    {
                        TreasureItemTemplate template = new TreasureItemTemplate { Id = int.Parse(row[0]), Name = row[1],
                            IconId = int.Parse(row[2]), Star = int.Parse(row[3]), SubType = int.Parse(row[4]) };
                        // Column 5 lists fragment ids separated by ';'. For example "301;302"
                        // gives Debris [301, 302], so each treasure row must list at least one id
                        // that int.Parse accepts.
                        foreach (string id in row[5].Split(';'))
                            template.Debris.Add(int.Parse(id));
                        m_Treasures.Add(template);
                    }
                }
                return m_Treasures;
            }
        }

        public TreasureItemTemplate GetTreasureTemplateById(int id)
        {
            // Returns null when no cached treasure has the id; the first match in table order
            // wins.
            return TreasureList.Find(t => t.Id == id);
        }

        public TreasureDebrisTemplate GetTreasureDebrisTemplate(int id)
        {
            if (m_Debris == null)
            {
                m_Debris = new Dictionary<int, TreasureDebrisTemplate>();
                foreach (string[] row in TableReader.Read("treasure_debris"))
                    m_Debris[int.Parse(row[0])] = new TreasureDebrisTemplate { Id = int.Parse(row[0]), IconId = int.Parse(row[1]) };
            }
            TreasureDebrisTemplate result;
            m_Debris.TryGetValue(id, out result);
            return result;
        }
    }
}
