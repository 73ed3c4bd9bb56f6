/*
 * Draws a level's scenery in two sprite batches and animates its waves. The sky goes in a first
 * batch whose camera matrix is built from 0.6 and 1. Water, waves and forest follow in a second
 * batch built from 1 and 1, in that order, so later layers cover earlier ones. Update moves the
 * waves by a fixed step on each call, bobbing them up and down and swaying them sideways, so their
 * speed follows the update rate. Each texture is drawn around its centre, so each stored position
 * is the centre of its sprite.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace Game2
{
    class Level2BG
    {
        /// <summary>
        /// Rebuilt before each batch in Draw; it carries nothing from one frame to the next.
        /// </summary>
        private Matrix transfoMatrix;

        // Sky
        Texture2D[] texturesSky;
        /// <summary>
        /// Seven centres spaced 2749 units apart, from -1500 to 14994; the seven textures reuse
        /// sky1 to sky3.
        /// </summary>
        Vector2[] positionSky;

        // Trees
        Texture2D[] texturesGround;
        /// <summary>
        /// The forest pieces are drawn last in the second batch, on top of the water and waves.
        /// </summary>
        Vector2[] positionGround;

        // Water
        Texture2D[] texturesWater;
        Vector2[] positionWater;

        // waves
        Texture2D[] texturesWaves;
        /// <summary>
        /// These start at the water positions and drift from them; both waves get the same steps,
        /// so they stay 5999 units apart.
        /// </summary>
        Vector2[] positionWaves;
        /// <summary>
        /// True while the waves rise (Y decreasing); it starts false, so from Y 1360 the waves
        /// first sink toward 1390.
        /// </summary>
        private bool wavesUp;

        private bool wavesLeft;
        /// <summary>
        /// Horizontal offset that decides when the sway turns; it changes by 0.3 per wave per call,
        /// not by the 0.25 each wave moves.
        /// </summary>
        private float diffX;

        public Level2BG()
        {
            texturesSky = new Texture2D[7];
            texturesSky[0] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/sky1");
            texturesSky[1] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/sky2");
            texturesSky[2] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/sky3");
            texturesSky[3] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/sky4");
            texturesSky[4] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/sky1");
            texturesSky[5] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/sky2");
            texturesSky[6] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/sky3");

            positionSky = new Vector2[7];
            positionSky[0] = new Vector2(-1500, 0);
            positionSky[1] = new Vector2(1249, 0);
            positionSky[2] = new Vector2(3998, 0);
            positionSky[3] = new Vector2(6747, 0);
            positionSky[4] = new Vector2(9496, 0);
            positionSky[5] = new Vector2(12245, 0);
            positionSky[6] = new Vector2(14994, 0);

            texturesGround = new Texture2D[2];
            texturesGround[0] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/backgroundForest1");
            texturesGround[1] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/backgroundForest2");

            positionGround = new Vector2[2];
            positionGround[0] = new Vector2(-9, 795);
            positionGround[1] = new Vector2(7489, 1282);

            texturesWater = new Texture2D[2];
            texturesWater[0] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/water1a");
            texturesWater[1] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/water1b");

            positionWater = new Vector2[2];
            positionWater[0] = new Vector2(12653, 1360);
            positionWater[1] = new Vector2(18652, 1360);

            texturesWaves = new Texture2D[2];
            texturesWaves[0] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/waves1a");
            texturesWaves[1] = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level2/waves1b");

            positionWaves = new Vector2[2];
            positionWaves[0] = new Vector2(12653, 1360);
            positionWaves[1] = new Vector2(18652, 1360);
        }

        public void Update(GameTime gameTime)
        {
            if (wavesUp)
            {
                for (int i = 0; i < positionWaves.Length; i++)
                {
                    positionWaves[i].Y -= 0.15f;
                }

                // Only the first wave's Y is tested, since the second moves by the same steps;
                // going from 1360 to 1390 at 0.15 per call takes 200 calls each way.
                if (positionWaves[0].Y <= 1360)
                {
                    wavesUp = false;
                }
            }
            else
            {
                for (int i = 0; i < positionWaves.Length; i++)
                {
                    positionWaves[i].Y += 0.15f;
                }

                if (positionWaves[0].Y >= 1390)
                {
                    wavesUp = true;
                }
            }


            if (wavesLeft)
            {
                for (int i = 0; i < positionWaves.Length; i++)
                {
                    positionWaves[i].X -= 0.25f;
                    // This line is inside the per-wave loop, so with two waves diffX moves 0.6 per
                    // call while each wave moves 0.25. A full stroke from +25 to -25 takes about
                    // 84 calls, so each wave sweeps about 21 units. The first stroke from 0 takes
                    // about 42 calls and about 10.5 units.
                    diffX -= 0.3f;
                }

                if (diffX <= -25)
                {
                    wavesLeft = false;
                }
            }
            else
            {
                for (int i = 0; i < positionWaves.Length; i++)
                {
                    positionWaves[i].X += 0.25f;
                    diffX += 0.3f;
                }

                if (diffX >= 25)
                {
                    wavesLeft = true;
                }
            }
        }

        public void Draw(GameTime gameTime)
        {
            // Background part 1
            transfoMatrix = Camera.Instance.CreateTransfoMatrix(0.6f, 1f);

            // The sky gets its own batch because its matrix differs from the one the foreground
            // layers use.
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);

            for (int i = 0; i < texturesSky.Length; i++)
            {
                // The origin is the texture's centre, so positionSky gives the point where each
                // image is centred.
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texturesSky[i], positionSky[i], null, Color.White, 0.0f,
                            new Vector2(texturesSky[i].Width/2, texturesSky[i].Height/2), 1, SpriteEffects.None, 0.0f);
            }

            GameInfo.Instance.ScreenManager.SpriteBatch.End();

            // Background part 2
            transfoMatrix = Camera.Instance.CreateTransfoMatrix(1f, 1f);

            // In Deferred mode sprites are drawn in call order, so the loops below stack water,
            // then waves, then forest.
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);

            for (int i = 0; i < texturesWater.Length; i++)
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texturesWater[i], positionWater[i], null, Color.White, 0.0f,
                             new Vector2(texturesWater[i].Width / 2, texturesWater[i].Height / 2), 1, SpriteEffects.None, 0.0f);
            }

            for (int i = 0; i < texturesWaves.Length; i++)
            {
                // The waves are drawn after the water, so they show on top of it at the positions
                // Update moves.
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texturesWaves[i], positionWaves[i], null, Color.White, 0.0f,
                            new Vector2(texturesWaves[i].Width / 2, texturesWaves[i].Height / 2), 1, SpriteEffects.None, 0.0f);
            }

            for (int i = 0; i < texturesGround.Length; i++)
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(texturesGround[i], positionGround[i], null, Color.White, 0.0f,
                            new Vector2(texturesGround[i].Width / 2, texturesGround[i].Height / 2), 1, SpriteEffects.None, 0.0f);
            }




            // Both batches are ended within Draw, so no batch is left open for the caller.
            GameInfo.Instance.ScreenManager.SpriteBatch.End();
        }
    }
}
