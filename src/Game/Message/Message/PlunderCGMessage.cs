/*
 * Sends the plunder requests and reads their replies. The fragment list replaces PlunderManager's
 * counts before listeners hear of it, while the combine result is passed on as a single int
 * without touching any state.
 */
using System.IO;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Game.Constant;
using Assets.Scripts.Game.Manager;

namespace Assets.Scripts.Game.Message.Message
{
    public static class PlunderCGMessage
    {
        public static void CG_REQ_PLUNDER_INFO()
        {
            NetClient.Instance.Send(MsgId.CG_REQ_PLUNDER_INFO, null);
        }

        public static void CG_GENERATE_TREASURE(int treasureId)
        {
            // The body is only the treasure id, written as a little-endian int32 after the message
            // id.
            NetClient.Instance.Send(MsgId.CG_GENERATE_TREASURE, writer => writer.Write(treasureId));
        }

        internal static void GC_REQ_PLUNDER_INFO(BinaryReader reader)
        {
            PlunderManager.Singleton.ChipDic.Clear();
            for (int i = reader.ReadInt32(); i > 0; i--)
                PlunderManager.Singleton.ChipDic[reader.ReadInt32()] = reader.ReadInt32();
            NotificationManager.Instance.Notify(NotificationType.GC_REQ_PLUNDER_INFO);
        }

        internal static void GC_GENERATE_RESULT(BinaryReader reader)
        {
            NotificationManager.Instance.Notify(NotificationType.GC_GENERATE_RESULT, reader.ReadInt32());
        }
    }
}
