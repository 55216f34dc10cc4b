/*
 * Reads the server's player pushes from a BinaryReader, in the exact field order the server
 * writes, into PlayerModelLocator, the activity managers and the buff table, and then notifies
 * listeners. The full player message nests the activity-flag and buff layouts, so
 * GC_ACTIVITY_FLAGS and ReadBuff are shared with the single pushes.
 */
using System.IO;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Message.Data;
using Assets.Scripts.Game.Message.ModelLocator;

namespace Assets.Scripts.Game.Message.Message
{
    /// <summary>
    /// The player's data that the server pushes.
    /// </summary>
    public static class PlayerGCMessage
    {
        internal static void GC_PLAYER_DATA(BinaryReader reader)
        {
            PlayerModelLocator player = PlayerModelLocator.Singleton;
            TimeUtils.SetServerTime(reader.ReadInt64());
            player.Level = reader.ReadInt32();
            player.DestinyId = reader.ReadInt32();
            // Properties are merged, not cleared, so ids absent from this message keep their old
            // values.
            for (int i = reader.ReadInt32(); i > 0; i--)
                player.Properties[reader.ReadInt32()] = reader.ReadInt64();
            ActivitysManager.Singleton.ClosedActivities.Clear();
            for (int i = reader.ReadInt32(); i > 0; i--)
                ActivitysManager.Singleton.ClosedActivities.Add(reader.ReadInt32());
            // The activity flags follow inline in the same body, and they are merged into
            // ActivityDic rather than replaced.
            GC_ACTIVITY_FLAGS(reader);
            // Unlike properties, buffs are replaced wholesale; ReadBuff stores each buff read from
            // the list that follows.
            player.Buffs.Clear();
            for (int i = reader.ReadInt32(); i > 0; i--)
                ReadBuff(reader);
            NotificationManager.Instance.Notify(PlayerModelLocator.PROPERTY_CHANGED);
        }

        internal static void GC_ACTIVITY_FLAGS(BinaryReader reader)
        {
            for (int i = reader.ReadInt32(); i > 0; i--)
                RemindFlagManager.Singleton.ActivityDic[reader.ReadInt32()] = reader.ReadInt32();
        }

        internal static void GC_BUFF_ADD(BinaryReader reader)
        {
            BuffMsgData buff = ReadBuff(reader);
            // The key carries the buff id, so a listener subscribes per buff, for example
            // GC_BUFF_ADD7 for buff 7.
            NotificationManager.Instance.Notify("GC_BUFF_ADD" + buff.buffId, buff);
        }

        internal static void GC_BUFF_REMOVE(BinaryReader reader)
        {
            int buffId = reader.ReadInt32();
            PlayerModelLocator.Singleton.Buffs.Remove(buffId);
            NotificationManager.Instance.Notify("GC_BUFF_REMOVE" + buffId, buffId);
        }

        private static BuffMsgData ReadBuff(BinaryReader reader)
        {
            BuffMsgData buff = new BuffMsgData { buffId = reader.ReadInt32(), deadLine = reader.ReadInt64() };
            PlayerModelLocator.Singleton.Buffs[buff.buffId] = buff;
            return buff;
        }
    }
}
