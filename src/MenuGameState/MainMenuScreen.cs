/*
 * Builds the main menu for the player who started the game and records that player for the storage
 * manager. It starts the menu ambiance and shows the storage prompt unless storing was refused. An
 * unlock entry is added only in trial mode, and Update rebuilds the menu once trial mode ends.
 * Update also stops the ambiance when MediaPlayer is not under game control, and only the
 * controlling player's selections open the game and options screens. Exit unloads menu content and
 * ends the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EasyStorage;
using Microsoft.Xna.Framework.Media;

namespace MenuGameState
{
    class MainMenuScreen : MenuScreen
    {
        bool trial;

        public MainMenuScreen(PlayerIndex? playerIndex) : base("MainMenu")
        {
            // Casting the nullable index throws if no player is given.
            Game2.StorageManager.Instance.controllingPlayer = (PlayerIndex)playerIndex; // for the storage Manager;
            // Setting the gamer controlling the menu as the player who has started the game.
            // ( this player's controls the whole menu)
            ControllingPlayer = playerIndex;

            MenuEntry playGameMenuEntry = new MenuEntry("New Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry comingSoonMenuEntry = new MenuEntry("Unlock Full Game");
            MenuEntry exitGameMenuEntry = new MenuEntry("Exit");

            // Events for menu entries :
            playGameMenuEntry.Selected += PressStartEntrySelected;
            optionsMenuEntry.Selected += OptionEntrySelected;
            creditsMenuEntry.Selected += CreditsEntrySelected;
            // Wired to the event overload in MenuScreen, which plays the cancel sound and then
            // calls the OnCancel override below.
            exitGameMenuEntry.Selected += OnCancel;
            comingSoonMenuEntry.Selected += UnlockFullGame;

            // Start menu ambiance
            if (Game2.SoundManagerMenu.Instance.ambianceInstance.State != SoundState.Playing && MediaPlayer.GameHasControl)
            {
                Game2.SoundManagerMenu.Instance.Initialize();
                Game2.SoundManagerMenu.Instance.PlaySound(Game2.SoundInMenu.Ambiance);
            }

            // Add Entries to the Menu :
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            // Saved so Update can notice the switch from trial to full version.
            trial = Guide.IsTrialMode;
            if (Guide.IsTrialMode)
            {
                MenuEntries.Add(comingSoonMenuEntry);
            }
            MenuEntries.Add(exitGameMenuEntry);

            // Prompts for storage unless the player has already refused it.
            if (!Game2.StorageManager.Instance.refusedStoring)
                Game2.StorageManager.Instance.ShowStorageGuide();
        }
        
        void CreditsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new CreditsScreen(ControllingPlayer));
        }

        /// <summary>
        /// Opens the marketplace for the selecting player. If that player is not signed in, or
        /// cannot purchase content, the sign-in guide is shown instead, and only when the Guide is
        /// not already open.
        /// </summary>
        void UnlockFullGame(object sender, PlayerIndexEventArgs e)
        {
            // Gets the signed in gamer associated with the controlling player.
            SignedInGamer gamer = Gamer.SignedInGamers[e.PlayerIndex];

            // Is the gamer signed in?
            if (gamer == null)
            {
                if (!Guide.IsVisible)
                {
                    Guide.ShowSignIn(4, false);
                }
                return;
            }

            // Check whether the player is allowed to purchase content.
            if (!gamer.Privileges.AllowPurchaseContent)
            {
                if (!Guide.IsVisible)
                {
                    // The player does not have permission to purchase content.
                    Guide.ShowSignIn(4, false);
                }
                return;
            }

            // Display the marketplace section of the Guide.
            Guide.ShowMarketplace(e.PlayerIndex);
        }

        public override void LoadContent()
        {
            // Adds the background screen with no controlling player before the base content loads.
            Game2.GameInfo.Instance.ScreenManager.AddScreen(new BackGroundScreen(), null);
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }


        #region MENU ENTRY EVENTS

        /// <summary>
        /// Presses from other pads are ignored; only the controlling player starts player
        /// selection.
        /// </summary>
        void PressStartEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (e.PlayerIndex == ControllingPlayer)
            {
                LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new ChoosePlayerScreen(ControllingPlayer));
            }
        }

        void OptionEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (e.PlayerIndex == ControllingPlayer)
            {
                LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new OptionScreen(ControllingPlayer));
            }
        }

        /// <summary>
        /// Unlike the base, which closes only this screen, it unloads the menu content and exits
        /// the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            Game2.MenuInfo.Instance.menuContent.Unload();
            ScreenManager.Game.Exit();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // trial is cleared first so the reload happens once, and the new menu is built without
            // the unlock entry.
            if (!Guide.IsTrialMode && trial)
            {
                trial = false;
                LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new MainMenuScreen(ControllingPlayer));
            }
            #region stop ambiance sound when music playing
            // IsDisposed is checked first so State is read only on a live sound instance.
            if (!Game2.SoundManagerMenu.Instance.ambianceInstance.IsDisposed && Game2.SoundManagerMenu.Instance.ambianceInstance.State == SoundState.Playing && !MediaPlayer.GameHasControl)
            {
                Game2.SoundManagerMenu.Instance.StopSound(Game2.SoundInMenu.Ambiance);
            }
            #endregion
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion
    }
}
