/*
 * Draws a full-screen menu background that fades in and out with the screen's transition. Its
 * texture loads through its own ContentManager, which UnloadContent releases. Update passes a
 * fixed "not covered" flag to the base class, so the background stays in place while other screens
 * sit on top of it.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace MenuGameState
{
    class BackGroundScreen2 : GameScreen
    {
        #region Fields

        ContentManager content;
        Texture2D backgroundTexture;
       
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public BackGroundScreen2()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);
        }


        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            // The manager is created only the first time, so a second LoadContent reuses it rather
            // than leaking a new one.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            backgroundTexture = content.Load<Texture2D>("Menu/BackgroundStart");
        }


        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            
            content.Unload();
        }


        #endregion


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen means the base update never treats this
            // screen as covered, so it is not driven off when a menu opens above it.
            base.Update(gameTime, otherScreenHasFocus, false);

        }


        /// Draws the background screen.
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // TransitionAlpha serves as the grey level for all three channels. At 0 the texture is
            // drawn black and at 255 unchanged, which makes the background fade from and to black.
            byte fade = TransitionAlpha;

            // Opaque blending ignores the texture's alpha, so each pixel fully overwrites what was
            // drawn before.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);

            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));
            spriteBatch.End();
        }
    }
}
