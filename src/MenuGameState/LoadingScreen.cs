#region Using Statements
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Game2;
#endregion

namespace MenuGameState
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        bool loadingIsSlow;
        /// <summary>
        /// This is set in Draw and read in Update, so the load starts only after a frame has been
        /// drawn without the old screens.
        /// </summary>
        bool otherScreenAreGone;

        GameScreen[] screensToLoad;

        Texture2D heliLoading;
        AnimationPlayer animationPlayer;
        Animation anim;

        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;

        GameTime loadStartTime;
        GraphicsDevice graphicsDevice;

        #endregion

        #region Initialization


        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            // The thread and animation exist only for slow loads. Update uses a null
            // backgroundThread to mean the fast path with no worker.
            if (loadingIsSlow)
            {
                // The thread is created here but only started in Update, once the other screens
                // are gone.
                backgroundThread = new Thread(BackgroundWorkerThread);
                // The event starts unset. Once Set, the worker's WaitOne returns true and its loop
                // ends.
                backgroundThreadExit = new ManualResetEvent(false);
                graphicsDevice = screenManager.GraphicsDevice;

                heliLoading = MenuInfo.Instance.menuContent.Load<Texture2D>("Menu/heliloading");
                animationPlayer = new AnimationPlayer();
                anim = new Animation(heliLoading, 2, 70f, true, 2, 1);
                animationPlayer.PlayAnimation(anim);
                animationPlayer.play = true;
            }
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreenAreGone) 
            {
                if (backgroundThread != null) 
                {
                    // The start time is captured before Start because GetGameTime builds its times
                    // from it.
                    loadStartTime = gameTime;
                    backgroundThread.Start();
                }

                // The new screens are added on this thread while the worker keeps drawing the
                // animation, so the slow content loading happens inside this block.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in (screensToLoad))
                {
                    // Null entries in screensToLoad are skipped.
                    if (screen != null)
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                }

                if (backgroundThread != null)
                {
                    // Set then Join waits for the worker to finish its last frame, so only this
                    // thread uses the device afterwards.
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                // Without this reset, the long load would arrive as one huge elapsed time in the
                // next update.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
                otherScreenAreGone = true;

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (!loadingIsSlow)
                return;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.LoadingFont;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            string message = "Loading";
            Vector2 textSize  =font.MeasureString(message);
            // Center the text in the viewport.
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // TransitionAlpha makes the text fade in with the screen's transition.
            Color color = Color.FromNonPremultiplied(150, 150, 150,
                                            TransitionAlpha);

            // The animation advances inside Draw, so it moves whether Draw is called by the screen
            // manager or by the worker thread.
            animationPlayer.Update(gameTime);
            // Draw the loading screen.
            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, textPosition, color);
            // The animation is drawn at a fixed point whatever the viewport size.
            animationPlayer.Draw(new Vector2(1050, 550), Color.White, 0f, 1f, SpriteEffects.None);

            spriteBatch.End();
        }


        /// <summary>
        /// Ensures that one last frame gets drawn with the loading screen covering the
        /// menus, before we go off and block while doing the actual loading.
        /// </summary>
        private void BackgroundWorkerThread()
        {
            long timestamp = Stopwatch.GetTimestamp();
            // WaitOne returns false on its 33 ms timeout, giving a redraw about 30 times per
            // second until the exit event is set.
            while (!backgroundThreadExit.WaitOne(33, false))
            {
                
                GameTime gameTime = GetGameTime(ref timestamp);
                    DrawLoadAnimation(gameTime);
            }
        }

        private GameTime GetGameTime(ref long lastTime)
        {
            // A TimeSpan tick is 100 ns, so there are 10^7 per second.
            const long TICKS_PER_SECOND = 10000000;

            long newTime = Stopwatch.GetTimestamp();
            long elapsedTicks = newTime - lastTime;
            lastTime = newTime;

            // This converts Stopwatch ticks, whose rate depends on the hardware. For example,
            // 100,000 ticks at a Frequency of 3,000,000 gives 333,333 TimeSpan ticks, about 33 ms.
            TimeSpan elapsed = TimeSpan.FromTicks(
                elapsedTicks * TICKS_PER_SECOND /
                Stopwatch.Frequency);

            return new GameTime(loadStartTime.TotalGameTime + elapsed,
                                  elapsed);
        }



        private void DrawLoadAnimation(GameTime gameTime)
        {
            // The device may be null or disposed while loading. The worker refetches it and skips
            // the frame if it is still unusable.
            if ((graphicsDevice == null) || graphicsDevice.IsDisposed)
            {
                graphicsDevice = ScreenManager.GraphicsDevice;
                if (graphicsDevice == null || graphicsDevice.IsDisposed)
                {
                    return;
                }
            }

            // Any drawing failure drops the device reference so the next frame refetches it. The
            // exception is swallowed so the worker keeps looping.
            try
            {
                graphicsDevice.Clear(Color.Black);
                Draw(gameTime);
                // Present is called here because this drawing happens outside the game's own draw
                // loop.
                graphicsDevice.Present();
            }
            catch
            {
                graphicsDevice = null;
            }
        }
        #endregion
    }
}
