/*
 * Holds the player's level, destiny node, numeric properties and active buffs as the server
 * messages fill them in. Its lookups return a default rather than throw.
 */
using Assets.Scripts.Core.Base;
using System.Collections.Generic;
using Assets.Scripts.Game.Message.Data;

namespace Assets.Scripts.Game.Message.ModelLocator
{
    /// <summary>
    /// The player's values as the server pushed them.
    /// </summary>
    public class PlayerModelLocator
    {
        public const string PROPERTY_CHANGED = "PLAYER_PROPERTY_CHANGED";

        public int Level;
        public int DestinyId;
        public Dictionary<int, long> Properties = new Dictionary<int, long>();
        public Dictionary<int, BuffMsgData> Buffs = new Dictionary<int, BuffMsgData>();

        public static PlayerModelLocator Singleton
        {
            get { return SingletonProvider<PlayerModelLocator>.Instance; }
        }

        public long GetProperty(int id)
        {
            long value;
            Properties.TryGetValue(id, out value);
            // An unknown property id reads as 0, so an absent property and a zero one cannot be
            // told apart.
            return value;
        }

        public BuffMsgData GetBuffMsgData(int id)
        {
            BuffMsgData data;
            Buffs.TryGetValue(id, out data);
            // Returns null when the buff is not active.
            return data;
        }
    }
}
