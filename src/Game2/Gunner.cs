/*
 * Runs an enemy gun emplacement that fires pooled projectiles at a target in timed bursts. Gunner
 * builds fifteen GunnerBullet objects once. Each update it advances the bullets in its active list
 * and drops any that went inactive. When a shot is due it takes the first inactive pooled bullet,
 * moves it into the active list and re-arms it with Reset. A bullet travels a fixed step per
 * update until it hits something or 3000 ms pass, then clears its own Active flag, which the
 * gunner's next update sees. The gunner's collision handler takes damage and, on death, switches
 * off its bullets and counts the kill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Game2
{
    /// <summary>
    /// Gunner Bullet
    /// </summary>
    class GunnerBullet : DrawableComponent
    {
        /// <summary>
        /// Direction
        /// </summary>
        private Vector2 direction;
        /// <summary>
        /// Speed
        /// </summary>
        private float speed = 20;

        /// <summary>
        /// Side
        /// </summary>
        private int side;

        /// <summary>
        /// Timer
        /// </summary>
        public float timer;

        /// <summary>
        /// ID
        /// </summary>
        private int id;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="position"></param>
        /// <param name="direction"></param>
        /// <param name="angle"></param>
        /// <param name="side"></param>
        /// <param name="id"></param>
        public GunnerBullet(Vector2 position, Vector2 direction, float angle, int side, int id)
            : base(0)
        {
            // The gunner's pool calls this constructor with zero values and assigns the real spawn
            // values later in Reset.
            this.side = side;
            this.id = id;
            this.direction = direction;
           

            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/bullet");
            origin = new Vector2(texture.Width / 2, texture.Height / 2);

            geom = new Geom();
            // The shape is built from the texture first; the geom's position is assigned a few
            // steps later and again in every Reset.
            geom.CreateRectangleGeom(texture, geom.position);
            geom.OnCollision += OnCollision;
            geom.angle = angle; 
            geom.team = (int)EntityTeam.NPC;
            geom.position = position;
            geom.name = "gunnerbullet";

            name = "gunnerbullet";

            this.geom.collisionCategory = 7;

            // New bullets start inactive, so the owner's pool treats them as free.
            Active = false;
        }

        /// <summary>
        /// Reset
        /// </summary>
        /// <param name="position"></param>
        /// <param name="direction"></param>
        /// <param name="angle"></param>
        /// <param name="side"></param>
        /// <param name="id"></param>
        public void Reset(Vector2 position, Vector2 direction, float angle, int side, int id)
        {
            // Clearing the timer restarts the 3000 ms lifetime counted in Update, and Active must
            // be set here because Gunner only picks bullets whose Active is false.
            this.timer = 0;
            Active = true;
           
            this.side = side;
            this.id = id;
            this.direction = direction;

            geom.angle = angle; 
            geom.position = position;
            // Called after the new angle and position are assigned, so the geom works from the
            // spawn values rather than where the bullet last was.
            geom.Update();

            SoundManagerInGame.Instance.PlaySound(SoundInGame.gunnerFire);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            if (Active)
            {
                // Lifetime is counted in milliseconds of game time; once it passes 3000 the bullet
                // turns inactive, but it still moves on this last update.
                timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (timer > 3000)
                {
                    Active = false;
                }

                // Direction is renormalized every update because Gunner adds random recoil to X
                // without rescaling. With speed 20 the bullet moves 20 units per update whatever
                // the frame time, e.g. (0.6, 0.8) gives a step of (12, 16).
                direction = Vector2.Normalize(direction);   
                this.geom.position += direction * speed;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            if (texture != null && Active)
            {
                // Each bullet opens its own additive sprite batch with a camera matrix built from
                // factors (1, 1), so overlapping bullets brighten each other.
                this.transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);
                GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, transfoMatrix);            
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texture, geom.position, null, Color.White, geom.angle, origin, 1.0f, SpriteEffects.None, 0.0f);
                GameInfo.Instance.ScreenManager.SpriteBatch.End();
            }
        }

        //explosion
        private void Explode()
        {
            // Plays the impact sound, restarts the shared bullet explosion emitter at the impact
            // point and frees the bullet for reuse by the pool.
            SoundManagerInGame.Instance.PlaySound(SoundInGame.bulletImpact1);

            ParticleManager.Instance.bulletExplosionEmitter.Reset(geom.position, Vector2.Zero);
            ParticleManager.Instance.bulletExplosionEmitter.Start();

            Active = false;
        }

        /// <summary>
        /// OnCollision event
        /// </summary>
        /// <param name="geom1"></param>
        /// <param name="geom2"></param>
        void OnCollision(Geom geom1, Geom geom2)
        {
            // Any contact explodes the bullet. Only a geom named "helico" also loses one life, and
            // its tag must then hold a Helicopter or the cast throws.
            Explode();

            geom2.Colliding = false;
            if (geom2.name == "helico")
            {
                ((Helicopter)geom2.tag).life -= 1;       
            }
        }
    }

    /// <summary>
    /// An NPC that owns a bullet pool and drives its firing from the attack flag, target, side and
    /// random fields, which this class uses but does not declare.
    /// </summary>
    class Gunner : NPC
    {
        private Texture2D textureMuzzleFlash;

        /// <summary>
        /// For the big bullet
        /// </summary>
        private List<GunnerBullet> bulletList, activeBulletList;
        /// <summary>
        /// For the big bullet
        /// </summary>
        private float timerShot;
        /// <summary>
        /// For the big bullet
        /// </summary>
        private bool shoot, shooting;

        /// <summary>
        /// Timer attack
        /// </summary>
        private float timerAttack;
        /// <summary>
        /// Timer shooting
        /// </summary>
        private float timerShooting = 301;
        /// <summary>
        /// These are the lengths in ms of the firing window and of the whole attack cycle. The
        /// first cycle uses 1000 and 2000, and later cycles redraw both at random in UpdateWeapon.
        /// timerShooting starts above 100 so the first update of an attack fires at once.
        /// </summary>
        private float attackInterval = 1000;
        private float attackWait = 2000;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nameid">Name of a,b or c</param>
        public Gunner(char nameid, int id, Vector2 position)
        {
            // nameid picks the sprite variant. The collision rectangle is built from the low-res
            // texture and scaled by 4, while the drawing origin comes from the full texture.
            this.texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/NPC/gunner" + nameid);
            this.textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/NPC/lowres/gunner" + nameid);

            this.id = id;

            this.geom = new Geom();
            this.geom.CreateRectangleGeom(this.textureLowRes, Vector2.Zero);
            this.geom.OnCollision += OnCollision;
            this.geom.collisionCategory = (int)CollisionCategory.Enemy;
            this.geom.team = (int)EntityTeam.NPC;
            this.geom.scale = 4;

            this.geom.notCollidingList.Add((int)CollisionCategory.BasicEnnemy);

            this.geom.name = "gunner";
            this.name = "gunner";

            this.startPosition = position;
            this.origin = new Vector2(texture.Width / 2, texture.Height / 2);
            this.geom.position = this.startPosition;
            

            textureMuzzleFlash = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/muzzleflash");
            spriteEffect = SpriteEffects.None;

            ChangeState(new GunnerIdleState());

            this.side = 1;

            // Fifteen bullets are created once and reused, so at most fifteen can be in flight.
            // When all of them are busy, a due shot launches nothing.
            this.activeBulletList = new List<GunnerBullet>();
            this.bulletList = new List<GunnerBullet>();
            for (int i = 0; i < 15; i++)
            {
                this.bulletList.Add(new GunnerBullet(Vector2.Zero, Vector2.Zero, 0, 0, 0));
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            UpdateWeapon(gameTime);
            base.Update(gameTime);
        }
            
        /// <summary>
        /// UpdateWeapon
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateWeapon(GameTime gameTime)
        {
           

            // Advances every in-flight bullet and drops those that went inactive. Stepping i back
            // after RemoveAt keeps the element that slid into slot i from being skipped. Removed
            // bullets stay in bulletList and can be fired again.
            for (int i = 0; i < this.activeBulletList.Count; i++)
            {
                activeBulletList[i].Update(gameTime);
                if (!this.activeBulletList[i].Active)
                {
                    this.activeBulletList.RemoveAt(i);
                    i--;
                }
            }  

            if (this.attack)
            {
                this.timerAttack += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // Attack cycle: while timerAttack is below attackInterval the gunner fires,
                // between attackInterval and attackWait it pauses, and past attackWait both
                // lengths are redrawn and the cycle restarts. For example, an interval of 500 and
                // a wait of 2200 give 500 ms of fire, then about 1700 ms of silence.
                if (this.timerAttack < this.attackInterval)
                {
                    Vector2 direction = this.target - this.geom.position;
                    direction = Vector2.Normalize(direction);

                    // side flips the horizontal aim; the constructor sets it to 1.
                    direction.X = direction.X * this.side;

                    // Recoil shifts X by up to a third either way, so shots spread around the
                    // target line; the bullet renormalizes the vector when it moves.
                    direction.X = direction.X + this.RandomRecoil();
                    // The angle of the aim measured from (1, 0) rotates the bullet sprite.
                    float angle = SignedAngle(new Vector2(1, 0), direction);

                    this.timerShooting += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    // A shot needs more than 100 ms since the last one and at most one fires per
                    // update, so the gunner fires roughly ten shots per second at most.
                    if (this.timerShooting > 100)
                    {
                        for (int i = 0; i < bulletList.Count; i++)
                        {
                            if (!bulletList[i].Active)
                            {
                                activeBulletList.Add(bulletList[i]);
                                // The bullet spawns 10 units above the gunner's centre. The id
                                // passed is the active list size after adding this bullet.
                                bulletList[i].Reset(new Vector2(this.geom.position.X, this.geom.position.Y - 10), direction, angle, this.side, this.activeBulletList.Count);
                                break;
                            }
                        }
                        // The flags are raised even when no pooled bullet was free, so the muzzle
                        // flash still shows.
                        this.shooting = true;
                        this.shoot = true;
                        this.timerShooting = 0;
                    }
                }
                else if (this.timerAttack > attackWait)
                {
                    // Random.Next excludes its upper bound, so the firing window is 300 to 799 ms
                    // and the full cycle 2000 to 2499 ms.
                    attackInterval = this.random.Next(300, 800);
                    attackWait = this.random.Next(2000, 2500);
                    this.timerAttack = 0;
                }
            }

            //si vise pas, mettre vitesse a zero
            if (!this.attack)
            {
                // Parking the counter at 301 means the next attack fires on its first update.
                this.timerShooting = 301;
            }

            if (this.shooting)
            {
                // The muzzle flash stays up for just over 50 ms after a shot, then shoot and
                // shooting clear together.
                this.timerShot += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (this.timerShot > 50)
                {
                    this.timerShot = 0;
                    this.shoot = false;
                    this.shooting = false;
                }
            }
            else
            {
                this.timerShot = 0;
            }
        }

        /// <summary>
        /// RandomRecoil
        /// </summary>
        /// <returns></returns>
        private float RandomRecoil()
        {
            int sign = 1;
            // Next(100) > 50 holds for 51 to 99, so the sign turns negative 49 times in 100. The
            // magnitude is NextDouble()/3, which lies in [0, 1/3).
            if (random.Next(100) > 50)
            {
                sign = sign * -1;
            }
            return (float)(sign * random.NextDouble() / 3);
        }

        private float SignedAngle(Vector2 v1, Vector2 v2)
        {
            // The atan2 of the 2D cross and dot products gives the signed angle from v1 to v2,
            // between -π and π. For example, v1 (1, 0) and v2 (0, 1) give cross 1 and dot 0, so
            // the angle is π/2.
            float cross = v1.X * v2.Y - v1.Y * v2.X;

            return (float)Math.Atan2(cross, Vector2.Dot(v1, v2));
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            if (this.Active)
            {
                // Bullets are drawn only while the gunner is active, before the muzzle flash and
                // the gunner sprite itself.
                for (int i = 0; i < this.activeBulletList.Count; ++i)
                {
                    this.activeBulletList[i].Draw(gameTime);
                }

                //if shooting, draw muzzle flah        
                if (shoot)
                {
                    // The flash reuses the matrix already held in transfoMatrix instead of
                    // building one from the camera as bullets do.
                    GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, this.transfoMatrix);
            
                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(textureMuzzleFlash, geom.position, null, Color.White, geom.angle, new Vector2(textureMuzzleFlash.Width / 2, textureMuzzleFlash.Height / 2), 1.0f, spriteEffect, 0.0f);
                    
                    GameInfo.Instance.ScreenManager.SpriteBatch.End();
                }
                base.Draw(gameTime);
            }
        }
        
        /// <summary>
        /// OnCollision
        /// </summary>
        /// <param name="geom1"></param>
        /// <param name="geom2"></param>
        void OnCollision(Geom geom1, Geom geom2)
        {


            // Bullet and platform hits each take 101 life; any other category leaves life
            // unchanged.
            if (geom2.collisionCategory == (int)CollisionCategory.Bullet)
            {
                life -= 101;
            }
            else if (geom2.collisionCategory == (int)CollisionCategory.Plateforme)
            {
                life -= 101;
            }

            if (life <= 0)
            {
                // On death every in-flight bullet is switched off and removed from the active
                // list, so none outlives the gunner; they all remain in the pool.
                for (int i = 0; i < this.activeBulletList.Count; ++i)
                {
                    this.activeBulletList[i].Active = false;
                    this.activeBulletList.RemoveAt(i);  
                    i--;
                }
                // The kill is counted, the death sound and smoke start at the gunner's position,
                // and its objective is removed.
                GameInfo.Instance.enemyKilled++;
                SoundManagerInGame.Instance.PlaySound(SoundInGame.persoHit1);
                ParticleManager.Instance.rocketSmokeExEmitter.Reset(geom.position, Vector2.Zero);
                ParticleManager.Instance.rocketSmokeExEmitter.Start();
                this.Active = false;
                RemoveObjective();
            }
        }
    }
}
