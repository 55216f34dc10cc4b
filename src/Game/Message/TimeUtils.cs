namespace Assets.Scripts.Game.Message
{
    public static class TimeUtils
    {
        private static long m_ServerTime;
        private static float m_ReceivedAt;

        public static void SetServerTime(long serverTimeMs)
        {
            m_ServerTime = serverTimeMs;
            m_ReceivedAt = RealTime.time;
        }

        /// <summary>
        /// The server's clock in ms: its last told time plus what has passed here since.
        /// </summary>
        public static long GetServerTimeStampNow
        {
            get { return m_ServerTime + (long)((RealTime.time - m_ReceivedAt) * 1000); }
        }
    }
}
