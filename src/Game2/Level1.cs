/*
 * Runs the first level, which has two helicopter start points, one Base objective and a sprite
 * list turned into drawable components. Each Update first moves the camera from the active
 * players' positions, then checks victory, then hands over to the base Level update. Victory needs
 * every playing helicopter landed at base after some helicopter has climbed above Y 785. The
 * constructor must fill the start positions before AddPlayers, which indexes them by player slot.
 * Reset puts players back on those positions and clears the take-off flag.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Game2
{
    internal class Level1 : Level
    {
        /// <summary>
        /// Set to true by VerifyVictory once any playing helicopter is above Y 785, and only Reset
        /// clears it.
        /// </summary>
        bool takeOff;
        Level1BG background;

        public Level1(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(1, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;
            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();
            background = new Level1BG();

        }

        private void AddPlayers()
        {
            Camera.Instance.Position = new Vector2(2626, 1035);
            // Only slots 0 and 1 are checked, so playingPlayers needs at least two entries; a null
            // slot gets no helicopter and leaves PlayerList[i] unset.
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    PlayerList[i] = new HueyCivil((PlayerIndex)playingPlayers[i], i, HelicoStartPositionList[i],this,false);
                }
            }
        }

        private void SetHelicoPositions()
        {
            HelicoStartPositionList.Add(new Vector2(2626, 1040));
            HelicoStartPositionList.Add(new Vector2(2984, 1040));
        }

        public override void Reset()
        {
            Camera.Instance.Position = new Vector2(2626, 1035);
            takeOff = false;
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
                }
            }
            base.Reset();
        }

        public override void LoadLevel()
        {
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                // The created component is not stored here, and every sprite in the list becomes
                // one, whatever its type.
                new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
            }
            AddObjective();
        }


        private void AddObjective()
        {
            // Base is appended to both the live objective lists and the BCK copies, keeping
            // position, name and id lists index-aligned; -1 is the id given to the base.
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(2800, 1200));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(2800, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }






        public override void Update(GameTime gameTime)
        {
            UpdateCameraPosition(gameTime);
            // VerifyVictory is evaluated first on every frame and is what sets takeOff, so the
            // frame in which a player climbs past 785 already counts.
            if (VerifyVictory() && takeOff&&!GameInfo.Instance.levelFailed)
            {
                GameInfo.Instance.levelCompleted = true;
            }
            base.Update(gameTime);
        }





        bool VerifyVictory()
        {
            // Starts true and can only become false, so with no playing players the result is
            // true.
            bool toReturn = true;
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    if (!PlayerList[i].landedAtBase)
                    {
                        toReturn = false;
                    }
                    if (PlayerList[i].position.Y < 785)
                    {
                        takeOff = true;
                    }
                }


            }
            return toReturn;

        }







        /// <summary>
        /// Evolution en racine, sauf 1 => 1, sinon 0 pour value= 0 et 1
        /// </summary>
        /// <param name="value">Valeur en entrée</param>
        /// <returns></returns>
        private float PowerCurveCam(float value)
        {
            // Keeps the sign and raises the magnitude to 0.65: 0.5 gives about 0.637, -0.5 about
            // -0.637, 0 stays 0 and 1 stays 1, so small inputs are lifted toward 1.
            return (float)Math.Pow(Math.Abs(value), 0.65f) * Math.Sign(value);
        }



        private void UpdateCameraPosition(GameTime gameTime)
        {
            int nbOfPlayerActive = 0;
            // Starts above any expected position so the first active player replaces it;
            // afterwards it holds the smallest Y among active players.
            float MaxY = 10000;
            Vector2 playerPositions = Vector2.Zero;
            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null && playerList[i].Active)
                {
                    if (playerList[i].position.Y < MaxY)
                    {
                        MaxY = playerList[i].position.Y;
                    }
                    playerPositions += playerList[i].position;
                    nbOfPlayerActive++;

                }
            }
            if (nbOfPlayerActive != 0)
            {
                playerPositions /= nbOfPlayerActive;

                // Zoom from the highest player's Y: at Y 609 the ratio is 0.5 and zoom1 is about
                // 0.637.
                zoom1 = PowerCurveCam(MaxY / 1218);

                if (nbOfPlayer == 2)
                {
                    // The gap is read from GameInfo playerInfo, with X weighted 1.2 and Y weighted
                    // 2: gaps of 500 and 100 give (600, 200), a length of about 632 and zoom2 of
                    // about 1.58. With one player, or a zero gap, zoom2 keeps its previous value.
                    playerDistance = new Vector2((Math.Abs((GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X) * 1.2f)), Math.Abs((GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y)) * 2f);
                    float length = playerDistance.Length();
                    if (length != 0)
                    {
                        zoom2 = 1000/ length;
                    }

                }

                // The smaller zoom, the wider view, wins, and the result is then clamped to
                // minZoom..maxZoom.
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


                // Camera Y does not follow the players' average but the zoom: zoom 0.637 gives
                // 1050 × 0.86 ≈ 903.
                playerPositions.Y = 1050 * (Camera.Instance.Zoom + 0.223f);
                if (playerPositions.X < -2000)
                {
                    playerPositions.X = -2000;
                }
                else if (playerPositions.X > 12911)
                {
                    playerPositions.X = 12911;
                }
                // Remembered so the camera keeps its last target while no player is active.
                oldCamPos = playerPositions;
                Camera.Instance.Update(gameTime, playerPositions);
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
        }
    }
}
