/*
 * Builds and runs one player's Blackhawk helicopter. The constructor loads its looping engine
 * sound and per-player sprite, configures the physics geom and four payload places, and creates a
 * Rope only when hasRope is set. While the helicopter is active, each Update fades the engine
 * sound in, moves the winch from the triggers, runs the inherited engine and physics steps, and
 * explodes it once when life reaches zero. Reset rewinds the rope before the base reset. Draw
 * renders the rope before the body.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Game2
{
    class Blackhawk : Helicopter
    {
        #region Sound

        private SoundEffect helico;
        private bool winchStarted;

        #endregion

        private Rope rope;
        private float timerCollision;

        #region Constructor

        public Blackhawk(PlayerIndex playerIndex, int playerid, Vector2 position, Level level, bool hasRope)
            : base(playerIndex, playerid, position, level)
        {
            // Transfer rope existence
            this.hasRope = hasRope;
            // This is written to the shared GameInfo singleton, so the helicopter constructed last
            // decides the recorded type.
            GameInfo.Instance.helicoType = HelicoType.BLACKHAWK;

            // Sound
            helico = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/blackhawk");
            helicoSoundInstance = helico.CreateInstance();
            helicoSoundInstance.IsLooped = true;
            // The loop starts silent. UpdateSound then raises Volume by 0.01 per frame up to
            // soundVolume; reaching 0.8 takes 80 frames.
            helicoSoundInstance.Volume = 0f;

            // Animation
            animationPlayer = new AnimationPlayer();

            // Texture
            textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/lowres/Blackhawk");
            Texture2D textureLowResFlipped = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/lowres/BlackhawkFlip");
            // The player id is appended to the asset name, so each player slot loads its own
            // sprite sheet.
            textureFly = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/Blackhawk" + playerId);
            animFly = new Animation(textureFly, 16, 350, true, 4, 4);
            animationPlayer.PlayAnimation(animFly);
            animationPlayer.play = false;

            // Power
            maxTrust = -1.05f;
            maxTrustAlarm = -0.85f;
            trustFactor = 0.003f;

            // Geom
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
            {
                // Easy difficulty moves the alarm threshold further below zero, from -0.85 to
                // -0.9, and builds the geom with 15 instead of 16.
                maxTrustAlarm = -0.9f; // Easier

                geom = new Geom(15, new Vector2(0.03f, 0.03f)); // For physics engine
            }
            else
            {
                geom = new Geom(16, new Vector2(0.03f, 0.03f)); // For physics engine
            }

            // mass and massEmpty start equal, so the helicopter is registered as carrying nothing.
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
            // tag points back to this helicopter, so code holding only the geom can reach its
            // owner.
            geom.tag = this;

            // InitGeom runs after every geom field above is set, so it sees the final category,
            // scale and team.
            InitGeom();

            side = 1;

            // Payload position
            GameInfo.Instance.playerInfo[playerId].placesLeft = 4;
            GameInfo.Instance.playerInfo[playerId].maxPlaces = 4;

            // Without a rope the field stays null. Update and Draw test hasRope before using it,
            // and Reset and Dispose test for null.
            if (hasRope)
            {
                // With helicoOffset 20, Rope.Solve treats masses above 20 units below the anchor
                // point as touching the helicopter. distanceY starts at -340, the lowest value the
                // right trigger can reach.
                rope = new Rope(20, -340, position, playerId, 20, 3, 2.5f, 15, 0.2f, new Vector2(0, 0.2f), new Vector2(0.15f, 0.15f), 0.005f, 0.2f, 2.0f);
            }

        }
        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                UpdateSound();
                if (hasRope)
                    UpdateRope(gameTime);
                UpdateEngine(gameTime);
                UpdatePhysics();

                if (life <= 0)
                {
                    // Explode runs before Active is cleared. Clearing Active skips this whole
                    // block on later frames, so the explosion and sound happen only once.
                    Explode();
                    Active = false;
                }


                // heliCollision is a shared flag. This helicopter accumulates its own timer while
                // the flag is set and clears it after more than 1000 ms, about 60 frames at 60
                // fps.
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

            // The base update runs even after the helicopter is inactive.
            base.Update(gameTime);
        }

        private void UpdateSound()
        {
            helicoSoundInstance.Pitch = trustPitch;

            // The fade-in only runs with at least one player and the engine started, and stops
            // once Volume reaches soundVolume.
            if (GameInfo.Instance.numberOfPlayer != 0 && this.engineStarted == true && this.helicoSoundInstance.Volume < GameInfo.Instance.soundVolume)
            {
                this.helicoSoundInstance.Volume = MathHelper.Min(this.helicoSoundInstance.Volume + 0.01f, GameInfo.Instance.soundVolume);
            }

            if (engineStarted == true)
                helicoSoundInstance.Play();
        }

        /// <summary>
        /// The rope anchor is placed 40 units toward the side the helicopter faces and 20 below
        /// geom.position, and Rope.Update adds distanceY to it. The right trigger lowers distanceY
        /// by 0.5 per frame down to -340, and the left trigger raises it up to 0, so it stays in
        /// [-340, 0]. Full travel takes 680 frames, and the right trigger wins when both are held.
        /// </summary>
        private void UpdateRope(GameTime gameTime)
        {
            // Update physics of rope
            rope.Update(gameTime, new Vector2(geom.position.X + 40 * side, geom.position.Y + 20), height);

            // Determine if we want to wind in or out rope
            if (currentGamePadState.IsButtonDown(Buttons.RightTrigger) == true && rope.distanceY > -340)
            {// decrease rope length
                rope.distanceY -= 0.5f;

                // winchStarted makes the winch sound start once per pull rather than on every
                // frame.
                if (winchStarted == false)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.winch);
                    winchStarted = true;
                }
            }
            else if (currentGamePadState.IsButtonDown(Buttons.LeftTrigger) == true && rope.distanceY < 0)
            {// increase rope length
                rope.distanceY += 0.5f;

                if (winchStarted == false)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.winch);
                    winchStarted = true;
                }
            }
            else
            {
                // On any frame where neither trigger moves the rope, a running winch sound stops,
                // whether a limit was hit or the triggers were released.
                if (rope.distanceY >= 0 && winchStarted == true)
                {
                    // sound -> WINCH OFF
                    winchStarted = false;
                    SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
                }
                else if (currentGamePadState.IsButtonUp(Buttons.RightTrigger) == true && winchStarted == true)
                {
                    winchStarted = false;
                    SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
                }
                else
                {
                    if (winchStarted == true)
                    {
                        winchStarted = false;
                        SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
                    }
                }
            }
        }

        public override void Reset(Vector2 position)
        {
            // The rope exists only when hasRope was set. -340 restores the starting length.
            if (rope != null)
                rope.distanceY = -340;

            base.Reset(position);
        }

        #endregion

        #region Explode

        private void Explode()
        {
            // Effects start at the current geom position with zero velocity, and the looping
            // engine sound is stopped.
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
                // The rope is drawn before the helicopter body, and nothing is drawn once Active
                // is false.
                if (hasRope)
                    rope.Draw();
                base.Draw(gameTime);
            }
        }
        #endregion

        #region Dispose
        public override void Dispose()
        {
            helico = null;

            // The rope is disposed and dropped before the base class disposes its own resources.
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
