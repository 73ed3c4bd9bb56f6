/*
 * Runs a level in which one or two Skycrane players must deliver every material and then land at
 * base. The constructor places the players, and LoadLevel adds the base and construction-site
 * objectives. LoadLevel then turns each sprite whose name starts with "material" into a Material
 * with an objective of its own. Each Update moves the camera first, then flags the level complete
 * when all conditions hold, then hands over to the base Level. The camera follows the players'
 * average X, while its zoom comes from their height and spread.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;


#endregion

namespace Game2
{
    class Level7 : Level
    {
        Level1BG background;
        private List<Material> materials;
        private int nbOfmaterials;

        /// <summary>
        /// Inside this constructor, SetHelicoPositions must run before AddPlayers, because
        /// AddPlayers reads HelicoStartPositionList by player slot.
        /// </summary>
        public Level7(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(7, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;

            // Add player start position of the level
            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();

            //preload the background actors
            background = new Level1BG();

            // Starts the shared car accident smoke emitter from ParticleManager while the level is
            // being built.
            ParticleManager.Instance.carAccidentSmokeEmitter.Start();
        }

        /// <summary>
        /// Add players for the levels
        /// </summary>
        private void AddPlayers()
        {
            // The camera starts 10 units below the first start position (2626, 1025).
            Camera.Instance.Position = new Vector2(2626, 1035);

            // Only the first two slots are checked; a null slot gets no Skycrane and leaves
            // PlayerList[i] unchanged.
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                    PlayerList[i] = new Skycrane(playingPlayers[i].Value, i, HelicoStartPositionList[i], this);
            }
        }

        /// <summary>
        /// Add the start positions of the players in the Level 7
        /// </summary>
        private void SetHelicoPositions()
        {
            // Entries 0 and 1 match player slots; the two starts share a height and sit 358 units
            // apart.
            HelicoStartPositionList.Add(new Vector2(2626, 1025));
            HelicoStartPositionList.Add(new Vector2(2984, 1025));

        }

        public override void LoadLevel()
        {
            // The fixed Base and Construction Site objectives are added first, so material
            // objectives follow them in every list.
            AddObjective();
            materials = new List<Material>();
            // liste spritelist
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                // add materials
                if (spriteList.Sprites[i].sprite.StartsWith("material"))
                {
                    // The last character of the sprite name is passed to Material, e.g. a sprite
                    // named "material3" passes '3'; the sprite index i serves as the id.
                    materials.Add(new Material(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length-1], i, spriteList.Sprites[i].position));
                    // Counts up from 1 to give objective names such as "Material 1" and "Material
                    // 2".
                    nbOfmaterials++;
                    AddObjective(spriteList.Sprites[i].position, "Material " + nbOfmaterials.ToString(), i);
                }
                // add building
                else
                {
                    // Every other entry becomes a DrawableComponent built from the sprite's type,
                    // name, position, rotation, scale, intensity, alpha and visibility.
                    DrawableComponent building = new DrawableComponent(spriteList.Sprites[i].type,
                                                                spriteList.Sprites[i].sprite,
                                                                spriteList.Sprites[i].position,
                                                                spriteList.Sprites[i].rotation,
                                                                spriteList.Sprites[i].scale,
                                                                spriteList.Sprites[i].intensity,
                                                                spriteList.Sprites[i].alpha,
                                                                spriteList.Sprites[i].visible);
                }
            }
        }

        private void AddObjective()
        {
            // Each objective goes into the live lists and the BCK lists; id -1 sets these apart
            // from material objectives, which use their sprite index.
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(2800, 1200));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(9460, 1350));
            GameInfo.Instance.ObjectivesName.Add("Construction Site");
            GameInfo.Instance.ObjectivesId.Add(-1);
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(2800, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(9460, 1350));
            GameInfo.Instance.ObjectivesNameBCK.Add("Construction Site");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }

        private void AddObjective(Vector2 position, string name, int id)
        {
            // All six lists get one entry each, so the same index refers to one objective in every
            // list.
            GameInfo.Instance.ObjectivesPositions.Add(position);
            GameInfo.Instance.ObjectivesName.Add(name);
            GameInfo.Instance.ObjectivesId.Add(id);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(position);
            GameInfo.Instance.ObjectivesNameBCK.Add(name);
            GameInfo.Instance.ObjectivesIdBCK.Add(id);
        }

        /// <summary>
        /// Funtion that reset the level
        /// </summary>
        public override void Reset()
        {
            // peopleSaved and the camera are reset before base.Reset runs.
            peopleSaved = 0;
            Camera.Instance.Position = new Vector2(2626, 1035);

            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
            }

            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].Reset();
            }

            base.Reset();
        }

        /// <summary>
        /// Update the game
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // The camera moves before the victory check and before base.Update runs.
            UpdateCameraPosition(gameTime);
            if (VerifyVictory())
            {
                // This method sets levelCompleted to true and never back to false.
                GameInfo.Instance.levelCompleted = true;
            }
            

            base.Update(gameTime);
        }

        private bool VerifyVictory()
        {
            // Any undelivered material fails the check at once; with no materials, this loop
            // passes.
            for (int i = 0; i < materials.Count; i++)
            {
                if (!materials[i].delivered)
                {
                    return false;
                }
            }

            for (int i = 0; i < 2; i++)
            {
                // Empty slots are skipped, so in a one-player game only that player needs to land
                // at base.
                if (playingPlayers[i] != null)
                {
                    if (!PlayerList[i].landedAtBase)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #region CAMERA POS

        /// <summary>
        /// A power that doesn't lose its sign when it reduces a value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private float PowerCurveCam(float value)
        {
            // The magnitude is raised to 0.65 and the sign restored, e.g. 0.5 becomes about 0.637
            // and -0.5 about -0.637.
            return (float)Math.Pow(Math.Abs(value), 0.65f) * Math.Sign(value);
        }

        /// <summary>
        /// Change the camera position when player are flying
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateCameraPosition(GameTime gameTime)
        {
            int nbAlives = 0;
            // Starts at 10000, so the first active player with a smaller Y replaces it.
            float playerMinY = 10000;
            Vector2 camPos = Vector2.Zero;

            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null && playerList[i].Active)
                {
                    // get the Max PosY for zoom
                    // get the averagePos for camPos
                    if (playerList[i].position.Y < playerMinY)
                    {
                        playerMinY = playerList[i].position.Y;
                    }

                    // Positions are summed here and divided below by the number of active players
                    // to give their average.
                    camPos += playerList[i].position;

                    nbAlives++;
                }
            }

            if (nbAlives != 0)
            {
                camPos /= nbAlives;
                // The smallest Y among active players, divided by 1218, sets zoom1; e.g. 609 gives
                // 0.5 and a zoom of about 0.637.
                zoom1 = PowerCurveCam(playerMinY / 1218);

                // if 2 player
                if (nbOfPlayer == 2)
                {
                    // The gap is read from GameInfo.playerInfo rather than playerList, with X
                    // weighted 1.2 and Y weighted 2; a 500-unit horizontal gap gives (600, 0),
                    // length 600, and zoom2 of about 1.667.
                    playerDistance = new Vector2(Math.Abs((GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X) * 1.2f),
                        Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * 2);

                    float dist = playerDistance.Length();

                    // When the two players share a position, zoom2 keeps its previous value
                    // instead of dividing by zero; in one-player games it is never updated here.
                    if (dist != 0)
                        zoom2 = 1000 / dist;
                }

                // The smaller of the two zooms wins, and minZoom and maxZoom then bound it.
                if (zoom1 < zoom2)
                    Camera.Instance.Zoom = zoom1;
                else
                    Camera.Instance.Zoom = zoom2;

                if (Camera.Instance.Zoom < minZoom)
                    Camera.Instance.Zoom = minZoom;
                else if (Camera.Instance.Zoom > maxZoom)
                    Camera.Instance.Zoom = maxZoom;

                // The camera Y ignores the players' average and follows zoom alone, e.g. a zoom of
                // 0.637 gives 1050 * 0.86, about 903.
                camPos.Y = 1050 * (Camera.Instance.Zoom + 0.223f);

                // Clamp the map
                if (camPos.X < -2000)
                    camPos.X = -2000;
                else if (camPos.X > 12911)
                    camPos.X = 12911;

                // Save for when they are all dead
                oldCamPos = camPos;
                // oldCamPos is stored before use, so that when no player is active the camera
                // keeps its last target.
                Camera.Instance.Update(gameTime, camPos);
            }
            else
                Camera.Instance.Update(gameTime, oldCamPos);
        }

        #endregion

        public override void Draw(GameTime gameTime)
        {
            // The background is drawn before base.Draw, so the level's own content appears over
            // it.
            background.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
