/*
 * Runs a delivery level with Skycrane helicopters: LoadLevel registers the base and a delivery
 * site as objectives and makes every cannon sprite a numbered objective. Update moves the camera
 * and then checks for completion, and Reset restores players, cannons and trees. Completion needs
 * every cannon marked delivered and every playing helicopter landed at base, with the level not
 * failed. The constructor fills the two start positions before AddPlayers reads them by slot. The
 * camera follows the mean X of the active helicopters, with a clamped zoom.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Game2
{
    class Level15 : Level
    {
        Level3BG background;
        List<Cannon> materials;
        /// <summary>
        /// Counts the cannon sprites found by LoadLevel and numbers their objective names.
        /// </summary>
        int nbOfmaterials;

        public Level15(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(15, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;
            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();

            background = new Level3BG();
        }




        /// <summary>
        /// Creates a Skycrane for each occupied slot among the first two, at the start position
        /// with the same index; null slots are skipped.
        /// </summary>
        void AddPlayers()
        {
            Camera.Instance.Position = new Vector2(-400, 1035);
            for (int i = 0; i < 2; ++i)
            {
                if (playingPlayers[i] != null)
                    this.PlayerList[i] = new Skycrane((PlayerIndex)playingPlayers[i], i, HelicoStartPositionList[i], this);
            }
        }

        /// <summary>
        /// Entries 0 and 1 belong to player slots 0 and 1, and Reset reuses them.
        /// </summary>
        void SetHelicoPositions()
        {
            HelicoStartPositionList.Add(new Vector2(-659, 1028));
            HelicoStartPositionList.Add(new Vector2(-247, 1033));
        }

   
        /// <summary>
        /// The base and delivery site go in first, so cannon objectives follow them in sprite order
        /// with their sprite index as id. materials keeps the Cannon objects that VerifyVictory and
        /// Reset walk.
        /// </summary>
        public override void LoadLevel()
        {
            AddObjective();
           
            materials = new List<Cannon>();
            for (int i = 0; i < this.spriteList.Sprites.Length; i++)
            {
                // The "acannon" prefix is tested first, so such names never reach the later
                // branches.
                if (spriteList.Sprites[i].sprite.StartsWith("acannon"))
                {
                    materials.Add(new Cannon(spriteList.Sprites[i].position, i));
                    nbOfmaterials++;
                    AddObjective(spriteList.Sprites[i].position, "Cannon " + nbOfmaterials.ToString(), i);
                }
                else if (spriteList.Sprites[i].sprite == "evehicle1")
                {
                    new AntiAir(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position);
                }
                else if (spriteList.Sprites[i].sprite.StartsWith("tree") || spriteList.Sprites[i].sprite.StartsWith("bush"))
                {
                    new Tree(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation,
                                    spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
                }
                else if (spriteList.Sprites[i].sprite.StartsWith("gunner"))
                {
                    new Gunner(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position);
                }
                else
                    new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation,
                                                spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
            }
        }

        /// <summary>
        /// Both fixed objectives use id -1, which no sprite index can take, and the delivery site
        /// sits at (10366, 1100). The live and BCK lists receive the same entries in the same
        /// order.
        /// </summary>
        void AddObjective()
        {
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(-400, 1100));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(10366, 1100));
            GameInfo.Instance.ObjectivesName.Add("Delivery Site");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(-400, 1100));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(10366, 1100));
            GameInfo.Instance.ObjectivesNameBCK.Add("Delivery Site");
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
        /// The camera moves first, then the completion check runs, then base.Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            UpdateCameraPosition(gameTime);
            if (VerifyVictory() && !GameInfo.Instance.levelFailed)
            {
                GameInfo.Instance.levelCompleted = true;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Returns helicopters to their slot start positions and resets every cannon and every
        /// component whose geometry name starts with "tree". base.Reset runs last.
        /// </summary>
        public override void Reset()
        {
            Camera.Instance.Position = new Vector2(-400, 1035);
            for (int i = 0; i < 2; ++i)
                if (playingPlayers[i] != null)
                    PlayerList[i].Reset(HelicoStartPositionList[i]);


            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].Reset();
            }
            for (int i = 0; i < GameInfo.Instance.DrawableComponentList.Count; i++)
            {
                // Components without geometry or a geometry name are skipped before the prefix
                // test.
                if (GameInfo.Instance.DrawableComponentList[i].geom != null && GameInfo.Instance.DrawableComponentList[i].geom.name != null && GameInfo.Instance.DrawableComponentList[i].geom.name.StartsWith("tree"))

                    GameInfo.Instance.DrawableComponentList[i].Reset();
            }


            base.Reset();

        }

        /// <summary>
        /// Returns false at the first undelivered cannon or the first playing slot not landed at
        /// base, and true otherwise, which includes the case of no cannons. It only reads state.
        /// </summary>
        bool VerifyVictory()
        {
            bool win = true;

            for (int i = 0; i < materials.Count; ++i)
            {
                if (materials[i].delivered == false)
                    return (false);
            }

            for (int i = 0; i < 2; ++i)
            {
                if (playingPlayers[i] != null)
                    if (!PlayerList[i].landedAtBase)
                        return false;
            }
            return win;
        }

        /// <summary>
        /// Raises |value| to the power 0.65 with the sign kept; e.g. 0.85 gives about 0.90.
        /// </summary>
        float PowerCurveCam(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 0.65f) * Math.Sign(value);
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
                // Example: a smallest Y of 1035 gives about 0.85, and the curve lifts it to about
                // 0.90.
                zoom1 = PowerCurveCam(max / 1218f);

                if (this.nbOfPlayer == 2)
                {
                    // Vertical separation counts double; e.g. 300 apart in X and 400 in Y gives
                    // (300, 800), length about 854, so zoom2 ≈ 1.17. Otherwise zoom2 keeps its
                    // earlier value.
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

                if (Camera.Instance.Zoom < minZoom)
                    Camera.Instance.Zoom = minZoom;
                else if (Camera.Instance.Zoom > maxZoom)
                    Camera.Instance.Zoom = maxZoom;

                // Y comes from the zoom; e.g. zoom 1.0 gives 950 × 1.223 ≈ 1162.
                camPos.Y = 950 * (Camera.Instance.Zoom + 0.223f);

                // Keeps the camera centre within [-2021, 15988] horizontally.
                if (camPos.X < -2021)
                    camPos.X = -2021;
                else if (camPos.X > 15988)
                    camPos.X = 15988;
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
