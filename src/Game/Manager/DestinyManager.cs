using Assets.Scripts.Core.Base;
using System.Collections.Generic;
using Assets.Scripts.Game.Template;
using Assets.Scripts.Game.Template.Destiny;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// The destiny table (Data/destiny): chapters of star nodes, in the order they are lit.
    /// </summary>
    public class DestinyManager
    {
        /// <summary>
        /// Set while a node lights up; chapter-end tips stay hidden meanwhile.
        /// </summary>
        public bool IsLight;

        private List<DestinyTemplate> m_Templates;

        public static DestinyManager Singleton
        {
            get { return SingletonProvider<DestinyManager>.Instance; }
        }

        private List<DestinyTemplate> Templates
        {
            get
            {
                if (m_Templates == null)
                {
                    m_Templates = new List<DestinyTemplate>();
                    foreach (string[] row in TableReader.Read("destiny"))
                        m_Templates.Add(new DestinyTemplate { Id = int.Parse(row[0]), PreId = int.Parse(row[1]), SuperId = int.Parse(row[2]), SuperStarId = int.Parse(row[3]), Desc = row[4] });
                }
                return m_Templates;
            }
        }

        public List<DestinyTemplate> GetDestinyList(int superId)
        {
            return Templates.FindAll(t => t.SuperId == superId);
        }

        /// <summary>
        /// The chapter of the current node; before any node is lit, that of the first node.
        /// </summary>
        public int GetSuperId(int currentId)
        {
            return Templates.Find(t => t.Id == currentId || t.PreId == currentId).SuperId;
        }

        public string GetDestinyByType(int superStarType)
        {
            return "destiny_star" + superStarType;
        }

        /// <summary>
        /// Whether the node is the last of its chapter.
        /// </summary>
        public bool IsChapterEnd(DestinyTemplate template)
        {
            List<DestinyTemplate> chapter = GetDestinyList(template.SuperId);
            return chapter[chapter.Count - 1] == template;
        }
    }
}
