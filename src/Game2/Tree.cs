/*
 * Builds a tree that can be destroyed. It registers itself in GameInfo's drawable list and gets a
 * rectangle collision geom built from its low-res texture. Each collision subtracts damage chosen
 * by the other geom's name. Once life reaches 0 or less, the tree plays the timber sound and
 * becomes inactive, and Reset restores full life.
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
    class Tree : DrawableComponent
    {
        /// <summary>
        /// Starts at 100 and is lowered only by collisions. Reset sets it back to 100.
        /// </summary>
        int life = 100;
        public Tree(string type, string name, Vector2 position, float rotation, float scale, int intensity, int alpha, bool visible)
            : base(0)
        {
            this.type = type;
            this.name = name;
            this.intensity = intensity;
            this.alpha = alpha;
            this.visible = visible;
            this.scale = scale;
            startPosition = position;
            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/" + type + "/" + name);
            textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/" + type + "/lowres/" + name);

            // Intensity scales the RGB channels and alpha sets the transparency, both on a 0–255
            // range. Example: intensity 255 and alpha 128 give white at about half opacity.
            color = new Color(intensity / 255f, intensity / 255f, intensity / 255f, alpha / 255f);
            origin = new Vector2((texture.Width / 2), (texture.Height / 2));
            GameInfo.Instance.DrawableComponentList.Add(this); //tell the game that we have a new drawable object

            geom = new Geom();
            // The collision shape comes from the low-res texture and is placed at the start
            // position.
            geom.CreateRectangleGeom(textureLowRes, position);
            geom.OnCollision += OnCollision;
            geom.collisionCategory = 9;
            geom.team = 9;
            geom.scale = 4f;
            geom.name = "tree";
            this.name = name;
            geom.notCollidingList.Add((int)CollisionCategory.BACKGROUND);

            this.scale = 1f;
            origin = new Vector2((texture.Width / 2), (texture.Height / 2));
            geom.position = position;
            geom.Active = true;
        }

        public override void Reset()
        {
            life = 100;
            base.Reset();
        }

        private void OnCollision(Geom geom1, Geom geom2)
        {
            // Damage by projectile name: bullet 30, rocket 60, gunnerbullet 10, antiairbullet 35,
            // and any other name does nothing. Example: two rockets take life from 100 to 40 to
            // -20, felling the tree on the second hit, while four bullets are needed (100, 70, 40,
            // 10, -20).
            if (geom2.name == "bullet")
                life -= 30;
            else if (geom2.name == "rocket")
                life -= 60;
            else if (geom2.name == "gunnerbullet")
                life -= 10;
            else if (geom2.name == "antiairbullet")
                life -= 35;

            if (life <= 0 )
            {
                SoundManagerInGame.Instance.PlaySound(SoundInGame.timber);
                Active = false;
            }
        }
    }
}
