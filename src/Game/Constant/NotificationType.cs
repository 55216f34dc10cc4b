/*
 * Holds shared constants: the notification keys that message handlers post for screens to hear,
 * each equal to its constant's name, and two activity ids.
 */
namespace Assets.Scripts.Game.Constant
{
    public static class NotificationType
    {
        public const string GC_SIGN_INFO = "GC_SIGN_INFO";
        public const string GC_SIGN_RESULT = "GC_SIGN_RESULT";
        public const string GC_SIGN_CHARGE_SYNC = "GC_SIGN_CHARGE_SYNC";
        public const string GC_REQ_PLUNDER_INFO = "GC_REQ_PLUNDER_INFO";
        public const string GC_GENERATE_RESULT = "GC_GENERATE_RESULT";
    }

    public static class Const_Activity
    {
        public const int ACTIVITY_ID_100 = 100;
        public const int ACTIVITY_ID_101 = 101;
    }
}
