/*
 * A rescue level. LoadLevel, run from the Level constructor, first adds a Base objective at a
 * fixed spot. It then turns sprites whose name starts with "survivor" into Survivor objects, each
 * with a Victim objective, and all other sprites into components. The constructor then places up
 * to two civil helicopters, with or without a winch, at fixed starts. Each Update advances the
 * background, moves the camera and counts survivors unloaded at base; the level is won once every
 * playing helicopter is at base and none remain. Reset puts helicopters, survivors and counts back
 * before the base reset restores objectives.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Game2;
using MenuGameState;
using System.Xml.Serialization;

namespace Game2
{
    class Level8 : Level
    { // Car accident, Lake

        #region Fields

        private Level2BG background;

        private List<Survivor> survivors; // all the survivors
        /// <summary>
        /// Survivors still to be brought to base: raised in LoadLevel, lowered on each unload and
        /// restored by Reset.
        /// </summary>
        private int nbOfSurvivors = 0;

        private bool hasRope; // whether the winch works

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>

        public Level8(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : this(8, false, nbOfPlayer, playingPlayers, controllingPlayer)
        {
        }

        /// <summary>
        /// Constructor of a forest search and rescue with the given level id, with or without the winch
        /// </summary>
        protected Level8(int levelId, bool hasRope, int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer) : base(levelId, nbOfPlayer, playingPlayers)
        {
            // Assigned only after the base constructor has already run LoadLevel, so LoadLevel
            // cannot rely on these two fields.
            this.hasRope = hasRope;
            this.controllingPlayer = controllingPlayer;
            HelicoStartPositionList = new List<Vector2>();

            // Start positions must exist before AddPlayers indexes them by slot: slot 0 starts at
            // (5252, 1040) and slot 1 at (6352, 1075).
            SetHelicoPositions();

            AddPlayers();

            background = new Level2BG();

            // Needs ParticleManager.CreateEmitters to have run, which GameplayScreen.LoadContent
            // does before it creates the level.
            ParticleManager.Instance.carAccidentSmokeEmitter.Start();
        }

        private void AddPlayers()
        {
            // The same starting camera spot that Reset restores.
            Camera.Instance.Position = new Vector2(6000, 1030);

            for (int i = 0; i < 2; i++)
            {
                // Only slots with a pad get a helicopter, so playerList[i] is non-null exactly
                // when playingPlayers[i] has a value. Reset and VerifyVictory rely on this when
                // they index PlayerList.
                if (playingPlayers[i].HasValue)
                {
                    playerList[i] = new HueyCivil(playingPlayers[i].Value, i, this.HelicoStartPositionList[i], this, hasRope);
                }
            }
        }

        private void SetHelicoPositions()
        {
            HelicoStartPositionList.Add(new Vector2(5252, 1040));
            HelicoStartPositionList.Add(new Vector2(6352, 1075));
        }

        #endregion Constructor

        #region Methods

        public override void LoadLevel()
        {
            // The base goes in first, so objective 0 is the base, with id -1.
            AddObjective();

            survivors = new List<Survivor>();

            // The sprite index doubles as the objective id, and victims are numbered in sprite
            // order. For example, sprites "tree", "survivor1", "survivor2" give Base (-1), Victim
            // 1 (id 1) and Victim 2 (id 2).
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                if (spriteList.Sprites[i].sprite.StartsWith("survivor"))
                {
                    // The Survivor receives the last character of the sprite name, along with the
                    // sprite index and position.
                    survivors.Add(new Survivor(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position));
                    // Starts at 0 from its field initializer, which C# runs before the base
                    // constructor calls this method.
                    this.nbOfSurvivors++;
                    AddObjective(spriteList.Sprites[i].position, "Victim " + (nbOfSurvivors).ToString(), i);
                }
                else
                {
                    new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position,
                                            spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity,
                                            spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
                }
            }
        }

        private void AddObjective()
        {
            GameInfo.Instance.ObjectivesPositions.Add(new Vector2(5900, 1200));
            GameInfo.Instance.ObjectivesName.Add("Base");
            GameInfo.Instance.ObjectivesId.Add(-1);

            // Each objective goes into the live and backup lists at matching indices, which
            // ReAddObjective needs.
            GameInfo.Instance.ObjectivesPositionsBCK.Add(new Vector2(5900, 1200));
            GameInfo.Instance.ObjectivesNameBCK.Add("Base");
            GameInfo.Instance.ObjectivesIdBCK.Add(-1);
        }

        private void AddObjective(Vector2 position, string name, int id)
        {
            GameInfo.Instance.ObjectivesPositions.Add(position);
            GameInfo.Instance.ObjectivesName.Add(name);
            GameInfo.Instance.ObjectivesId.Add(id);

            // Same pairing as above: live and backup entries must be added together to stay
            // index-aligned.
            GameInfo.Instance.ObjectivesPositionsBCK.Add(position);
            GameInfo.Instance.ObjectivesNameBCK.Add(name);
            GameInfo.Instance.ObjectivesIdBCK.Add(id);
        }


        public override void Reset()
        {
            this.peopleSaved = 0;
            // Every survivor is put back below, so the count that VerifyVictory lowers at each
            // unload starts again from all of them (Level9 inherits this Reset).
            this.nbOfSurvivors = this.survivors.Count;

            Camera.Instance.Position = new Vector2(6000, 1030);

            for (int i = 0; i < 2; i++)
            {
                // Occupied slots always hold a helicopter here, per the pairing set up in
                // AddPlayers.
                if (playingPlayers[i].HasValue) { playerList[i].Reset(this.HelicoStartPositionList[i]); }
            }

            for (int i = 0; i < this.survivors.Count; i++)
            {
                this.survivors[i].Reset();
            }

            // The base reset runs last; it restores objectives and clears each player's cargo.
            base.Reset();
        }

        public override void Update(GameTime gameTime)
        {
            background.Update(gameTime);

            this.UpdateCameraPosition(gameTime);

            // Victory is decided before base.Update, whose VerifyIfLevelCompleted reads
            // levelCompleted in this same frame.
            if (this.VerifyVictory()) { GameInfo.Instance.levelCompleted = true; }

            base.Update(gameTime);
        }

        private bool VerifyVictory()
        {
            bool result = true;

            for (int i = 0; i < 2; i++)
            {
                if (playingPlayers[i].HasValue)
                {
                    // Unloads only when landed at base with someone aboard, counted as maxPlaces
                    // minus placesLeft. For example, 4 places with 2 left means 2 aboard:
                    // nbOfSurvivors goes from 3 to 1 and peopleSaved rises by 2. Refilling
                    // placesLeft makes this condition false next frame, so each landing unloads
                    // once.
                    if (this.PlayerList[i].landedAtBase && GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft > 0)
                    {
                        this.nbOfSurvivors -= GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                        GameInfo.Instance.playerInfo[i].mass = GameInfo.Instance.playerInfo[i].massEmpty;
                        this.peopleSaved += GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                        GameInfo.Instance.playerInfo[i].placesLeft = GameInfo.Instance.playerInfo[i].maxPlaces;
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    }
                    // Every playing helicopter must be at base and no survivor may remain; one
                    // airborne helicopter or one survivor left blocks the win.
                    if (!this.PlayerList[i].landedAtBase) { result = false; }
                    if (this.nbOfSurvivors != 0) { result = false; }
                }
            }

            return result;
        }

        private float PowerCurveCam(float value)
        {
            // Sign-preserving power curve: 0.5 gives about 0.73 and -0.5 about -0.73, so ratios
            // between 0 and 1 come out larger than they went in.
            return (float)Math.Pow(Math.Abs(value), 0.45f) * Math.Sign(value);
        }

        private void UpdateCameraPosition(GameTime gameTime)
        {
            int numberOfPlayersActive = 0;
            // Starts high so the first active helicopter's Y replaces it; the loop keeps the
            // smallest Y.
            float minHeight = 10000;
            Vector2 position = Vector2.Zero;
            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null)
                {
                    if (playerList[i].Active)
                    {
                        if (playerList[i].position.Y < minHeight)
                        {
                            minHeight = playerList[i].position.Y;
                        }
                        // The positions are averaged, but only the average's X is used; Y is
                        // derived from the zoom below.
                        position += playerList[i].position;
                        numberOfPlayersActive++;
                    }
                }
            }
            if (numberOfPlayersActive != 0)
            {
                position /= numberOfPlayersActive;

                // For example, a smallest Y of 609 gives 609 / 1218 = 0.5 and a zoom1 of about
                // 0.73.
                this.zoom1 = PowerCurveCam(minHeight / 1218);
                if (nbOfPlayer == 2)
                {
                    // Uses playerInfo positions, which base.Update refreshes after this method, so
                    // they lag one frame; vertical gaps count double.
                    this.playerDistance = new Vector2(
                    Math.Abs(GameInfo.Instance.playerInfo[0].position.X - GameInfo.Instance.playerInfo[1].position.X),
                    Math.Abs(GameInfo.Instance.playerInfo[0].position.Y - GameInfo.Instance.playerInfo[1].position.Y) * (2f));
                    float distance = this.playerDistance.Length();
                    // For example, gaps of 600 across and 400 up give (600, 800), length 1000 and
                    // zoom2 of 1. With one player or no gap, zoom2 keeps its last value, which
                    // starts at 1.
                    if (distance != 0)
                    { this.zoom2 = 1000 / distance; }
                }

                // The smaller candidate wins and is then clamped to minZoom..maxZoom.
                if (zoom1 < zoom2) { Camera.Instance.Zoom = zoom1; }
                else { Camera.Instance.Zoom = zoom2; }
                if (Camera.Instance.Zoom < minZoom)
                { Camera.Instance.Zoom = minZoom; }
                else if (Camera.Instance.Zoom > maxZoom)
                { Camera.Instance.Zoom = maxZoom; }

                // Camera Y follows the zoom alone: 0.9 gives 958.4 and 0.4 gives 468.4.
                position.Y = 980 * (Camera.Instance.Zoom + 0.18f) - 100;
                if (position.X < -2303) { position.X = -2303; }
                else if (position.X > 20176) { position.X = 20176; }

                // Remembered for frames with no active helicopter.
                oldCamPos = position;

                Camera.Instance.Update(gameTime, position);
            }
            else
            {
                Camera.Instance.Update(gameTime, oldCamPos);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The background is drawn before the base draw, so components appear over it.
            background.Draw(gameTime);
            base.Draw(gameTime);
        }

        #endregion Methods
    }
}
