#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
#endregion
namespace MenuGameState
{
    /// <summary>
    /// Pause menu drawn over the running game; Resume closes it and Quit goes back to the main menu
    /// behind a loading screen.
    /// </summary>
    class PauseGameScreen : MenuScreen
    {
         /// <summary>
         /// Constructeur
         /// </summary>
        public PauseGameScreen()
            : base("Paused")
        {
            // As a popup, the screens beneath stay visible and are not transitioned off.
            IsPopup = true;


            // Entrees du menu
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            // abonnement a l'evenement
            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // ajout des entrees
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);      
        }

        /// <summary>
        /// Quiter le jeu, et retourner a l'ecran titre MAIN MENU
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The false flag loads without the slow loading message, with the menu background
            // rebuilt under the main menu.
            LoadingScreen.Load(ScreenManager, false, null,new BackGroundScreen(),
                                                         new MainMenuScreen(ControllingPlayer));
        }


        /// <summary>
        /// fonction pour confirmer que nous voulons quitter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmQuitMessage(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new BackGroundScreen(), new MainMenuScreen(ControllingPlayer));
        }

        /// <summary>
        /// Fade
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
             // Fade back to modal alpha 2/3
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }
    }
}
