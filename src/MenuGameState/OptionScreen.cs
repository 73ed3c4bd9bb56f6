/*
 * Runs the options menu, where one gamepad changes the shared sound and music volumes kept in
 * GameInfo. Update reads input only while the screen is active. Each press moves the highlight,
 * steps the selected volume by 0.1, or returns to the main menu. Draw renders both volume lines,
 * with the selected one in SaddleBrown, and fades the screen during transitions. The volumes are
 * written straight into GameInfo.Instance, so every later reader sees the new values. Changing the
 * music volume also calls SoundManagerMenu.SetMusic.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Game2;
using Microsoft.Xna.Framework.Media;

namespace MenuGameState
{
    class OptionScreen:GameScreen
    {
        #region Field
        /// <summary>
        /// The previous and current pad states are kept so that a press counts once, on the frame
        /// the button goes from up to down; holding it does not repeat the action.
        /// </summary>
        GamePadState controllerGamePadState, oldcontrollerGamePadState;
        PlayerIndex controllingPlayer;
        Texture2D background;
        string SoundVolumeLabel = "Sound volume: ";
        string MusicVolumeLabel = "Music volume: ";
        /// <summary>
        /// Holds only -1, for the sound volume line, or 1, for the music volume line. Multiplying
        /// by -1 switches between the two.
        /// </summary>
        int choice = -1; 
        #endregion

        #region Initialization 
        /// <summary>
        /// A controlling player is required, because reading .Value on a null argument throws
        /// InvalidOperationException.
        /// </summary>
        public OptionScreen(Nullable<PlayerIndex> controllingPlayer)
            : base()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5f);
            TransitionOffTime = TimeSpan.FromSeconds(0.5f);
            this.controllingPlayer = controllingPlayer.Value;
        }
        public override void LoadContent()
        {
            background = MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/Background2");
            
            base.LoadContent();
        } 
        #endregion
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Input is read only while this screen is the active one, not while it transitions
            // off or another screen has the focus.
            if (IsActive)
                ManageInput();

            // When MediaPlayer.GameHasControl is false, the user is playing their own music, so
            // the menu ambiance is stopped if it is still playing.
            if (MediaPlayer.GameHasControl == false && SoundManagerMenu.Instance.ambianceInstance.State==Microsoft.Xna.Framework.Audio.SoundState.Playing)
            {
                SoundManagerMenu.Instance.StopSound(SoundInMenu.Ambiance);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

       public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin();
            GameInfo.Instance.ScreenManager.SpriteBatch.Draw(background, Vector2.Zero, Color.White);

            // The shown value is the volume times ten. For example, 0.5 displays as "5". The
            // selected line is drawn in SaddleBrown and the other in Black.
            if (choice == 1)
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont, SoundVolumeLabel+(GameInfo.Instance.soundVolume*10).ToString(),
                new Vector2(490, 300), Color.Black);
                GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont, MusicVolumeLabel+(GameInfo.Instance.musicVolume*10).ToString(),
                new Vector2(490, 350), Color.SaddleBrown);
            }
            else
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont, SoundVolumeLabel + (GameInfo.Instance.soundVolume * 10).ToString(),
                new Vector2(490, 300), Color.SaddleBrown);
                GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont, MusicVolumeLabel + (GameInfo.Instance.musicVolume * 10).ToString(),
                new Vector2(490, 350), Color.Black);
            }
            
            GameInfo.Instance.ScreenManager.SpriteBatch.End();

            
            // If the screen is in the process of transitioning on or off,
            // fade it out to black.
            if (TransitionPosition > 0)
                this.ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

       /// <summary>
       /// The branches form one else-if chain, so only the first new press found in this order is
       /// handled each frame.
       /// </summary>
       private void ManageInput()
       {
           // The old state must be saved before the new one is read, or every held button would
           // count as a fresh press.
           oldcontrollerGamePadState = controllerGamePadState;
           controllerGamePadState = GamePad.GetState(controllingPlayer);

   // --------------------------MenuChoices----------------------------------------
           // Move Down
           if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadDown)&&
               controllerGamePadState.IsButtonDown(Buttons.DPadDown))
           {
               SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
               // With only two lines, Down and Up both simply toggle the selection. Pressing Down
               // on the last line wraps back to the first.
               choice *= -1;
           }
           // Move Up
           else if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadUp)&&
               controllerGamePadState.IsButtonDown(Buttons.DPadUp))
           {
               SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
               choice *= -1;
           }
           // Move Down
           else if (oldcontrollerGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) &&
        controllerGamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
           {
               SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
               choice *= -1;
           }
           // Move Up
           else if (oldcontrollerGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) &&
               controllerGamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
           {
               SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
               choice *= -1;
           }
           // return
           else if (oldcontrollerGamePadState.IsButtonUp(Buttons.B) && 
               controllerGamePadState.IsButtonDown(Buttons.B))
           {
               // B leaves the options screen through LoadingScreen.Load, which brings back a
               // background screen and the main menu for the same player.
               LoadingScreen.Load(ScreenManager, false, null,
                       new BackGroundScreen(),
                       new MainMenuScreen(ControllingPlayer));
           }
           //MOINS
           else if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadLeft) &&
               controllerGamePadState.IsButtonDown(Buttons.DPadLeft))
           {
               // The > 0 check happens before subtracting, so 0.1 can step down to 0 but 0 goes no
               // lower.
               if (choice == -1 && GameInfo.Instance.soundVolume > 0)
               {
                   GameInfo.Instance.soundVolume -= 0.1f;
                   VerifyVolume();
                   // Rounding to one decimal clears float drift from repeated 0.1 steps. For
                   // example, 0.5 - 0.1 gives roughly 0.4, which is stored as exactly 0.4f, and
                   // the label shows "4".
                   GameInfo.Instance.soundVolume = (float)Math.Round(GameInfo.Instance.soundVolume, 1);
                   SoundManagerMenu.Instance.PlaySound(SoundInMenu.SetSound);
               }
               // This is a separate if, not an else, but choice holds only one value, so just one
               // of the two volumes changes per press.
               if (choice == 1 && GameInfo.Instance.musicVolume > 0)
               {
                   GameInfo.Instance.musicVolume -= 0.1f;
                   VerifyVolume();
                   SoundManagerMenu.Instance.SetMusic();
                   GameInfo.Instance.musicVolume = (float)Math.Round(GameInfo.Instance.musicVolume, 1);

               }
           }
           else if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadRight) &&
               controllerGamePadState.IsButtonDown(Buttons.DPadRight))
           {
               // Stepping up is allowed only below 1. With one-decimal rounding, 0.9 steps to 1.0
               // and then stops.
               if (choice == -1 && GameInfo.Instance.soundVolume < 1)
               {
                   GameInfo.Instance.soundVolume += 0.1f;
                   VerifyVolume();
                   GameInfo.Instance.soundVolume = (float)Math.Round(GameInfo.Instance.soundVolume, 1);
                   SoundManagerMenu.Instance.PlaySound(SoundInMenu.SetSound);
               }
               if (choice == 1 && GameInfo.Instance.musicVolume < 1)
               {
                   GameInfo.Instance.musicVolume += 0.1f;
                   VerifyVolume();
                   SoundManagerMenu.Instance.SetMusic();
                   GameInfo.Instance.musicVolume = (float)Math.Round(GameInfo.Instance.musicVolume, 1);

               }
           }
           else if (oldcontrollerGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) &&
               controllerGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft))
           {
               if (choice == -1 && GameInfo.Instance.soundVolume > 0)
               {
                   GameInfo.Instance.soundVolume -= 0.1f;
                   VerifyVolume();
                   GameInfo.Instance.soundVolume = (float)Math.Round(GameInfo.Instance.soundVolume, 1);
                   SoundManagerMenu.Instance.PlaySound(SoundInMenu.SetSound);
               }
               if (choice == 1 && GameInfo.Instance.musicVolume > 0)
               {
                   GameInfo.Instance.musicVolume -= 0.1f;
                   VerifyVolume();
                   SoundManagerMenu.Instance.SetMusic();
                   GameInfo.Instance.musicVolume = (float)Math.Round(GameInfo.Instance.musicVolume, 1);

               }
           }
           else if (oldcontrollerGamePadState.IsButtonUp(Buttons.LeftThumbstickRight) &&
               controllerGamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
           {
               if (choice == -1 && GameInfo.Instance.soundVolume < 1)
               {
                   GameInfo.Instance.soundVolume += 0.1f;
                   VerifyVolume();
                   GameInfo.Instance.soundVolume = (float)Math.Round(GameInfo.Instance.soundVolume, 1);
                   SoundManagerMenu.Instance.PlaySound(SoundInMenu.SetSound);
               }
               if (choice == 1 && GameInfo.Instance.musicVolume < 1)
               {
                   GameInfo.Instance.musicVolume += 0.1f;
                   VerifyVolume();
                   SoundManagerMenu.Instance.SetMusic();
                   GameInfo.Instance.musicVolume = (float)Math.Round(GameInfo.Instance.musicVolume, 1);
               }
           }      
       }

       /// <summary>
       /// Called after each volume step and before the value is rounded.
       /// </summary>
       private void VerifyVolume()
       {
           
           if (GameInfo.Instance.soundVolume >= 9)
           {
               GameInfo.Instance.soundVolume = 0.9f;
           }
           if (GameInfo.Instance.musicVolume >= 9)
           {
               GameInfo.Instance.musicVolume = 0.9f;
           }

           
       }
    }
}
