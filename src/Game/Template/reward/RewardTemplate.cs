/*
 * A reward, by id, and the list of type, id and count entries it grants.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.Template.reward
{
    public class RewardTemplate
    {
        public int Id;
        public List<RewardInfo> Rewards = new List<RewardInfo>();
    }

    public class RewardInfo
    {
        public int RewardType;
        public int Id;
        public int Count;
    }
}
