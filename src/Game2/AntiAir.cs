#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Game2
{
    /// <summary>
    /// Ground gun that fires a pooled bullet about every 1.2 s while attack is set, and shows a
    /// muzzle flash for about 50 ms after each shot.
    /// </summary>
    class AntiAir : NPC
    {
        private Texture2D textureMuzzleFlash;

        private List<AntiAirBullet> bulletList;
        private List<AntiAirBullet> activeBulletList;

        float timerShot;
        bool shoot;
        bool shooting;

        /// <summary>
        /// In milliseconds; the value is reset to 301 whenever attack is off.
        /// </summary>
        float timerShooting = 301; //initialized to over 300ms to shoot as soon an enemy is near !

        public AntiAir(char nameid, int id, Vector2 position)
        {
            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/evehicle1");
            textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/lowres/evehicle1");

            this.id = id;

            // création de sa géométrie pour la physique
            geom = new Geom();
            // The collision shape is built from the low-res texture, while drawing uses the full
            // texture.
            geom.CreateRectangleGeom(textureLowRes, Vector2.Zero);
            geom.OnCollision += OnCollision;
            geom.collisionCategory = (int)CollisionCategory.Enemy;
            geom.team = (int)EntityTeam.NPC;
            geom.scale = 4;

            // Collisions with BasicEnnemy geoms are ignored.
            geom.notCollidingList.Add((int)CollisionCategory.BasicEnnemy);
            geom.name = "antiair";

            name = "antiair";

            startPosition = position;

            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            geom.position = position;

            textureMuzzleFlash = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/muzzleflash");

            spriteEffect = SpriteEffects.None;

            ChangeState(new GunnerIdleState());
            side = 1;

            activeBulletList = new List<AntiAirBullet>();
            bulletList = new List<AntiAirBullet>();

            // The bullet pool has a fixed size of five. If all five are active, a shot finds no
            // free bullet and none is spawned.
            for (int i = 0; i < 5; i++)
            {
                bulletList.Add(new AntiAirBullet(Vector2.Zero, Vector2.Zero, 0, 0, 0));
            }
        }

        public override void Update(GameTime gameTime)
        {
            UpdateWeapon(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Manage new bullet and timer and update the existing bullets
        /// </summary>
        private void UpdateWeapon(GameTime gameTime)
        {
            // on met a jour les balles actives
            for (int i = 0; i < activeBulletList.Count; i++)
            {
                activeBulletList[i].Update(gameTime);

                if (!activeBulletList[i].Active)
                {
                    // Removing at i shifts the following bullet into i, so i steps back to it.
                    activeBulletList.RemoveAt(i);
                    i--;
                }
            }

            if (attack)
            {
                // get the launching angle
                Vector2 direction = target - geom.position;

                // If target equals the position, the zero vector normalizes to NaN.
                direction = Vector2.Normalize(direction);
                // Flips the aim horizontally to match the side the gun faces.
                direction.X *= side;

                // Adds random spread of up to ±0.25 to X after normalization, so the direction is
                // no longer unit length.
                direction.X += RandomRecoil();

                // The angle is measured from +X, positive counter-clockwise in math terms, within
                // -π..π.
                float angle = SignedAngle(new Vector2(1, 0), direction);

                timerShooting += (float)gameTime.ElapsedGameTime.TotalMilliseconds;


                // faire spawn des balles
                if (timerShooting > 1200)
                {
                    for (int i = 0; i < bulletList.Count; i++)
                    {
                        if (bulletList[i].Active == false)
                        {
                            activeBulletList.Add(bulletList[i]);
                            // Bullets spawn 10 units above the vehicle centre, and the bullet's
                            // index is the active count after adding.
                            bulletList[i].Reset(new Vector2(geom.position.X, geom.position.Y - 10f), direction, angle, side, activeBulletList.Count);
                            break;
                        }
                    }
                    // shoot turns on the muzzle flash, and shooting starts the 50 ms flash timer.
                    shooting = true;
                    shoot = true;
                    timerShooting = 0;
                }
            }
            else
                timerShooting = 301; //initialized over 300ms to shoot as soon an enemy is near !

            if (shooting)
            {
                timerShot += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (timerShot > 50)
                {
                    // After 50 ms the flash ends and both flags are cleared.
                    timerShot = 0;
                    shoot = false;
                    shooting = false;
                    return;
                }
            }
            else
                timerShot = 0;
        }

        /// <summary>
        /// Get a random value between -0.25f and 0.25f
        /// </summary>
        /// <returns></returns>
        private float RandomRecoil()
        {
            // A roll of 51 to 99 makes the value negative; 0 to 50 keeps it positive.
            int signe = 1;
            if (random.Next(100) > 50)
                signe *= -1;

            return (float)(signe * random.NextDouble() / 4);
        }

        /// <summary>
        /// Calcul the angle between two vector
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        private float SignedAngle(Vector2 v1, Vector2 v2)
        {
            //With atan2
            float cross = v1.X * v2.Y - v1.Y * v2.X;     // z magnitude of vector cross product (could also calc full vector result and use its magnitude)
            // atan2 of the cross and dot products gives the signed angle. For example, (1,0) to
            // (0,1) gives +π/2.
            return (float)Math.Atan2(cross, Vector2.Dot(v1, v2));      // angle between v1 and v2
        }

        /// <summary>
        /// Draw the vehicle, its bullets and the muzzle flash
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (Active)
            {
                for (int i = 0; i < activeBulletList.Count; i++)
                {
                    activeBulletList[i].Draw(gameTime);
                }
                
                if (shoot)
                {
                    // A separate sprite batch with the level transform draws the flash centred on
                    // the vehicle.
                    GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred,
                              BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);

                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(textureMuzzleFlash, geom.position,null, Color.White, geom.angle,
                        new Vector2(textureMuzzleFlash.Width / 2, textureMuzzleFlash.Height / 2), 1, spriteEffect, 0.0f);

                    GameInfo.Instance.ScreenManager.SpriteBatch.End();
                }
                
                base.Draw(gameTime);
            }
        }

        /// <summary>
        /// Event called when a collision appears
        /// </summary>
        /// <param name="geom1"></param>
        /// <param name="geom2"></param>
        private void OnCollision(Geom geom1, Geom geom2)
        {
            if (geom2.collisionCategory == (int)CollisionCategory.Bullet)
            {
                // A bullet hit costs 35 life and a platform hit costs 20, so three bullets destroy
                // a vehicle at full life (100→65→30→-5).
                life -= 35;
            }
            else if (geom2.collisionCategory == (int)CollisionCategory.Plateforme)
            {
                life -= 20;
            }

            if (life <= 0)
            {
                // Retires every bullet in flight, stepping back after each removal.
                for (int i = 0; i < activeBulletList.Count; i++)
                {
                    activeBulletList[i].Active = false;
                    activeBulletList.RemoveAt(i);
                    i--;
                }

                // Death counts the kill, plays the tank explosion sound, deactivates the vehicle
                // and removes its objective.
                GameInfo.Instance.enemyKilled++;
                SoundManagerInGame.Instance.PlaySound(SoundInGame.tankexplosion);
                Active = false;
                RemoveObjective();
            }
        }
    }
}
