/*
 * Runs a combat level with Apache helicopters: LoadLevel counts every AntiAir, Tank and Gunner
 * sprite as a numbered enemy objective. Update moves the camera and then checks for completion,
 * and Reset clears the kill count and restores players and components named for trees, gunners,
 * anti-air units and tanks. Completion needs GameInfo's kill count to reach the enemy count and
 * every playing helicopter landed at base, with the level not failed. The kill counter lives in
 * GameInfo and is zeroed in both the constructor and Reset. The camera's height curve raises the
 * height ratio to the power 1.8.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace Game2
{
    class Level16 : Level
    {
        Level3BG background;

        /// <summary>
        /// The number of enemy sprites found by LoadLevel, which also numbers their objective
        /// names.
        /// </summary>
        int nbEnemy = 0;

        public Level16(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(16, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;
            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();

            background = new Level3BG();

            // Zeroed here so the shared kill count starts from zero for this level.
            GameInfo.Instance.enemyKilled = 0;
        }




        /// <summary>
        /// Creates an Apache for each occupied slot among the first two, at the start position with
        /// the same index.
        /// </summary>
        void AddPlayers()
        {
            Camera.Instance.Position = new Vector2(-400, 1035);
            for (int i = 0; i < 2; ++i)
            {
                if (playingPlayers[i] != null)
                    this.PlayerList[i] = new Apache((PlayerIndex)playingPlayers[i], i, HelicoStartPositionList[i], this);
            }
        }

        /// <summary>
        /// Entries 0 and 1 belong to player slots 0 and 1, and Reset reuses them.
        /// </summary>
        void SetHelicoPositions()
        {
            HelicoStartPositionList.Add(new Vector2(-659, 1040));
            HelicoStartPositionList.Add(new Vector2(-247, 1045));
        }
    

        /// <summary>
        /// Each enemy branch increments nbEnemy before naming its objective, so names run Enemy 1,
        /// Enemy 2 and so on in sprite order across all enemy kinds. Trees, bushes and unmatched
        /// names are not counted.
        /// </summary>
        public override void LoadLevel()
        {
            AddObjective();
            for (int i = 0; i < this.spriteList.Sprites.Length; i++)
            {
                // "evehicle1", "evehicle2" and "evehicle3" match only exactly; the last two become
                // tanks of kind 2 and 3.
                if (spriteList.Sprites[i].sprite == "evehicle1")
                {
                    nbEnemy++;
                    new AntiAir(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position);
                    AddObjective(spriteList.Sprites[i].position, "Enemy " + nbEnemy.ToString(), i);
                }
                else if (spriteList.Sprites[i].sprite == "evehicle2")
                {
                    nbEnemy++;
                    new Tank(2, i, spriteList.Sprites[i].position);
                    AddObjective(spriteList.Sprites[i].position, "Enemy " + nbEnemy.ToString(), i);
                }
                else if (spriteList.Sprites[i].sprite == "evehicle3")
                {
                    nbEnemy++;
                    new Tank(3, i, spriteList.Sprites[i].position);
                    AddObjective(spriteList.Sprites[i].position, "Enemy " + nbEnemy.ToString(), i);
                }
                else if (spriteList.Sprites[i].sprite.StartsWith("tree") || spriteList.Sprites[i].sprite.StartsWith("bush"))
                {
                    new Tree(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation,
                                    spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
                }
                else if (spriteList.Sprites[i].sprite.StartsWith("gunner"))
                {
                    // Any name starting with "gunner" that reaches this branch counts as an enemy
                    // too.
                    nbEnemy++;
                    new Gunner(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position);
                    AddObjective(spriteList.Sprites[i].position, "Enemy " + nbEnemy.ToString(), i);
                }
                else
                    new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation,
                                                spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
            }
        }

        /// <summary>
        /// Registers the base at (-400, 1100) with id -1 in both the live and BCK lists.
        /// </summary>
        void AddObjective()
        {
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(-400, 1100));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(-400, 1100));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }
        /// <summary>
        /// Appends one entry to each of the six lists so they keep equal lengths and shared
        /// indexes.
        /// </summary>
        void AddObjective(Vector2 position, string name, int id)
        {
            GameInfo.Instance.ObjectivesPositions.Add(position);
            GameInfo.Instance.ObjectivesName.Add(name);
            GameInfo.Instance.ObjectivesId.Add(id);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(position);
            GameInfo.Instance.ObjectivesNameBCK.Add(name);
            GameInfo.Instance.ObjectivesIdBCK.Add(id);
        }

        /// <summary>
        /// Zeroes kills, returns helicopters to their start positions, and resets each component
        /// whose geometry name starts with tree, gunner, antiair or tank. Components lacking
        /// geometry or a name are skipped, and base.Reset runs last.
        /// </summary>
        public override void Reset()
        {
            GameInfo.Instance.enemyKilled = 0;
            Camera.Instance.Position = new Vector2(-400, 1035);
            for (int i = 0; i < 2; ++i)
                if (playingPlayers[i] != null)
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
            for (int i = 0; i < GameInfo.Instance.DrawableComponentList.Count; i++)
            {
                if (GameInfo.Instance.DrawableComponentList[i].geom != null && GameInfo.Instance.DrawableComponentList[i].geom.name != null)
                {
                    if (GameInfo.Instance.DrawableComponentList[i].geom.name.StartsWith("tree"))
                        GameInfo.Instance.DrawableComponentList[i].Reset();
                    else if (GameInfo.Instance.DrawableComponentList[i].geom.name.StartsWith("gunner"))
                        GameInfo.Instance.DrawableComponentList[i].Reset();
                    else if (GameInfo.Instance.DrawableComponentList[i].geom.name.StartsWith("antiair"))
                        GameInfo.Instance.DrawableComponentList[i].Reset();
                    else if (GameInfo.Instance.DrawableComponentList[i].geom.name.StartsWith("tank"))
                        GameInfo.Instance.DrawableComponentList[i].Reset();
                }
            }
            base.Reset();
        }

        /// <summary>
        /// The camera moves first, then the completion check runs, then base.Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            UpdateCameraPosition(gameTime);
            if (VerifyVictory() && !GameInfo.Instance.levelFailed)
                GameInfo.Instance.levelCompleted = true;
            base.Update(gameTime);
        }

        /// <summary>
        /// True only when kills have reached nbEnemy and every playing slot is landed at base.
        /// Example: 5 enemies with 4 killed gives false even when all are landed. It only reads
        /// state.
        /// </summary>
        bool VerifyVictory()
        {
            bool win = true;

            if (GameInfo.Instance.enemyKilled < nbEnemy)
                win = false;


            for (int i = 0; i < 2; ++i)
            {
                if (playingPlayers[i] != null)
                    if (!PlayerList[i].landedAtBase)
                        win = false;
            }
            return win;
        }

        /// <summary>
        /// Raises |value| to the power 1.8 with the sign kept; for inputs between 0 and 1 this
        /// lowers the value, e.g. 0.85 gives about 0.75.
        /// </summary>
        float PowerCurveCam(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 1.8f) * Math.Sign(value);
        }
        /// <summary>
        /// Frames the active helicopters: X is their mean, the zoom is the smaller of the height
        /// and separation zooms clamped to [minZoom, maxZoom], and Y follows from the zoom.
        /// </summary>
        void UpdateCameraPosition(GameTime gameTime)
        {
            int nbPlayer = 0;
            float max = 10000;
            Vector2 camPos = Vector2.Zero;
            for (int i = 0; i < 2; ++i)
                if (playerList[i] != null && playerList[i].Active)
                {
                    // Keeps the smallest Y among active players, starting from 10000.
                    if (playerList[i].position.Y < max)
                        max = playerList[i].position.Y;
                    camPos += playerList[i].position;
                    nbPlayer++;
                }

            if (nbPlayer != 0)
            {
                camPos /= nbPlayer;
                // Example: a smallest Y of 1035 gives 0.85 and a zoom of about 0.75.
                zoom1 = PowerCurveCam(max / 1218f);

                if (this.nbOfPlayer == 2)
                {
                    // Vertical separation counts double; with one player or zero distance, zoom2
                    // keeps its earlier value.
                    playerDistance = new Vector2(Math.Abs(GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X),
                                                 Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * 2);
                    float maxDist = playerDistance.Length();
                    if (maxDist != 0)
                    {
                        this.zoom2 = 1000f / maxDist;
                    }
                }
                if (zoom1 < zoom2)
                {
                    Camera.Instance.Zoom = this.zoom1;
                }
                else
                {
                    Camera.Instance.Zoom = this.zoom2;
                }

                // Clamping applies after the smaller zoom is chosen, so the limits always win.
                if (Camera.Instance.Zoom < minZoom)
                    Camera.Instance.Zoom = minZoom;
                else if (Camera.Instance.Zoom > maxZoom)
                    Camera.Instance.Zoom = maxZoom;

                // Y comes from the zoom; e.g. zoom 0.75 gives 950 × 0.973 ≈ 924.
                camPos.Y = 950 * (Camera.Instance.Zoom + 0.223f);

                // The horizontal range here is [-2014, 16010].
                if (camPos.X < -2014)
                    camPos.X = -2014;
                else if (camPos.X > 16010)
                    camPos.X = 16010;
                // Saved so that frames with no active helicopter keep the last framed position.
                oldCamPos = camPos;

                Camera.Instance.Update(gameTime, camPos);
            }
            else
                Camera.Instance.Update(gameTime, oldCamPos);
        }

        /// <summary>
        /// The background is drawn first so the level content appears over it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            background.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
} 
