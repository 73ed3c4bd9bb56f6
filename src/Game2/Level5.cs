/*
 * Runs a helicopter rescue level with up to two player slots. The constructor places a civil
 * helicopter for each filled slot at a fixed start point and picks the crash-site sprite by
 * difficulty. LoadLevel turns sprite-list entries whose names start with "survivor" into Survivor
 * objects, each with its own objective. Each frame, Update moves the camera, unloads any
 * helicopter that has landed at the hospital into peopleSaved, and marks the level completed once
 * that count equals the number of survivors loaded and every playing helicopter has landed at
 * base. The camera follows the players' average X, with zoom taken from altitude and, with two
 * players, from their separation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;

namespace Game2
{
    class Level5 : Level
    {
        Level1BG background;
        List<Survivor> survivors;
        /// <summary>
        /// Number of survivor sprites found by LoadLevel. It numbers the "Victim N" objectives and
        /// is the peopleSaved total needed for victory. Reset leaves it as it is, because the
        /// survivors themselves are kept and only reset.
        /// </summary>
        int nbOfSurvivors = 0;
        Texture2D carAccident;
        public Level5(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(5, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;
            HelicoStartPositionList = new List<Vector2>();
            // SetHelicoPositions must run before AddPlayers, which reads HelicoStartPositionList
            // by player slot.
            SetHelicoPositions();
            AddPlayers();
            background = new Level1BG();
            // Easy difficulty uses caraccident1, and every other difficulty uses caraccident2.
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
            {
                carAccident = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/caraccident1");
            }
            else
            {
                carAccident = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/caraccident2");
            }
            // The smoke emitter started here is moved over the crash site again on every Update.
            ParticleManager.Instance.carAccidentSmokeEmitter.Start();
        }

        private void AddPlayers()
        {
            // The camera starts just above the first helicopter's start point (2626, 1040).
            Camera.Instance.Position = new Vector2(2626, 1035);
            // Only two slots are checked. A null slot leaves PlayerList[i] unset, so every later
            // loop tests the slot before touching PlayerList[i].
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    PlayerList[i] = new HueyCivil(playingPlayers[i].Value, i, HelicoStartPositionList[i], this, true);
                }
            }
        }

        private void SetHelicoPositions()
        {
            // Slot 0 and slot 1 start 358 units apart at the same height.
            HelicoStartPositionList.Add(new Vector2(2626, 1040));
            HelicoStartPositionList.Add(new Vector2(2984, 1040));
        }

        public override void LoadLevel()
        {
            // Base and Hospital are added before any victim, so they take the first two entries of
            // the objective lists.
            AddObjective();
            survivors = new List<Survivor>();
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                // A sprite whose name starts with "survivor" becomes a rescue target. The last
                // character of its name is passed to Survivor, and its sprite-list index i becomes
                // the objective id. Example: the third survivor found gets the objective "Victim
                // 3".
                if (spriteList.Sprites[i].sprite.StartsWith("survivor"))
                {
                    survivors.Add(new Survivor(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length-1], i, spriteList.Sprites[i].position));
                    nbOfSurvivors++;
                    AddObjective(spriteList.Sprites[i].position,"Victim "+nbOfSurvivors.ToString(),i);
                }
                else
                {
                    // Every other entry is built as a plain DrawableComponent from its stored
                    // attributes, and the level keeps no reference to it.
                    new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
                }
            }
        }

        /// <summary>
        /// Registers the two fixed destinations, both with id -1, while victim objectives use
        /// sprite indices of 0 or more. Each entry goes into both the working lists and the BCK
        /// lists.
        /// </summary>
        private void AddObjective()
        {
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(2800, 1200));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(700, 1200));
            GameInfo.Instance.ObjectivesName.Add("Hospital");
            GameInfo.Instance.ObjectivesId.Add(-1);
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(2800, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(700, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Hospital");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }

        /// <summary>
        /// Appends one objective to the three parallel working lists and copies it into the three
        /// BCK lists, so all six lists stay the same length and aligned by index.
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
        public override void Reset()
        {
            // The saved count returns to zero. Objective lists are not touched, and base.Reset
            // runs last, after players and survivors are back in their start state.
            peopleSaved = 0;
            Camera.Instance.Position = new Vector2(2626, 1035);
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
                }
            }
            for (int i = 0; i < survivors.Count; i++)
            {
                survivors[i].Reset();
            }
            base.Reset();
        }
        public override void Update(GameTime gameTime)
        {
            UpdateCameraPosition(gameTime);
            // VerifyVictory is the left operand, so it runs every frame and unloads helicopters at
            // the hospital even before the level is won. Completion needs every playing helicopter
            // at base and peopleSaved equal to nbOfSurvivors.
            if (VerifyVictory() && peopleSaved == nbOfSurvivors)
                GameInfo.Instance.levelCompleted = true;
            
            // Setting the emitter's position each frame keeps the smoke at (13150, 1440), 10 units
            // above the point where Draw centres the crash sprite.
            ParticleManager.Instance.carAccidentSmokeEmitter.Reset(new Vector2(13150, 1440), Vector2.One);
            base.Update(gameTime);
        }

        /// <summary>
        /// Returns true only if every playing helicopter has landedAtBase. An empty slot does not
        /// block victory.
        /// </summary>
        private bool VerifyVictory()
        {
            bool finished = true;
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    // maxPlaces - placesLeft is the number of people on board. Example: maxPlaces
                    // 4 and placesLeft 1 add 3 to peopleSaved. Mass then drops to the empty mass
                    // and all 4 places are free again, so the same passengers are not counted on
                    // the next frame.
                    if (PlayerList[i].landedAtHospital && GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft > 0)
                    {
                        GameInfo.Instance.playerInfo[i].mass = GameInfo.Instance.playerInfo[i].massEmpty;
                        peopleSaved += GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                        GameInfo.Instance.playerInfo[i].placesLeft = GameInfo.Instance.playerInfo[i].maxPlaces;
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    }
                    if (!PlayerList[i].landedAtBase)
                        finished = false;

                }
            }
            return finished;
        }
        /// <summary>
        /// Raises |value| to the power 0.65 and keeps the sign, which lifts values below 1 and
        /// flattens values above it. For example, 0.5 gives about 0.64 and 2 gives about 1.57.
        /// </summary>
        private float PowerCurveCam(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 0.65f) * Math.Sign(value);
        }

        private void UpdateCameraPosition(GameTime gameTime)
        {
            int divisor = 0;
            // Starts at 10000 so that any higher player (smaller Y) replaces it. The smallest Y
            // among active players is the topmost one.
            float topmostCam = 10000;
            Vector2 averageCamPos = Vector2.Zero;
            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null && playerList[i].Active)
                {
                    if (playerList[i].position.Y < topmostCam)
                    {
                        topmostCam = playerList[i].position.Y;
                    }
                    averageCamPos += playerList[i].position;
                    divisor++;
                }
            }
            // With no active player, the camera holds oldCamPos from the last frame that had one.
            if (divisor != 0)
            {
                averageCamPos /= divisor; // we get the average position between the players
                // Altitude zoom: a topmost Y of 1218 gives zoom1 = 1, and higher players (smaller
                // Y) give a smaller zoom, so more of the level is shown.
                zoom1 = PowerCurveCam((topmostCam) / 1218);
                if (nbOfPlayer == 2)
                {
                    // Separation uses positions from GameInfo playerInfo, with X weighted by 1.2
                    // and Y by 2. Example: players 1000 apart horizontally at equal height give a
                    // length of 1200 and a zoom2 of about 0.83. When nbOfPlayer is not 2, zoom2
                    // keeps the value it already had.
                    playerDistance = new Vector2(Math.Abs((GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X)*1.2f), Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y)*2);
                    float distanceBetweenPlayers = playerDistance.Length();
                    // A zero distance would divide by zero, so zoom2 stays unchanged when both
                    // players are at the same point.
                    if (distanceBetweenPlayers != 0)
                        zoom2 = 1000f / distanceBetweenPlayers;
                }
                // The smaller zoom is used so the view is wide enough for both rules, and the
                // result is then clamped to the range minZoom to maxZoom.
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
                // Vertical position comes from zoom alone, not from the players: zoom 1 puts it at
                // 1050 × 1.223 ≈ 1284.
                averageCamPos.Y = 1050 * (Camera.Instance.Zoom + 0.223f); 
                // Horizontal position is clamped to the range -2000 to 12911.
                if (averageCamPos.X < -2000)
                {
                    averageCamPos.X = -2000;
                }
                else if (averageCamPos.X > 12911)
                {
                    averageCamPos.X = 12911;
                }
                oldCamPos = averageCamPos;
                Camera.Instance.Update(gameTime, averageCamPos);
            }
            else
            {
                Camera.Instance.Update(gameTime, oldCamPos);
            }
           
        }

        public override void Draw(GameTime gameTime)
        {
            background.Draw(gameTime);
            base.Draw(gameTime);
            Matrix transfo = Camera.Instance.CreateTransfoMatrix(1f, 1f);
            // The crash sprite is drawn in its own batch after the background and base drawing. It
            // uses the camera matrix so it scrolls and zooms with the world, and it is centred at
            // (13150, 1450).
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, transfo);
            GameInfo.Instance.ScreenManager.SpriteBatch.Draw(carAccident, new Vector2(13150, 1450), null, Color.White, 0, new Vector2(carAccident.Width / 2, carAccident.Height / 2), 1, SpriteEffects.None, 0);
            GameInfo.Instance.ScreenManager.SpriteBatch.End();
        }
    }
}
