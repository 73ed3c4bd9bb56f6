using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace MenuGameState
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        public Game1()
        {
            // Trial mode simulation is turned off so Guide reports the full version.
            Guide.SimulateTrialMode = false;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // 1280x720 back buffer; the level draw positions and camera clamps use coordinates
            // sized for this resolution.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // Fixed time step, so per-frame deltas stay uniform for the physics and transition
            // timing.
            this.IsFixedTimeStep = true;
            screenManager = new ScreenManager(this);
            // The screen manager is published through the GameInfo singleton before any screen is
            // added, because level code reaches it from there.
            Game2.GameInfo.Instance.ScreenManager = screenManager;

            Components.Add(screenManager);

            // The first screen added is the press-start screen, with no controlling player yet.
            screenManager.AddScreen(new PressStartScreen(), null);
            // The gamer services component is added so Guide and storage features work.
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Storage is pumped before the components update, so any save or load that finishes is
            // visible to screens in this same frame.
            Game2.StorageManager.Instance.UpdateStorage(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
