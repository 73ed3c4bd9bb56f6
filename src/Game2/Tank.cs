/*
 * An enemy NPC whose texture pair is picked by a numeric type, with a rectangle collision shape
 * built from the low-resolution texture. Bullet and platform collisions take life away. When life
 * reaches zero, it counts a kill, plays the explosion sound, starts the explosion and smoke
 * emitters at its position, goes inactive and removes its objective. It starts in GunnerIdleState
 * and is drawn only while active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Game2
{
    class Tank : NPC
    {
        public Tank(int nameid, int id, Vector2 position)
        {
            this.id = id;
            // Only nameid 2, 3 and 4 load textures here, each picking a full-size and a matching
            // low-res texture.
            if (nameid == 2)
            {
                texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/evehicle2");
                textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/lowres/evehicle2");

            }
            else if (nameid == 3)
            {

                texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/evehicle3");
                textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/lowres/evehicle3");
            }
            else if (nameid == 4)
            {
                texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/ecannon");
                textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/lowres/ecannon");
            }
            geom = new Geom();
            // The collision rectangle comes from the low-res texture, with geom.scale 4 applied.
            geom.CreateRectangleGeom(textureLowRes, Vector2.Zero);
            geom.OnCollision += OnCollision;
            geom.collisionCategory = (int)CollisionCategory.Enemy;
            geom.team = (int)EntityTeam.NPC;
            geom.scale = 4;
            // Geoms in the BasicEnnemy category are listed as not colliding with this one.
            geom.notCollidingList.Add((int)CollisionCategory.BasicEnnemy);
            geom.name = "tank";
            startPosition = position;
            // Origin is the center of the full-size texture: a 128×64 texture gives (64, 32).
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            geom.position = position;

            spriteEffect = SpriteEffects.None;
            ChangeState(new GunnerIdleState());
            side = 1;

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            if (Active)
            {
                base.Draw(gameTime);
            }
        }

        private void OnCollision(Geom geom1, Geom geom2)
        {
            if (geom2.collisionCategory == (int)CollisionCategory.Bullet)
            {
                // Each bullet hit costs 35 and each platform contact 20. Starting from 100 life,
                // three bullet hits leave 65, then 30, then -5, which destroys it.
                life -= 35;
            }
            else if (geom2.collisionCategory == (int)CollisionCategory.Plateforme)
            {
                life -= 20;
            }

            // Checked after every collision, whatever the category.
            if (life <= 0)
            {
                GameInfo.Instance.enemyKilled++;
                SoundManagerInGame.Instance.PlaySound(SoundInGame.tankexplosion);
                ParticleManager.Instance.explosionEmitter.Reset(geom.position, Vector2.Zero);
                ParticleManager.Instance.explosionEmitter.Start();
                ParticleManager.Instance.smokeExplosionEmitter.Reset(geom.position, Vector2.Zero);
                ParticleManager.Instance.smokeExplosionEmitter.Start();
                Active = false;
                RemoveObjective();
            }
        }
    }
}
