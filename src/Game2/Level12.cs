/*
 * Runs level 12, a timed firefighting level flown with civil helicopters. SetFires uses the
 * difficulty and player count to light one, two or four fires. It sets their strengths in the
 * shared GameInfo, adds their objectives and sets a countdown of 360, 480 or 600 seconds. Each
 * Update steers the camera, counts the timer down (the level fails at zero) and checks for
 * victory, which needs every lit fire put out and every playing helicopter landed at base. Update
 * then sizes each fire's particle emitters from its remaining strength. Reset puts players back at
 * their start points and calls SetFires again. Objectives are added only on the first call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;

namespace Game2
{
    class Level12 : Level
    {
        /// <summary>
        /// Level background; it is updated and drawn before the level's own content.
        /// </summary>
        private Level2BG background;
        /// <summary>
        /// One flag per fire slot, 0 to 3. The slot index is shared with GameInfo.fireStrength,
        /// GameInfo.firePositions and the fire's objective id.
        /// </summary>
        private bool[] fireActive;
        /// <summary>
        /// True until SetFires has run once, so fire objectives are added only on the first call. A
        /// later call from Reset reuses the existing objective entries instead of adding
        /// duplicates.
        /// </summary>
        private bool firstLoad = true;
        /// <summary>
        /// Tracks whether the fire sound has been started, so it is played or stopped only once
        /// each time the camera crosses x = 17888.
        /// </summary>
        private bool fireSoundPlaying;
        /// <summary>
        /// Seconds left before the level fails; Draw shows it as m:ss.
        /// </summary>
        private float levelTimer;

        /// <summary>
        /// The start positions must be filled before AddPlayers runs, because AddPlayers reads
        /// HelicoStartPositionList[i] for each player slot.
        /// </summary>
        public Level12(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(12, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;

            HelicoStartPositionList = new List<Vector2>();

            SetHelicoPositions();
            AddPlayers();

            background = new Level2BG();

            fireActive = new bool[4];
            // These four coordinates are repeated as literals where Update places the fire
            // emitters. Changing a fire's position means changing both places.
            GameInfo.Instance.firePositions[0] = new Vector2(19286, 874);
            GameInfo.Instance.firePositions[1] = new Vector2(19444, 944);
            GameInfo.Instance.firePositions[2] = new Vector2(19970, 1018);
            GameInfo.Instance.firePositions[3] = new Vector2(19630, 918);
            SetFires();
        }

        /// <summary>
        /// Puts every fire out and zeroes every fire strength, then lights the set of fires chosen
        /// by difficulty and player count. One-player Hard and two-player Easy get the same two
        /// fires.
        /// </summary>
        private void SetFires()
        {
            for (int i = 0; i < 4; i++)
            {
                fireActive[i] = false;
            }
            for (int i = 0; i < 4; i++)
            {
                GameInfo.Instance.fireStrength[i] = 0;
            }
            // The water strength is reset to 2 on every call, including calls from Reset.
            GameInfo.Instance.waterStrength = 2;

            if (GameInfo.Instance.difficulty == Difficulty.Easy && GameInfo.Instance.numberOfPlayer == 1)
            {
                if(firstLoad)
                AddObjective(GameInfo.Instance.firePositions[0], "Fire 1", 0);
                // A strength of 50*1000 = 50000 gives 50000 * 0.002 = 100 particles per emitter in
                // Update until the fire is reduced.
                GameInfo.Instance.fireStrength[0] = 50*1000;
                fireActive[0] = true;
                ParticleManager.Instance.forestFireEmitter1.Start();
                ParticleManager.Instance.forestSmokeEmitter1.Start();
                // 360 seconds shows as 6:00 on the timer.
                levelTimer = 360;
            }
            else if ((GameInfo.Instance.difficulty == Difficulty.Hard && GameInfo.Instance.numberOfPlayer == 1) ||
                (GameInfo.Instance.difficulty == Difficulty.Easy && GameInfo.Instance.numberOfPlayer == 2))
            {
                // On a reset, the objective lists are not touched here. Fires removed from the
                // active list in the previous attempt are restored only if base.Reset rebuilds the
                // list.
                if (firstLoad)
                {
                    AddObjective(GameInfo.Instance.firePositions[0], "Fire 1", 0);
                    AddObjective(GameInfo.Instance.firePositions[1], "Fire 2", 1);
                }
                GameInfo.Instance.fireStrength[0] = 50*1000;
                GameInfo.Instance.fireStrength[1] = 60*1000;
                fireActive[0] = true;
                fireActive[1] = true;
                ParticleManager.Instance.forestFireEmitter1.Start();
                ParticleManager.Instance.forestSmokeEmitter1.Start();
                ParticleManager.Instance.forestFireEmitter2.Start();
                ParticleManager.Instance.forestSmokeEmitter2.Start();
                // 480 seconds, shown as 8:00.
                levelTimer = 480;
            }
            else if (GameInfo.Instance.difficulty == Difficulty.Hard && GameInfo.Instance.numberOfPlayer == 2)
            {
                if (firstLoad)
                {
                    AddObjective(GameInfo.Instance.firePositions[0], "Fire 1", 0);
                    AddObjective(GameInfo.Instance.firePositions[1], "Fire 2", 1);
                    AddObjective(GameInfo.Instance.firePositions[2], "Fire 3", 2);
                    AddObjective(GameInfo.Instance.firePositions[3], "Fire 4", 3);
                }
                GameInfo.Instance.fireStrength[0] = 50*1000;
                GameInfo.Instance.fireStrength[1] = 60*1000;
                GameInfo.Instance.fireStrength[2] = 70*1000;
                GameInfo.Instance.fireStrength[3] = 70*1000;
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
                // 600 seconds, shown as 10:00.
                levelTimer = 600;
            }
            // Cleared only after the branches, so each branch above sees true on the first call.
            firstLoad = false;
        }

        /// <summary>
        /// Centres the camera on the base and creates a HueyCivil for each occupied slot among the
        /// first two. A slot whose playingPlayers entry is null gets no helicopter, and later loops
        /// skip it on the same check.
        /// </summary>
        private void AddPlayers()
        {
            Camera.Instance.Position = new Vector2(6000, 1030);
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    // The helicopter is given its slot index and this level.
                    PlayerList[i] = new HueyCivil(playingPlayers[i].Value, i, HelicoStartPositionList[i], this, true);
                }
            }
        }

        private void SetHelicoPositions()
        {
            HelicoStartPositionList.Add(new Vector2(5252, 1040));
            HelicoStartPositionList.Add(new Vector2(6352, 1075));
        }

        /// <summary>
        /// Adds the base objective, then creates one DrawableComponent from each entry's type,
        /// sprite, position, rotation, scale, intensity, alpha and visibility. The new components
        /// are not assigned here.
        /// </summary>
        public override void LoadLevel()
        {
            AddObjective();
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
            }
        }
        /// <summary>
        /// Adds the landing-base objective. Its id is -1, while VerifyVictory removes objectives
        /// only with fire ids 0 to 3, so the base objective is never removed there.
        /// </summary>
        private void AddObjective()
        {
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(5900, 1200));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            // Each objective is also written to the BCK lists. RemoveObjective does not touch
            // these lists, so they keep the full set of objectives.
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(5900, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }

        /// <summary>
        /// Appends one objective to the live lists and to the BCK lists. All six lists are appended
        /// together, so a given index refers to the same objective in each.
        /// </summary>
        private void AddObjective(Vector2 position, string name, int id)
        {
            GameInfo.Instance.ObjectivesPositions.Add(position);
            GameInfo.Instance.ObjectivesName.Add(name);
            GameInfo.Instance.ObjectivesId.Add(id);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(position);
            GameInfo.Instance.ObjectivesNameBCK.Add(name);
            GameInfo.Instance.ObjectivesIdBCK.Add(id);
        }

        /// <summary>
        /// Players are moved back to their start points before SetFires restores the fires, the
        /// water strength and the timer. base.Reset runs last.
        /// </summary>
        public override void Reset()
        {
            Camera.Instance.Position = new Vector2(6000, 1030);

            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    // Null slots are skipped, just as in AddPlayers, because no helicopter was
                    // created for them.
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
                }
            }

            SetFires();
            base.Reset();
        }

        /// <summary>
        /// VerifyVictory runs after UpdateTime. If the timer runs out on the same frame that the
        /// last condition is met, both levelFailed and levelCompleted are set.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            background.Update(gameTime);

            UpdateCameraPosition(gameTime);

            UpdateTime(gameTime);

            if (VerifyVictory())
            {
                GameInfo.Instance.levelCompleted = true;
            }

            // The emitter branches mirror the ones in SetFires, so only the emitters of lit fires
            // are resized and moved each frame.
            if (GameInfo.Instance.difficulty == Difficulty.Easy && GameInfo.Instance.numberOfPlayer == 1)
            {
                // The particle count follows the remaining strength at 0.002 per unit. For
                // example, 25000 left gives 50 particles, and a fire at 0 or below gives none.
                ParticleManager.Instance.forestFireEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);

                // Each emitter is re-anchored every frame, with the smoke emitter placed above its
                // fire. Here the fire is at y 874 and the smoke at y 790, 84 units higher.
                ParticleManager.Instance.forestFireEmitter1.Reset(new Vector2(19286, 874), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter1.Reset(new Vector2(19286, 790), new Vector2(0, 1));
            }
            else if ((GameInfo.Instance.difficulty == Difficulty.Hard && GameInfo.Instance.numberOfPlayer == 1) ||
                (GameInfo.Instance.difficulty == Difficulty.Easy && GameInfo.Instance.numberOfPlayer == 2))
            {
                ParticleManager.Instance.forestFireEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);

                ParticleManager.Instance.forestFireEmitter1.Reset(new Vector2(19286, 874), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter1.Reset(new Vector2(19286, 790), new Vector2(0, 1));

                ParticleManager.Instance.forestFireEmitter2.ParticleCount = (int)(GameInfo.Instance.fireStrength[1] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter2.ParticleCount = (int)(GameInfo.Instance.fireStrength[1] * 0.002f);

                // Fire 2's smoke sits 94 units above its flames (944 to 850).
                ParticleManager.Instance.forestFireEmitter2.Reset(new Vector2(19444, 944), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter2.Reset(new Vector2(19444, 850), new Vector2(0, 1));
            }
            else if (GameInfo.Instance.difficulty == Difficulty.Hard && GameInfo.Instance.numberOfPlayer == 2)
            {
                ParticleManager.Instance.forestFireEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter1.ParticleCount = (int)(GameInfo.Instance.fireStrength[0] * 0.002f);

                ParticleManager.Instance.forestFireEmitter1.Reset(new Vector2(19286, 874), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter1.Reset(new Vector2(19286, 790), new Vector2(0, 1));

                ParticleManager.Instance.forestFireEmitter2.ParticleCount = (int)(GameInfo.Instance.fireStrength[1] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter2.ParticleCount = (int)(GameInfo.Instance.fireStrength[1] * 0.002f);

                ParticleManager.Instance.forestFireEmitter2.Reset(new Vector2(19444, 944), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter2.Reset(new Vector2(19444, 850), new Vector2(0, 1));

                ParticleManager.Instance.forestFireEmitter3.ParticleCount = (int)(GameInfo.Instance.fireStrength[2] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter3.ParticleCount = (int)(GameInfo.Instance.fireStrength[2] * 0.002f);
                ParticleManager.Instance.forestFireEmitter4.ParticleCount = (int)(GameInfo.Instance.fireStrength[3] * 0.002f);
                ParticleManager.Instance.forestSmokeEmitter4.ParticleCount = (int)(GameInfo.Instance.fireStrength[3] * 0.002f);


                // Fires 3 and 4 place their smoke 28 and 38 units above the flames.
                ParticleManager.Instance.forestFireEmitter3.Reset(new Vector2(19970, 1018), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter3.Reset(new Vector2(19970, 990), new Vector2(0, 1));
                ParticleManager.Instance.forestFireEmitter4.Reset(new Vector2(19630, 918), new Vector2(0, 1));
                ParticleManager.Instance.forestSmokeEmitter4.Reset(new Vector2(19630, 880), new Vector2(0, 1));
            }

            base.Update(gameTime);
        }

        public void RemoveObjective(int id)
        {
            // After RemoveAt the loop steps back, so the entry right after a match is checked too.
            // The current objective index is set to the last remaining entry.
            for (int i = 0; i < GameInfo.Instance.ObjectivesId.Count; i++)
            {
                if (GameInfo.Instance.ObjectivesId[i] == id)
                {
                    GameInfo.Instance.ObjectivesId.RemoveAt(i);
                    GameInfo.Instance.ObjectivesName.RemoveAt(i);
                    GameInfo.Instance.ObjectivesPositions.RemoveAt(i);
                    // If the last remaining objective is removed, objective becomes -1.
                    GameInfo.Instance.objective = GameInfo.Instance.ObjectivesPositions.Count - 1;
                    i--;
                }
            }
        }

        /// <summary>
        /// Subtracts the elapsed seconds. Once the timer reaches zero it is held at 0, and
        /// levelFailed is set again on every later frame.
        /// </summary>
        private void UpdateTime(GameTime gameTime)
        {
            levelTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (levelTimer <= 0)
            {
                levelTimer = 0;
                GameInfo.Instance.levelFailed = true;
            }

        }

        /// <summary>
        /// This also switches off any fire whose strength has fallen to zero or below, removes its
        /// objective and plays the done sound once for it. Because that fire was still active during this pass, victory
        /// is reported one frame later.
        /// </summary>
        private bool VerifyVictory()
        {
            bool result = true;
            for (int i = 0; i < 2; i++)
            {
                // A slot with no player never blocks victory. Any playing helicopter not yet
                // landed at base does.
                if (playingPlayers[i] != null && !PlayerList[i].landedAtBase)
                {
                    result = false;
                }
            }
            for (int i = 0; i < 4; i++)
            {

                if (fireActive[i])
                {
                    result = false;
                    // A fire that has already been put out is skipped by the fireActive check, so
                    // its objective removal and done sound happen only once.
                    if (GameInfo.Instance.fireStrength[i] <= 0)
                    {
                        fireActive[i] = false;
                        RemoveObjective(i);
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Raises the absolute value to the power 0.45 and keeps the sign. For example, 0.5 gives
        /// about 0.732 and -0.5 gives about -0.732. Inputs between 0 and 1 are pushed towards 1.
        /// </summary>
        private float PowerCurveCam(float value)
        {
            return (float)Math.Pow((Math.Abs(value)), 0.45f) * Math.Sign(value);
        }

        /// <summary>
        /// Averages the positions of active helicopters and tracks the smallest Y among them. That
        /// Y, divided by 1218 and curved, gives zoom1. With two players, zoom2 comes from their
        /// separation, and the smaller zoom is used, clamped to minZoom and maxZoom. With one
        /// player, zoom2 is not recomputed here and keeps its existing value. If no helicopter is
        /// active, the camera is fed the last stored position.
        /// </summary>
        private void UpdateCameraPosition(GameTime gameTime)
        {
            int nbOfAlive = 0;
            float lower = 10000;
            Vector2 camPos = Vector2.Zero;
            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null && playerList[i].Active)
                {
                    if (playerList[i].position.Y < lower)
                    {
                        lower = playerList[i].position.Y;
                    }
                    camPos += playerList[i].position;
                    nbOfAlive++;
                }
            }
            if (nbOfAlive != 0)
            {
                camPos /= nbOfAlive;

                // For example, a highest helicopter at Y 609 gives 609 / 1218 = 0.5, and zoom1 is
                // about 0.732.
                zoom1 = PowerCurveCam(lower / 1218);
                if (nbOfPlayer == 2)
                {
                    // The separation uses the playerInfo positions, with the vertical gap doubled.
                    // For example, a 600 by 200 gap becomes (600, 400), about 721 long, so zoom2
                    // is about 1.39 before clamping.
                    playerDistance = new Vector2(Math.Abs(GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X),
                        Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * 2);
                    float length = playerDistance.Length();
                    // When both players are at the same point the length is 0, and zoom2 keeps its
                    // previous value instead of dividing by zero.
                    if (length != 0)
                    {
                        zoom2 = 1000 / length;
                    }
                }

                if (zoom1 < zoom2)
                {
                    Camera.Instance.Zoom = zoom1;
                }
                else
                {
                    Camera.Instance.Zoom = zoom2;
                }

                if (Camera.Instance.Zoom < minZoom)
                {
                    Camera.Instance.Zoom = minZoom;
                }
                else if (Camera.Instance.Zoom > maxZoom)
                {
                    Camera.Instance.Zoom = maxZoom;
                }

                // The averaged Y is discarded here, and the camera height comes from the zoom
                // alone. For example, a zoom of 1 gives 980 * 1.18 - 100 = 1056.4.
                camPos.Y = 980 * (Camera.Instance.Zoom + 0.18f) - 100;

                // The camera's horizontal centre is kept between -2303 and 20176.
                if (camPos.X < -2303)
                {
                    camPos.X = -2303;
                }
                else if (camPos.X > 20176)
                {
                    camPos.X = 20176;
                }

                // Stored so that frames with no active helicopter keep the camera where it last
                // was.
                oldCamPos = camPos;

                Camera.Instance.Update(gameTime, camPos);
            }
            else
            {
                Camera.Instance.Update(gameTime, oldCamPos);
            }

            // Both comparisons are strict. When the camera is exactly at 17888 the sound is left
            // as it is.
            if (Camera.Instance.Position.X > 17888 && !fireSoundPlaying)
            {
                SoundManagerInGame.Instance.PlaySound(SoundInGame.fire);
                fireSoundPlaying = true;
            }
            else if (Camera.Instance.Position.X < 17888 && fireSoundPlaying)
            {
                fireSoundPlaying = false;
                SoundManagerInGame.Instance.StopSound(SoundInGame.fire);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            background.Draw(gameTime);
            base.Draw(gameTime);

            // For example, 125.7 seconds truncates to 125, which shows as 2:05. The format "0#"
            // pads the seconds to two digits.
            int minutes = (int)levelTimer / 60;
            int seconds = (int)levelTimer % 60;

            string timer = string.Format("{0}:{1:0#}", minutes, seconds);

            GameInfo.Instance.ScreenManager.SpriteBatch.Begin();
            GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.LoadingFont, timer,
                new Vector2(safeArea.Center.X - 60, safeArea.Top), Color.Black);
            GameInfo.Instance.ScreenManager.SpriteBatch.End();
        }

    }
}
