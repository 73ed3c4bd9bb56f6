/*
 * Runs a timed firefighting level in which helicopters must put out one, two or four fires and
 * then land at base. The constructor fills the helicopter start positions, creates the players and
 * writes the four fire positions into the shared GameInfo. SetFires then picks how many fires
 * burn, their strength and the time limit from difficulty and player count. Each Update moves the
 * camera, counts the timer down, checks victory and sizes the fire and smoke emitters to the
 * current fire strengths. Objectives live in parallel GameInfo lists with BCK copies, and Reset
 * relights the fires through SetFires without adding objectives again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Game2
{
    /// <summary>
    /// The tenth level
    /// </summary>
    class Level10 : Level
    {
        #region Variables
        /// <summary>
        /// Background 
        /// </summary>
        Level2BG background;
        /// <summary>
        /// The state of the fire
        /// </summary>
        bool[] fireActive;

        /// <summary>
        /// Stops SetFires from adding the fire objectives a second time when Reset calls it; the
        /// first SetFires call clears it.
        /// </summary>
        bool firstLoad = true;
        /// <summary>
        /// Tracks whether the fire loop has been started, so PlaySound and StopSound run once per
        /// entry into or exit from the camera band between 2000 and 3400.
        /// </summary>
        bool fireSoundPlaying;
        /// <summary>
        /// Seconds left before the level fails; SetFires sets it, UpdateTime counts it down, and
        /// Draw shows it as minutes and seconds.
        /// </summary>
        float levelTimer;
        #endregion

        #region Constructor

        /// <summary>
        /// The level constructor
        /// </summary>
        /// <param name="nbOfPlayer">The number of player</param>
        /// <param name="playingPlayers">The playing players</param>
        public Level10(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(10, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;
            // The start positions must exist before AddPlayers runs, because it indexes this list
            // by player slot.
            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();
            background = new Level2BG();

            // Four slots that line up with the indices of fireStrength and firePositions and with
            // the objective ids 0 to 3.
            fireActive = new bool[4];
            // The emitter positions used in Update repeat these coordinates by hand, so a moved
            // fire must be changed in both places.
            GameInfo.Instance.firePositions[0] = new Vector2(2400, 1040);
            GameInfo.Instance.firePositions[1] = new Vector2(2600, 1090);
            GameInfo.Instance.firePositions[2] = new Vector2(3000, 1140);
            GameInfo.Instance.firePositions[3] = new Vector2(3100, 1160);

            // SetFires writes into fireActive, so it has to run after the array is created.
            SetFires();
        }

        #endregion

        #region Methods

        void SetFires()
        {
            // Every fire starts inactive at zero strength, so fires the chosen configuration does
            // not light can never block VerifyVictory.
            for (int i = 0; i < 4; i++)
            {
                fireActive[i] = false;
            }

            for (int i = 0; i < 4; i++)
            {
                GameInfo.Instance.fireStrength[i] = 0;
            }

            GameInfo.Instance.waterStrength = 2;

            // Easy solo lights fire 0 for 6 minutes, Hard solo or Easy duo lights fires 0 and 1
            // for 8 minutes, and Hard duo lights all four for 10 minutes. Any other combination
            // lights nothing and leaves levelTimer unchanged.
            if (GameInfo.Instance.difficulty == Difficulty.Easy && GameInfo.Instance.numberOfPlayer == 1)
            {
                // The objective lists persist across Reset, so the fire objectives are only added
                // on the first call.
                if (firstLoad == true)
                {
                    AddObjective(GameInfo.Instance.firePositions[0], "Fire 1", 0);
                }

                GameInfo.Instance.fireStrength[0] = 50000;
                fireActive[0] = true;
                ParticleManager.Instance.forestFireEmitter1.Start();
                ParticleManager.Instance.forestSmokeEmitter1.Start();

                // 360 seconds appears on the timer as 6:00.
                levelTimer = 360;
            }
            else if ((GameInfo.Instance.difficulty == Difficulty.Hard && GameInfo.Instance.numberOfPlayer == 1) ||
                (GameInfo.Instance.difficulty == Difficulty.Easy && GameInfo.Instance.numberOfPlayer == 2))
            {
                if (firstLoad == true)
                {
                    AddObjective(GameInfo.Instance.firePositions[0], "Fire 1", 0);
                    AddObjective(GameInfo.Instance.firePositions[1], "Fire 2", 1);
                }

                GameInfo.Instance.fireStrength[0] = 50000;
                GameInfo.Instance.fireStrength[1] = 60000;
                fireActive[0] = true;
                fireActive[1] = true;
                ParticleManager.Instance.forestFireEmitter1.Start();
                ParticleManager.Instance.forestSmokeEmitter1.Start();
                ParticleManager.Instance.forestFireEmitter2.Start();
                ParticleManager.Instance.forestSmokeEmitter2.Start();

                // 480 seconds appears as 8:00.
                levelTimer = 480;
            }
            else if (GameInfo.Instance.difficulty == Difficulty.Hard && GameInfo.Instance.numberOfPlayer == 2)
            {
                if (firstLoad == true)
                {
                    AddObjective(GameInfo.Instance.firePositions[0], "Fire 1", 0);
                    AddObjective(GameInfo.Instance.firePositions[1], "Fire 2", 1);
                    AddObjective(GameInfo.Instance.firePositions[2], "Fire 3", 2);
                    AddObjective(GameInfo.Instance.firePositions[3], "Fire 4", 3);
                }

                GameInfo.Instance.fireStrength[0] = 50000;
                GameInfo.Instance.fireStrength[1] = 60000;
                GameInfo.Instance.fireStrength[2] = 70000;
                GameInfo.Instance.fireStrength[3] = 70000;
                fireActive[0] = true;
                fireActive[1] = true;
                fireActive[2] = true;
                fireActive[3] = true;
                ParticleManager.Instance.forestFireEmitter1.Start();
                ParticleManager.Instance.forestSmokeEmitter1.Start();
                ParticleManager.Instance.forestFireEmitter2.Start();
                ParticleManager.Instance.forestSmokeEmitter2.Start();
                ParticleManager.Instance.forestFireEmitter3.Start();
                ParticleManager.Instance.forestSmokeEmitter3.Start();
                ParticleManager.Instance.forestFireEmitter4.Start();
                ParticleManager.Instance.forestSmokeEmitter4.Start();

                // 600 seconds appears as 10:00.
                levelTimer = 600;
            }

            // Set after the branches, so the first call made from the constructor still adds its
            // objectives.
            firstLoad = false;
        }


        /// <summary>
        /// The function to add player
        /// </summary>
        void AddPlayers()
        {
            //Start camera position
            Camera.Instance.Position = new Vector2(6000, 1030);

            // Only two slots exist; a null slot means that player is not playing and gets no
            // helicopter.
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    // The slot index serves as the player number and also picks the start position
                    // from HelicoStartPositionList.
                    PlayerList[i] = new HueyCivil((PlayerIndex)playingPlayers[i], i, HelicoStartPositionList[i], this, true);
                }
            }
        }

        /// <summary>
        /// The function to add the start position of the helicopters
        /// </summary>
        void SetHelicoPositions()
        {
            // Slot 0 starts at the first position and slot 1 at the second.
            HelicoStartPositionList.Add(new Vector2(5252, 1040));
            HelicoStartPositionList.Add(new Vector2(6352, 1075));
        }

        public override void LoadLevel()
        {
            // The base objective uses id -1, so RemoveObjective, which is called with fire ids 0
            // to 3, never removes it.
            AddObjective();
            // Sprites
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {

                DrawableComponent sprite = new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
            }
        }

        void AddObjective()
        {

            // Every objective is written to the live lists and to the matching BCK lists in the
            // same order, keeping equal indices in step.
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(5900, 1200));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(5900, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);



        }

        void AddObjective(Vector2 position, string name, int id)
        {
            // Index i in the positions, names and ids lists describes one objective, so all three
            // must grow and shrink together.
            GameInfo.Instance.ObjectivesPositions.Add(position);
            GameInfo.Instance.ObjectivesName.Add(name);
            GameInfo.Instance.ObjectivesId.Add(id);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(position);
            GameInfo.Instance.ObjectivesNameBCK.Add(name);
            GameInfo.Instance.ObjectivesIdBCK.Add(id);
        }


        /// <summary>
        /// The level updat function
        /// </summary>
        /// <param name="gameTime">The gameTime</param>
        public override void Update(GameTime gameTime)
        {
            // The camera moves before the timer and the victory check, and base.Update runs last,
            // after the level has set its flags.
            background.Update(gameTime);

            // Moving camera update
            UpdateCameraPosition(gameTime);

            UpdateTime(gameTime);

            // VerifyVictory also switches off extinguished fires and removes their objectives, so
            // it has to run every frame, not only at the end.
            if (VerifyVictory())
            {
                GameInfo.Instance.levelCompleted = true;
            }

            // These branches repeat the conditions in SetFires, so only the emitters started there
            // are resized and repositioned.
            if (GameInfo.Instance.difficulty == Difficulty.Easy && GameInfo.Instance.numberOfPlayer == 1)
            {
                // The particle count follows the fire strength: 50000 gives 100 particles, 25000
                // gives 50, and 0 gives none.
                ParticleManager.Instance.forestFireEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestFireEmitter1.Reset(new Vector2(2400, 1040), new Vector2(0, 1));
                // Each smoke emitter sits 90 units above its fire emitter, for example y 950
                // against 1040.
                ParticleManager.Instance.forestSmokeEmitter1.Reset(new Vector2(2400, 950), new Vector2(0, 1));
            }
            else if ((GameInfo.Instance.difficulty == Difficulty.Hard && GameInfo.Instance.numberOfPlayer == 1) ||
                (GameInfo.Instance.difficulty == Difficulty.Easy && GameInfo.Instance.numberOfPlayer == 2))
            {
                ParticleManager.Instance.forestFireEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestFireEmitter1.Reset(new Vector2(2400, 1040), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter1.Reset(new Vector2(2400, 950), new Vector2(0, 1));
                ParticleManager.Instance.forestFireEmitter2.ParticleCount = (int)(GameInfo.Instance.fireStrength[1] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter2.ParticleCount = (int)(GameInfo.Instance.fireStrength[1] * 0.002f);
                ParticleManager.Instance.forestFireEmitter2.Reset(new Vector2(2600, 1090), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter2.Reset(new Vector2(2600, 1000), new Vector2(0, 1));
            }
            else if (GameInfo.Instance.difficulty == Difficulty.Hard && GameInfo.Instance.numberOfPlayer == 2)
            {
                ParticleManager.Instance.forestFireEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestFireEmitter1.Reset(new Vector2(2400, 1040), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter1.Reset(new Vector2(2400, 950), new Vector2(0, 1));
                ParticleManager.Instance.forestFireEmitter2.ParticleCount = (int)(GameInfo.Instance.fireStrength[1] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter2.ParticleCount = (int)(GameInfo.Instance.fireStrength[1] * 0.002f);
                ParticleManager.Instance.forestFireEmitter2.Reset(new Vector2(2600, 1090), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter2.Reset(new Vector2(2600, 1000), new Vector2(0, 1));
                // Emitters 3 and 4 follow fires 2 and 3 at x 3000 and 3100.
                ParticleManager.Instance.forestFireEmitter3.ParticleCount = (int)(GameInfo.Instance.fireStrength[2] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter3.ParticleCount = (int)(GameInfo.Instance.fireStrength[2] * 0.002f);
                ParticleManager.Instance.forestFireEmitter4.ParticleCount = (int)(GameInfo.Instance.fireStrength[3] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter4.ParticleCount = (int)(GameInfo.Instance.fireStrength[3] * 0.002f);
                ParticleManager.Instance.forestFireEmitter3.Reset(new Vector2(3000, 1140), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter3.Reset(new Vector2(3000, 1050), new Vector2(0, 1));
                ParticleManager.Instance.forestFireEmitter4.Reset(new Vector2(3100, 1160), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter4.Reset(new Vector2(3100, 1070), new Vector2(0, 1));
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Removes every entry whose id matches from the three live lists; the BCK lists keep their
        /// copies.
        /// </summary>
        public void RemoveObjective(int id)
        {
            for (int i = 0; i < GameInfo.Instance.ObjectivesId.Count; i++)
            {
                if (GameInfo.Instance.ObjectivesId[i] == id)
                {
                    GameInfo.Instance.ObjectivesId.RemoveAt(i);
                    GameInfo.Instance.ObjectivesName.RemoveAt(i);
                    GameInfo.Instance.ObjectivesPositions.RemoveAt(i);
                    // Points the current objective at the last entry left; if the list becomes
                    // empty, the count of 0 makes this -1.
                    GameInfo.Instance.objective = GameInfo.Instance.ObjectivesPositions.Count - 1;
                    // Steps back so the element that shifted into slot i is checked too, because
                    // duplicate ids are removed as well.
                    i--;
                }
            }
        }

        /// <summary>
        /// Reset the players
        /// </summary>
        public override void Reset()
        {
            //Start camera position
            Camera.Instance.Position = new Vector2(6000, 1030);

            // PlayerList entries were created by AddPlayers for the same non-null slots, so the
            // same check protects this loop.
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
                }
            }

            // Restores fire strengths, emitters and the timer for a new attempt; since firstLoad
            // is false, no objectives are added.
            SetFires();

            base.Reset();
        }

        void UpdateTime(GameTime gameTime)
        {
            // At 60 frames per second this subtracts about 0.0167 each frame.
            levelTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (levelTimer <= 0)
            {
                // Clamped so Draw never shows a negative time; levelFailed is set again on every
                // frame while the timer stays at zero.
                levelTimer = 0;
                GameInfo.Instance.levelFailed = true;
            }
        }

        /// <summary>
        /// Verify if the level is complete
        /// </summary>
        /// <returns></returns>
        bool VerifyVictory()
        {
            // Starts true, and any playing player not landed at base or any fire still active
            // turns it false.
            bool result = true;
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    if (PlayerList[i].landedAtBase == false)
                    {
                        result = false;
                    }
                }
            }

            for (int i = 0; i < 4; i++)
            {
                if (fireActive[i])
                {
                    // A fire that reaches zero during this call still counts as active on this
                    // frame, so victory can be reported on the next frame at the earliest.
                    result = false;
                    // Uses <= so strength that drops below zero also counts as extinguished.
                    if (GameInfo.Instance.fireStrength[i] <= 0)
                    {
                        fireActive[i] = false;
                        // The fire index matches the objective id given in SetFires, so this
                        // removes that fire's marker.
                        RemoveObjective(i);
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// A function that move the camera if X = 0 same if X <> 0
        /// </summary>
        /// <param name="value">A value</param>
        /// <returns></returns>
        private float PowerCurveCam(float value)
        {
            // Keeps the sign and raises the magnitude to the power 0.45, which lifts small values
            // toward 1: 0.5 gives about 0.732, 1 gives 1, and -0.5 gives about -0.732.
            return (float)Math.Pow(Math.Abs(value), 0.45f) * Math.Sign(value);
        }

        /// <summary>
        /// Update the camera position
        /// </summary>
        /// <param name="gameTime">The gameTime</param>
        void UpdateCameraPosition(GameTime gameTime)
        {
            // Averages the positions of active players and derives two zooms, one from the highest
            // player and one from the distance between players. It uses the smaller zoom within
            // minZoom and maxZoom, then sets the camera height from that zoom.
            int nbAlive = 0;

            // Starts above any expected Y, so the first active player always replaces it; a
            // smaller Y is higher on screen.
            float yNearPlayer = 10000;

            Vector2 camPos = Vector2.Zero;

            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null)
                {
                    if (playerList[i].Active == true)
                    {
                        // Find near player to the top
                        if(playerList[i].position.Y < yNearPlayer)
                        {
                            yNearPlayer = playerList[i].position.Y;
                        }
                        // Position and nb of living player
                        camPos += playerList[i].position;
                        nbAlive++;
                    }
                }
            }

            if (nbAlive != 0)
            {
                camPos /= nbAlive;

                // A player at Y 609 gives 609 / 1218 = 0.5, which the curve turns into a zoom of
                // about 0.732.
                zoom1 = PowerCurveCam(yNearPlayer / 1218f);

                if (nbOfPlayer == 2)
                {
                    // Doubling the vertical gap makes vertical separation zoom out twice as fast
                    // as horizontal. This reads GameInfo.playerInfo, not playerList.
                    playerDistance = new Vector2(Math.Abs(GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X), Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * 2);
                    float playerD = playerDistance.Length();
                    // With zero distance there is no division, and zoom2 keeps its previous value.
                    // A distance of 2000 gives a zoom of 0.5.
                    if (playerD != 0)
                        zoom2 = 1000f / playerD;

                }
                // Taking the smaller zoom shows the wider view, so both the height rule and the
                // spacing rule are met.
                if (zoom1 < zoom2)
                {
                    Camera.Instance.Zoom = zoom1;
                } else
                {
                    Camera.Instance.Zoom = zoom2;
                }

                // Min/Max zoom
                if (Camera.Instance.Zoom < minZoom)
                {
                    Camera.Instance.Zoom = minZoom;
                }
                else if (Camera.Instance.Zoom > maxZoom)
                {
                    Camera.Instance.Zoom = maxZoom;
                }

                // The averaged Y is thrown away; height depends only on zoom. For example, a zoom
                // of 1 gives 980 * 1.18 - 100 = 1056.4.
                camPos.Y = 980 * (Camera.Instance.Zoom + 0.18f) - 100;

                // Limits
                if (camPos.X < -2303f)
                {
                    // Clamps X so the camera stays inside the level's horizontal range.
                    camPos.X = -2303f;
                }
                else if (camPos.X > 20176f)
                {
                    camPos.X = 20176f;
                }

                // Backup position
                oldCamPos = camPos;

                // Only this branch updates oldCamPos, so it always holds the last position that
                // had an active player.
                Camera.Instance.Update(gameTime, camPos);
            }
            else
            {
                // With no active player, the camera holds at the last valid position instead of
                // going to the origin.
                Camera.Instance.Update(gameTime, oldCamPos);
            }
            // Fire sound
            if (Camera.Instance.Position.X > 2000 && Camera.Instance.Position.X < 3400 && fireSoundPlaying == false)
            {
                // Positions of exactly 2000 or 3400 match neither branch, so the sound keeps its
                // current state there.
                SoundManagerInGame.Instance.PlaySound(SoundInGame.fire);
                fireSoundPlaying = true;
            }
            else if ((Camera.Instance.Position.X < 2000 || Camera.Instance.Position.X > 3400) && fireSoundPlaying == true)
            {
                // The flag is cleared before stopping, so re-entering the band starts the loop
                // again.
                fireSoundPlaying = false;
                SoundManagerInGame.Instance.StopSound(SoundInGame.fire);
            }
        }

        /// <summary>
        /// The draw function
        /// </summary>
        /// <param name="gameTime">The gameTime</param>
        public override void Draw(GameTime gameTime)
        {
            // The background is drawn first and the level on top, and the timer gets its own batch
            // afterward so it stays above everything.
            background.Draw(gameTime);
            // Wait to draw sprites 
            base.Draw(gameTime);

            // A levelTimer of 125.7 gives 2 minutes and 125 % 60 = 5 seconds, and the format pads
            // it to "2:05".
            int minutes = (int)(levelTimer / 60);
            int seconds = (int)levelTimer % 60;
            string timer = String.Format("{0}:{1:0#}", minutes, seconds);

            // Draw time
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin();

            // DrawString places the text's left edge at the horizontal center of safeArea, 110
            // pixels down, so the timer starts at the center rather than being centered on it.
            GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.LoadingFont, timer,
                new Vector2(safeArea.Center.X, 110),
                    Color.Black);

            GameInfo.Instance.ScreenManager.SpriteBatch.End();
        }
        #endregion

    }
}
