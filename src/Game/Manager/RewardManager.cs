/*
 * Builds a cache of reward templates from the reward table on the first lookup. Rows that share a
 * template id are grouped, and their rewards stay in row order. Later lookups read only the cache
 * and return null for an unknown id.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Base;
using Assets.Scripts.Game.Template;
using Assets.Scripts.Game.Template.reward;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// The reward table (Data/reward): one row a reward, rows of one id make one template.
    /// </summary>
    public class RewardManager
    {
        private Dictionary<int, RewardTemplate> m_Templates;

        public static RewardManager Instance
        {
            get { return SingletonProvider<RewardManager>.Instance; }
        }

        public RewardTemplate GetRewardTemplateById(int id)
        {
            if (m_Templates == null)
            {
                m_Templates = new Dictionary<int, RewardTemplate>();
                foreach (string[] row in TableReader.Read("reward"))
                {
                    int templateId = int.Parse(row[0]);
                    RewardTemplate template;
                    // Rows of one id need not be adjacent: ids 7, 8, 7 give template 7 two rewards
                    // and template 8 one.
                    if (!m_Templates.TryGetValue(templateId, out template))
                        m_Templates[templateId] = template = new RewardTemplate { Id = templateId };
                    template.Rewards.Add(new RewardInfo { RewardType = int.Parse(row[1]), Id = int.Parse(row[2]), Count = int.Parse(row[3]) });
                }
            }
            RewardTemplate result;
            m_Templates.TryGetValue(id, out result);
            return result;
        }
    }
}
