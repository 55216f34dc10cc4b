/*
 * Label style names as string constants; TipManager.Bubble colours a label green for the green tip
 * style.
 */
namespace Assets.Scripts.Core.World
{
    public class CSS
    {
        public static class Styles
        {
            public const string STYLE_GREEN_TIP_Label = "STYLE_GREEN_TIP_Label";
            public const string STYLE_WHITE_OUTLINE_BLACK_Label = "STYLE_WHITE_OUTLINE_BLACK_Label";
        }
    }
}
