/*
 * Shows the press-start screen. Building it adds a background screen and one unlabelled menu
 * entry. It also stops the ambiance if a live instance exists and re-initializes the menu sound
 * manager. The first Update starts the ambiance. Selecting the entry sets up storage and loads the
 * main menu for the player who pressed, through the loading screen. Cancelling plays the cancel
 * sound, unloads the menu content and exits the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Game2;

namespace MenuGameState
{
    class PressStartScreen : MenuScreen
    {
        /// <summary>
        /// Starts the ambiance on the first Update rather than in the constructor, which has just
        /// stopped it and re-initialized the sound manager.
        /// </summary>
        bool initialized;

        public PressStartScreen()
            : base("")
        {
            GameInfo.Instance.ScreenManager.AddScreen(new BackGroundScreen2(), null);

            MenuEntry singleplayerGameMenuEntry = new MenuEntry("");
            singleplayerGameMenuEntry.Selected += singleplayerGameMenuEntrySelected;
            MenuEntries.Add(singleplayerGameMenuEntry);

            initialized = false;

            // The ambiance is stopped only when an instance exists and has not been disposed.
            if (SoundManagerMenu.Instance.ambianceInstance != null && !SoundManagerMenu.Instance.ambianceInstance.IsDisposed)
            {
                SoundManagerMenu.Instance.StopSound(SoundInMenu.Ambiance);
            }

            SoundManagerMenu.Instance.Initialize();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        void singleplayerGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Game2.StorageManager.Instance.InitializeStorage();
            // The main menu is created for the player index carried by the selection event, so
            // that controller becomes the one in control.
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new MainMenuScreen(e.PlayerIndex));
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            SoundManagerMenu.Instance.PlaySound(SoundInMenu.cancel);

            // Menu content is unloaded before the game is asked to exit.
            MenuInfo.Instance.menuContent.Unload();
            ScreenManager.Game.Exit();
        }

        #region updates
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!initialized)
            {
                initialized = true;
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.Ambiance);
            }

            // Stops the ambiance while MediaPlayer is not under the game's control, which happens
            // when the user is playing their own music.
            if (!MediaPlayer.GameHasControl && SoundManagerMenu.Instance.ambianceInstance.State == SoundState.Playing)
            {
                SoundManagerMenu.Instance.StopSound(SoundInMenu.Ambiance);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion
    }
}
