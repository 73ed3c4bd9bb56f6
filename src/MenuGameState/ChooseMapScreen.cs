/*
 * Lets the controlling player pick a map and a difficulty, then starts the game on that map. The
 * screen has two panels that the player switches between: the map list (menuSide -1) and a column
 * with the difficulty toggle and Start (menuSide 1). The constructor stores the players, starts
 * menu ambiance, presets the difficulty from GameInfo, clears the level result flags and loads
 * saved data. LoadContent uses that saved data to choose the first map shown. Each Update reads
 * the gamepad in ManageInput, which moves the selection, and MenuColor sets the highlight colours
 * that Draw uses. Start hands the chosen map, player count and players to a GameplayScreen through
 * LoadingScreen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Game2;

namespace MenuGameState
{
    class ChooseMapScreen : GameScreen
    {
        PlayerIndex controllingPlayer;
        PlayerIndex?[] playingPlayers;
        /// <summary>
        /// Read from the graphics device when the screen object is created, so GameInfo's
        /// ScreenManager must already exist at that point.
        /// </summary>
        Rectangle safeArea = GameInfo.Instance.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
        /// <summary>
        /// Holds this frame's gamepad state; comparing it with the previous frame's state makes
        /// each press act once, on the frame the button goes down.
        /// </summary>
        GamePadState controllerGamePadState;
        GamePadState oldcontrollerGamePadState;

        Texture2D background;
        /// <summary>
        /// The next three arrays are indexed by map number 0 to numberOfMaps - 1, and mapChosen
        /// indexes all three.
        /// </summary>
        Texture2D[] map;
        string[] mapName;
        string[] mapDescription;

        int mapChosen;
        /// <summary>
        /// Sets the size of the arrays and the upper clamp in ManageInput; the checks against 15
        /// elsewhere also assume 16 maps.
        /// </summary>
        int numberOfMaps = 16;

        int nbOfPlayers;

        //Managing menu
        int menuSide = 1;
        /// <summary>
        /// Starts at 2, outside the valid 0 (difficulty) and 1 (Start) choices, so nothing is
        /// highlighted until the first up or down press. Example: Down from 2 gives 3, which is
        /// clamped to 1 (Start); Up from 2 gives 1 directly.
        /// </summary>
        int mainChoice = 2;

        /// <summary>
        /// -1 stands for Easy and 1 for Hard; a select press flips the sign.
        /// </summary>
        int difficultyChoice = -1;

        Color difficultyChoiceColor = Color.Black;
        Color startColor = Color.Black;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChooseMapScreen(PlayerIndex? controllingPlayer, PlayerIndex?[] playingPlayers, int nbOfPlayers)
        {

            //Copy des deux playerIndex pour les futures classes.
            this.controllingPlayer = controllingPlayer.Value;
            // The players array is kept as given and passed unchanged to GameplayScreen.
            this.playingPlayers = playingPlayers;
            this.nbOfPlayers = nbOfPlayers;

            // The screen takes 1.5 s to fade in and 0.5 s to fade out; Draw uses these through
            // TransitionPosition and TransitionAlpha.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            //Bits ambiance dans le menu des maps

            if (SoundManagerMenu.Instance.ambianceInstance.State != SoundState.Playing && MediaPlayer.GameHasControl)
            {
                // Ambiance starts only if it is not already playing and the game has control of
                // media playback, so a restart does not happen when coming back from another menu.
                SoundManagerMenu.Instance.Initialize();
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.Ambiance);
            }

            // Keeps the difficulty from earlier play selected; any other value leaves the toggle
            // on Easy.
            if (GameInfo.Instance.difficulty == Difficulty.Hard)
            {
                difficultyChoice = 1;
            }
            // Both result flags are cleared so the next gameplay session starts with no leftover
            // win or loss.
            GameInfo.Instance.levelFailed = false;
            GameInfo.Instance.levelCompleted = false;

            // Loads saved progress here, before LoadContent reads loadGameData.level to choose the
            // first map.
            StorageManager.Instance.LoadGame();
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // Opens on the saved level, which is also the highest map the player can scroll to in
            // ManageInput.
            mapChosen = StorageManager.Instance.loadGameData.level;

            // In trial mode the list stops at index 3, the fourth map.
            if (Guide.IsTrialMode && mapChosen > 3)
            {
                mapChosen = 3;
            }

            // Keeps the index inside the 16 loaded textures even when the saved level is higher.
            if (mapChosen > 15)
            {
                mapChosen = 15;
            }

            // Textures come from the menu content manager, so their lifetime is tied to that
            // manager rather than to this screen.
            background = MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/Background2");
            

            mapName = new string[numberOfMaps];
            mapDescription = new string[numberOfMaps];
            map = new Texture2D[numberOfMaps];

            // The number strings set here are placeholders; InitializeText overwrites every name
            // and description. Textures are loaded as Menu/map0 through Menu/map15.
            for (int i = 0; i < numberOfMaps; i++)
            {
                mapName[i] = i.ToString();
                mapDescription[i] = "Description " + i.ToString();
                map[i] = MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/map" + i);
            }

            InitializeText();

            base.LoadContent();
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
        }
        
        
        /// <summary>
        /// Responds to user input, going back to the main menu when cancelling.
        /// </summary>
        public override void HandleInput(InputState input)
        {
    
            PlayerIndex index;

            // Cancel goes back to the main menu behind a fresh background screen; the loading
            // screen is started with its second argument set to false.
            if (input.IsMenuCancel(ControllingPlayer, out index))
            {
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.cancel);
                LoadingScreen.Load(ScreenManager, false, null, new BackGroundScreen(), new MainMenuScreen(ControllingPlayer));
            }
        }

    
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first so transitions still progress on frames when input is
            // skipped.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Input is ignored while another screen has focus, so a screen on top does not also
            // steer this menu.
            if (otherScreenHasFocus)
                return;

            ManageInput();
            MenuColor();

            // The disposed check comes first so State is read only from a live sound instance.
            if (!SoundManagerMenu.Instance.ambianceInstance.IsDisposed)
            {
                // Stops the ambiance once the game loses control of media playback.
                if (!MediaPlayer.GameHasControl && SoundManagerMenu.Instance.ambianceInstance.State == SoundState.Playing)
                {
                    SoundManagerMenu.Instance.StopSound(SoundInMenu.Ambiance);
                }
            }
        }

        void MenuColor()
        {
            // Highlights the focused row only while the right panel is active. A mainChoice
            // outside 0 and 1, such as the starting value 2, leaves both colours as they were.
            if (menuSide == 1)
            {
                if (mainChoice == 0)
                {
                    difficultyChoiceColor = Color.SaddleBrown;
                    startColor = Color.Black;
                }
                else if (mainChoice == 1)
                {
                    difficultyChoiceColor = Color.Black;
                    startColor = Color.SaddleBrown;
                }
            }
            else
            {
                // With the map list active, neither option row is highlighted.
                difficultyChoiceColor = Color.Black;
                startColor = Color.Black;
            }
        }
    
        public override void Draw(GameTime gameTime)
        {

            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            GameInfo.Instance.ScreenManager.SpriteBatch.Begin();
            GameInfo.Instance.ScreenManager.SpriteBatch.Draw(background, Vector2.Zero, Color.White);
            // The map image is drawn 30 pixels above the top of the safe area; the name and
            // description are placed below it using its height.
            GameInfo.Instance.ScreenManager.SpriteBatch.Draw(map[mapChosen], 
                new Vector2(safeArea.Left, safeArea.Top - 30) , Color.White);

            // The label shows the choice on screen, not GameInfo's difficulty, which is written
            // only when Start is pressed.
            if (difficultyChoice == -1)
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont3, "Difficulty : Easy",
                    new Vector2(safeArea.Left + 600, safeArea.Top + 100), difficultyChoiceColor);
            }
            else
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont3, "Difficulty : Hard",
                   new Vector2(safeArea.Left + 600, safeArea.Top + 100), difficultyChoiceColor);
            }

            GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont3, "Start",
                   new Vector2(safeArea.Left + 600, safeArea.Top + 150), startColor);

            // The map name is highlighted when the map list panel is active.
            if (menuSide == -1)
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont3, mapName[mapChosen],
                    new Vector2(safeArea.Left + 10, safeArea.Top + map[mapChosen].Height - 10), Color.SaddleBrown);
            }
            else
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont3, mapName[mapChosen],
                    new Vector2(safeArea.Left + 10, safeArea.Top + map[mapChosen].Height - 10), Color.Black);
            }

            // Description strings contain their own line breaks, because DrawString does not wrap
            // text.
            GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont2, mapDescription[mapChosen],
                new Vector2(safeArea.Left + 10, safeArea.Top + map[mapChosen].Height + 40), Color.Black);
            GameInfo.Instance.ScreenManager.SpriteBatch.End();

            // If the game is transitioning between screens, it will let us
            // know how much of a fade to use.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }


        /// <summary>
        /// Get the gamepadstate and change the selected option accordingly
        /// </summary>
        void ManageInput()
        {
            // The previous state has to be saved before the new one is read; without this, a held
            // button would act again on every frame.
            oldcontrollerGamePadState = controllerGamePadState;
            controllerGamePadState = GamePad.GetState(controllingPlayer);

            // Only one vertical action runs per frame because of the else-if chain, and the D-pad
            // is checked before the thumbstick.
            if (menuSide == -1)
            {
                //Down
                if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadDown) &&
                        controllerGamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                    // Down moves only while the index is below the saved level, so only unlocked
                    // maps can be chosen. Example: with a saved level of 5, Down on map 5 keeps
                    // map 5.
                    if (mapChosen < StorageManager.Instance.loadGameData.level)
                        mapChosen++;
                    // Trial and 16-map caps are applied after the step, the same as in
                    // LoadContent.
                    if (Guide.IsTrialMode && mapChosen > 3)
                    {
                        mapChosen = 3;
                    }
                    if (mapChosen > 15)
                    {
                        mapChosen = 15;
                    }
                }

                    //Up
                else if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadUp) &&
                        controllerGamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                    // No lower bound is checked here; the clamp at the end of ManageInput moves -1
                    // back to 0.
                    mapChosen--;
                }

                    //Down
                else if (oldcontrollerGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) &&
                    controllerGamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                    if (mapChosen < StorageManager.Instance.loadGameData.level)
                        mapChosen++;
                    if (Guide.IsTrialMode && mapChosen > 3)
                    {
                        mapChosen = 3;
                    }
                    if (mapChosen > 15)
                    {
                        mapChosen = 15;
                    }
                }

                    //Up
                else if (oldcontrollerGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) &&
                        controllerGamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                    mapChosen--;
                }       
            }
            else
            {
                //Down
                if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadDown) &&
                    controllerGamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                    mainChoice++;
                }

                    //Up
                else if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadUp) &&
                        controllerGamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                    mainChoice--;
                }

                    //Down
                else if (oldcontrollerGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) &&
                    controllerGamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                    mainChoice++;
                }

                    //Up
                else if (oldcontrollerGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) &&
                        controllerGamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                    mainChoice--;
                }

                    //Validate
                else if (oldcontrollerGamePadState.IsButtonUp(Buttons.A) &&
                        controllerGamePadState.IsButtonDown(Buttons.A))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.select);
                    // mainChoice 0 is the difficulty row and 1 is Start.
                    if (mainChoice == 0)
                    {
                        // Example: Easy (-1) becomes Hard (1), and a second press makes it Easy
                        // again.
                        difficultyChoice *= -1;
                    }
                    else if (mainChoice == 1)
                    {
                        // Start does nothing when nbOfPlayers is 0.
                        if (nbOfPlayers != 0)
                        {
                            // Ambiance is stopped before gameplay loads; the disposed check keeps
                            // Stop from being called on a disposed instance.
                            if (!SoundManagerMenu.Instance.ambianceInstance.IsDisposed)
                            {
                                SoundManagerMenu.Instance.ambianceInstance.Stop();
                            }
                            // The toggle value is written to GameInfo only here, so leaving the
                            // screen without starting keeps the earlier difficulty.
                            if (difficultyChoice == -1)
                            {
                                GameInfo.Instance.difficulty = Difficulty.Easy;
                            }
                            else
                            {
                                GameInfo.Instance.difficulty = Difficulty.Hard;
                            }
                            LoadingScreen.Load(ScreenManager, true, controllingPlayer,
                                new GameplayScreen(mapChosen, nbOfPlayers, playingPlayers, controllingPlayer));
                        }
                    }
                }

                // Clamps mainChoice to 0 or 1 after every step, which is also what brings the
                // starting value 2 into range.
                if (mainChoice > 1)
                {
                    mainChoice = 1;
                }
                else if (mainChoice < 0)
                {
                    mainChoice = 0;
                }
            }

            // Crossing 0.9 in either direction from one frame to the next switches panels once per
            // push. Because there are only two panels, left and right both just flip menuSide.
            if (oldcontrollerGamePadState.ThumbSticks.Left.X < 0.9f && controllerGamePadState.ThumbSticks.Left.X > 0.9f)
            {
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                menuSide *= -1;
            }
            else if (oldcontrollerGamePadState.ThumbSticks.Left.X > -0.9f && controllerGamePadState.ThumbSticks.Left.X < -0.9f)
            {
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                menuSide *= -1;
            }
            else if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadLeft) &&
                controllerGamePadState.IsButtonDown(Buttons.DPadLeft))
            {
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                menuSide *= -1;
            }
            else if (oldcontrollerGamePadState.IsButtonUp(Buttons.DPadRight) &&
                controllerGamePadState.IsButtonDown(Buttons.DPadRight))
            {
                SoundManagerMenu.Instance.PlaySound(SoundInMenu.change);
                menuSide *= -1;
            }


            // Clamps the map index to 0 to numberOfMaps - 1 after any change, covering Up from map
            // 0 and any index set out of range elsewhere.
            if (mapChosen < 0)
            {
                mapChosen = 0;
            }
            else if (mapChosen > numberOfMaps - 1)
            {
                mapChosen = numberOfMaps - 1;
            }
        }

        void InitializeText()
        {
            // Names carry a one-based number while the array index is zero-based, so mapName[i] is
            // shown for Menu/map{i}.
            mapName[0] = "1. City : Learn the basics";
            mapDescription[0] = "Use the (A) button to start the engine. Push the right\n" +
                                "joystick up to raise the throttle. When the helicopter\n" +
                                "leaves the ground, you will be able to control it with\n" +
                                "the left joystick. Fly around the map to familiarize\n" +
                                "with the controls. Come back to the base when you are \n" +
                                "ready to go on. Good Luck !";

            mapName[1] = "2. City : First transport";
            mapDescription[1] = "It's now time for you first transport. You will have to\n" +
                                "pickup someone in the city and bring him back to the\n" +
                                "hospital. Find the person and land close to him to pick\n" +
                                "him up. When the transport is done, come back to base\n" +
                                "for your next mission.";

            mapName[2] = "3. City : Multi transport";
            mapDescription[2] = "Find all the people in the level and bring them to the\n" +
                                "hospital Your helicopter is harder to control when\n" +
                                "loaded so be careful. Also pay attention to you fuel\n" +
                                "gauge because it's not unlimited. You can refuel your\n" +
                                "helicopter at the base when needed.";

            mapName[3] = "4. City : Learn to use the Rope";
            mapDescription[3] = "Your helicopter is now equipped with a winch which let\n" +
                                "you pickup people without landing. Use the left and right\n" +
                                "trigger to activate it.  There are a few people in this\n" +
                                "mission who needs to go to the hospital. It's a good time\n" +
                                "to try it out.";

            mapName[4] = "5. City : Road accident";
            mapDescription[4] = "An accident happened on the road leading to the forest.\n" +
                                "Find the victims and bring them back to the hospital.\n";

            mapName[5] = "6. City : Material transport";
            mapDescription[5] = "Some materials were stolen from the construction yard.\n" +
                                "Find them and bring them back to the yard.  Press the\n" +
                                "(X) button to hook and unhook the materials.\n";

            mapName[6] = "7. City : Construction transport";
            mapDescription[6] = "You have found the materials needed to finish the grey\n" +
                                "building near the hospital. You are now asked to bring\n" +
                                "the three building parts together.  The first part is\n" +
                                "already in place and the other two are waiting for\n" +
                                "you at the construction yard. Remember that precision\n" +
                                "is thekey to success";

            mapName[7] = "8. Forest : Search and Rescue part 1";
            mapDescription[7] = "Some people are lost in the forest and unfortunately\n" +
                                "your winch is broken. Since there's no time to loose,\n" +
                                "find them and try to land to pick them up. Come back\n" +
                                "to base when you found everyone.";

            mapName[8] = "9. Forest : Search and Rescue part 2";
            mapDescription[8] = "Other people lost themselves in the forest but now your\n" +
                                "winch is working properly. Use your rope to pick them \n" +
                                "up and come back to base.";

            mapName[9] = "10. Forest : Fire";
            mapDescription[9] = "There is a fire raging near the base so there is no time\n" +
                                "to waste.  A special bucket has been attached to your\n" +
                                "rope to pickup water. Use the (X) button to drop it.\n" +
                                "You have limited time so hurry up!";

            mapName[10] = "11. Forest : Material transport";
            mapDescription[10] = "There is an major failure at the oil rig and special tools\n" +
                                 "are required to repair it. Everything has been shipped\n" +
                                 "past the mountain in the forest. Get the container and\n" +
                                 "bring them to the engineers on the oil rig.";

            mapName[11] = "12. Forest : Oil rig fire";
            mapDescription[11] = "The engineers failed to repair the broken part and the\n" +
                                 "situation got worse. A fire started on the oil rig and\n" +
                                 "could be fatal for all the workers. Try to extinguish\n" +
                                 "the fire as much as you can.";

            mapName[12] = "13. Forest : Oil rig workers rescue";
            mapDescription[12] = "You did a good job with the fire but it was too late.\n" +
                                 "The oilrig is now slowly sinking in the ocean. Save all\n" +
                                 "the workers before it's too late. The boat captain has\n" +
                                 "offered is help and let you bring the workers on it.";

            mapName[13] = "14. Desert : Save the soldiers";
            mapDescription[13] = "A group of soldiers are asking for an evacuation. Find\n" +
                                 "them and bring them back to base. Be careful for enemy\n" +
                                 "fire.";

            mapName[14] = "15. Desert : Bring the cannons";
            mapDescription[14] = "Move the cannons to the specified area.\n";

            mapName[15] = "16. Desert : Attack!";
            mapDescription[15] = "It's time to show the enemy what you can do with your\n" +
                                 "new toy! Get rid of all enemy troops.\n";

        }
    }
}
