using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Game2
{
    /// <summary>
    /// A physics body that adds itself to PhysicManager.Instance when constructed. One of the
    /// CreateRectangleGeom overloads sets its size, position and textures, and Update then keeps
    /// the bounding rectangle in line with position, scale, angle and flip.
    /// </summary>
    public class Geom
    {
      
        /// <summary>
        /// Set from geomList's count right after AddGeom, so it is the last index of that list at
        /// the moment this geom was registered.
        /// </summary>
        public int id;
        public Vector2 position = Vector2.Zero;
        
        private bool colliding;
        /// <summary>
        /// Holds ids, as in the id field, and is created empty by both constructors.
        /// </summary>
        public List<int> notCollidingList;
        
        private bool active = true;
        public int collisionCategory = -1; // Collision category used for collision check.
        public int team = -1;
        public bool affectedByPhysics;
        public bool affectedByGravity;
        public Vector2 acceleration;
        public Vector2 force;
        public Vector2 maxForce;
        public Vector2 velocity;
        public float angle;
        public float angleForce;
        public float antiAngleForce = 1f;
        public float mass;
        public bool flip;
        public Texture2D textureNoFlip;
        public Texture2D textureFlip;
        public Color[] colorDataNoFlip;
        public Color[] colorDataFlip;
        public Texture2D textureLowres;
        public Texture2D textureDebug;
        public Vector2 textureScale;

        public object tag;
        public float gravity = -.05f;
        
        public Matrix transform;
        public Vector2 origin;
        public Color[] colorData;

        public string name;
        public float scale = 1;

        /// <summary>
        /// Set by CreateRectangleGeom from the given size or the first texture, and not changed by
        /// Update.
        /// </summary>
        public float width  = 0;
        public float height = 0;

        public bool dispose;

        /// <summary>
        /// Kept centred on position, and replaced by the rotated, scaled texture bounds when a
        /// texture is present.
        /// </summary>
        public Rectangle rectangle = Rectangle.Empty;
        private Rectangle originRec = Rectangle.Empty;
       
        public Geom()
        {
            PhysicManager.Instance.AddGeom(this);

            // This must follow AddGeom, because the count read here has to include this geom.
            id = PhysicManager.Instance.geomList.Count - 1;
            notCollidingList = new List<int>();
        }

        public Geom(float mass,Vector2 maxForce)
        {

            this.mass = mass;
            this.maxForce = maxForce;

            PhysicManager.Instance.AddGeom(this);
            id = PhysicManager.Instance.geomList.Count - 1;
            notCollidingList = new List<int>();
        }

        public void CreateRectangleGeom(int width, int height, Vector2 position)
        {
           
            this.width = width;
            this.height = height;
            this.position = position;
           
            // Integer halving puts the rectangle around position. For example, width 5 at X 10.7
            // gives (int)10 - 2 = 8 as the left edge.
            rectangle = new Rectangle((int)position.X - width / 2, (int)position.Y - height / 2, width, height);
            originRec = rectangle;
            

            textureDebug = GameInfo.Instance.inGameContent.Load<Texture2D>("Collision/rectangle");
            textureScale.X = width;
            textureScale.Y = height;
            // Size divided by 100, so a 250 by 50 rectangle gives a scale of (2.5, 0.5).
            textureScale /= 100;
        }

        public void CreateRectangleGeom(Texture2D texture, Vector2 position)
        {

            width = texture.Width;
            height = texture.Height;
            this.position = position;

            textureLowres = texture;

            

            rectangle = new Rectangle((int)position.X - texture.Width / 2, (int)position.Y - texture.Height / 2, texture.Width, texture.Height);
            originRec = rectangle;

            textureDebug = GameInfo.Instance.inGameContent.Load<Texture2D>("Collision/rectangle");
            textureScale.X = width;
            textureScale.Y = height;
            textureScale /= 100;
            // The halving is integer division before conversion, so a 101 pixel wide texture gets
            // an origin X of 50, not 50.5.
            origin = new Vector2(texture.Width / 2, texture.Height / 2);

            // Pixel data is copied into a CPU array sized width times height, which GetData
            // requires to match the texture.
            colorData = new Color[texture.Width * texture.Height];
            texture.GetData<Color>(colorData);
        }

        public void CreateRectangleGeom(Texture2D texture1, Texture2D texture2, Vector2 position)
        {

            width = texture1.Width;
            height = texture1.Height;

            this.position = position;

            textureNoFlip = texture1;
            textureFlip = texture2;
            // The unflipped texture starts as the current one; Update swaps textureLowres between
            // the two according to flip.
            textureLowres = texture1;

            rectangle = new Rectangle((int)position.X - textureLowres.Width / 2, (int)position.Y - textureLowres.Height / 2, textureLowres.Width, textureLowres.Height);
            originRec = rectangle;
            
            textureDebug = GameInfo.Instance.inGameContent.Load<Texture2D>("Collision/rectangle");
            textureScale.X = width;
            textureScale.Y = height;
            textureScale /= 100;

           

            

            origin = new Vector2(textureLowres.Width / 2, textureLowres.Height / 2);

            colorData = new Color[textureLowres.Width * textureLowres.Height];
            textureLowres.GetData<Color>(colorData);

            // colorDataNoFlip shares the same array as colorData, so the GetData call on the next
            // line fills both.
            colorDataNoFlip = colorData;
            textureNoFlip.GetData<Color>(colorDataNoFlip);

            // The flipped texture gets its own array sized from its own dimensions.
            colorDataFlip = new Color[texture2.Width * texture2.Height];
            textureFlip.GetData<Color>(colorDataFlip);

        }

        public delegate void CollisionEventHandler(Geom geometry1, Geom geometry2);

        public CollisionEventHandler OnCollision;

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }

        public Rectangle Rectangle
        {
            get
            {
                return  rectangle;
            }
        }

        public bool Colliding
        {
            get
            {
                return colliding;
            }
            set
            {
                colliding = value;
            }
        }

        /// <summary>
        /// gameTime is not read. The body matches the parameterless Update, so a change to one
        /// should be made in both.
        /// </summary>
        public void Update(GameTime gameTime)
        {

            // Flipping only applies when a second texture was supplied; otherwise colorData and
            // textureLowres stay as they are.
            if (textureFlip != null)
            {
                if (flip)
                {
                    colorData = colorDataFlip;
                    textureLowres = textureFlip;

                }
                else
                {
                    colorData = colorDataNoFlip;
                    textureLowres = textureNoFlip;
                }
            }
                

            // The rectangle is recentred on position using its current size. If there is no
            // texture, this is the final result.
            rectangle.X = (int)position.X - rectangle.Width / 2;
            rectangle.Y = (int)position.Y - rectangle.Height / 2;

            if (textureLowres != null)
            {
                // Moves the origin to zero, scales, rotates about Z, then moves to position. With
                // origin (50, 25), scale 1, angle 0 and position (200, 100), the texture's corners
                // land from (150, 75) to (250, 125).
                transform = Matrix.CreateTranslation(new Vector3(-origin, 0)) *
                    Matrix.CreateScale(scale) *
                    Matrix.CreateRotationZ(angle) *
                    Matrix.CreateTranslation(new Vector3(position, 0));

                // Replaces the recentred rectangle with the axis-aligned bounds of the transformed
                // texture. For the 100 by 50 example at an angle of pi/2, the size swaps to about
                // 50 by 100, giving about (175, 50, 50, 100).
                rectangle = CalculateBoundingRectangle(new Rectangle(0, 0, textureLowres.Width, textureLowres.Height), transform   
               );
            }

            // Only when rotated, originRec takes the new corner; its size stays as created.
            if (angle != 0)
            {
                originRec.X = rectangle.X;
                originRec.Y = rectangle.Y;
                
            }           
        }

        public void Update()
        { 
            if (textureFlip != null)
            {
                if (flip)
                {
                    colorData = colorDataFlip;
                    textureLowres = textureFlip;

                }
                else
                {
                    colorData = colorDataNoFlip;
                    textureLowres = textureNoFlip;
                }
            }


            rectangle.X = (int)position.X - rectangle.Width / 2;
            rectangle.Y = (int)position.Y - rectangle.Height / 2;

            if (textureLowres != null)
            {
                transform = Matrix.CreateTranslation(new Vector3(-origin, 0)) *
                    Matrix.CreateScale(scale) *
                    Matrix.CreateRotationZ(angle) *
                    Matrix.CreateTranslation(new Vector3(position, 0));

                rectangle = CalculateBoundingRectangle(new Rectangle(0, 0, textureLowres.Width, textureLowres.Height), transform
               );
            }

            if (angle != 0)
            {
                originRec.X = rectangle.X;
                originRec.Y = rectangle.Y;

            }       
        }


        /// <summary>
        /// Transforms all four corners, because after rotation any of them can be the extreme on
        /// each axis. It then takes the componentwise min and max.
        /// </summary>
        public Rectangle CalculateBoundingRectangle(Rectangle rectangle, Matrix transform)
        {
            Vector2 topLeft = new Vector2(rectangle.Left, rectangle.Top);
            Vector2 topRight = new Vector2(rectangle.Right, rectangle.Top);
            Vector2 bottomLeft = new Vector2(rectangle.Left, rectangle.Bottom);
            Vector2 bottomRight = new Vector2(rectangle.Right, rectangle.Bottom);
            Vector2.Transform(ref topLeft, ref transform, out topLeft);
            Vector2.Transform(ref topRight, ref transform, out topRight);
            Vector2.Transform(ref bottomLeft, ref transform, out bottomLeft);
            Vector2.Transform(ref bottomRight, ref transform, out bottomRight);
            Vector2 min = Vector2.Min(Vector2.Min(topLeft, topRight), Vector2.Min(bottomLeft, bottomRight));
            Vector2 max = Vector2.Max(Vector2.Max(topLeft, topRight), Vector2.Max(bottomLeft, bottomRight));
            // The (int) casts truncate toward zero. A min X of 174.9 becomes 174, and the width is
            // truncated separately, so the result can be a pixel off the exact bounds.
            return new Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y)
               );
        }

        /// <summary>
        /// Clears the list and drops the pixel arrays and texture references. It does not call
        /// Dispose on the textures and does not set the dispose field.
        /// </summary>
        public void Dispose()
        {

            if (notCollidingList != null)
            {
                notCollidingList.Clear();
                notCollidingList = null;
            }

            // With textureFlip and textureLowres null, a later Update skips both the flip swap and
            // the transform and only recentres the rectangle.
            colorData = null;
            colorDataFlip = null;
            colorDataNoFlip = null;

            textureDebug = null;
            textureFlip = null;
            textureLowres = null;
            textureNoFlip = null;

        }
    }
}
