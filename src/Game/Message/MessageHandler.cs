/*
 * Maps the 16-bit message ids carried in each frame to parser methods and dispatches each incoming
 * message to the one for its id. Both directions share one id table, but CG ids have no case here.
 * An id with no case is logged as an error and its body is dropped.
 */
using System.IO;
using Assets.Scripts.Game.Message.Message;
using UnityEngine;

namespace Assets.Scripts.Game.Message
{
    public static class MsgId
    {
        /// <summary>
        /// These values must match the server's ids exactly; a changed number sends a message to
        /// the wrong parser or to the error log.
        /// </summary>
        public const short GC_PLAYER_DATA = 1;
        public const short CG_REQUEST_SIGN_INFO = 2;
        public const short GC_SIGN_INFO = 3;
        public const short CG_SIGN = 4;
        public const short GC_SIGN_RESULT = 5;
        public const short GC_SIGN_CHARGE_SYNC = 6;
        public const short CG_REQ_PLUNDER_INFO = 7;
        public const short GC_REQ_PLUNDER_INFO = 8;
        public const short CG_GENERATE_TREASURE = 9;
        public const short GC_GENERATE_RESULT = 10;
        public const short GC_BUFF_ADD = 11;
        public const short GC_BUFF_REMOVE = 12;
        public const short GC_ACTIVITY_FLAGS = 13;
    }

    /// <summary>
    /// Hands each message from the server to its handler.
    /// </summary>
    public static class MessageHandler
    {
        public static void Handle(short id, BinaryReader reader)
        {
            // Each parser reads its body from the start, and the reader holds only this one
            // message's body, so any bytes a parser leaves unread are ignored.
            switch (id)
            {
                case MsgId.GC_PLAYER_DATA: PlayerGCMessage.GC_PLAYER_DATA(reader); break;
                case MsgId.GC_ACTIVITY_FLAGS: PlayerGCMessage.GC_ACTIVITY_FLAGS(reader); break;
                case MsgId.GC_BUFF_ADD: PlayerGCMessage.GC_BUFF_ADD(reader); break;
                case MsgId.GC_BUFF_REMOVE: PlayerGCMessage.GC_BUFF_REMOVE(reader); break;
                case MsgId.GC_SIGN_INFO: SignCGMessage.GC_SIGN_INFO(reader); break;
                case MsgId.GC_SIGN_RESULT: SignCGMessage.GC_SIGN_RESULT(reader); break;
                case MsgId.GC_SIGN_CHARGE_SYNC: SignCGMessage.GC_SIGN_CHARGE_SYNC(reader); break;
                case MsgId.GC_REQ_PLUNDER_INFO: PlunderCGMessage.GC_REQ_PLUNDER_INFO(reader); break;
                case MsgId.GC_GENERATE_RESULT: PlunderCGMessage.GC_GENERATE_RESULT(reader); break;
                default: Debug.LogError("unknown message " + id); break;
            }
        }
    }
}
