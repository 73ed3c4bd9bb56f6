/*
 * Sets up and runs level 11 with up to two Skycranes. The constructor fills the start positions
 * and creates a Skycrane for each occupied player slot. LoadLevel turns sprites whose name starts
 * with "material" into Material pickups with numbered objectives, and builds every other sprite as
 * scenery. Update drives the background, a camera that follows and zooms on the active
 * helicopters, and the victory check. Objectives go into parallel GameInfo lists plus BCK copies
 * that must stay aligned by index.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

namespace Game2
{
    class Level11 : Level
    {
        private Level2BG background;
        private List<Material> materials;
        private int nbOfmaterials;

        #region Constructors and Initialization

        public Level11(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(11, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;

            HelicoStartPositionList = new List<Vector2>();

            // Positions must exist before AddPlayers, which reads HelicoStartPositionList[i] for
            // each occupied slot.
            SetHelicoPositions();
            AddPlayers();

            background = new Level2BG();
        }

        private void AddPlayers()
        {
            // The camera starts between the two start positions, the same spot Reset restores.
            Camera.Instance.Position = new Vector2(6000, 1030);

            // Only slots 0 and 1 are examined. An empty slot leaves PlayerList[i] unset, and Reset
            // and VerifyVictory skip it with the same HasValue test.
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue == true)
                    PlayerList[i] = new Skycrane(playingPlayers[i].Value, i, HelicoStartPositionList[i], this);
            }
        }

        private void SetHelicoPositions()
        {
            HelicoStartPositionList.Add(new Vector2(5252, 1030));
            HelicoStartPositionList.Add(new Vector2(6352, 1065));
        }

        #endregion

        #region LoadContent

        public override void LoadLevel()
        {
            // The two fixed objectives are added first, so Base and OilRig take indices 0 and 1
            // and the materials follow in sprite order.
            AddObjective();

            materials = new List<Material>();
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                if (spriteList.Sprites[i].sprite.StartsWith("material"))
                {
                    // The Material receives the last character of the sprite name, the sprite
                    // index and the position. Its objective reuses that index as id, and the names
                    // run "Material 1", "Material 2" and so on.
                    materials.Add(new Material(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position));
                    nbOfmaterials++;
                    AddObjective(spriteList.Sprites[i].position, "Material " + nbOfmaterials.ToString(), i);
                }
                else
                    new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite,
                                          spriteList.Sprites[i].position, spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale,
                                          spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
            }
        }

        /// <summary>
        /// Each entry goes into both the live lists and the BCK lists, so position, name and id
        /// share one index across all six. These fixed objectives use -1 as id.
        /// </summary>
        private void AddObjective()
        {
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(5900, 1200));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(19690, 1100));
            GameInfo.Instance.ObjectivesName.Add("OilRig");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(5900, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(19690, 1100));
            GameInfo.Instance.ObjectivesNameBCK.Add("OilRig");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }

        /// <summary>
        /// This overload keeps the same six-list alignment for an objective with its own id.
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

        #endregion

        #region Reset

        override public void Reset()
        {
            Camera.Instance.Position = new Vector2(6000, 1030);

            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue == true)
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
            }

            // materials is created in LoadLevel, so Reset expects LoadLevel to have run.
            for (int i = 0; i < materials.Count; i++)
                materials[i].Reset();
            
            base.Reset();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            background.Update(gameTime);
            UpdateCameraPosition(gameTime);

            // This method only sets levelCompleted to true; it does not clear it.
            if (VerifyVictory())
            {
                GameInfo.Instance.levelCompleted = true;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Returns false at the first undelivered material or the first occupied slot whose
        /// helicopter has not landed at base. With no materials, only the landing check matters.
        /// </summary>
        private bool VerifyVictory()
        {
            for (int i = 0; i < materials.Count; i++)
            {
                if (materials[i].delivered == false)
                    return false;
            }

            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue == true && PlayerList[i].landedAtBase == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compresses the magnitude with exponent 0.45 and keeps the sign: 0.5 becomes about 0.73,
        /// and 1 stays 1.
        /// </summary>
        private float PowerCurveCam(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 0.45f) * Math.Sign(value);
        }

        /// <summary>
        /// X is the average of the active helicopters. The zoom comes from height and separation
        /// and is clamped. Y is then derived from the zoom alone.
        /// </summary>
        private void UpdateCameraPosition(GameTime gameTime)
        {
            int nbAlive = 0;
            // 10000 is a start value the first active helicopter replaces, so yMin ends as the
            // highest helicopter, the one with the smallest Y.
            float yMin = 10000;
            Vector2 camPos = Vector2.Zero;

            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null && playerList[i].Active == true)
                {
                    if (playerList[i].position.Y < yMin)
                        yMin = playerList[i].position.Y;

                    camPos += playerList[i].position;
                    nbAlive++;
                }
            }

            if (nbAlive != 0)
            {
                camPos /= nbAlive;

                // This is the height-based zoom: Y 1218 gives 1, and Y 609 gives about 0.73.
                zoom1 = PowerCurveCam(yMin / 1218);
                if (nbOfPlayer == 2)
                {
                    // Vertical separation counts double. With dx 600 and dy 400 the vector is
                    // (600, 800), its length is 1000, and zoom2 is 1. With one player, or zero
                    // distance, zoom2 keeps its previous value.
                    playerDistance = new Vector2(Math.Abs(GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X), Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * 2);
                    float dist = playerDistance.Length();
                    if (dist != 0)
                        zoom2 = 1000 / dist;
                }

                // The tighter of the two zooms is used, then clamped to [minZoom, maxZoom].
                if (zoom1 < zoom2)
                    Camera.Instance.Zoom = zoom1;
                else
                    Camera.Instance.Zoom = zoom2;

                if (Camera.Instance.Zoom < minZoom)
                    Camera.Instance.Zoom = minZoom;
                else if (Camera.Instance.Zoom > maxZoom)
                    Camera.Instance.Zoom = maxZoom;

                // The averaged Y is replaced, so camera height depends only on zoom: zoom 1 gives
                // 980 * 1.18 - 100 = 1056.4.
                camPos.Y = 980 * (Camera.Instance.Zoom + 0.18f) - 100;

                // X is clamped to [-2303, 20176].
                if (camPos.X < -2303)
                    camPos.X = -2303;
                else if (camPos.X > 26080 - 5904)
                    camPos.X = 26080 - 5904;

                // This position is remembered so the camera holds still while no helicopter is
                // active.
                oldCamPos = camPos;

                Camera.Instance.Update(gameTime, camPos);
            }
            else
                Camera.Instance.Update(gameTime, oldCamPos);
        }

        public override void Draw(GameTime gameTime)
        {
            // The background is drawn first so the level content draws over it.
            background.Draw(gameTime);
            base.Draw(gameTime);
        }

        #endregion
    }
}
