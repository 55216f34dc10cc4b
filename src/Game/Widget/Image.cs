namespace Assets.Scripts.Game.Widget
{
    /// <summary>
    /// A sprite set by image path; the path is kept as the sprite name.
    /// </summary>
    public class Image : UISprite
    {
        public string Source
        {
            get { return spriteName; }
            set { spriteName = value; }
        }
    }
}
