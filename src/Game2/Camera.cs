/*
 * Keeps a 2D camera that follows a target and produces the view matrix used to draw the world.
 * Update eases the camera position toward the target and builds the matrix: move the world by
 * minus the camera position, rotate, move the result to the screen centre, then scale by zoom.
 * CreateTransfoMatrix builds the same kind of matrix with the position and zoom scaled by separate
 * factors. The visibility checks compare an object's extent with half the viewport.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Game2
{
    public class Camera
    {
        /// <summary>
        /// Built once on first use of the type, from the ScreenManager's graphics device; the
        /// Vector2.Zero passed here replaces the field's initial value.
        /// </summary>
        static readonly Camera instance = new Camera(GameInfo.Instance.ScreenManager.GraphicsDevice, Vector2.Zero);
        /// <summary>
        /// Overwritten by the constructor, so the camera actually starts at the position it is
        /// given.
        /// </summary>
        Vector2 position = new Vector2(2800, 550);

        public GraphicsDevice graphics;
        private float viewportWidth;
        private float viewportHeight;
        float moveSpeed;
        float rotation;
        float zoom;
        Matrix transfoMatrix;

        public Camera(GraphicsDevice graphics, Vector2 position)
        {
            zoom = 1;
            moveSpeed = 58f;
            this.graphics = graphics;

            viewportWidth = graphics.Viewport.Width;
            viewportHeight = graphics.Viewport.Height;
            this.position = position;
        }

        /*******************************/
        /********** Properties *********/
        /*******************************/

        public static Camera Instance { get { return instance; } }

        public Vector2 Position { get { return position; } set { position = value; } }

        public float Zoom { get { return zoom; } set { zoom = value; } }

        public Matrix TransfoMatrix { get { return transfoMatrix; } set { transfoMatrix = value; } }

        /*******************************/
        /************ Methods **********/
        /*******************************/

        public void Update(GameTime gameTime, Vector2 pos)
        {
            // Updates the screen size
            viewportWidth = graphics.Viewport.Width;
            viewportHeight = graphics.Viewport.Height;

            // Initiate the MoveMent
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The amount weights the current position, so each frame moves only a small share of
            // the gap. Example: at 60 fps delta ≈ 0.0167 and the amount ≈ 0.967, so about 3.3% of
            // the distance to the target is covered each frame.
            position = Vector2.Lerp(pos, position, moveSpeed * delta);

            // Initiate the Transformation matrix that will be used to draw the objects
            Vector3 positionTranslation = new Vector3(viewportWidth / 2 / zoom, viewportHeight / 2 / zoom, 0.0f);
            transfoMatrix = Matrix.Identity *
                             Matrix.CreateTranslation(-position.X, -position.Y, 0) *
                             Matrix.CreateRotationZ(rotation) *
                             Matrix.CreateTranslation(positionTranslation) *
                             Matrix.CreateScale(new Vector3(zoom, zoom, zoom));
        }

        /// <summary>
        /// moveSpeed scales how far the camera position shifts the drawing, e.g. 0.5 moves half as
        /// far. scale multiplies zoom, and the centring translation is divided by scale so it still
        /// lands on the screen centre. rotation is never assigned in this class, so it stays 0.
        /// </summary>
        public Matrix CreateTransfoMatrix(float moveSpeed, float scale)
        {
            Vector3 positionTranslation = new Vector3(viewportWidth / 2 / zoom, viewportHeight / 2 / zoom, 0.0f);
            return Matrix.Identity *
                            Matrix.CreateTranslation(-position.X * moveSpeed, -position.Y * moveSpeed, 0) *
                            Matrix.CreateRotationZ(rotation) *
                            Matrix.CreateTranslation(positionTranslation / scale) *
                            Matrix.CreateScale(new Vector3(zoom * scale, zoom * scale, zoom * scale));
        }

        public float scale(float scale)
        {
            return scale * zoom;
        }

        /// <summary>
        /// Tests screen-space X only, allowing half the texture width past either edge; Y is not
        /// checked.
        /// </summary>
        public bool IsObjectVisibleInViewPort(Vector2 pos, Texture2D tex)
        {
            // don't draw the object if not visible in the viewport
            if (pos.X + tex.Width / 2 < 0)
            {
                return false;
            }
            if (pos.X - tex.Width / 2 > viewportWidth)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works in world space around the camera centre. Example: zoom 1, a 1280 viewport and a
        /// 100-wide texture stay visible while the horizontal distance is at most 690.
        /// </summary>
        public bool IsObjectVisibleCamera(Vector2 pos, Texture2D tex)
        {
            // don't draw the object if it is not visible

            // x axe
            if (Math.Abs(pos.X - position.X) - tex.Width / 2 > viewportWidth / 2 / zoom)
            {
                return false;
            }

            // y axe :
            if (Math.Abs(pos.Y - position.Y) - tex.Height / 2 > viewportHeight / 2 / zoom)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same test as IsObjectVisibleCamera, but with float frame sizes for animation frames.
        /// </summary>
        public bool IsAnimVisible(Vector2 pos, float frameWidth, float height)
        {
            if (Math.Abs(pos.X - position.X) - frameWidth / 2 > viewportWidth / 2 / zoom)
            {
                return false;
            }
            if (Math.Abs(pos.Y - position.Y) - height / 2 > viewportHeight / 2 / zoom)
            {
                return false;
            }
            return true;
        }
    }
}
