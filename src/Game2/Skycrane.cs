/*
 * Builds and runs one player's Skycrane, a helicopter with one payload place and a rope it always
 * carries. The constructor loads its looping sound and per-player sprite and sets up a geom that
 * ignores BALL collisions. Each active frame fades the engine sound in and weights the rope for a
 * carried load. Presses of X become pick-up requests or drops through shared playerInfo flags, and
 * the triggers move the winch. The inherited engine and physics steps run last. At zero life it
 * explodes once and is deactivated.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Game2
{
    class Skycrane : Helicopter
    {
        #region Sound

        private SoundEffect helico;
        private bool winchStarted;

        #endregion

        private Rope rope;
        private float timerCollision;
        private float timerTakeObj;
        private bool pressTakeObj;

        #region Constructor

        public Skycrane(PlayerIndex playerIndex, int playerid, Vector2 position, Level level)
            : base(playerIndex, playerid, position, level)
        {
            // Update game info
            GameInfo.Instance.helicoType = HelicoType.SKYCRANE;

            // Sound
            helico = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/skycrane");
            // The loop starts at volume 0 and UpdateSound fades it in by 0.01 per frame.
            helicoSoundInstance = helico.CreateInstance();
            helicoSoundInstance.IsLooped = true;
            helicoSoundInstance.Volume = 0f;

            // Animation
            animationPlayer = new AnimationPlayer();

            // Texture
            textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/lowres/Skycrane");
            Texture2D textureLowResFlipped = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/lowres/SkycraneFlip");
            // The player id is appended to the asset name, so each slot gets its own sprite sheet.
            textureFly = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/Skycrane" + playerId);
            animFly = new Animation(textureFly, 16, 350, true, 4, 4);
            animationPlayer.PlayAnimation(animFly);
            animationPlayer.play = false;

            // Power
            maxTrust = -1.05f;
            maxTrustAlarm = -0.9f;
            trustFactor = 0.0025f;

            // Geom
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
            {
                // Easy moves the alarm threshold from -0.9 to -0.95 and builds the geom with 15
                // instead of 16.
                maxTrustAlarm = -0.95f; // Easier

                geom = new Geom(15, new Vector2(0.03f, 0.03f)); // For physics engine
            }
            else
            {
                geom = new Geom(16, new Vector2(0.03f, 0.03f)); // For physics engine
            }

            // Equal values register the helicopter as unloaded, and a drop restores mass from
            // massEmpty.
            GameInfo.Instance.playerInfo[playerId].mass = geom.mass;
            GameInfo.Instance.playerInfo[playerId].massEmpty = geom.mass;

            geom.position = new Vector2(position.X, position.Y);
            geom.CreateRectangleGeom(textureLowRes, textureLowResFlipped, geom.position);
            geom.collisionCategory = (int)CollisionCategory.Helicopter;
            geom.affectedByGravity = true;
            geom.affectedByPhysics = true;
            geom.antiAngleForce = 0.99f;
            geom.scale = 4;
            geom.team = playerId;
            geom.tag = this;
            // BALL is added to notCollidingList here, which the Blackhawk does not do.
            geom.notCollidingList.Add((int)CollisionCategory.BALL);

            InitGeom();

            side = 1;

            // Payload position
            GameInfo.Instance.playerInfo[playerId].placesLeft = 1;
            // UpdateRope treats placesLeft 0 as carrying a load, and a drop sets it back to 1.
            GameInfo.Instance.playerInfo[playerId].maxPlaces = 1;
            // With helicoOffset -10, Rope.Solve flags masses that rise above a point 10 units over
            // the anchor point. The rope is always created, so Reset and Draw use it without a
            // null check.
            rope = new Rope((-10), -340, position, playerId, 20, 3, 2.5f, 15, 0.2f, new Vector2(0, 0.2f), new Vector2(0.15f, 0.15f), 0.005f, 0.2f, 2.0f);
        }
        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                UpdateSound();
                UpdateRope(gameTime);
                UpdateEngine(gameTime);
                UpdatePhysics();

                // Explode runs before Active is cleared, so the block is skipped afterwards and
                // the explosion happens once.
                if (life <= 0)
                {
                    Explode();
                    Active = false;
                }

                // This helicopter times the shared heliCollision flag and clears it after more
                // than 1000 ms.
                if (GameInfo.Instance.heliCollision == true)
                {
                    timerCollision += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (timerCollision > 1000)
                    {
                        timerCollision = 0;
                        GameInfo.Instance.heliCollision = false;
                    }
                }

            }
            // The base update runs even when the helicopter is inactive.
            base.Update(gameTime);
        }

        private void UpdateSound()
        {
            helicoSoundInstance.Pitch = trustPitch;

            // The volume rises only with at least one player and the engine started, and stops at
            // soundVolume.
            if (GameInfo.Instance.numberOfPlayer != 0 &&
                    engineStarted == true &&
                    helicoSoundInstance.Volume < GameInfo.Instance.soundVolume)
            {
                helicoSoundInstance.Volume = MathHelper.Min(helicoSoundInstance.Volume + 0.01f, GameInfo.Instance.soundVolume);
            }

            if (engineStarted == true)
                helicoSoundInstance.Play();
        }

        /// <summary>
        /// With no place left, the rope is treated as loaded: gravity rises from 0.2 to 0.25 and
        /// vertical air friction falls from 0.15 to 0.05, so it hangs heavier and is damped less.
        /// </summary>
        private void UpdateRope(GameTime gameTime)
        {
            // Update rope mass and characteristics
            if (GameInfo.Instance.playerInfo[playerId].placesLeft == 0)
            {
                // heavy object at end of rope
                rope.gravity = new Vector2(0.0f, 0.25f);
                rope.airFrictionConstant.Y = 0.05f;
            }
            else
            {
                // no object at end of rope
                rope.gravity = new Vector2(0.0f, 0.2f);
                rope.airFrictionConstant.Y = 0.15f;
            }

            // Update physics of rope
            rope.Update(gameTime, new Vector2(geom.position.X + 40 * side, geom.position.Y + 20), height);

            // Determine if we want to load/offload the rope
            if (oldGamePadState.IsButtonUp(Buttons.X))
            {
                // Only a frame where X was up last frame and is down now counts, so holding X acts
                // once.
                if (currentGamePadState.IsButtonDown(Buttons.X))
                {
                    // A lifted load is dropped: dropObj signals the drop, the carry flags clear,
                    // the place is freed and mass returns to massEmpty.
                    if (GameInfo.Instance.playerInfo[playerId].objOnRope == true && GameInfo.Instance.playerInfo[playerId].lifted == true)
                    {
                        // dropping object
                        GameInfo.Instance.playerInfo[playerId].dropObj = true;
                        GameInfo.Instance.playerInfo[playerId].lifted = false;
                        GameInfo.Instance.playerInfo[playerId].objOnRope = false;
                        GameInfo.Instance.playerInfo[playerId].placesLeft = 1;
                        // Resets mass to the empty value.
                        GameInfo.Instance.playerInfo[playerId].mass = GameInfo.Instance.playerInfo[playerId].massEmpty;
                    }
                    else if (GameInfo.Instance.playerInfo[playerId].objOnRope == false)
                    {
                        // Otherwise an empty rope raises takeObj as a pick-up request. With an
                        // object on the rope that is not lifted, the press does nothing.
                        pressTakeObj = true;
                        GameInfo.Instance.playerInfo[playerId].takeObj = true;
                    }
                }
            }

            // takeObj stays set for just over 500 ms, about 30 frames at 60 fps, then both flags
            // clear. A second press inside that window does not restart the timer.
            if (pressTakeObj == true)
            {
                timerTakeObj += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (timerTakeObj > 500)
                {
                    timerTakeObj = 0;
                    GameInfo.Instance.playerInfo[playerId].takeObj = false;
                    pressTakeObj = false;
                }
            }


            // Determine if we want to wind in or out rope
            if (currentGamePadState.IsButtonDown(Buttons.RightTrigger) == true && rope.distanceY > -340)
            {
                // The right trigger lowers distanceY by 0.5 per frame toward -340. With an object
                // attached, it only winds while distanceY is above -300, so a loaded rope stops at
                // -300.
                if (GameInfo.Instance.playerInfo[playerId].objOnRope == true)
                {
                    if (rope.distanceY > -300)
                    {// decrease rope length (max length can only be reached if no object attached at end)
                        rope.distanceY -= 0.5f;

                        SoundManagerInGame.Instance.PlaySound(SoundInGame.winch);
                        winchStarted = true;
                    }
                }
                else
                {// decrease rope length
                    // On an empty rope the full range down to -340 is allowed, and winchStarted
                    // keeps the sound to one start per pull.
                    rope.distanceY -= 0.5f;

                    if (winchStarted == false)
                    {
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.winch);
                        winchStarted = true;
                    }
                }
            }
            else if (currentGamePadState.IsButtonDown(Buttons.LeftTrigger) == true && rope.distanceY < 0)
            {// increase rope length
                // The left trigger raises distanceY by 0.5 per frame up to 0, and the right
                // trigger takes priority when both are held.
                rope.distanceY += 0.5f;

                if (winchStarted == false)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.winch);
                    winchStarted = true;
                }
            }
            else
            {
                // A running winch sound stops when the rope is at 0 or the left trigger is up.
                // This includes right-trigger presses that can no longer move the rope.
                if (rope.distanceY >= 0 && winchStarted == true)
                {
                    // sound -> WINCH OFF
                    winchStarted = false;
                    SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
                }
                else if (currentGamePadState.IsButtonUp(Buttons.LeftTrigger) == true && winchStarted == true)
                {
                    winchStarted = false;
                    SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
                }

            }
        }

        public override void Reset(Vector2 position)
        {
            // The constructor always creates the rope, and -340 restores the starting length.
            rope.distanceY = -340;

            base.Reset(position);
        }

        #endregion

        #region Explode

        private void Explode()
        {
            // Effects start at the geom position with zero velocity, and the engine loop is
            // stopped.
            SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoExplosion);

            ParticleManager.Instance.explosionEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.explosionEmitter.Start();

            ParticleManager.Instance.smokeExplosionEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.smokeExplosionEmitter.Start();

            helicoSoundInstance.Stop();
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            if (Active)
            {
                // The rope is drawn before the helicopter body, and only while Active.
                rope.Draw();
                base.Draw(gameTime);
            }
        }
        #endregion

        #region Dispose
        public override void Dispose()
        {
            helico = null;

            // The rope is disposed and dropped before the base class disposes its resources.
            if (rope != null)
            {
                rope.Dispose();
                rope = null;
            }

            base.Dispose();
        }

        #endregion
    }
}
