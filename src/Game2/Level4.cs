/*
 * Runs a rescue level for up to two helicopters. The constructor fills the start positions and
 * then creates a HueyCivil for each occupied player slot. LoadLevel turns sprites whose name
 * starts with "survivor" into Survivor objects, each with an objective, and builds the other
 * sprites as drawable components. Each Update first frames the active players with the camera,
 * then unloads passengers at the hospital. It sets levelCompleted once every present player has
 * landed at base and peopleSaved equals the survivor count. Reset restores the players, the
 * survivors and the saved count before the base reset.
 */
using System.Collections.Generic;

namespace Game2
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Runtime.CompilerServices;

    internal class Level4 : Level
    {
        private Level1BG background;
        private List<Survivor> survivors;
        /// <summary>
        /// Incremented once per survivor sprite in LoadLevel and used as the rescue target in
        /// Update. Reset leaves it unchanged.
        /// </summary>
        private int nbOfSurvivors;

        /// <summary>
        /// The start positions must be filled before AddPlayers runs, because AddPlayers reads
        /// HelicoStartPositionList[i] for each player it creates.
        /// </summary>
        public Level4(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer) : base(4, nbOfPlayer, playingPlayers)
        {
            base.controllingPlayer = controllingPlayer;

            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();
            this.background = new Level1BG();
        }

        private void AddPlayers()
        {
            // Starts the camera at the first helicopter's start point, 5 units above it.
            Camera.Instance.Position = new Vector2(2626f, 1035f);

            int i;
            // Only slots 0 and 1 are examined. A null slot leaves PlayerList[i] unset, which is
            // why Reset and VerifyVictory check playingPlayers[i] before touching PlayerList[i].
            for (i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    this.PlayerList[i] = new HueyCivil(playingPlayers[i].Value, i, HelicoStartPositionList[i], this, true);
                }
            }
        }

        private void SetHelicoPositions()
        {
            // Index 0 is slot 0's start and index 1 is slot 1's. The second point is 358 units to
            // the right at the same height.
            HelicoStartPositionList.Add(new Vector2(2626, 1040));
            HelicoStartPositionList.Add(new Vector2(2984, 1040));
        }

        public override void LoadLevel()
        {
            // The fixed Base and Hospital objectives are added first, so they come before every
            // victim in the objective lists.
            AddObjective();
            survivors = new List<Survivor>();
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                if (spriteList.Sprites[i].sprite.StartsWith("survivor"))
                {
                    // Passes the last character of the sprite name and the sprite index. For
                    // example, a sprite named "survivor3" at index 12 gives '3' and id 12.
                    survivors.Add(new Survivor(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position));
                    nbOfSurvivors++;
                    // The count is incremented first, so victims are named from "Victim 1" upward.
                    // The objective id is the same sprite index that the Survivor received.
                    AddObjective(spriteList.Sprites[i].position, "Victim " + nbOfSurvivors, i);
                }
                else
                {
                    DrawableComponent sprDefault = new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
                }
            }
        }

        private void AddObjective()
        {
            // The fixed objectives use id -1, while victim objectives use their sprite index.
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(2800f, 1200f));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(700f, 1200f));
            GameInfo.Instance.ObjectivesName.Add("Hospital");
            GameInfo.Instance.ObjectivesId.Add(-1);

            // The same two entries go into the BCK lists in the same order, so both sets of lists
            // stay index-aligned.
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(2800f, 1200f));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(700f, 1200f));
            GameInfo.Instance.ObjectivesNameBCK.Add("Hospital");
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

        public override void Reset()
        {
            peopleSaved = 0;
            Camera.Instance.Position = new Vector2(2626f, 1035f);
            for (int i = 0; i < 2; i++)
            {
                if (this.playingPlayers[i] != null)
                {
                    // Each player returns to the same start position it was created at.
                    this.PlayerList[i].Reset(HelicoStartPositionList[i]);
                }
            }
            for (int i = 0; i < survivors.Count; i++)
            {
                survivors[i].Reset();
            }
            // The base reset runs after the level-specific state has been restored.
            base.Reset();
        }

        public override void Update(GameTime gameTime)
        {

            this.UpdateCameraPosition(gameTime);

            // VerifyVictory is evaluated first and always runs, so hospital unloading happens
            // every frame. For example, with 3 survivors, a first hospital landing carrying 2
            // gives peopleSaved 2 and a later one carrying 1 gives 3. The level then completes
            // once both helicopters sit at base.
            if ((this.VerifyVictory() && peopleSaved == nbOfSurvivors) == true)
            {
                GameInfo.Instance.levelCompleted = true;
            }


            base.Update(gameTime);
        }

        /// <summary>
        /// Returns true only if every present player has landedAtBase, and also true when no slot
        /// is occupied. Along the way it unloads any player that has landed at the hospital.
        /// </summary>
        private bool VerifyVictory()
        {
            bool result = true;
            for (int i = 0; i < 2; i++)
            {
                if (this.playingPlayers[i] != null)
                {
                    // Unloading requires a landing at the hospital, at least one occupied place
                    // (maxPlaces minus placesLeft), and nothing still hanging on the rope.
                    if ((this.PlayerList[i].landedAtHospital && ((GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft) > 0)) && !GameInfo.Instance.playerInfo[i].objOnRope)
                    {
                        GameInfo.Instance.playerInfo[i].mass = GameInfo.Instance.playerInfo[i].massEmpty;
                        peopleSaved += GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                        // Refilling placesLeft to maxPlaces makes the occupied count 0. The same
                        // landing is therefore not counted again on the next frame.
                        GameInfo.Instance.playerInfo[i].placesLeft = GameInfo.Instance.playerInfo[i].maxPlaces;
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    }
                    if (!this.PlayerList[i].landedAtBase)
                    {
                        result = false;
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Applies a sign-preserving power of 0.65, which pushes small magnitudes toward 1. For
        /// example, 0.5 gives about 0.637 and -0.5 gives about -0.637.
        /// </summary>
        private float PowerCurveCam(float value)
        {
            return ((float)(Math.Pow(Math.Abs(value), 0.65f) * Math.Sign(value)));
        }

        private void UpdateCameraPosition(GameTime gameTime)
        {
            int nbOfPlayerActive = 0;
            // The start value of 10000 is lowered to the smallest Y among the active players.
            float Y = 10000f;
            Vector2 camPos = Vector2.Zero;
            for (int i = 0; i < 2; i++)
            {
                if ((this.playerList[i] != null) && this.playerList[i].Active)
                {
                    if (this.playerList[i].position.Y < Y)
                    {
                        Y = this.playerList[i].position.Y;
                    }
                    camPos += this.playerList[i].position;
                    nbOfPlayerActive++;
                }
            }
            if (nbOfPlayerActive != 0)
            {
                camPos /= nbOfPlayerActive;
                // The zoom grows with the smallest player Y. For example, Y 609 gives 609/1218 =
                // 0.5, which the curve turns into about 0.637.
                this.zoom1 = PowerCurveCam((Y) / 1218);
                // The distance-based zoom is only recomputed with two players, and it uses the
                // GameInfo player positions. The X gap is weighted by 1.2 and the Y gap by 2. For
                // example, gaps of 500 and 100 give (600, 200), a length of about 632, and a zoom2
                // of about 1.58. A zero length keeps the previous zoom2.
                if (this.nbOfPlayer == 2)
                {
                    this.playerDistance = new Vector2(Math.Abs((GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X) * 1.2f), Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * 2);
                    float length = this.playerDistance.Length();
                    if (length != 0f)
                    {
                        this.zoom2 = 1000f / length;
                    }
                }
                // The smaller of the two zooms is taken and then clamped to the range minZoom to
                // maxZoom.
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
                // Camera Y depends only on the zoom, not on the players. For example, zoom 1 gives
                // 1050 × 1.223 ≈ 1284.
                camPos.Y = 1050f * (Camera.Instance.Zoom + .223f);
                // Camera X is held between -2000 and 12911.
                if (camPos.X < -2000f)
                {
                    camPos.X = -2000f;
                }
                else if (camPos.X > 12911f)
                {
                    camPos.X = 12911f;
                }
                // The last computed position is kept so that the camera holds still while no
                // player is active.
                this.oldCamPos = camPos;
                Camera.Instance.Update(gameTime, camPos);
            }
            else
            {
                Camera.Instance.Update(gameTime, this.oldCamPos);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The background is drawn before the base draw so the level appears over it.
            this.background.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
