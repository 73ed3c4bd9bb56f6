using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Game2
{
    /// <summary>
    /// Singleton, it contain everything usefull for the menu.
    /// </summary>
    public sealed class MenuInfo
    {
        // Singleton.
        private static readonly MenuInfo instance = new MenuInfo();

        /// <summary>
        /// The menu content manager.
        /// </summary>
        public ContentManager menuContent;

        /// <summary>
        /// Return the instance of this class.
        /// </summary>
        public static MenuInfo Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        private MenuInfo()
        {
                // This runs once when the static instance is created. GameInfo's ScreenManager
                // must already be set before MenuInfo.Instance is first used.
                menuContent = new ContentManager(GameInfo.Instance.ScreenManager.Game.Services);
                // Asset names such as "Menu/heliloading" are resolved below this directory.
                menuContent.RootDirectory = "Content";
        }
        /// <summary>
        /// Unload the menu content manager, so free memory.
        /// </summary>
        public void Unload()
        {
            // This unloads every asset loaded through menuContent, including the loading-screen
            // texture, so none may be drawn afterwards.
            menuContent.Unload();
        }
    }
}
