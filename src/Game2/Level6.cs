/*
 * Defines level 6, in which materials must be delivered and helicopters returned to base, with a
 * sky backdrop and a camera shared by two players. The constructor fills the helicopter start
 * points before AddPlayers reads them. LoadLevel registers the base and construction-site
 * objectives, then turns each sprite named "material..." into a Material with its own objective
 * and builds drawable components for the rest. Each Update moves and zooms the camera from the
 * active players, then checks for victory. Reset restores the camera, players and materials.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Game2
{
    /// <summary>
    /// Draws a row of five sky panels 2749 units apart at height 100, each centred on its position,
    /// the last reusing the first texture, under a camera matrix built from factors 0.6 and 1.
    /// </summary>
    class Level1BG
    {
        /// <summary>
        /// TransfoMatrix
        /// </summary>
        private Matrix transfoMatrix;

        /// <summary>
        /// textures list
        /// </summary>
        private Texture2D[] textures;
        /// <summary>
        /// position list
        /// </summary>
        private Vector2[] positions;

        /// <summary>
        /// Constructor
        /// </summary>
        public Level1BG()
        {
            this.textures = new Texture2D[5];
            this.textures[0] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky1");
            this.textures[1] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky2");
            this.textures[2] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky3");
            this.textures[3] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/sky4");
            this.textures[4] = this.textures[0];

            this.positions = new Vector2[5];
            this.positions[0] = new Vector2(-2749, 100);
            this.positions[1] = new Vector2(0, 100);
            this.positions[2] = new Vector2(2749, 100);
            this.positions[3] = new Vector2(2749 * 2, 100);
            this.positions[4] = new Vector2(2749 * 3, 100);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            this.transfoMatrix = Camera.Instance.CreateTransfoMatrix(0.6f, 1);
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, this.transfoMatrix);
            for(int i = 0 ; i < this.textures.Length ; ++i)
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(this.textures[i], this.positions[i], null, Color.White, 0.0f, new Vector2(this.textures[i].Width / 2, this.textures[i].Height / 2), 1.0f, SpriteEffects.None, 0.0f);

            GameInfo.Instance.ScreenManager.SpriteBatch.End();
        }
    }

    class Level6 : Level
    {
        private Level1BG background;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nbOfPlayer"></param>
        /// <param name="playingPlayers"></param>
        /// <param name="controllingPlayer"></param>
        public Level6(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(6, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;

            // Start positions must exist before AddPlayers, which reads them by player slot.
            this.HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();

            AddPlayers();

            this.background = new Level1BG();
        }

        /// <summary>
        /// Add the players
        /// </summary>
        private void AddPlayers()
        {
            Camera.Instance.Position = new Vector2(2626, 1035);

            // Only slots 0 and 1 are checked, so playingPlayers needs at least two entries; an
            // empty slot gets no Skycrane.
            for (int i = 0; i < 2; ++i)
            {
                if (this.playingPlayers[i] != null)
                {
                    this.PlayerList[i] = new Skycrane(this.playingPlayers[i].Value, i, HelicoStartPositionList[i], this);
                }
            }
        }

        /// <summary>
        /// Set the players' positions
        /// </summary>
        private void SetHelicoPositions()
        {
            // Both helicopters start at height 1025, 358 units apart horizontally.
            this.HelicoStartPositionList.Add(new Vector2(2626, 1086 - 61));
            this.HelicoStartPositionList.Add(new Vector2(2984, 1086 - 61));
        }

        List<Material> materials;
        int nbOfmaterials;

        /// <summary>
        /// Load the level
        /// </summary>
        public override void LoadLevel()
        {
            // The two fixed objectives are added first, so they come before every material
            // objective in the lists.
            AddObjective();

            this.materials = new List<Material>();
            for (int i = 0; i < this.spriteList.Sprites.Length; ++i)
            {
                if (this.spriteList.Sprites[i].sprite.StartsWith("material"))
                {                    
                    // The material takes the last character of the sprite name and its index i in
                    // the sprite list, which is also the objective's id. Objectives are numbered
                    // Material 1, Material 2 and so on in sprite order.
                    materials.Add(new Material(this.spriteList.Sprites[i].sprite[this.spriteList.Sprites[i].sprite.Length - 1], i, this.spriteList.Sprites[i].position));
                    nbOfmaterials++;
                    AddObjective(this.spriteList.Sprites[i].position, "Material " + nbOfmaterials.ToString(), i);
                }
                else
                {
                    // Other sprites become DrawableComponent objects built from the sprite data;
                    // no reference to them is kept here.
                    new DrawableComponent(this.spriteList.Sprites[i].type, this.spriteList.Sprites[i].sprite, this.spriteList.Sprites[i].position, this.spriteList.Sprites[i].rotation, this.spriteList.Sprites[i].scale, this.spriteList.Sprites[i].intensity, this.spriteList.Sprites[i].alpha, this.spriteList.Sprites[i].visible);                    
                }                
            }
        }

        /// <summary>
        /// Each objective goes into the live lists and into their BCK copies with the same values.
        /// Id -1 sets the two fixed destinations apart from materials, whose id is a sprite index.
        /// </summary>
        private void AddObjective()
        {
            //add the destination
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(2800, 1200));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            // The construction site sits at x = 2800 + 6447 + 213 = 9460.
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(2800 + 6447 + 213, 1350));
            GameInfo.Instance.ObjectivesName.Add("Construction Site");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(2800, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(2800 + 6447 + 213, 1350));
            GameInfo.Instance.ObjectivesNameBCK.Add("Construction Site");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }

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
        /// Reset
        /// </summary>
        public override void Reset()
        {
            // Counters and camera reset first, then each playing helicopter returns to its start
            // point, then each material resets, and the base reset runs last. materials is created
            // in LoadLevel, so Reset needs LoadLevel to have run.
            this.peopleSaved = 0;
            Camera.Instance.Position = new Vector2(2626, 1035);

            for (int i = 0; i < 2; ++i)
            {
                if (this.playingPlayers[i] != null)
                {
                    this.PlayerList[i].Reset(HelicoStartPositionList[i]);
                }
            }

            for (int i = 0; i < this.materials.Count; ++i )
            {
                this.materials[i].Reset();
            }

            base.Reset();
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // The camera moves before the victory check and before the base update.
            UpdateCameraPosition(gameTime);

            // levelCompleted is only ever set true here; a frame that fails the check leaves it as
            // it was.
            if (VerifyVictory())
            {
                GameInfo.Instance.levelCompleted = true;
            }
            
            base.Update(gameTime);
        }

        private bool VerifyVictory()
        {
            // With no materials this loop passes, and only the landing test decides.
            for (int i = 0; i < this.materials.Count; ++i )
            {
                if (!this.materials[i].delivered)
                    return false;
            }

            for (int i = 0; i < 2; ++i)
            {
                if (playingPlayers[i] != null && this.PlayerList[i].landedAtBase == false)
                {
                    return false;
                }
            }
            

            return true;
        }

        /// <summary>
        /// PowerCurveCam
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private float PowerCurveCam(float value)
        {
            // Keeps the sign and raises the magnitude to 0.65, which pulls values below 1 toward
            // 1. For example, 0.5 becomes about 0.637 and -0.5 about -0.637.
            return Math.Sign(value) * (float)Math.Pow(Math.Abs(value), 0.65f);
        }

        private void UpdateCameraPosition(GameTime gameTime)
        {
            // minY collects the smallest Y among active players, and camPos their sum.
            int numOfPlayer = 0;
            float minY = 10000f;
            Vector2 camPos = Vector2.Zero;

            for (int it = 0; it < 2; it++)
            {
                if (this.playerList[it] != null)
                {
                    if (this.playerList[it].Active)
                    {
                        //get the highest of the two
                        if (this.playerList[it].position.Y < minY)
                        {
                            minY = this.playerList[it].position.Y;
                        }

                        camPos += this.playerList[it].position;

                        numOfPlayer++;
                    }
                }
            }

            if (numOfPlayer != 0)
            {
                // camPos becomes the mean position of the active players, though its Y is replaced
                // further down.
                camPos /= numOfPlayer;

                // zoom1 comes from the highest player's Y: for example, minY 609 gives 609/1218 =
                // 0.5, which curves to about 0.637.
                this.zoom1 = PowerCurveCam(minY / 1218);

                if ((nbOfPlayer == 2))
                {
                    // zoom2 shrinks as the players spread, with the X gap weighted 1.2 and the Y
                    // gap weighted 2. Players 500 apart horizontally on the same level give a
                    // length of 600 and a zoom2 of about 1.67. With one player, zoom2 keeps its
                    // earlier value.
                    this.playerDistance = new Vector2(Math.Abs((GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X) * 1.2f), (Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * 2));
                    float distance = playerDistance.Length();
                    // A zero distance would divide by zero, so zoom2 then stays unchanged.
                    if (distance != 0)
                        this.zoom2 = 1000 / distance;
                }

                // The smaller zoom wins and is then clamped between minZoom and maxZoom.
                if (this.zoom1 < this.zoom2)
                {
                    Camera.Instance.Zoom = this.zoom1;
                }
                else
                {
                    Camera.Instance.Zoom = this.zoom2;
                }

                if (Camera.Instance.Zoom < this.minZoom)
                {
                    Camera.Instance.Zoom = this.minZoom;
                }
                else if (Camera.Instance.Zoom > this.maxZoom)
                {
                    Camera.Instance.Zoom = this.maxZoom;
                }

                // Camera height follows the zoom, not the players: a zoom of 0.637 puts it at 1050
                // × 0.860 ≈ 903.
                camPos.Y = 1050 * (Camera.Instance.Zoom + 0.223f);

                // Horizontal position is held between -2000 and 12911.
                if (camPos.X < -2000)
                {
                    camPos.X = -2000;
                }
                else if (camPos.X > 12911)
                {
                    camPos.X = 12911;
                }

                // The last computed position is kept so the camera stays there while no player is
                // active.
                this.oldCamPos = camPos;
                Camera.Instance.Update(gameTime, camPos);
            }
            else
            {
                Camera.Instance.Update(gameTime, this.oldCamPos);
            }
            
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // The background goes first, so level content from base.Draw appears over it.
            this.background.Draw(gameTime);

            base.Draw(gameTime);
        }
    }
}
