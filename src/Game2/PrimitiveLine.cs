/*
 * Draws a rope as a chain of textured segments between stored points, under the camera transform.
 * Points are held boxed in an ArrayList; callers add or insert them, then move them with
 * UpdatePosition, which also switches the segment ending at that point on or off. Draw needs at
 * least two points and renders segment i, from point i-1 to point i, only when its flag is set.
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
    public class PrimitiveLine
    {
        private Texture2D pixel;
        private System.Collections.ArrayList vectors;
        private Matrix transfoMatrix;
        public int CountVectors
        {
            get { return this.vectors.Count; }
        }
        public Color Colour;
        public Vector2 Position;
        public float Depth;

        /// <summary>
        /// This holds one visibility flag per point index, fixed at 20 entries, so ids passed to
        /// UpdatePosition and indexes reached in Draw must stay below 20. All flags start false, so
        /// no segment is drawn until UpdatePosition turns its flag on.
        /// </summary>
        bool[] active;

        public PrimitiveLine()
        {
            pixel = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Particles/rope");
            vectors = new System.Collections.ArrayList();

            active = new bool[20];
        }

        ~PrimitiveLine()
        { }

        public void AddVector(Vector2 vector)
        {
            vectors.Add(vector);
        }

        public void InsertVector(int index, Vector2 vector)
        {
            vectors.Insert(index, vector);
        }

        public void RemoveVector(Vector2 vector)
        {
            vectors.Remove(vector);
        }

        public void RemoveVector(int index)
        {
            vectors.RemoveAt(index);
        }

        public void ClearVectors()
        {
            vectors.Clear();
        }

        public void Draw()
        {
            if (vectors.Count < 2)
                return;



            transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);
            for (int i = 1; i < vectors.Count; ++i)
            {
                if (active[i])
                {
                    Vector2 firsVec = (Vector2)vectors[i - 1];
                    Vector2 secondVec = (Vector2)vectors[i];
                    // The sprite sits at the segment midpoint nudged by (+2, -2) and is rotated to
                    // the segment's direction. For example, points (0, 0) and (10, 10) give
                    // position (7, 3) and angle π/4.
                    Vector2 position = (firsVec + secondVec) / 2;
                    position.Y -= 2;
                    position.X += 2;
                    float angle = (float)Math.Atan2(secondVec.Y - firsVec.Y, secondVec.X - firsVec.X);

                    GameInfo.Instance.ScreenManager.SpriteBatch.Draw(pixel, position, null, Color.White, angle, Vector2.Zero, 1.0f, SpriteEffects.None, this.Depth);
                }
            }
            GameInfo.Instance.ScreenManager.SpriteBatch.End();
        }

        

        public void UpdatePosition(int id, Vector2 position, bool active)
        {
            this.active[id] = active;
            // The point at id must already exist, because the ArrayList indexer does not grow the
            // list.
            vectors[id] = position;
        }
        public void Dispose()
        {
            pixel = null;
            vectors.Clear();
            vectors = null;
        }
    }
}
