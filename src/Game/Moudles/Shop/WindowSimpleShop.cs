using Assets.Scripts.Core.World.UI;

namespace Assets.Scripts.Game.Moudles.Shop
{
    /// <summary>
    /// The shop is another module's; its buy window gets the item id.
    /// </summary>
    public static class WindowSimpleShop
    {
        public const int WINDOW_BUY_ITEM = 4402;

        public static void OpenWindowBuyItem(int id)
        {
            WindowManager.ToggleView(WINDOW_BUY_ITEM, id);
        }
    }
}
