using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Game2;

namespace MenuGameState
{
    /// <summary>
    /// The screen where the player can choose an active player
    /// </summary>
    class ChoosePlayerScreen : GameScreen
    {
        #region Variables

        /// <summary>
        /// The safe area of the screen
        /// </summary>
        Rectangle safeArea = GameInfo.Instance.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
        /// <summary>
        /// The timer when the ActivateThisPlayer button is pressed
        /// </summary>
        float timerScale;
        /// <summary>
        /// The scale of the ActivatePlayer button
        /// </summary>
        float pressStartScale = 1;
        /// <summary>
        /// The order of the scale (1, -1)
        /// </summary>
        int scaleOrder = 1;
        /// <summary>
        /// The controlling player
        /// </summary>
        PlayerIndex? controllingPlayer;
        /// <summary>
        /// The players selected
        /// </summary>
        PlayerIndex?[] playingPlayers;
        /// <summary>
        /// True if we want to remove the controlling player
        /// </summary>
        bool removeControlPlayer;
        /// <summary>
        /// True if the controlling player join the game, false if he doesn't
        /// </summary>
        bool controllingPlayerReady;

        /// <summary>
        /// The background texture
        /// </summary>
        Texture2D background;
        /// <summary>
        /// Texture to explain the controls
        /// </summary>
        Texture2D pressA;
        /// <summary>
        /// Texture that show that a player is selected
        /// </summary>
        Texture2D player1;
        /// <summary>
        /// Texture that show that a player is selected
        /// </summary>
        Texture2D player2;
        /// <summary>
        /// Texture to explain the controls
        /// </summary>
        Texture2D pressStart;

        /// <summary>
        /// The number of player
        /// </summary>
        int nbOfPlayer;
        #endregion

