/*
 * Runs one player's civil Huey helicopter. The constructor loads a looped rotor sound, textures
 * and a fly animation, sizes its collision geom by difficulty and sets four passenger places. When
 * asked to, it also builds a winch rope, and on levels 10 and 12 a water bucket. Each Update,
 * while the helicopter is active, it sets the rotor sound, moves the winch with the triggers, runs
 * the engine and physics, and explodes once life reaches zero; the bucket step and the base update
 * run even when it is inactive. The bucket's water state and mass live in the player's shared
 * GameInfo entry, which Reset and Dispose clear before handing over to the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Game2
{
    class HueyCivil : Helicopter
    {
        SoundEffect helico;
        /// <summary>
        /// True while the winch sound plays, so the sound starts once per trigger hold rather than
        /// every update.
        /// </summary>
        bool winchStarted;

        Rope rope;

        Texture2D bucketTex;
        bool hasBucket;

        /// <summary>
        /// Milliseconds since the shared heliCollision flag was first seen set; once this passes
        /// 1000, the flag is cleared.
        /// </summary>
        float timerCollision;

        /// <summary>
        /// Milliseconds into the current water drop; the drop ends at 2000.
        /// </summary>
        float waterDropTimer;
        bool waterDropping;
        /// <summary>
        /// Guards the one-shot work done on the first update of a drop: the drop sound and the
        /// reset to empty mass.
        /// </summary>
        bool waterDroppingSound;
 //---- Constructor -----

        //-----------------------------------------------------------------
       /// <summary>
       /// Constructor of HueyCivil
       /// </summary>
       /// <param name="playerIndex">The controlling gamepad</param>
       /// <param name="playerId">The player number</param>
       /// <param name="position">The initial position</param>
       /// <param name="level">The current level</param>
       /// <param name="hasRope">defines if the winch is attached</param>
        public HueyCivil(PlayerIndex playerIndex, int playerId, Vector2 position, Level level, bool hasRope)
            :base(playerIndex, playerId, position, level)
        {
            this.hasRope = hasRope;

            helico = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/helico");
            helicoSoundInstance = helico.CreateInstance();
            helicoSoundInstance.IsLooped = true;
            // Volume starts at zero so UpdateSound can fade it in by 0.01 per update once the
            // engine starts.
            helicoSoundInstance.Volume = 0.0f;

            animationPlayer = new AnimationPlayer();

            textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/lowres/HueyCivil");
            Texture2D textureLowResFlip = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/lowres/HueyCivilFlip");
            textureFly = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/HueyCivil" + playerId);
            bucketTex = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/bucket");
            animFly = new Animation(textureFly, 16, 350, true, 4, 4);

            animationPlayer.PlayAnimation(animFly);
            // The fly animation is loaded as the current one but left paused.
            animationPlayer.play = false;

            // Rotor parameter init
            maxTrust = -0.95f;
            maxTrustAlarm = -0.8f;

            trustFactor = 0.0035f;

            //Geom parameters init
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
            {
                // On Easy the alarm threshold is -0.85 instead of -0.8, which puts it nearer
                // maxTrust of -0.95.
                maxTrustAlarm = -0.85f;
                geom = new Geom(14, new Vector2(0.03f, 0.03f));
            }
            else
            {
                geom = new Geom(15, new Vector2(0.03f, 0.03f));
            }

            // mass and massEmpty both start at the geom's mass. Filling the bucket adds 0.7 to
            // mass, and dropping the water or calling Reset restores massEmpty.
            GameInfo.Instance.playerInfo[playerId].mass = geom.mass;
            GameInfo.Instance.playerInfo[playerId].massEmpty = geom.mass;

            geom.position = new Vector2(position.X, position.Y);
            geom.CreateRectangleGeom(textureLowRes, textureLowResFlip, geom.position);

            geom.collisionCategory = (int)CollisionCategory.Helicopter;
            geom.affectedByGravity = true;
            geom.affectedByPhysics = true;
            geom.antiAngleForce = 0.99f;
            geom.scale = 4;
            // PhysicManager.VerifyIfCollision skips pairs whose team is equal and not -1, so this
            // geom never collides with another geom tagged with the same player id.
            geom.team = playerId;
            geom.tag = this;

            InitGeom();

            // UpdateRope hangs the rope 40 * side units sideways from geom.position, so side 1
            // puts it 40 units to the right.
            side = 1;
            GameInfo.Instance.playerInfo[playerId].placesLeft = 4;
            GameInfo.Instance.playerInfo[playerId].maxPlaces = 4;

            GameInfo.Instance.helicoType = HelicoType.HUEY;

            if (hasRope)
            {
                // The second argument, -340, matches the winch limit in UpdateRope and the value
                // Reset restores to distanceY.
                rope = new Rope(20, -340, position, playerId, 20, 3, 2.5f, 15f, 0.2f, new Vector2(0, 0.2f), new Vector2(0.15f, 0.15f), 0.005f, 0.2f, 2f);
            }
            // The bucket logic reads rope.endPosition, so it also depends on the rope built above.
            if (GameInfo.Instance.level == 10 || GameInfo.Instance.level == 12)
            {
                hasBucket = true;
            }
        }

//--- Functions ----

        //-----------------------------------------------------------------
        /// <summary>
        /// Update all HueyCivil functions
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                UpdateSound();

                if (hasRope)
                {
                    UpdateRope(gameTime);
                }

                UpdateEngine(gameTime);

                UpdatePhysics();

                // Active becomes false in the same update, so Explode runs only once.
                if (life <= 0)
                {
                    Explode();
                    Active = false;
                }

                if (GameInfo.Instance.heliCollision)
                {
                    // For example, at about 16.7 ms per update the total passes 1000 on the 60th
                    // update (about 1002 ms), and the shared flag is cleared.
                    timerCollision += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    if (timerCollision > 1000)
                    {
                        timerCollision = 0;

                        GameInfo.Instance.heliCollision = false;
                    }
                }
            }

            // Called outside the Active check, so a drop already under way can finish its 2000 ms
            // and stop its emitter after the helicopter is destroyed.
            UpdateBucket(gameTime);

            base.Update(gameTime);
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Update the bucket attached to the anchor of the hook
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateBucket(GameTime gameTime)
        {
            if (hasBucket)
            {
                // The bucket fills when the rope end is past X 10000 and below Y 1117 in world
                // units. The hasWater check below makes it fill only once, until the water is
                // dropped.
                if (rope.endPosition.X > 10000f && rope.endPosition.Y > 1117f)
                {
                    if (!GameInfo.Instance.playerInfo[playerId].hasWater)
                    {
                        GameInfo.Instance.playerInfo[playerId].hasWater = true;
                        GameInfo.Instance.playerInfo[playerId].mass += 0.7f;

                        SoundManagerInGame.Instance.PlaySound(SoundInGame.waterSplash);
                    }
                }
            }

            if (GameInfo.Instance.playerInfo[playerId].hasWater)
            {
                // This is edge detection: the release fires only on the update where X goes from
                // up to down, so holding X does not fire it again.
                if (oldGamePadState.IsButtonUp(Buttons.X) && currentGamePadState.IsButtonDown(Buttons.X))
                {
                    GameInfo.Instance.playerInfo[playerId].hasWater = false;

                    if (playerId == 0)
                    {
                        ParticleManager.Instance.waterDropEmitter1.Start();
                    }
                    else
                    {
                        ParticleManager.Instance.waterDropEmitter2.Start();
                    }
                    
                    waterDropping = true;
                }
            }

            if (waterDropping)
            {
                // On the first update of a drop, play the sound and go back to empty mass. Later
                // updates only move the emitter and advance the timer.
                if (!waterDroppingSound)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.waterDrop);
                    GameInfo.Instance.playerInfo[playerId].mass = GameInfo.Instance.playerInfo[playerId].massEmpty;

                    waterDroppingSound = true;
                }

                if (playerId == 0)
                {
                    // Each update the emitter follows the bucket's bottom edge: rope end Y plus
                    // the bucket texture height, with direction (0, -1).
                    ParticleManager.Instance.waterDropEmitter1.Reset(new Vector2(rope.endPosition.X, rope.endPosition.Y + bucketTex.Height), new Vector2(0, -1));
                }
                else
                {
                    ParticleManager.Instance.waterDropEmitter2.Reset(new Vector2(rope.endPosition.X, rope.endPosition.Y + bucketTex.Height), new Vector2(0, -1));
                }

                waterDropTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // At about 16.7 ms per update the drop lasts roughly 120 updates. Then all drop
                // state resets and the player's emitter stops.
                if (waterDropTimer >= 2000)
                {
                    waterDropTimer = 0;
                    waterDropping = false;
                    waterDroppingSound = false;

                    if (playerId == 0)
                    {
                        ParticleManager.Instance.waterDropEmitter1.Stop();
                    }
                    else
                    {
                        ParticleManager.Instance.waterDropEmitter2.Stop();
                    }
                }
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Update the pitch of rotor sound
        /// </summary>
        private void UpdateSound()
        {
            // trustPitch comes from the base class, so the rotor pitch tracks its value on every
            // update.
            helicoSoundInstance.Pitch = trustPitch;

            // Volume climbs 0.01 per update up to soundVolume. Reaching 1.0 from 0 takes 100
            // updates.
            if (GameInfo.Instance.numberOfPlayer != 0 && engineStarted && helicoSoundInstance.Volume < GameInfo.Instance.soundVolume)
            {
                helicoSoundInstance.Volume = MathHelper.Min(helicoSoundInstance.Volume + 0.01f, GameInfo.Instance.soundVolume);
            }
            if (engineStarted)
            {
                helicoSoundInstance.Play();
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        ///  Update the winch
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateRope(GameTime gameTime)
        {
            // The rope is anchored at geom.position plus (40 * side, 20), and height is passed
            // through to it.
            rope.Update(gameTime, new Vector2(geom.position.X + 40 * side, geom.position.Y + 20), height);

            // distanceY moves in steps of 0.5 inside -340 to 0: the right trigger pushes it toward
            // -340 and the left trigger toward 0. A full travel takes 680 updates. If both
            // triggers are held, the right trigger wins.
            if (currentGamePadState.IsButtonDown(Buttons.RightTrigger) && rope.distanceY > -340)
            {
                rope.distanceY += -0.5f;
                if (!winchStarted)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.winch);
                    winchStarted = true;
                }
            }
            else if (currentGamePadState.IsButtonDown(Buttons.LeftTrigger) && rope.distanceY < 0)
            {
                rope.distanceY += +0.5f;
                if (!winchStarted)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.winch);
                    winchStarted = true;
                }
            }
            else
            {
                // If neither trigger moves the rope, whether because none is pressed or because a
                // limit was reached, a running winch sound is stopped once and the flag is
                // cleared.
                if (rope.distanceY >= 0)
                {
                    if (winchStarted)
                    {
                        winchStarted = false;
                        SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
                    }
                }
                else
                {
                    if (currentGamePadState.IsButtonUp(Buttons.RightTrigger) && winchStarted)
                    {
                        winchStarted = false;
                        SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
                    }
                    else if (winchStarted)
                    {
                        winchStarted = false;
                        SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
                    }
                }
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Resets the helicopter (rotor, water, rope)
        /// </summary>
        /// <param name="position"></param>
        public override void Reset(Vector2 position)
        {
            if (hasRope)
            {
                // Puts the rope back at -340, the end of the range the right trigger drives
                // toward.
                rope.distanceY = -340f;
            }

            // Clears the water and restores empty mass, so a helicopter that is reset mid-carry
            // starts empty.
            GameInfo.Instance.playerInfo[playerId].hasWater = false;
            GameInfo.Instance.playerInfo[playerId].mass = GameInfo.Instance.playerInfo[playerId].massEmpty;
            waterDropping = false;
            waterDroppingSound = false;
            waterDropTimer = 0;

            // Player 0 uses waterDropEmitter1, and any other player id uses waterDropEmitter2; the
            // same split is used in UpdateBucket.
            if (playerId == 0)
            {
                ParticleManager.Instance.waterDropEmitter1.Stop();
            }
            else
            {
                ParticleManager.Instance.waterDropEmitter2.Stop();
            }

            base.Reset(position);
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Creates an explosion and stops the sound
        /// </summary>
        private void Explode() 
        {
            SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoExplosion);

            // Both emitters are placed at the geom's position with a zero direction before they
            // start. The looping rotor sound is then stopped, since it would otherwise keep
            // playing.
            ParticleManager.Instance.explosionEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.explosionEmitter.Start();
            ParticleManager.Instance.smokeExplosionEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.smokeExplosionEmitter.Start();
            helicoSoundInstance.Stop();

        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Draw the Hueycivil
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            if (Active)
            {
                if (hasRope)
                {
                    rope.Draw();

                    if (hasBucket)
                    {
                        // The bucket is drawn in its own SpriteBatch pass using the camera matrix.
                        // It is centred horizontally on the rope end, with its top edge at the
                        // rope end.
                        if (Active && rope.endActive)
                        {
                            transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);
                            GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);
                            GameInfo.Instance.ScreenManager.SpriteBatch.Draw(bucketTex, new Vector2(rope.endPosition.X - bucketTex.Width / 2, rope.endPosition.Y), Color.White);
                            GameInfo.Instance.ScreenManager.SpriteBatch.End();
                        }
                    }
                }
                base.Draw(gameTime);
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Dispose all object to avoid memory leaks
        /// </summary>
        public override void Dispose()
        {
            helico = null;

            // The rope exists only when hasRope was true, so it is disposed only when it was
            // created.
            if (rope != null)
            {
                rope.Dispose();
                rope = null;
            }
            bucketTex = null;

            base.Dispose();
        }
    }
}
