/*
 * Shows a full-screen credits image and returns to the main menu when the controlling player
 * presses B. Update reads input, stops the menu ambiance if the game no longer controls the media
 * player, and then runs the base screen update. Draw paints the image and fades it during
 * transitions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Game2;

namespace MenuGameState
{
    class CreditsScreen : GameScreen
    {
        GamePadState controllerGamePadState;
        GamePadState oldcontrollerGamePadState;

        PlayerIndex controllingPlayer;
        private Texture2D background;
        public CreditsScreen(PlayerIndex? controllingPlayer)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Casting the nullable index throws when no controlling player is given, so a value is
            // required.
            this.controllingPlayer = (PlayerIndex)controllingPlayer;
        }

        public override void LoadContent()
        {
            background = MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/Credits");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            ManageInput();
            // Stops the ambiance only while it is playing and the game has lost control of
            // MediaPlayer.
            if (!Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl && SoundManagerMenu.Instance.ambianceInstance.State == Microsoft.Xna.Framework.Audio.SoundState.Playing)
            {
                SoundManagerMenu.Instance.StopSound(SoundInMenu.Ambiance);
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        public override void Draw(GameTime gameTime)
        {

            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            Game2.GameInfo.Instance.ScreenManager.SpriteBatch.Begin();
            Game2.GameInfo.Instance.ScreenManager.SpriteBatch.Draw(background, Vector2.Zero, Color.White);
            Game2.GameInfo.Instance.ScreenManager.SpriteBatch.End();

            if (TransitionPosition > 0f)
            {
                // During a transition, the back buffer is faded by the inverse of TransitionAlpha.
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }



        }


        private void ManageInput()
        {
            // Saving the previous state first lets the check below act only on the frame B goes
            // from up to down, not while it is held.
            oldcontrollerGamePadState = controllerGamePadState;
            controllerGamePadState = GamePad.GetState(controllingPlayer);

            if (oldcontrollerGamePadState.IsButtonUp(Buttons.B) && controllerGamePadState.IsButtonDown(Buttons.B))
            {
                // Replaces the screens through LoadingScreen with a background screen and a new
                // main menu for the same player.
                LoadingScreen.Load(ScreenManager, false, null, new BackGroundScreen(), new MainMenuScreen(controllingPlayer));
            }
        }
    }
}
