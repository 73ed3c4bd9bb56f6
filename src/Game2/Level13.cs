/*
 * Level 13 is a rescue mission: survivors are placed from the level's sprite list and must be
 * carried to the hospital, and then every helicopter must land back at base. The constructor fills
 * the start positions before it creates the players, because each helicopter takes the start
 * position at its own index. LoadLevel registers objectives and builds survivors and oil rigs.
 * Update runs the camera and checks for victory, which also handles hospital deliveries, and it
 * lets the rigs and survivors slowly sink. Reset puts players, survivors, rigs and the counts back
 * to their start values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Game2
{
    class Level13 : Level
    {
        /// <summary>
        /// Background that Draw renders before the level itself.
        /// </summary>
        Level2BG background;

        /// <summary>
        /// Built in LoadLevel, so Update and Reset must not be called before LoadLevel has run.
        /// </summary>
        List<Survivor> survivors;
        /// <summary>
        /// Survivors not yet delivered to the hospital: LoadLevel counts up one per survivor
        /// sprite, VerifyVictory subtracts deliveries, and Reset sets it back to the list size.
        /// </summary>
        int nbOfSurvivors = 0;

        /// <summary>
        /// Update and Reset use all three rigs without a null check, so the sprite list must
        /// contain sprites whose names start with "oilrig" and end in 1, 2 and 3.
        /// </summary>
        DrawableComponent oilrig1;
        DrawableComponent oilrig2;
        DrawableComponent oilrig3;

        public Level13(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(13, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;
            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();

            background = new Level2BG();
            ParticleManager.Instance.carAccidentSmokeEmitter.Start();
        }

        /// <summary>
        /// Add joueurs existants au Level
        /// </summary>
        private void AddPlayers()
        {
            // Both slots are checked; a slot that is not playing keeps whatever entry PlayerList
            // already holds.
            Camera.Instance.Position = new Vector2(6000f, 1030f);
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue)
                {
                    PlayerList[i] = new HueyCivil(playingPlayers[i].Value, i, HelicoStartPositionList[i], this, true);
                }
            }
        }

        /// <summary>
        /// Set les positions de départ des habs
        /// </summary>
        private void SetHelicoPositions()
        {
            HelicoStartPositionList.Add(new Vector2(5252f, 1040f));
            HelicoStartPositionList.Add(new Vector2(6352f, 1075f));
        }

        /// <summary>
        /// Load le Level
        /// </summary>
        public override void LoadLevel()
        {           
            // The Base and Boat objectives are registered before any survivor objective, so they
            // come first in the objective lists.
            AddObjective();

            survivors = new List<Survivor>();
            for (int i = 0; i < (spriteList).Sprites.Length; i++)
            {
                //Survivor
                if ((spriteList).Sprites[i].sprite.StartsWith("survivor"))
                {
                    // The last character of the sprite name selects the survivor texture, and the
                    // sprite index becomes the survivor's id and its objective id.
                    survivors.Add(new Survivor((spriteList).Sprites[i].sprite[(spriteList).Sprites[i].sprite.Length - 1], i, (spriteList).Sprites[i].position));
                    nbOfSurvivors++;
                    // Survivors get consecutive labels from their count: the third survivor sprite
                    // found is named "Victim 3".
                    AddObjective((spriteList).Sprites[i].position, "Victim " + nbOfSurvivors.ToString(), i);
                }
                else if ((spriteList).Sprites[i].sprite.StartsWith("oilrig"))
                {
                    if ((spriteList).Sprites[i].sprite.EndsWith("1"))
                        oilrig1 = GetDC(i);
                    if ((spriteList).Sprites[i].sprite.EndsWith("2"))
                        oilrig2 = GetDC(i);
                    if ((spriteList).Sprites[i].sprite.EndsWith("3"))
                        oilrig3 = GetDC(i);
                }
                else
                {
                    // The component is built for the level but not kept in a field of this class.
                    GetDC(i);
                }
            }
        }

        private DrawableComponent GetDC(int i)
        {
            return new DrawableComponent((spriteList).Sprites[i].type,
            (spriteList).Sprites[i].sprite, (spriteList).Sprites[i].position,
            (spriteList).Sprites[i].rotation, (spriteList).Sprites[i].scale,
            (spriteList).Sprites[i].intensity, (spriteList).Sprites[i].alpha,
            (spriteList).Sprites[i].visible);
        }

        /// <summary>
        /// Each objective goes into the live lists and into the BCK lists, with id -1 for the two
        /// fixed places; the survivor overload below feeds the same six lists in the same order.
        /// </summary>
        private void AddObjective()
        {
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(5900f, 1200f));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(15578f, 1100f));
            GameInfo.Instance.ObjectivesName.Add("Boat");
            GameInfo.Instance.ObjectivesId.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(5900f, 1200f));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);

            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(15578f, 1100f));
            GameInfo.Instance.ObjectivesNameBCK.Add("Boat");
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
        ///  Update appele lors de l'Update du GameLoop
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            background.Update(gameTime);
            UpdateCameraPosition(gameTime);
            // Victory only raises the completed flag; the level itself keeps updating.
            if (VerifyVictory())
            {
                GameInfo.Instance.levelCompleted = true;
            }

            // Each Update call increases the Y of every rig by 0.005, so after 600 calls a rig
            // sits 3 units lower than where it started; Reset puts the rigs back.
            oilrig1.geom.position = new Vector2(oilrig1.geom.position.X, oilrig1.geom.position.Y += 0.005f);
            oilrig2.geom.position = new Vector2(oilrig2.geom.position.X, oilrig2.geom.position.Y += 0.005f);
            oilrig3.geom.position = new Vector2(oilrig3.geom.position.X, oilrig3.geom.position.Y += 0.005f);
            // Survivors sink at the same rate as the rigs, whether they are active or not.
            for (int i = 0; i < survivors.Count; i++)
            {
                survivors[i].geom.position = new Vector2(survivors[i].geom.position.X, survivors[i].geom.position.Y += 0.005f);
            }
            base.Update(gameTime);
        }

        /// <summary>
		/// Methode appele par le Game loop lorsque le joueur retourne a son camp
		/// </summary>
        public override void Reset()
        {
            // Reset restores start positions and survivors, and with them the count that
            // VerifyVictory reduces on delivery.
            peopleSaved = 0;
            // The counter is rebuilt from the list size because survivors and objectives are
            // restored below.
            nbOfSurvivors = survivors.Count;
            Camera.Instance.Position = new Microsoft.Xna.Framework.Vector2(6000f, 1030f);
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue)
                {
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
                }
            }
            for (int i = 0; i < survivors.Count; i++)
            {
                survivors[i].Reset();
            }
            oilrig1.Reset();
            oilrig2.Reset();
            oilrig3.Reset();
            base.Reset();
        }

        /// <summary>
        /// Besides deciding victory, this method unloads the passengers: it runs on every Update. A
        /// helicopter at the hospital carries maxPlaces − placesLeft survivors; with 4 places and 1
        /// left, 3 are subtracted from nbOfSurvivors and added to peopleSaved, the mass drops back
        /// to empty and the seats are refilled. Victory needs every playing helicopter landed at
        /// base and no survivor left. If neither slot is playing, it stays true.
        /// </summary>
        private bool VerifyVictory()
        {
            bool victory = true;

            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue)
                {
                    if (PlayerList[i].landedAtHospital)
                    {
                        if (GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft > 0)
                        {
                            nbOfSurvivors -= GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                            GameInfo.Instance.playerInfo[i].mass = GameInfo.Instance.playerInfo[i].massEmpty;
                            peopleSaved += GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                            GameInfo.Instance.playerInfo[i].placesLeft = GameInfo.Instance.playerInfo[i].maxPlaces;
                            SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                        }
                    }

                    if (!PlayerList[i].landedAtBase)
                        victory = false;

                    if (nbOfSurvivors != 0)
                        victory = false;
                }
            }

            return victory;
        }

        #region CAMERA

        /// <summary>
        /// Keeps the sign and raises the magnitude to the power 0.45, which softens the curve: 1
        /// gives 1, and 0.5 gives about 0.73.
        /// </summary>
        private float PowerCurveCam(float value)
        {
            return ((float)Math.Pow(Math.Abs(value), 0.45f) * Math.Sign(value));
        }

        private void UpdateCameraPosition(GameTime gameTime)
        {
            // Only active players count toward the average position; minHeight ends as their
            // smallest Y.
            int divider = 0;
            float minHeight = 10000;
            Vector2 pos = Vector2.Zero;
            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null)
                {
                    if (playerList[i].Active)
                    {
                        if (playerList[i].position.Y < minHeight)
                            minHeight = playerList[i].position.Y;

                        pos += playerList[i].position;
                        divider++;
                    }
                }
            }

            if (divider != 0)
            {
                pos /= divider;

                // Calcul des zoom en fonction de différents facteurs
                zoom1 = PowerCurveCam(minHeight / 1218f);
                // Only with two players does the distance zoom change: the vertical gap is
                // doubled, so 2000 units apart horizontally gives 0.5. Otherwise, or at zero
                // distance, zoom2 keeps the value it already has.
                if (nbOfPlayer == 2)
                {
                    playerDistance = new Vector2(
                                            Math.Abs(GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X),
                                            Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * 2);
                    float tempDist = playerDistance.Length();
                    if (tempDist != 0)
                    {
                        zoom2 = 1000f / tempDist;
                    }
                }

                // The smaller zoom wins, so the view widens enough for both limits, and is then
                // held within minZoom to maxZoom.
                if (zoom1 < zoom2)
                    Camera.Instance.Zoom = zoom1;
                else
                    Camera.Instance.Zoom = zoom2;

                if (Camera.Instance.Zoom < minZoom)
                {
                    Camera.Instance.Zoom = minZoom;
                }
                else if (Camera.Instance.Zoom > maxZoom)
                {
                    Camera.Instance.Zoom = maxZoom;
                }
                // The averaged Y is thrown away: the camera height follows the zoom alone, so a
                // zoom of 0.5 gives 980 × 0.68 − 100 = 566.4.
                pos.Y = (980f * (Camera.Instance.Zoom + 0.18f) - 100f);

                // The horizontal position is clamped to the range −2303 to 20176.
                if (pos.X < -2303f)
                {
                    pos.X = -2303f;
                }
                else if (pos.X > 20176f)
                {
                    pos.X = 20176f;
                }

                oldCamPos = pos;
                Camera.Instance.Update(gameTime, pos);
            }
            else
            {
                // With no active player, the camera stays on the last computed position.
                Camera.Instance.Update(gameTime, oldCamPos);
            }
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            background.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
