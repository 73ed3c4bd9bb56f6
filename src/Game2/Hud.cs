/*
 * Runs the in-game heads-up display for one or two players. Update blinks each player's thrust bar
 * while over-torque is on, counts down a 10-second off-screen alarm that can set levelFailed,
 * cycles the shared current objective when the B button is newly pressed, and computes the angle
 * of the objective arrow. Draw then renders the throttle, life and fuel bars, the passenger or
 * bucket icons, the off-screen warning and the arrow with the objective's name, all inside one
 * SpriteBatch Begin/End pair. Update and Draw share state through the timers, the trust colours
 * and arrowAngle, so Update must run before Draw for the display to be current.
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
using EasyStorage;

namespace Game2
{
    /// <summary>
    /// This class represents the HUD.
    /// </summary>
    class HUD
    {
        //Screen area used for the HUD
        int safeWidth;
        /// <summary>
        /// width is safeWidth / 4; for a 1280-pixel-wide safe area that is 320.
        /// </summary>
        int width;

        /// <summary>
        /// The safe area of the current viewport
        /// </summary>
        public Rectangle safeArea = GameInfo.Instance.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

        /// <summary>
        /// The number of player
        /// </summary>
        private int nbOfPlayer;
        /// <summary>
        /// Rotation in radians for the objective arrow, set by Update and read by Draw.
        /// </summary>
        private float arrowAngle;
        /// <summary>
        /// Seconds left before an off-screen player makes the level fail; Update resets it to 10
        /// whenever the alarm condition ends.
        /// </summary>
        private float timerScreen = 10.0f;

        /// <summary>
        /// The throttle texture
        /// </summary>
        private Texture2D texThrottle;
        /// <summary>
        /// The life texture
        /// </summary>
        private Texture2D texLife;
        /// <summary>
        /// The fuel texture
        /// </summary>
        private Texture2D texGas;
        /// <summary>
        /// The full bar texture
        /// </summary>
        private Texture2D fullBar;
        /// <summary>
        /// The empty bar texture
        /// </summary>
        private Texture2D emptyBar;
        /// <summary>
        /// The passenger1 texture
        /// </summary>
        private Texture2D passenger1;
        /// <summary>
        /// The passenger2 texture
        /// </summary>
        private Texture2D passenger2;
        /// <summary>
        /// The bucket1 texture
        /// </summary>
        private Texture2D bucket1;
        /// <summary>
        /// The bucket2 texture
        /// </summary>
        private Texture2D bucket2;
        /// <summary>
        /// The objective arrow texture
        /// </summary>
        private Texture2D arrow;

        /// <summary>
        /// The origin of the logo
        /// </summary>
        private Vector2 originLogo;
        /// <summary>
        /// The origin of a bar
        /// </summary>
        private Vector2 originBar;
        /// <summary>
        /// The origin of a passenger
        /// </summary>
        private Vector2 originPassenger;

        //Settings of the HUD   
        private int dist = 815;
        /// <summary>
        /// dist is the horizontal gap between player 1's and player 2's HUD blocks; space is the
        /// gap from an icon to its bar.
        /// </summary>
        private int space = 115;
        /// <summary>
        /// One colour per player slot, indexed like playerInfo.
        /// </summary>
        Color[] trustColor; //color for the trust of the player (red when overtorque)

        //Timers
        private float timer1;
        /// <summary>
        /// Per-player milliseconds of the over-torque blink cycle.
        /// </summary>
        private float timer2;

        GamePadState currentGamePadState1;
        /// <summary>
        /// Current and previous states are kept so a button press counts only on the frame it goes
        /// from up to down.
        /// </summary>
        GamePadState oldGamePadState1;

        GamePadState currentGamePadState2;
        GamePadState oldGamePadState2;

        /// <summary>
        /// Initializes a new instance of the <see cref="HUD"/> class.
        /// </summary>
        /// <param name="nbOfPlayer">The nb of player.</param>
        public HUD(int nbOfPlayer)
        {
            //Store the number of player
            this.nbOfPlayer = nbOfPlayer;

            //Save and calculate size of player screens
            safeWidth = safeArea.Right - safeArea.Left;
            // With the HUD at i * dist, the second player's block starts 815 pixels right of the
            // safe area's left edge.
            width = safeWidth / 4;

            //Array of Color for trust
            trustColor = new Color[2];
            trustColor[0] = Color.Goldenrod;
            trustColor[1] = Color.Goldenrod;

            //Assign texture
            texThrottle = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/Throttle");
            texLife = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/healthCross");
            texGas = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/gasCan");
            fullBar = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/fullBar");
            emptyBar = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/emptyBar");
            passenger1 = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/passenger1");
            passenger2 = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/passenger2");
            bucket1 = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/bucket1");
            bucket2 = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/bucket2");
            arrow = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Hud/arrow");

            //Origins
            originBar = new Vector2(fullBar.Width / 2, fullBar.Height / 2);
            originLogo = new Vector2(texLife.Width / 2, texLife.Height / 2);
            originPassenger = new Vector2(passenger1.Width / 2, passenger1.Height / 2);
        }
        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            //Trust overtorque
            if (GameInfo.Instance.playerInfo[0].overTorque)
            {
                // The blink cycle is 300 ms: Goldenrod until 150 ms, DarkRed until 300 ms, then
                // back to Goldenrod with the timer reset.
                timer1 += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (timer1 > 150.0f)
                    trustColor[0] = Color.DarkRed;
                if (timer1 > 300.0f)
                {
                    trustColor[0] = Color.Goldenrod;
                    timer1 = 0.0f;
                }
            }
            else
            {
                // Leaving over-torque clears the cycle so the next one starts with the normal
                // colour.
                trustColor[0] = Color.Goldenrod;
                timer1 = 0.0f;
            }
            if (GameInfo.Instance.playerInfo[1].overTorque)
            {
                timer2 += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (timer2 > 150.0f)
                    trustColor[1] = Color.DarkRed;
                if (timer2 > 300.0f)
                {
                    trustColor[1] = Color.Goldenrod;
                    timer2 = 0.0f;
                }
            }
            else
            {
                trustColor[1] = Color.Goldenrod;
                timer2 = 0.0f;
            }
            if (GameInfo.Instance.playerInfo[0].outOfScreen || GameInfo.Instance.playerInfo[1].outOfScreen && !GameInfo.Instance.levelFailed)
            {
                SoundManagerInGame.Instance.PlaySound(SoundInGame.screenAlarm);
                
                // Counts down in seconds, not milliseconds; at 60 frames per second the 10-second
                // budget lasts about 600 frames.
                timerScreen -= (float) gameTime.ElapsedGameTime.TotalSeconds;
                if (timerScreen <= 0)
                {
                    GameInfo.Instance.levelFailed = true;
                }
            }
            else
            {
                timerScreen = 10.0f;
                SoundManagerInGame.Instance.StopSound(SoundInGame.screenAlarm);
            }

            if (GameInfo.Instance.levelFailed)
            {
                // Once the level has failed, the countdown and the alarm are cleared every frame.
                timerScreen = 10.0f;
                SoundManagerInGame.Instance.StopSound(SoundInGame.screenAlarm);
            }

            oldGamePadState1 = currentGamePadState1;
            // playingPlayers holds nullable controller indices; the first pad falls back to the
            // second slot when the first is empty, which lets a lone second-slot player control
            // the HUD.
            currentGamePadState1 = GamePad.GetState(GameInfo.Instance.playingPlayers[0] ?? GameInfo.Instance.playingPlayers[1].Value);

            if (nbOfPlayer == 2)
            {
                oldGamePadState2 = currentGamePadState2;
                // The second pad is only read in two-player games.
                currentGamePadState2 = GamePad.GetState(GameInfo.Instance.playingPlayers[1].Value);
            }

            // Edge detection: the objective advances once per press, not on every frame the button
            // is held, and never while paused.
            if (oldGamePadState1.IsButtonUp(Buttons.B) && currentGamePadState1.IsButtonDown(Buttons.B) && !GameInfo.Instance.pause)
            {
                SoundManagerInGame.Instance.PlaySound(SoundInGame.changeObj);

                GameInfo.Instance.objective += 1;

                // Wraps around, so with three objectives the sequence is 0, 1, 2, 0.
                if (GameInfo.Instance.objective >= GameInfo.Instance.ObjectivesName.Count)
                    GameInfo.Instance.objective = 0;
            }

            if (nbOfPlayer == 2)
            {
                // Either player can cycle the objective, and both presses move the same shared
                // index.
                if (oldGamePadState2.IsButtonUp(Buttons.B) && currentGamePadState2.IsButtonDown(Buttons.B) && !GameInfo.Instance.pause)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.changeObj);

                    GameInfo.Instance.objective += 1;

                    if (GameInfo.Instance.objective >= GameInfo.Instance.ObjectivesName.Count)
                        GameInfo.Instance.objective = 0;
                }
            }

            // The arrow angle is the signed angle from (0, 1) to the vector from the current
            // objective to a point shifted 360 / Zoom in Y from the camera position; at zoom 2 the
            // shift is 180.
            arrowAngle = SignedAngle(new Vector2(0.0f, 1.0f), new Vector2(Camera.Instance.Position.X, Camera.Instance.Position.Y - (360.0f / Camera.Instance.Zoom)) - GameInfo.Instance.ObjectivesPositions[GameInfo.Instance.objective]);
        }
        /// <summary>
        /// Draws the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Draw(GameTime gameTime)
        {
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin();
            // Always visits both player slots; a slot is drawn only if that player is initialized
            // and nbOfPlayer is not zero.
            for (short i = 0; i < 2; ++i)
            {
                if (GameInfo.Instance.playerInfo[i].initialized && nbOfPlayer != 0)
                {
                    /* THROTTLE */
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texThrottle, new Vector2(safeArea.Left + i * dist, safeArea.Top), null,
                                                                     Color.White, 0.0f, originLogo, 1.0f, SpriteEffects.None, 0.0f);

                    /* THROTTLE BAR */
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(fullBar, new Vector2(safeArea.Left + space + i * dist, safeArea.Top), new Rectangle(0, 0, emptyBar.Width * GameInfo.Instance.playerInfo[i].trustPercent / 100, emptyBar.Height),
                                                                     trustColor[i], 0.0f, originBar, 1.0f, SpriteEffects.None, 0.0f);

                    // The fill is drawn first and the empty frame on top; both use the full bar's
                    // centre as origin, so the cropped fill keeps its left edge on the frame's
                    // left edge and grows to the right.
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(emptyBar, new Vector2(safeArea.Left + space + i * dist, safeArea.Top), null,
                                                                     Color.White, 0.0f, originBar, 1.0f, SpriteEffects.None, 0.0f);

                    /* LIFE */
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texLife, new Vector2(safeArea.Left + i * dist, safeArea.Top + 20), null,
                                                                     Color.White, 0.0f, originLogo, 1.0f, SpriteEffects.None, 0.0f);

                    /* LIFE BAR */
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(fullBar, new Vector2(safeArea.Left + space + i * dist, safeArea.Top + 20), new Rectangle(0, 0, emptyBar.Width * GameInfo.Instance.playerInfo[i].life / 100, emptyBar.Height),
                                                                     Color.DarkRed, 0.0f, originBar, 1.0f, SpriteEffects.None, 0.0f);

                    // Like the throttle bar, the fill width is bar width * life / 100 in integer
                    // math: a 200-pixel bar at 45 life shows 90 pixels.
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(emptyBar, new Vector2(safeArea.Left + space + i * dist, safeArea.Top + 20), null,
                                                                     Color.White, 0.0f, originBar, 1.0f, SpriteEffects.None, 0.0f);

                    /* GAS */
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texGas, new Vector2(safeArea.Left + i * dist, safeArea.Top + 40), null,
                                                                     Color.White, 0.0f, originLogo, 1.0f, SpriteEffects.None, 0.0f);

                    /* GAS BAR */
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(fullBar, new Vector2(safeArea.Left + space + i * dist, safeArea.Top + 40), new Rectangle(0, 0, (int)(emptyBar.Width * GameInfo.Instance.playerInfo[i].fuel / 100.0f), emptyBar.Height),
                                                                     Color.MediumSeaGreen, 0.0f, originBar, 1.0f, SpriteEffects.None, 0.0f);

                    // Fuel uses a float division and is then cast, so fractional fuel still gives
                    // a proportional width.
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(emptyBar, new Vector2(safeArea.Left + space + i * dist, safeArea.Top + 40), null,
                                                                     Color.White, 0.0f, originBar, 1.0f, SpriteEffects.None, 0.0f);

                    /* PASSENGER OR BUCKET */
                    if (GameInfo.Instance.helicoType == HelicoType.HUEY || GameInfo.Instance.helicoType == HelicoType.BLACKHAWK)
                    {
                        // Levels 10 and 12 show a bucket icon (bucket2 when the player has water,
                        // bucket1 otherwise) instead of passenger slots; other helicopter types
                        // show neither.
                        if (GameInfo.Instance.level == 10 || GameInfo.Instance.level == 12)
                        {
                            if (!GameInfo.Instance.playerInfo[i].hasWater)
                                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(bucket1, new Vector2(safeArea.Left + 25 + i * dist + 10, safeArea.Top + 60), null,
                                                                         Color.White, 0.0f, originPassenger, 1.0f, SpriteEffects.None, 0.0f);
                            else
                                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(bucket2, new Vector2(safeArea.Left + 25 + i * dist + 10, safeArea.Top + 60), null,
                                                                         Color.White, 0.0f, originPassenger, 1.0f, SpriteEffects.None, 0.0f);
                        }
                        else
                        {
                            // Taken seats (maxPlaces - placesLeft) are drawn first with
                            // passenger2, then free seats with passenger1, 18 pixels apart; with 4
                            // places and 1 left, passenger2 sits at offsets 0, 18 and 36 and
                            // passenger1 at 54.
                            for (int j = 0; j < GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft; ++j)
                            {
                                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(passenger2, new Vector2(safeArea.Left + 25 + i * dist + j * 18, safeArea.Top + 70), null,
                                                                         Color.White, 0.0f, originPassenger, 1.0f, SpriteEffects.None, 0.0f);
                            }
                            for (int j = 0; j < GameInfo.Instance.playerInfo[i].placesLeft; ++j)
                            {
                                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(passenger1, new Vector2(safeArea.Left + 25 + i * dist + (j + (GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft)) * 18, safeArea.Top + 70), null,
                                                                         Color.White, 0.0f, originPassenger, 1.0f, SpriteEffects.None, 0.0f);

                            }
                        }
                    }
                }
            }
            // Drawn at fixed screen coordinates, not relative to the safe area.
            if (GameInfo.Instance.playerInfo[0].outOfScreen || GameInfo.Instance.playerInfo[1].outOfScreen)
            {
                //Display text alert when looking outside the map
                if (timerScreen >= 0 && !GameInfo.Instance.levelFailed && !GameInfo.Instance.pause)
                {
                    // The countdown is rounded to whole seconds, so 9.6 seconds shows as 10.
                    GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.TimerScreen, Math.Round(timerScreen, 0).ToString(), new Vector2(610.0f, 250.0f), Color.Black);
                    GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.TimerScreen, "WARNING", new Vector2(480.0f, 350.0f), Color.Black);
                }

            }

            /* OBJECTIVE ARROW  */
            GameInfo.Instance.ScreenManager.SpriteBatch.Draw(arrow, new Vector2(640.0f, 80.0f), null,
                                                                         Color.White, arrowAngle, new Vector2(arrow.Width / 2, arrow.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            // Uses the same objective index that Update wrapped, so it stays in range of
            // ObjectivesName.
            GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.ObjectiveFont, GameInfo.Instance.ObjectivesName[GameInfo.Instance.objective], new Vector2(700.0f, 60.0f), Color.Black);
            GameInfo.Instance.ScreenManager.SpriteBatch.End();
        }
        /// <summary>
        /// Atan2 of the 2D cross product and the dot product gives the angle from v1 to v2 in the
        /// range -pi to pi; for v1 = (0, 1) and v2 = (1, 0), cross = -1 and dot = 0, so the result
        /// is -pi/2.
        /// </summary>
        private float SignedAngle(Vector2 v1, Vector2 v2)
        {
            float cross = v1.X * v2.Y - v1.Y * v2.X;          // determinant of [x1, y1] and [x2, y2]
            return (float)Math.Atan2(cross, Vector2.Dot(v1, v2));
        }
        /// <summary>
        /// Frees HUD resources
        /// </summary>
        public void Dispose()
        {
            // Only references are cleared; nothing here unloads the textures, which were loaded
            // through inGameContent.
            trustColor = null;

            texThrottle = null;
            texLife = null;
            texGas = null;
            fullBar = null;
            emptyBar = null;
            passenger1 = null;
            passenger2 = null;
            bucket1 = null;
            bucket2 = null;
            arrow = null;
        }
    }
}
