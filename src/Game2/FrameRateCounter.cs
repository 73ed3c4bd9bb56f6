/*
 * Measures frames per second. Draw counts each rendered frame. Update adds up game time, and once
 * more than one second has built up it publishes the count as frameRate and restarts the count.
 * Subtracting one second instead of zeroing keeps the overflow. Draw uses the screen manager's
 * SpriteBatch, so it must run between that batch's Begin and End.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Game2
{
    public class FrameRateCounter
    {
        TimeSpan elapsedTime = TimeSpan.Zero;
        int frameRate;
        int frameCounter = 0;

        public void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        public void Draw(GameTime gameTime)
        {
            frameCounter++;

            String fps = string.Format("fps: {0}", frameRate);

            GameInfo.Instance.ScreenManager.SpriteBatch.DrawString(GameInfo.Instance.ScreenManager.MenuFont, fps, new Vector2(100, 160), Color.Black);
        }
    }
}
