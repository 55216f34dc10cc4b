/*
 * Builds a chapter view each time the window is shown. DestinyManager maps the player's current
 * destiny node id to its chapter id, which picks the chapter view; the node id and chapter id then
 * go to SetData before the current node's effect is shown. The chapter view is destroyed along
 * with the window.
 */
using Assets.Scripts.Core.World.UI;
using Assets.Scripts.Game.Manager;
using Assets.Scripts.Game.Message.ModelLocator;

namespace Assets.Scripts.Game.Moudles.Destiny
{
    /// <summary>
    /// Shows the chapter of the player's current destiny node; the chapter id picks its layout.
    /// </summary>
    public class WindowDestiny : UIWindow
    {
        private UIDestinyChapter chapter;

        public WindowDestiny()
        {
            Load("Destiny/Window_Destiny");
        }

        protected override void OnShow()
        {
            int currentId = PlayerModelLocator.Singleton.DestinyId;
            int superId = DestinyManager.Singleton.GetSuperId(currentId);
            chapter = new UIDestinyChapter(superId);
            chapter.Show(ViewRoot.transform);
            chapter.SetData(currentId, superId);
            chapter.ShowCurrentEffect();
        }

        protected override void OnDestroy()
        {
            chapter.Destroy();
        }
    }
}
