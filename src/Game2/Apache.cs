/*
 * Runs the player's Apache helicopter: the constructor loads its looping rotor sound, sprites and
 * physics body, and pre-allocates a pool of 5 rockets and 25 bullets. Each active frame calls
 * UpdateSound, UpdateWeapons, UpdateEngine and UpdatePhysics in that order, then checks for death
 * and ages the shared helicopter-collision flag. Firing takes an inactive projectile from a pool,
 * resets it and adds it to an active list, and each frame drops projectiles that have gone
 * inactive. FlipSrite sets side, spriteEffect and offsetMuzzleFlash, and UpdateWeapons and Draw
 * read them to aim shots and place the muzzle flash.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Game2
{
    class Apache : Helicopter
    {
        /// <summary>
        /// Source sound; only the looping instance made from it in the constructor is played.
        /// </summary>
        SoundEffect helico;
        /// <summary>
        /// Fixed pools filled once in the constructor; entries are reused and never added or
        /// removed afterwards.
        /// </summary>
        List<ApacheRocket> rocketList;
        List<ApacheBullet> bulletList;
        /// <summary>
        /// Hold references to pool entries that are in flight; an entry is removed from these lists
        /// once its Active turns false.
        /// </summary>
        List<ApacheRocket> activeRocketList;
        List<ApacheBullet> activeBulletList;

        /// <summary>
        /// Milliseconds the muzzle flash has been showing; cleared once it passes 50.
        /// </summary>
        float timerShot;
        /// <summary>
        /// Starts above the 120 ms bullet interval so the first frame the left trigger is held
        /// fires at once.
        /// </summary>
        float timerShooting = 301f;
        /// <summary>
        /// Milliseconds since GameInfo.heliCollision was last seen true; the flag is cleared after
        /// 1000 ms.
        /// </summary>
        float timerCollision;
        /// <summary>
        /// shoot makes Draw show the muzzle flash, and shooting makes UpdateWeapons run the flash
        /// timer; both are set and cleared together.
        /// </summary>
        bool shoot = false;
        bool shooting = false;
        // int for the muzzle flash position depending on which way the helicopter is facing :
        int offsetMuzzleFlash; 
        Texture2D textureMuzzleFlash;

        public Apache(Microsoft.Xna.Framework.PlayerIndex playerIndex, int playerId, Vector2 position, Level level) :
            base(playerIndex, playerId, position, level)
        {
            // Records the chosen helicopter type in the shared game info as soon as this object is
            // built.
            GameInfo.Instance.helicoType = HelicoType.APPACHE;
            
            // Sound
            helico = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/apache");
            helicoSoundInstance = helico.CreateInstance();
            helicoSoundInstance.IsLooped = true;
            // Starts silent; UpdateSound raises the volume step by step once the engine is
            // started.
            helicoSoundInstance.Volume = 0;

            // weapons :
            rocketList = new List<ApacheRocket>();
            bulletList = new List<ApacheBullet>();
            activeRocketList = new List<ApacheRocket>();
            activeBulletList = new List<ApacheBullet>();


            // fly animation :
            animationPlayer = new AnimationPlayer();
            textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/lowres/apache");
            Texture2D textureLowResFlip = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/lowres/apacheFlip");
            // The fly texture depends on the player, e.g. playerId 1 loads
            // "Sprites/Helicopter/Apache1".
            textureFly = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/Apache" + playerId.ToString());
            animFly = new Animation(
                textureFly, // texture
                16,           // numero frame 
                350f,       // tempsImage en ms
                true,       // loop
                4,          // lignes
                4);         // collonnes
            animationPlayer.PlayAnimation(animFly);
            // The animation is assigned but play is set to false, so it is not advancing right
            // after construction.
            animationPlayer.play = false;

            // game info
            textureMuzzleFlash = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/muzzleflash");

            // The Geom's first argument is the only thing difficulty changes here; mass values are
            // read back from geom afterwards, so playerInfo gets whatever mass the chosen Geom
            // reports.
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
            {
                geom = new Geom(14f, new Vector2(0.03f, 0.03f));
            }
            else
            {
                geom = new Geom(15f, new Vector2(0.03f, 0.03f));
            }

            // mass and massEmpty start equal, so the helicopter begins with no load.
            GameInfo.Instance.playerInfo[playerId].mass = geom.mass;
            GameInfo.Instance.playerInfo[playerId].massEmpty = geom.mass;
            geom.position = new Vector2(position.X, position.Y);
            // The collision rectangle is built from the low-res textures, one for each facing, at
            // the position just set.
            geom.CreateRectangleGeom(textureLowRes, textureLowResFlip, geom.position);
            geom.collisionCategory = (int)CollisionCategory.Helicopter;
            geom.affectedByGravity = true;
            geom.affectedByPhysics = true;
            geom.antiAngleForce = 0.99f;
            geom.scale = 4f;
            geom.team = playerId;
            geom.tag = this;

            // Called only after every geom field above is set.
            InitGeom();

            // other int :
            side = 1;

            // Initial value only; FlipSrite replaces it with -95 or 133 once the helicopter turns
            // or the Y button toggles its facing.
            offsetMuzzleFlash = -100;
            // No passenger places for this helicopter.
            GameInfo.Instance.playerInfo[playerId].placesLeft = 0;
            GameInfo.Instance.playerInfo[playerId].maxPlaces = 0;

            // engine trust limits
            trustFactor = 0.004f;
            maxTrust = -0.98f;
            maxTrustAlarm = -0.85f;

            //rockets and bullets :

            // rockets :
            for (int i = 0; i <= 4; i++)
            {
                rocketList.Add(new ApacheRocket(playerId, Vector2.Zero, Vector2.Zero, 0f, 1, i));
            }

            //bullets : 
            for (int i = 0; i < 25; i++)
            {
                bulletList.Add(new ApacheBullet(playerId, Vector2.Zero, Vector2.Zero, 0f, 1, 0));
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                UpdateSound();

                // Weapons update before engine and physics, so shots spawn from the position left
                // by the previous frame.
                UpdateWeapons(gameTime);

                UpdateEngine(gameTime);

                UpdatePhysics();

                // On death the explosion plays, Active turns false so later frames skip this
                // block, UpdateWeapons runs a second time this frame, and the emitters of every
                // active rocket are removed.
                if (life <= 0)
                {
                    Explode();
                    Active = false;
                    UpdateWeapons(gameTime);
                    RemoveRocketsEmitter();
                }

                // Clears the shared collision flag after it has stayed set for more than a second,
                // e.g. at 16.7 ms per frame on the 60th frame.
                if (GameInfo.Instance.heliCollision)
                {
                    timerCollision += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (timerCollision > 1000f)
                    {
                        timerCollision = 0;
                        GameInfo.Instance.heliCollision = false;
                    }
                }
            }

            // Runs even when the helicopter is inactive.
            base.Update(gameTime);
        }

        /// <summary>
        /// Removes emitters 0 to 3 from each rocket still in the active list.
        /// </summary>
        void RemoveRocketsEmitter()
        {
            for (int i = 0; i < activeRocketList.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    activeRocketList[i].RemoveEmitter(j);
                }
            }
        }

        /// <summary>
        /// Velocity above 1.5 faces right and below -1.5 faces left. Between those values the
        /// facing is kept, and a fresh press of Y toggles it. Example: velocity X of 2 gives side
        /// 1, no flip and flash offset -95. Velocity X of 0.5 with Y pressed while facing right
        /// gives side -1 and offset 133.
        /// </summary>
        public override void FlipSrite()
        {
            // flip the sprite if the direction of the helicopter is to the left :
            if (geom.velocity.X > 1.5f)
            {
                spriteEffect = SpriteEffects.None;
                side = 1;
                geom.flip = false;
                offsetMuzzleFlash = -95;
            }
            else if (geom.velocity.X < -1.5f)
            {
                spriteEffect = SpriteEffects.FlipHorizontally;
                side = -1;
                geom.flip = true;
                offsetMuzzleFlash = 133;
            }

            // if the direction of the helicotpter changes, also change the side :
            if (oldGamePadState.IsButtonUp(Buttons.Y) && currentGamePadState.IsButtonDown(Buttons.Y)
                    && geom.velocity.X < 1.5f && geom.velocity.X > -1.5f)
            {
                if (spriteEffect == SpriteEffects.None)
                {
                    spriteEffect = SpriteEffects.FlipHorizontally;
                    side = -1;
                    geom.flip = true;
                    offsetMuzzleFlash = 133;
                }
                else
                {
                    spriteEffect = SpriteEffects.None;
                    side = 1; geom.flip = false;
                    offsetMuzzleFlash = -95;
                }
            }
        }

        /// <summary>
        /// Pitch follows trustPitch every call. With players present and the engine started, volume
        /// rises 0.01 per call up to soundVolume; a soundVolume of 0.5 takes 50 calls. The fuel
        /// check comes last, so with fuel below 1 it stops the sound after Play in the same call.
        /// </summary>
        void UpdateSound()
        {
            helicoSoundInstance.Pitch = trustPitch;
            if (GameInfo.Instance.numberOfPlayer != 0 && engineStarted  && helicoSoundInstance.Volume < GameInfo.Instance.soundVolume)
                helicoSoundInstance.Volume = MathHelper.Min(helicoSoundInstance.Volume + 0.01f, GameInfo.Instance.soundVolume);

            if (engineStarted)
                helicoSoundInstance.Play();
            
            if (fuel < 1)
                helicoSoundInstance.Stop();
        }

        /// <summary>
        /// Both particle emitters restart at the helicopter's position with zero orientation, and
        /// the rotor loop is stopped.
        /// </summary>
        void Explode()
        {
            // sound :
            SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoExplosion);
            ParticleManager.Instance.explosionEmitter.Reset(geom.position, new Vector2(0f, 0f));
            ParticleManager.Instance.explosionEmitter.Start();
            ParticleManager.Instance.smokeExplosionEmitter.Reset(geom.position, new Vector2(0f, 0f));
            ParticleManager.Instance.smokeExplosionEmitter.Start();
            helicoSoundInstance.Stop();
        }

        /// <summary>
        /// Rockets fire on the rising edge of the right trigger, one per press. After the pruning
        /// loop i equals the number of active rockets, so a rocket fires only while fewer than 5
        /// are active. If no pooled rocket is inactive, rocket stays null and nothing fires.
        /// </summary>
        void UpdateWeapons(GameTime gameTime)
        {
            int i = 0;

            // Update rockets :
            for (i = 0; i < activeRocketList.Count; i++)
            {
                // Removing shifts the next item into slot i, so i is stepped back to check that
                // item too.
                if (!activeRocketList[i].Active)
                {
                    activeRocketList.RemoveAt(i);
                    i--;
                }
                else
                {
                    activeRocketList[i].Update(gameTime);
                }
            }

            if (oldGamePadState.IsButtonUp(Buttons.RightTrigger) && currentGamePadState.IsButtonDown(Buttons.RightTrigger) && i < 5)
            {
                ApacheRocket rocket = null;

                // Rotates (1, 0) by the body angle. Facing left negates both components, so the
                // shot points backwards along the body. Example: angle 0.1 gives (0.995, 0.0998),
                // and side -1 turns it into (-0.995, -0.0998).
                Matrix matrix = Matrix.CreateRotationZ(geom.angle);
                Vector2 dir = new Vector2(1.0f, 0);
                dir = Vector2.Transform(dir, matrix);
                dir.X *= side;
                if (side == -1)
                {
                    dir.Y *= side;
                }

                for (i = 0; i < rocketList.Count; i++)
                {
                    if (!rocketList[i].Active)
                    {
                        rocket = rocketList[i];
                        // Spawned from position, not geom.position, along with the angle and
                        // facing.
                        rocket.Reset(position, dir, geom.angle, side);
                        activeRocketList.Add(rocket);
                        break;
                    }
                }
            }

            // Update bullets :
            for (i = 0; i < activeBulletList.Count; i++)
            {
                if (!activeBulletList[i].Active)
                {
                    activeBulletList.RemoveAt(i);
                    i--;
                }
                else
                {
                    activeBulletList[i].Update(gameTime);
                }
            }

            // Bullets fire while the left trigger is held, at most one every 120 ms. The timer
            // resets only when a free bullet is found, so with the pool empty it keeps growing and
            // the next freed bullet fires at once. Example: on the first held frame 301 + 16 >
            // 120, so a bullet fires immediately.
            if (currentGamePadState.IsButtonDown(Buttons.LeftTrigger))
            {
                ApacheBullet bullet = null;

                Matrix matrix = Matrix.CreateRotationZ(geom.angle);
                Vector2 dir = new Vector2(1.0f, 0);
                dir = Vector2.Transform(dir, matrix);
                dir.X *= side;
                if (side == -1)
                {
                    dir.Y *= side;
                }

                timerShooting += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (timerShooting > 120)
                {
                    for (i = 0; i < bulletList.Count; i++)
                    {
                        if (!bulletList[i].Active)
                        {
                            bullet = bulletList[i];
                            bullet.Reset(position, dir, geom.angle, side);
                            activeBulletList.Add(bullet);
                            timerShooting = 0f;
                            shoot = true;
                            shooting = true;
                            break;
                        }
                    }                    
                }
            }
            else
            {
                // Releasing the trigger re-arms the timer so the next press fires on its first
                // frame.
                timerShooting = 301f;
            }

            // A fired bullet sets shoot and shooting; the flash lasts about 50 ms.
            if (shooting)
            {
                // The flash clears on the first frame the total passes 50 ms, e.g. the third 20 ms
                // frame; a bullet fired meanwhile does not restart this timer.
                timerShot += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (timerShot > 50)
                {
                    timerShot = 0;
                    shoot = false;
                    shooting = false;
                }
            }
            else
            {
                timerShot = 0.0f;
            }
        }

        /// <summary>
        /// Draws nothing while inactive. Otherwise it draws the active rockets and bullets, then
        /// the muzzle flash in its own SpriteBatch pass, then base.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (Active)
            {
                // Draw rockets :
                for (int i = 0; i < activeRocketList.Count; i++)
                {
                    activeRocketList[i].Draw(gameTime);
                }

                // draw bullets :
                for (int i = 0; i < activeBulletList.Count; i++)
                {
                    activeBulletList[i].Draw(gameTime);
                }

                // Muzzle flash when shooting
                if (shoot)
                {
                    // Uses the transfoMatrix used for this helicopter's drawing, so the flash is
                    // placed in world space like the helicopter.
                    GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);
                    // The origin (offsetMuzzleFlash, -13) shifts the flash toward the nose for the
                    // current facing and rotates it with the body angle.
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(textureMuzzleFlash, geom.position, null, Color.White, geom.angle, new Vector2(offsetMuzzleFlash, -13), 1, spriteEffect, 0);
                    GameInfo.Instance.ScreenManager.SpriteBatch.End();
                }

                base.Draw(gameTime);
            }
        }

        /// <summary>
        /// Clears and releases the projectile pools and active lists before the base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            this.helico = null;
            if (this.bulletList != null)
            {
                this.bulletList.Clear();
                this.bulletList = null;
            }
            if (this.rocketList != null)
            {
                this.rocketList.Clear();
                this.rocketList = null;
            }
            if (this.activeBulletList != null)
            {
                this.activeBulletList.Clear();
                this.activeBulletList = null;
            }
            if (this.activeRocketList != null)
            {
                this.activeRocketList.Clear();
                this.activeRocketList = null;
            }

            this.textureMuzzleFlash = null;
            base.Dispose();
        }
    }
}
