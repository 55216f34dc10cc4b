/*
 * Sends sign requests and turns sign replies into notifications, storing nothing itself and
 * passing the parsed data on. Each sign state is read by ReadSignInfo in a fixed field order,
 * shared by the info list and the single result.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Core.Manager;
using Assets.Scripts.Game.Constant;
using Assets.Scripts.Game.Message.Data;

namespace Assets.Scripts.Game.Message.Message
{
    public static class SignCGMessage
    {
        public static void CG_REQUEST_SIGN_INFO()
        {
            NetClient.Instance.Send(MsgId.CG_REQUEST_SIGN_INFO, null);
        }

        public static void CG_SIGN(byte type)
        {
            NetClient.Instance.Send(MsgId.CG_SIGN, writer => writer.Write(type));
        }

        internal static void GC_SIGN_INFO(BinaryReader reader)
        {
            bool hasSignInfo = reader.ReadBoolean();
            List<SignInfoData> infos = new List<SignInfoData>();
            for (int i = reader.ReadInt32(); i > 0; i--)
                infos.Add(ReadSignInfo(reader));
            long seqId = reader.ReadInt64();
            // Listeners receive an object[] holding hasSignInfo, the list and seqId, in that
            // order, and must unpack it by position.
            NotificationManager.Instance.Notify(NotificationType.GC_SIGN_INFO, new object[] { hasSignInfo, infos, seqId });
        }

        internal static void GC_SIGN_RESULT(BinaryReader reader)
        {
            NotificationManager.Instance.Notify(NotificationType.GC_SIGN_RESULT, ReadSignInfo(reader));
        }

        internal static void GC_SIGN_CHARGE_SYNC(BinaryReader reader)
        {
            // This message has no body fields to read; only the notification is raised.
            NotificationManager.Instance.Notify(NotificationType.GC_SIGN_CHARGE_SYNC);
        }

        private static SignInfoData ReadSignInfo(BinaryReader reader)
        {
            return new SignInfoData
            {
                signType = reader.ReadByte(),
                signedDays = reader.ReadInt32(),
                canSign = reader.ReadBoolean(),
                charged = reader.ReadBoolean(),
                pickedDayIndex = reader.ReadInt32()
            };
        }
    }
}
