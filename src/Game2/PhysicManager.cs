using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Game2
{
    /// <summary>
    /// Class used to manage the geom and the collision
    /// </summary>
    public sealed class PhysicManager
    {
        // Singleton method
        private static readonly PhysicManager instance = new PhysicManager();

        // Attributs
        int width = 1280;
        /// <summary>
        /// Class that manages every geom as a singleton. Collision state is a table indexed by
        /// positions in geomList, so an entry refers to whatever geom sits at that index.
        /// </summary>
        int height = 720;

        public List<Geom> geomList;
        /// <summary>
        /// Starts at -1, so after N calls to AddGeom it equals N - 1, the index of the last geom
        /// added.
        /// </summary>
        public int nbOfGeoms = -1;

        // Table for collisions initialization
        bool[,] collisions;

        //Timer of Update function
        float timer;

        //Debug Mode
        public bool debug;
        Matrix transfoMatrix;

        /// <summary>
        /// Getter of PhysicManager
        /// </summary>
        public static PhysicManager Instance
        {
            get
            {
                return instance;
            }
        }
        //-----------------------------------------------------------------
        /// <summary>
        /// Constructor of PhysicManager
        /// </summary>
        private PhysicManager()
        {
            geomList = new List<Geom>();
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Initialize all the PhysicManager attribut
        /// </summary>
        public void Initialize()
        {
            // Init les collisions
            collisions = new bool[500, 500];
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Clears geomList with all geoms
        /// </summary>
        public void Unload()
        {
            if (geomList != null)
            {
                geomList.Clear();
            }
            nbOfGeoms = -1;
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Add a geom in geomList
        /// </summary>
        /// <param name="geom">geom to add</param>
        public void AddGeom(Geom geom)
        {
            nbOfGeoms++;
            geomList.Add(geom);
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Remove a geom in geomList
        /// </summary>
        /// <param name="geom">geom to remove</param>
        public void RemoveGeom(Geom geom)
        {
            int index = geomList.IndexOf(geom);
            if (index >= 0)
                RemoveGeom(index);
        }
        //-----------------------------------------------------------------
        /// <summary>
        /// Remove a geom in geomList in function of an integer
        /// </summary>
        /// <param name="geom">integer</param>
        public void RemoveGeom(int geom)
        {
            nbOfGeoms--;
            // RemoveAt shifts every later geom down one index, so their ids and their rows and
            // columns of the collision table move down with them; the last row and column clear.
            for (int i = 0; i < geomList.Count; i++)
                for (int j = 0; j < geomList.Count; j++)
                    collisions[i, j] = i < geomList.Count - 1 && j < geomList.Count - 1
                        && collisions[i < geom ? i : i + 1, j < geom ? j : j + 1];
            geomList.RemoveAt(geom);
            for (int i = geom; i < geomList.Count; i++)
                geomList[i].id = i;
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Method to draw all the geom in the debug mode
        /// </summary>
        /// <param name="spriteBatch">Graphic tool to draw stuff</param>
        /// <param name="gameTime"></param>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (debug)
            {
                transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);

                // Red for colliding takes priority over black for inactive.
                Color color = Color.White;
                for (int i = 0; i < geomList.Count; i++)
                {
                    if (geomList[i].Colliding)
                    {
                        color = Color.Red;
                    }
                    else if (!geomList[i].Active)
                    {
                        color = Color.Black;
                    }
                    else
                    {
                        color = Color.White;
                    }

                    Vector2 scale = Vector2.Zero;
                    // Scale is the rectangle size divided by 100. A 200x50 rectangle gives (2,
                    // 0.5). The absolute value is taken because Top - Bottom is negative.
                    scale.X = (geomList[i].rectangle.Right - geomList[i].rectangle.Left)/100f;

                    if (scale.X < 0) // si négatif alors on met en valeur absolue
                    {
                        scale.X *= -1;
                    }

                    scale.Y = (geomList[i].rectangle.Top - geomList[i].rectangle.Bottom)/100f;

                    if (scale.Y < 0) // si négatif alors on met en valeur absolue
                    {
                        scale.Y *= -1;
                    }

                    // The origin is the texture centre, so geom.position is drawn as the centre of
                    // the box.
                    spriteBatch.Draw(geomList[i].textureDebug, new Vector2(geomList[i].position.X, geomList[i].position.Y), null, color, 0, new Vector2(geomList[i].textureDebug.Width / 2, geomList[i].textureDebug.Height / 2), scale, SpriteEffects.None, 0);
                }

                spriteBatch.End();
            }

        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Update the physics of all geoms
        /// </summary>
        /// <param name="gameTime"></param>
        public void UpdatePhysics(GameTime gameTime)
        {

            for (int i = 0; i < geomList.Count; i++)
            {
                // Geoms not affected by physics are not updated but are still checked for dispose.
                if (geomList[i].affectedByPhysics == true)
                    geomList[i].Update(gameTime);

                if (geomList[i].dispose)
                {
                    RemoveGeom(i);
                    i--;
                }
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Update all collision between geom in geomList
        /// </summary>
        /// <param name="gameTime"></param>
        public void UpdateCollision(GameTime gameTime)
        {
            // The pass runs only when more than physicsUpdateSpeed ms have built up, and any
            // leftover is discarded. With 30 ms and 16.7 ms frames it runs every second frame,
            // since 33.4 > 30.
            timer += (float)(gameTime.ElapsedGameTime.TotalMilliseconds);

            if (timer > GameInfo.Instance.physicsUpdateSpeed)
            {
                for (int i = 0; i < geomList.Count; i++)
                {
                    if (geomList[i].Active == true)
                    {
                        // Each pair is visited in both orders, so while two geoms overlap Collide
                        // runs twice per pass and each handler is called twice.
                        for (int j = 0; j < geomList.Count; j++)
                        {
                            if (geomList[j].Active == true)
                            {
                                if (!VerifyIfCollision(i, j))
                                {
                                    // The table is only used to know when to UnCollide. A pair
                                    // that never collided is left untouched.
                                    if (collisions[i, j])
                                        UnCollide(i, j);

                                }
                            }
                        }
                        
                    }
                }
                timer = 0;
            }			
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Verify if 2 geom intersect and manage pixel collisions
        /// </summary>
        /// <param name="i">id of the first geom</param>
        /// <param name="j">id of the second geom</param>
        /// <returns>true if there is collision</returns>
        private bool VerifyIfCollision(int i, int j)
        {
            // A geom is never tested against itself.
            if (i != j)
            {
                // A match in either geom's notCollidingList excludes the pair before any bounds
                // test.
                for (int k = 0; k < geomList[i].notCollidingList.Count; k++)
                {
                    if (geomList[i].notCollidingList[k] == geomList[j].collisionCategory)
                        return false;
                }
                for (int l = 0; l < geomList[j].notCollidingList.Count; l++)
                {
                    if (geomList[j].notCollidingList[l] == geomList[i].collisionCategory)
                        return false;
                }

                if (geomList[i].team == -1 || geomList[j].team == -1 || geomList[i].team != geomList[j].team)
                {
                    if (geomList[i].Rectangle.Intersects(geomList[j].Rectangle))
                    {
                        // Because one side being 4 already rules out both being 1, this amounts
                        // to: either category is 0, 2, 3 or 4. Those pairs need the pixel test.
                        // Other pairs, such as both 1, collide on rectangle overlap alone.
                        if (geomList[i].collisionCategory == 0
                            || geomList[j].collisionCategory == 0
                            || geomList[i].collisionCategory == 3
                            || geomList[j].collisionCategory == 3
                            || ((geomList[i].collisionCategory == 4 || geomList[j].collisionCategory == 4) && (geomList[i].collisionCategory != 1 || geomList[j].collisionCategory != 1))
                            || geomList[i].collisionCategory == 2 || geomList[j].collisionCategory == 2)
                        {
                            if (IntersectPixels(geomList[i].transform, (int)geomList[i].width, (int)geomList[i].height, geomList[i].colorData, geomList[j].transform, (int)geomList[j].width, (int)geomList[j].height, geomList[j].colorData))
                            {
                                this.Collide(i, j);
                                return true;
                            }
                        }
                        else
                        {
                            this.Collide(i, j);
                            return true;
                        }

                    }
                }
            }

            return false;
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Invoke the OnCollision function of geoms
        /// </summary>
        /// <param name="i">id of the first geom</param>
        /// <param name="j">id of the second geom</param>
        private void Collide(int i, int j)
        {
            // Colliding is set before the handlers run, and the handler of i runs before the
            // handler of j.
            geomList[i].Colliding = true;
            geomList[j].Colliding = true;

            if (geomList[i].OnCollision != null)
                geomList[i].OnCollision(geomList[i], geomList[j]);

            if (geomList[j].OnCollision != null)
                geomList[j].OnCollision(geomList[j], geomList[i]);

            collisions[i, j] = true;
            collisions[j, i] = true;
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Stop geoms collision
        /// </summary>
        /// <param name="i">id of the first geom</param>
        /// <param name="j">id of the second geom</param>
        private void UnCollide(int i, int j)
        {
            geomList[i].Colliding = false;
            geomList[j].Colliding = false;
            collisions[i, j] = false;
            collisions[j, i] = false;
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Stop the geom collision with a specific geom
        /// </summary>
        /// <param name="id">Id of the geom to stop collision</param>
        public void Deactivate(int id)
        {
            for (int i = 0; i < collisions.GetLength(0); i++)
            {
                // Row and column entries for id are both cleared, but the Colliding flags are left
                // as they are.
                if (collisions[id, i])
                {
                    collisions[id, i] = false;
                    collisions[i, id] = false;
                }
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Determines if there is an intersection between the alpha contents of the specified textures.
        /// </summary>
        /// <param name="rectangleA">Bounding rectangle of the first texture.</param>
        /// <param name="dataA">Pixel color data of the first texture.</param>
        /// <param name="rectangleB">Bouding rectangle of the second texture.</param>
        /// <param name="dataB">Pixel color data of the second texture.</param>
        /// <returns>true if there is pixel collision</returns>
        public static bool IntersectPixels(Rectangle rectangleA, Color[] dataA, Rectangle rectangleB, Color[] dataB)
        {
            //Find the bounds of the rectangle intersection
            int top = Math.Max(rectangleA.Top, rectangleB.Top);
            int bottom = Math.Min(rectangleA.Bottom, rectangleB.Bottom);
            int left = Math.Max(rectangleA.Left, rectangleB.Left);
            int right = Math.Min(rectangleA.Right, rectangleB.Right);

            // Check every point within the intersection bounds
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    // Get the color of both pixels at this point
                    Color colorA = dataA[(x - rectangleA.Left) + (y - rectangleA.Top) * rectangleA.Width];
                    Color colorB = dataB[(x - rectangleB.Left) + (y - rectangleB.Top) * rectangleB.Width];

                    // If both pixels are not completely transparent,
                    if (colorA.A != 0 && colorB.A != 0)
                    {
                        // then an intersection has been found
                        return true;
                    }
                }
            }

            // No intersection found
            return false;
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Determines if there is an intersection between two textures included in an transformation.
        /// </summary>
        /// <param name="transformA">World transformation of the first texture.</param>
        /// <param name="widthA">Width of the first texture.</param>
        /// <param name="heightA">Height of the first texture.</param>
        /// <param name="dataA">Pixel color data of the first texture.</param>
        /// <param name="transformB">World transformation of the second texture.</param>
        /// <param name="widthB">Width of the second texture.</param>
        /// <param name="heightB">Height of the second texture.</param>
        /// <param name="dataB">Pixel color data of the second texture.</param>
        /// <returns>true if there is pixel collision</returns>
        public static bool IntersectPixels(Matrix transformA, int widthA, int heightA, Color[] dataA, Matrix transformB, int widthB, int heightB, Color[] dataB)
        {
            // Calcule a transformation a la b par PAS opposé, pour que A a la b soit = B
            Matrix transformAToB = transformA * Matrix.Invert(transformB);

            // Calcule les valeurs X et Y
            Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, transformAToB);
            // The steps are worked out once, so moving to the next pixel costs one vector add
            // instead of a full transform.
            Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, transformAToB);

            // Calcule la ligne du haut de la texture
            Vector2 yPosInB = Vector2.Transform(Vector2.Zero, transformAToB);

            // Pour chaque Ligne
            for (int yA = 0; yA < heightA; yA++)
            {
                Vector2 posInB = yPosInB;

                // Pour chaque colone
                for (int xA = 0; xA < widthA; xA++)
                {
                    // si le pixel A n'est pas transparent
                    Color colorA = dataA[xA + yA * widthA];

                    // Transparent pixels of A are skipped, but posInB still advances below, so
                    // later pixels stay aligned.
                    if (colorA.A != 0)
                    {
                        //Arrondi les positions a des interger
                        int xB = (int)Math.Round(posInB.X);
                        // Rounding picks the nearest pixel of B. The cost is widthA * heightA in
                        // the worst case.
                        int yB = (int)Math.Round(posInB.Y);

                        // si le pixel B est dans les limites de la texture
                        if (0 <= xB && xB < widthB && 0 <= yB && yB < heightB)
                        {
                            Color colorB = dataB[xB + yB * widthB];

                            // On verifie si les deux pixels sont visible
                            if (colorA.A != 0 && colorB.A != 0)
                            {
                                return true;
                            }
                        }
                    }

                    posInB += stepX;
                }

                yPosInB += stepY;
            }
            
            return false;
            
        }
    }

}
