/*
 * Runs the second level. Besides Base, it adds a Hospital objective and one Victim objective for
 * each sprite whose name starts with "survivor". Helicopters unload passengers by landing at the
 * hospital. The level completes once every playing helicopter is landed at base and the saved
 * count equals the number of survivors loaded. Each Update moves the camera from the active
 * players, then runs VerifyVictory, which both unloads passengers and checks the base landing.
 * Reset relies on LoadLevel having built the survivors list.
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
    internal class Level2 : Level
    {
        Level1BG background;
        List<Survivor> survivors;
        /// <summary>
        /// Counted up in LoadLevel, and it also numbers the victim objectives, so names run "Victim
        /// 1", "Victim 2" in sprite-list order.
        /// </summary>
        int nbOfSurvivors;

        public Level2(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(2, nbOfPlayer, playingPlayers)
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
            // The saved count starts over together with the players and survivors.
            peopleSaved = 0;
            Camera.Instance.Position = new Vector2(2626, 1035);
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
                }
            }
            // survivors is only created in LoadLevel, so this loop requires LoadLevel to have run
            // first.
            for (int i = 0; i < survivors.Count; i++)
            {
                survivors[i].Reset();
            }
            base.Reset();
        }







        public override void LoadLevel()
        {
            // Base and Hospital are added before any victim, so they take the first two objective
            // slots.
            AddObjective();
            survivors = new List<Survivor>();
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {

                if (spriteList.Sprites[i].sprite.StartsWith("survivor"))
                {
                    // The sprite name's last character is passed to Survivor, and the sprite's
                    // index in the list becomes its id; the victim objective below reuses that
                    // same index as its id.
                    survivors.Add(new Survivor(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position));
                    nbOfSurvivors++;
                    AddObjective(spriteList.Sprites[i].position, "Victim " + nbOfSurvivors, i);
                }
                else
                {
                    // Every non-survivor sprite becomes a DrawableComponent with all its stored
                    // attributes; survivor sprites do not take this path.
                    new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position, spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity, spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
                }
            }
        }

        private void AddObjective()
        {
            // Base and Hospital both use id -1 and are written to the live lists and the BCK
            // copies.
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

        private void AddObjective(Vector2 position, string name,int id)
        {
            // Each call appends to all six lists, live and BCK, so entries at the same index
            // belong together.
            GameInfo.Instance.ObjectivesPositions.Add(position);
            GameInfo.Instance.ObjectivesName.Add(name);
            GameInfo.Instance.ObjectivesId.Add(id);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(position);
            GameInfo.Instance.ObjectivesNameBCK.Add(name);
            GameInfo.Instance.ObjectivesIdBCK.Add(id);
        }


        public override void Update(GameTime gameTime)
        {
            UpdateCameraPosition(gameTime);
            // Landing at base alone does not complete the level while any survivor is unsaved.
            if (VerifyVictory()&&peopleSaved==nbOfSurvivors)
            {
                GameInfo.Instance.levelCompleted = true;
            }
            base.Update(gameTime);
        }





        bool VerifyVictory()
        {
            bool toReturn = true;
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i] != null)
                {
                    // Unloads only when the helicopter is at the hospital and carries someone. For
                    // example, maxPlaces 4 and placesLeft 1 means 3 passengers, so peopleSaved
                    // rises by 3, placesLeft returns to 4 and mass returns to the empty mass.
                    // Because placesLeft is refilled, a load is counted once even if the
                    // helicopter stays landed.
                    if (PlayerList[i].landedAtHospital && GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft > 0)
                    {
                        GameInfo.Instance.playerInfo[i].mass = GameInfo.Instance.playerInfo[i].massEmpty;
                        peopleSaved += GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                        GameInfo.Instance.playerInfo[i].placesLeft = GameInfo.Instance.playerInfo[i].maxPlaces;
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    }

                    // The unload above does not skip this check, so every playing helicopter must
                    // still be landed at base for a true result.
                    if (!PlayerList[i].landedAtBase)
                    {
                        toReturn = false;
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
            // Sign-preserving power 0.65 curve: 0.25 gives about 0.406 and 1 stays 1.
            return (float)Math.Pow(Math.Abs(value), 0.65f) * Math.Sign(value);
        }



        private void UpdateCameraPosition(GameTime gameTime)
        {
            int nbOfPlayerActive = 0;
            // Tracks the smallest Y among active players; the start value is replaced by the first
            // one seen.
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
                // The average of the active players is used only for X; Y is recomputed below from
                // the zoom.
                playerPositions /= nbOfPlayerActive;

                // For example, MaxY 304.5 gives a ratio of 0.25 and zoom1 of about 0.406.
                zoom1 = PowerCurveCam(MaxY / 1218);

                if (nbOfPlayer == 2)
                {
                    // Weighted gap from playerInfo, with X × 1.2 and Y × 2: gaps of 0 and 250 give
                    // (0, 500), so zoom2 = 1000 / 500 = 2. A zero length or a single player leaves
                    // zoom2 at its previous value.
                    playerDistance = new Vector2((Math.Abs((GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X) * 1.2f)), Math.Abs((GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y)) * 2f);
                    float length = playerDistance.Length();
                    if (length != 0)
                    {
                        zoom2 = 1000/ length;
                    }

                }

                // Picks the smaller zoom, then clamps it to minZoom..maxZoom.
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


                // Zoom 0.406 puts camera Y at 1050 × 0.629 ≈ 660.
                playerPositions.Y = 1050 * (Camera.Instance.Zoom + 0.223f);
                // The X target is kept within -2000..12911.
                if (playerPositions.X < -2000)
                {
                    playerPositions.X = -2000;
                }
                else if (playerPositions.X > 12911)
                {
                    playerPositions.X = 12911;
                }
                oldCamPos = playerPositions;
                Camera.Instance.Update(gameTime, playerPositions);
            }
            else
            {
                // With no active player, the camera keeps aiming at the last computed target.
                Camera.Instance.Update(gameTime, oldCamPos);
            }
        }







        public override void Draw(GameTime gameTime)
        {
            // The background is drawn before base.Draw, so level content is layered over it.
            background.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