        #region Constructor

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="controllingPlayer">The controlling player</param>
        public ChoosePlayerScreen(PlayerIndex? controllingPlayer)
        {
            this.controllingPlayer = controllingPlayer;
            // The Transition duration time
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // Initialize the selected players
            playingPlayers = new PlayerIndex?[2];
            playingPlayers[0] = null;
            playingPlayers[1] = null;

            // The menu ambiance is rebuilt and restarted only when its instance has been disposed,
            // so returning here from a live menu does not restart the music.
            if (SoundManagerMenu.Instance.ambianceInstance.IsDisposed)
            {
                SoundManagerMenu.Instance.Initialize();
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.Ambiance);
            }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Load the content
        /// </summary>
        public override void LoadContent()
        {
            // Background
            background = Game2.MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/Background2");
            // Push A
            pressA = Game2.MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/PressA");
            // Player1
            player1 = Game2.MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/Player1");
            // Player2
            player2 = Game2.MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/Player2");
            // PressStart
            pressStart = Game2.MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/PressStart");

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Handle the inputs
        /// </summary>
        /// <param name="input">The input state</param>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // True if we went back to the main menu
            bool wentBack = false;
            // Check if someone presses the back
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // This allow us to go back to the main menu only if the controlling player isn't selected
                if (playingPlayers[0] != controllingPlayer &&
                    playingPlayers[1] != controllingPlayer)
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.cancel);
                    LoadingScreen.Load(ScreenManager, false, null, new BackGroundScreen(), new MainMenuScreen(ControllingPlayer));
                    wentBack = true;
                }
            }
            // Start is read straight from the controlling pad's current state rather than as a new
            // press, so it fires on every frame the button is held while the player is ready. The
            // cast assumes controllingPlayer has a value.
            if (!wentBack && GamePad.GetState((PlayerIndex)controllingPlayer).IsButtonDown(Buttons.Start) && controllingPlayerReady)
            {
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.select);
                LoadingScreen.Load(ScreenManager, false, controllingPlayer, new ChooseMapScreen(controllingPlayer, playingPlayers, nbOfPlayer));
            }
           
            // Removing the controlling player is deferred from ChoosePlayers, which runs in
            // Update, to here. The slot is cleared and the count drops by one. It also clears
            // readiness, so Start stops working until that player presses A again.
            if (removeControlPlayer)
            {
                removeControlPlayer = false;
                // Only the controlling player can set the flag, and only while seated in a slot,
                // so if slot 0 is not theirs it must be slot 1.
                if (playingPlayers[0] == controllingPlayer)
                {
                    playingPlayers[0] = null;
                }
                else
                {
                    playingPlayers[1] = null;
                }
                nbOfPlayer--;
                controllingPlayerReady = false;
            }
        }
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime">The gime time</param>
        /// <param name="otherScreenHasFocus">If there is another screen</param>
        /// <param name="coveredByOtherScreen">If there is another screen on the top</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
               bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Exit if there is another screen
            if (otherScreenHasFocus)
                return;

            // Check if another player wants to play
            ChoosePlayers();

            // Update the scale of the controlling player if he is ready to play
            if (controllingPlayerReady)
            {
                // The Start prompt pulses: every 500 ms of game time the scale direction flips.
                // Each frame adds or removes 0.001, so the size depends on frame rate. At 60 fps
                // it is about 30 steps, roughly between 1.0 and 1.03.
                timerScale += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                pressStartScale += 0.001f * scaleOrder;
                if (timerScale > 500)
                {
                    timerScale = 0;
                    scaleOrder *= -1;
                }
            }
            else
            {
                // When not ready the pulse resets, so the next time the player is ready it starts
                // again from full size and the growing direction is kept.
                pressStartScale = 1;
                timerScale = 0;
            }

            // Music
            if (!MediaPlayer.GameHasControl) // The user plays his own music, stop the ambiance
                if (SoundManagerMenu.Instance.ambianceInstance.State == SoundState.Playing)
                    SoundManagerMenu.Instance.StopSound(SoundInMenu.Ambiance);

        }
        /// <summary>
        /// Save active players in the list
        /// </summary>
        private void ChoosePlayers()
        {
            // The selected player
            int i = 0;
            // All four gamepads are polled every update, from PlayerIndex.One (0) to
            // PlayerIndex.Four (3), so any controller can join, not just the controlling one.
            for (i = 0; i <= (int)PlayerIndex.Four; i++)
            {
                // First, check each player
                GamePadState gamePadState = GamePad.GetState((PlayerIndex)i);
                // If the A button is pressed and there is a free slot
                if (gamePadState.IsButtonDown(Buttons.A) && nbOfPlayer < 2)
                {
                    // Only if the player isn't selected yet
                    if ((playingPlayers[0] != (PlayerIndex)i || playingPlayers[0] == null) && (playingPlayers[1] != (PlayerIndex)i || playingPlayers[1] == null))
                    {
                        // Because the check below rejects a pad that already holds a slot, a held
                        // A joins only once. A second free pad can still join on the same frame.
                        SoundManagerMenu.Instance.PlaySound(SoundInMenu.select);
                        // Get the new player
                        nbOfPlayer++;
                        // Save the new player
                        if (playingPlayers[0] == null)
                        {
                            playingPlayers[0] = (PlayerIndex?)i;
                        }
                        else
                        {
                            playingPlayers[1] = (PlayerIndex?)i;
                        }
                        // If the controlling player select, ready if the start button is pressed
                        if ((PlayerIndex)i == controllingPlayer)
                        {
                            controllingPlayerReady = true;
                        }
                    }
                }
                // If the player presses B, he wants to leave the game
                else if (GamePad.GetState((PlayerIndex)i).IsButtonDown(Buttons.B))
                {
                    // First if the player isn't the controlling player
                    if ((PlayerIndex)i != controllingPlayer)
                    {
                        // Check on which slot the player is and remove him
                        if (playingPlayers[0] == (PlayerIndex)i)
                        {
                            nbOfPlayer--;
                            playingPlayers[0] = null;
                            SoundManagerMenu.Instance.PlaySound(SoundInMenu.cancel);
                        }
                        else if (playingPlayers[1] == (PlayerIndex)i)
                        {
                            nbOfPlayer--;
                            playingPlayers[1] = null;
                            SoundManagerMenu.Instance.PlaySound(SoundInMenu.cancel);
                        }
                    }
                    // Remove the controlling player
                    else if (playingPlayers[0] == (PlayerIndex)i || playingPlayers[1] == (PlayerIndex)i)
                    {
                        SoundManagerMenu.Instance.PlaySound(SoundInMenu.cancel);
                        removeControlPlayer = true;
                    }
                }
            }
        }

        /// <summary>
        /// The drawing
        /// </summary>
        /// <param name="gameTime">The gametime</param>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            // Get the spritesBatch
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin();

            // Background
            GameInfo.Instance.ScreenManager.SpriteBatch.Draw(background, Vector2.Zero, Color.White);

            // Player1
            if (playingPlayers[0] == null)
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(pressA, new Vector2(300, 200), Color.White);
            else
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(player1, new Vector2(300, 200), Color.White);
            // Player2
            if (playingPlayers[1] == null)
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(pressA, new Vector2(800, 200), Color.White);
            else
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(player2, new Vector2(800, 200), Color.White);

            // Start
            if (controllingPlayerReady)
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(pressStart, new Vector2(645, 300), null, Color.White, 0, new Vector2(pressStart.Width/2, pressStart.Height/2), pressStartScale, SpriteEffects.None, 0);

            // To unclock the batch
            GameInfo.Instance.ScreenManager.SpriteBatch.End();

            // Blackscreen
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
        #endregion
    }
}
