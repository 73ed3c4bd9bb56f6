#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Game2
{
    /// <summary>
    /// This class manages the 3rd level. It contains only little code, most is in the general level class.
    /// </summary>
    class Level3 : Level
    {
        /// <summary>
        /// The image of the background.
        /// </summary>
        Level1BG background;
        /// <summary>
        /// The list of survivors, to collect.
        /// </summary>
        List<Survivor> survivors;
        /// <summary>
        /// How many survivors must be saved in total?
        /// </summary>
        int nbOfSurvivors;   

        /// <summary>
        /// The constructor of this new level.
        /// </summary>
        /// <param name="nbOfPlayer">The number of players playing this level.</param>
        /// <param name="playingPlayers">The players playing this level.</param>
        /// <param name="controllingPlayer">The controling player of this level.</param>
        public Level3(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            :base (3, nbOfPlayer, playingPlayers)
        {
            // The controlling player is kept before anything else is set up.
            this.controllingPlayer = controllingPlayer;
            // The start positions must be filled before AddPlayers runs, because it reads them by
            // slot index.
            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();
            background = new Level1BG();
        }

        /// <summary>
        /// Add the players at the good position, with the good velocity, and create the game players.
        /// </summary>
        private void AddPlayers()
        {
            // The camera starts 5 units above the first helicopter's start point (2626, 1040).
            Camera.Instance.Position = new Vector2(2626f, 1035f);
            // Two player slots are assumed. An empty slot leaves PlayerList[i] null, and every
            // later loop checks HasValue before touching it.
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue)
                {
                    PlayerList[i] = new HueyCivil(playingPlayers[i].Value, i, HelicoStartPositionList[i], this, false);
                }
            }
        }

        /// <summary>
        /// Set the starting positions of the helicopters.
        /// </summary>
        private void SetHelicoPositions()
        {
            HelicoStartPositionList.Add(new Vector2(2626f, 1040f));
            HelicoStartPositionList.Add(new Vector2(2984f, 1040f));
        }
        /// <summary>
        /// This method is called when loading the level, it takes the sprites from the xml file and create the other sprites (like civilians).
        /// </summary>
        public override void LoadLevel()
        {
            // Base and hospital are added first, so they always hold objective indices 0 and 1,
            // before any victim.
            AddObjective();
            survivors = new List<Survivor>();
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                if (spriteList.Sprites[i].sprite.StartsWith("survivor"))
                {
                    // The Survivor gets the last character of the sprite name and the sprite's
                    // index in the list.
                    survivors.Add(new Survivor(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1],
                        i, spriteList.Sprites[i].position));
                    // The count is raised before naming, so the first victim is "Victim 1". The
                    // objective id is the sprite index i.
                    nbOfSurvivors++;
                    AddObjective(spriteList.Sprites[i].position, "Victim " + nbOfSurvivors.ToString(), i);
                }
                else
                {
                    new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position,
                        spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity,
                        spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
                }
            }
        }

        /// <summary>
        /// Create the base and the hospital objectives.
        /// </summary>
        private void AddObjective()
        {
            // Each objective adds one entry to the position, name and id lists, so the lists stay
            // aligned by index.
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(2800f, 1200f));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(700f, 1200f));
            GameInfo.Instance.ObjectivesName.Add("Hospital");
            GameInfo.Instance.ObjectivesId.Add(-1);

            // The BCK lists get the same entries in the same order as the lists above.
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(2800f, 1200f));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(700f, 1200f));
            GameInfo.Instance.ObjectivesNameBCK.Add("Hospital");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }

        /// <summary>
        /// Create an objective at this position, with this name and this id.
        /// </summary>
        /// <param name="position">The position of the objective.</param>
        /// <param name="name">The name of the objective.</param>
        /// <param name="id">The id of the objective (-1 if it's the base/hospital, then any number if it's a survivor)</param>
        private void AddObjective(Vector2 position, string name, int id)
        {
            // The six lists must grow together, or an index would pair one objective's position
            // with another's name or id.
            GameInfo.Instance.ObjectivesPositions.Add(position);
            GameInfo.Instance.ObjectivesName.Add(name);
            GameInfo.Instance.ObjectivesId.Add(id);
            GameInfo.Instance.ObjectivesPositionsBCK.Add(position);
            GameInfo.Instance.ObjectivesNameBCK.Add(name);
            GameInfo.Instance.ObjectivesIdBCK.Add(id);
        }

        /// <summary>
        /// Reset the level.
        /// </summary>
        public override void Reset()
        {
            // Players go back to the same start positions used at construction.
            peopleSaved = 0;
            Camera.Instance.Position = new Vector2(2626f, 1035f);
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
            base.Reset();
        }
        /// <summary>
        /// Update the level
        /// </summary>
        /// <param name="gameTime">Current GameTime</param>
        public override void Update(GameTime gameTime)
        {
            UpdateCameraPosition(gameTime);
            // VerifyVictory must stay first. It also unloads victims at the hospital, and with the
            // count test first the && would skip it until everyone was already saved. With no
            // survivors, landing at base is enough to win.
            if (VerifyVictory() && peopleSaved == nbOfSurvivors)
            {
                GameInfo.Instance.levelCompleted = true;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Unload the victims of active players landed at the hospital and check whether they all landed at the base.
        /// </summary>
        /// <returns>true if every active player has landed at the base.</returns>
        private bool VerifyVictory()
        {
            bool result = true;
            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue)
                {
                    // Occupied seats are maxPlaces - placesLeft. For example, 4 - 1 = 3 victims
                    // are saved and placesLeft returns to 4. A helicopter that lands empty adds
                    // nothing and plays no sound. Because the seats are refilled, the same load is
                    // never counted twice.
                    if (PlayerList[i].landedAtHospital && GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft > 0)
                    {
                        GameInfo.Instance.playerInfo[i].mass = GameInfo.Instance.playerInfo[i].massEmpty;
                        peopleSaved += GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                        GameInfo.Instance.playerInfo[i].placesLeft = GameInfo.Instance.playerInfo[i].maxPlaces;
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    }
                    // One active player away from base is enough to block victory. If no slot is
                    // playing, this returns true.
                    if (!PlayerList[i].landedAtBase)
                        result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// The power curve for the camera.
        /// </summary>
        /// <param name="value">The power needed, full speed is 1f</param>
        /// <returns>The new value.</returns>
        private float PowerCurveCam(float value)
        {
            // The sign is kept and magnitudes are raised to 0.65, so small values grow fastest.
            // For example, 0.5 gives about 0.637 and 1 stays 1.
            return (float)Math.Pow(Math.Abs(value), 0.65f) * Math.Sign(value);
        }

        /// <summary>
        /// Update the camera position according to players positions.
        /// </summary>
        /// <param name="gameTime">The current gameTime.</param>
        private void UpdateCameraPosition(GameTime gameTime)
        {
            // maxHeight tracks the smallest Y, which is the highest helicopter since Y grows
            // downward. 10000 is only a starting value that any real position replaces.
            int nbofplayeractif = 0;
            float maxHeight = 10000;
            Vector2 middle = Vector2.Zero;
            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null && playerList[i].Active)
                {
                    if (playerList[i].position.Y < maxHeight)
                        maxHeight = playerList[i].position.Y;
                    middle += playerList[i].position;
                    nbofplayeractif++;
                }
            }
            if (nbofplayeractif != 0)
            {
                middle /= nbofplayeractif;
                // The highest helicopter drives zoom1. At Y 1218 this gives 1, and at Y 609 about
                // 0.637.
                zoom1 = PowerCurveCam(maxHeight / 1218f);
                if (nbOfPlayer == 2)
                {

                    // The horizontal gap is weighted 1.2 and the vertical gap 2. For example, 500
                    // units apart in X gives length 600 and zoom2 of about 1.67.
                    playerDistance = new Vector2(Math.Abs((GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X) * 1.2f),
                        Math.Abs((GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y)) * 2f);

                    float weight = playerDistance.Length();
                    // At zero distance zoom2 keeps its previous value instead of dividing by zero.
                    // With one player it is never recomputed here.
                    if (weight != 0)
                    {
                        zoom2 = 1000 / weight;
                    }
                }
                // The smaller zoom wins, so the view is wide enough for both height and spread.
                // The result is then clamped to [minZoom, maxZoom].
                if (zoom1 < zoom2)
                    Camera.Instance.Zoom = zoom1;
                else
                    Camera.Instance.Zoom = zoom2;
                if (Camera.Instance.Zoom < minZoom)
                    Camera.Instance.Zoom = minZoom;
                else if (Camera.Instance.Zoom > maxZoom)
                    Camera.Instance.Zoom = maxZoom;
                // The vertical camera position depends only on zoom, not on the players. For
                // example, zoom 1 gives 1050 × 1.223 = 1284.15.
                middle.Y = 1050f * (Camera.Instance.Zoom + 0.223f);
                // Horizontal camera position is kept within [-2000, 12911].
                if (middle.X < -2000f)
                    middle.X = -2000f;
                else if (middle.X > 12911f)
                    middle.X = 12911f;
                // The last valid target is remembered, so the camera holds still while no player
                // is active.
                oldCamPos = middle;
                Camera.Instance.Update(gameTime, middle);
            }
            else
            {
                Camera.Instance.Update(gameTime, oldCamPos);
            }
        }

        /// <summary>
        /// Draw the background, and call the base draw funtion.
        /// </summary>
        /// <param name="gameTime">The gameTime.</param>
        public override void Draw(GameTime gameTime)
        {
            background.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
