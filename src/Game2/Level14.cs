/*
 * Runs a rescue level: LoadLevel turns each loaded sprite entry into a game object and registers
 * every survivor as a map objective. Update moves the camera and then checks for completion, and
 * Reset returns players, survivors and trees to their start state. The level is complete only when
 * every playing helicopter is landed at base and the number of people unloaded there equals the
 * number of survivors loaded. Unloading happens inside VerifyVictory, which Update calls every
 * frame. The constructor must fill the start positions before creating players, because AddPlayers
 * reads them by player slot.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace Game2
{
    class Level14 : Level
    {
        Level3BG background;
        List<Survivor> survivors;
        /// <summary>
        /// Counts the survivor sprites found by LoadLevel; Update compares peopleSaved against it.
        /// </summary>
        int nbOfSurvivors;

        public Level14(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(14, nbOfPlayer, playingPlayers)
        {
            this.controllingPlayer = controllingPlayer;
            HelicoStartPositionList = new List<Vector2>();
            SetHelicoPositions();
            AddPlayers();

            background = new Level3BG();
        }


        /// <summary>
        /// Creates a Blackhawk for each occupied slot among the first two, placing slot i at start
        /// position i; null slots get no helicopter.
        /// </summary>
        void AddPlayers()
        {
            Camera.Instance.Position = new Vector2(-400, 1035);
            for (int i = 0; i < 2; ++i)
            {
                if (playingPlayers[i] != null)
                    this.PlayerList[i] = new Blackhawk((PlayerIndex)playingPlayers[i], i, HelicoStartPositionList[i], this, true);
            }
        }

        void SetHelicoPositions()
        {
            // Entries 0 and 1 belong to player slots 0 and 1; AddPlayers and Reset both index this
            // list by slot, so it needs two entries.
            HelicoStartPositionList.Add(new Vector2(-659, 1035));
            HelicoStartPositionList.Add(new Vector2(-247, 1040));
        }


        /// <summary>
        /// Adds the base objective first, then walks the sprite entries in order, so survivor
        /// objectives are named Victim 1, Victim 2 and so on in sprite order, each carrying its
        /// sprite index as id.
        /// </summary>
        public override void LoadLevel()
        {
            AddObjective();
            survivors = new List<Survivor>();
            for (int i = 0; i < this.spriteList.Sprites.Length; i++)
            {
                // The name tests run in this order, so a name is handled by the first branch it
                // matches, and names matching none become plain drawable components.
                if (spriteList.Sprites[i].sprite.StartsWith("survivor"))
                {
                    // The last character of the sprite name is passed on, e.g. "survivor2" passes
                    // '2'.
                    survivors.Add(new Survivor(spriteList.Sprites[i].sprite[spriteList.Sprites[i].sprite.Length - 1], i, spriteList.Sprites[i].position));
                    nbOfSurvivors++;
                    AddObjective(spriteList.Sprites[i].position, "Victim " + nbOfSurvivors.ToString(), i); 
                }
                else if (spriteList.Sprites[i].sprite == "evehicle1")
                {
                    // Only the exact name "evehicle1" matches here; the created object is not kept
                    // by this level.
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
        /// Registers the base at (-400, 1100) with id -1, a value no sprite index can take, in both
        /// the live and BCK lists so the two stay parallel.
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
        /// Appends one entry to each of the six lists, so the position, name and id lists keep
        /// equal lengths and shared indexes.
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
        /// The camera moves before the victory check, and base.Update runs last. VerifyVictory
        /// comes first in the condition, so its unloading runs every frame even when the later
        /// tests fail.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            UpdateCameraPosition(gameTime);
            if (VerifyVictory() && peopleSaved == nbOfSurvivors && !GameInfo.Instance.levelFailed)
                GameInfo.Instance.levelCompleted = true;

            base.Update(gameTime);
        }
     

        /// <summary>
        /// Clears the rescue count, returns helicopters to their slot start positions, and calls
        /// Reset on every survivor and on each component whose geometry name starts with "tree".
        /// base.Reset runs last.
        /// </summary>
        public override void Reset()
        {
            peopleSaved = 0;
            Camera.Instance.Position = new Vector2(-400, 1035);
            for (int i = 0; i < 2; ++i)
                if (playingPlayers[i] != null)
                    PlayerList[i].Reset(HelicoStartPositionList[i]);
            for (int i = 0; i < survivors.Count; i++)
            {
                survivors[i].Reset();
            }
            for (int i = 0; i < GameInfo.Instance.DrawableComponentList.Count; i++)
            {
                // The two null checks guard the name test; components without geometry or a name
                // are skipped.
                if (GameInfo.Instance.DrawableComponentList[i].geom != null && GameInfo.Instance.DrawableComponentList[i].geom.name != null && GameInfo.Instance.DrawableComponentList[i].geom.name.StartsWith("tree"))

                    GameInfo.Instance.DrawableComponentList[i].Reset();
            }


            base.Reset();

        }

        /// <summary>
        /// For each playing slot landed at base with people aboard, it unloads them: mass returns
        /// to the empty mass, the carried count maxPlaces - placesLeft is added to peopleSaved, the
        /// seats are refilled and a sound plays. Example: maxPlaces 4 and placesLeft 1 add 3. It
        /// returns true only if every playing slot is landed at base, and true when no slot is
        /// playing.
        /// </summary>
        bool VerifyVictory()
        {
            bool win = true;
            for (int i = 0; i < 2; ++i)
            {
                if (playingPlayers[i] != null)
                {
                    if (PlayerList[i].landedAtBase && (GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft > 0))
                    {
                        GameInfo.Instance.playerInfo[i].mass = GameInfo.Instance.playerInfo[i].massEmpty;
                       peopleSaved += GameInfo.Instance.playerInfo[i].maxPlaces - GameInfo.Instance.playerInfo[i].placesLeft;
                        GameInfo.Instance.playerInfo[i].placesLeft = GameInfo.Instance.playerInfo[i].maxPlaces;
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    }
                    if (!PlayerList[i].landedAtBase)
                        win = false;
                }
            }
            return win;
        }

        /// <summary>
        /// Raises |value| to the power 0.65 and keeps the sign; for inputs between 0 and 1 the
        /// result is larger than the input, e.g. 0.85 gives about 0.90.
        /// </summary>
        float PowerCurveCam(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 0.65f) * Math.Sign(value);
        }
        /// <summary>
        /// Frames the active helicopters. X is their mean, and the zoom is the smaller of a
        /// height-based and a separation-based zoom, clamped to [minZoom, maxZoom]. Y is then
        /// derived from that zoom.
        /// </summary>
        void UpdateCameraPosition(GameTime gameTime)
        {
            int nbPlayer = 0;
            // Starts at 10000 so the loop keeps the smallest Y among active players, despite the
            // name.
            float max = 10000;
            Vector2 camPos = Vector2.Zero;
            for (int i = 0; i < 2; ++i)
                if (playerList[i] != null && playerList[i].Active)
                {
                    if (playerList[i].position.Y < max)
                        max = playerList[i].position.Y;
                    camPos += playerList[i].position;
                    nbPlayer++;
                }

            if (nbPlayer != 0)
            {
                camPos /= nbPlayer;
                // Example: a smallest Y of 1035 gives 1035 / 1218 ≈ 0.85 and a zoom of about 0.90.
                zoom1 = PowerCurveCam(max / 1218f);

                if (this.nbOfPlayer == 2)
                {
                    // Vertical separation counts double. For example, 600 apart in X and 200 in Y
                    // gives (600, 400), length about 721, so zoom2 ≈ 1.39. zoom2 changes only
                    // here, so with one player or zero distance it keeps its earlier value.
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

                // Y comes from the zoom, not from the players; e.g. zoom 0.9 gives 950 × 1.123 ≈
                // 1067.
                camPos.Y = 950 * (Camera.Instance.Zoom + 0.223f);

                // Keeps the camera centre within the horizontal range [-2021, 15988].
                if (camPos.X < -2021)
                    camPos.X = -2021;
                else if (camPos.X > 15988)
                    camPos.X = 15988;
                // Saved so that frames with no active helicopter hold the camera at its last
                // framed position.
                oldCamPos = camPos;

                Camera.Instance.Update(gameTime, camPos);
            }
            else
                Camera.Instance.Update(gameTime, oldCamPos);
        }




        /// <summary>
        /// The background is drawn before the base content so the level draws over it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            background.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
} 
