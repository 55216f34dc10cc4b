/*
 * Joins the sign table, grouped by sign type on first use, with the per-type state the server
 * sent, to answer which day is current and what each day's cell shows. InitInfo replaces all state
 * and the sequence id, while UpdateInfo and UpdateChargeState patch single types. A type with no
 * state counts as day 1, and every one of its days as not open.
 */
using Assets.Scripts.Core.Base;
using System.Collections.Generic;
using Assets.Scripts.Game.Message.Data;
using Assets.Scripts.Game.Template;
using Assets.Scripts.Game.Template.sign;

namespace Assets.Scripts.Game.Manager
{
    /// <summary>
    /// The sign table and the player's sign state from the server.
    /// </summary>
    public class SignManager
    {
        /// <summary>
        /// These are the cell states that GetSignState returns; charge means the day could be
        /// signed but still waits for charged to be set.
        /// </summary>
        public const int STATE_CHARGE = 0;
        public const int STATE_DONE = 1;
        public const int STATE_CAN_SIGN = 2;
        public const int STATE_NOT_OPEN = 3;

        private Dictionary<int, List<SignTemplate>> m_Templates;
        private Dictionary<int, SignInfoData> m_Infos = new Dictionary<int, SignInfoData>();
        public long SeqId;

        public static SignManager Singleton
        {
            get { return SingletonProvider<SignManager>.Instance; }
        }

        public List<SignTemplate> GetSignTemplateList(int type)
        {
            if (m_Templates == null)
            {
                m_Templates = new Dictionary<int, List<SignTemplate>>();
                foreach (string[] row in TableReader.Read("sign"))
                {
                    SignTemplate template = new SignTemplate { SignType = int.Parse(row[0]), SignIndex = int.Parse(row[1]), RewardId = int.Parse(row[2]), VipDouble = row[3] == "1", VipLevel = int.Parse(row[4]) };
                    if (!m_Templates.ContainsKey(template.SignType))
                        m_Templates[template.SignType] = new List<SignTemplate>();
                    m_Templates[template.SignType].Add(template);
                }
            }
            List<SignTemplate> list;
            return m_Templates.TryGetValue(type, out list) ? list : new List<SignTemplate>();
        }

        public void InitInfo(List<SignInfoData> infos, long seqId)
        {
            // Clearing first drops types the server no longer sends, and a type listed twice keeps
            // its last entry.
            m_Infos.Clear();
            foreach (SignInfoData info in infos)
                m_Infos[info.signType] = info;
            SeqId = seqId;
        }

        public void UpdateInfo(SignInfoData info)
        {
            m_Infos[info.signType] = info;
        }

        /// <summary>
        /// A top-up came in: today's VIP sign no longer waits for one.
        /// </summary>
        public void UpdateChargeState()
        {
            SignInfoData info;
            // Changes the stored object in place, so code holding that same SignInfoData sees
            // charged turn true.
            if (m_Infos.TryGetValue(2, out info))
                info.charged = true;
        }

        /// <summary>
        /// The current day, 1-based: the day to sign, or the last one signed.
        /// </summary>
        public int GetSignIndex(int type)
        {
            SignInfoData info;
            if (!m_Infos.TryGetValue(type, out info))
                return 1;
            // For example, signedDays 3 with canSign gives 4 and without it gives 3, while
            // signedDays 0 without canSign gives 1.
            return info.canSign ? info.signedDays + 1 : System.Math.Max(info.signedDays, 1);
        }

        public int GetSignState(int type, int day)
        {
            SignInfoData info;
            if (!m_Infos.TryGetValue(type, out info))
                return STATE_NOT_OPEN;
            if (day <= info.signedDays)
                return STATE_DONE;
            // Only the day right after the signed ones can be signed; for type 2 it shows charge
            // until charged is true.
            if (day == info.signedDays + 1 && info.canSign)
                return type == 2 && !info.charged ? STATE_CHARGE : STATE_CAN_SIGN;
            return STATE_NOT_OPEN;
        }
    }
}
