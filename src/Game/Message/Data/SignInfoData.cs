namespace Assets.Scripts.Game.Message.Data
{
    /// <summary>
    /// One sign type's state on the server. pickedDayIndex (1-based) is the day just signed.
    /// </summary>
    public class SignInfoData
    {
        public byte signType;
        public int signedDays;
        public bool canSign;
        public bool charged;
        public int pickedDayIndex;
    }

    public class BuffMsgData
    {
        public int buffId;
        /// <summary>Server time in ms when the buff ends.</summary>
        public long deadLine;
    }
}
