#region Using Statements
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics ;
using Microsoft.Xna.Framework.Input ;
using Microsoft.Xna.Framework.Content ;

#endregion

namespace MenuGameState
{
    /// <summary>
    /// Keeps a stack of screens in which the last item of the list is the topmost. It is updated
    /// first and drawn last.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        SpriteBatch spriteBatch;
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        SpriteFont menuFont;
        SpriteFont menuFont2;
        SpriteFont menuFont3;
        SpriteFont objectiveFont;
        SpriteFont teamFont;
        SpriteFont loadingFont;
        SpriteFont timerScreen;
        SpriteFont hudFont;

        public SpriteFont TeamFont
        {
            get { return teamFont; }
        }

        public SpriteFont LoadingFont
        {
            get { return loadingFont; }
        }

        public SpriteFont TimerScreen
        {
            get { return timerScreen; }
        }

        public SpriteFont MenuFont
        {
            get { return menuFont; }
        }

        public SpriteFont MenuFont2
        {
            get { return menuFont2; }
        }

        public SpriteFont MenuFont3
        {
            get { return menuFont3; }
        }

        public SpriteFont ObjectiveFont
        {
            get { return objectiveFont; }
        }

        public SpriteFont HudFont
        {
            get { return hudFont; }
        }

        Texture2D blankTextre;
        bool isInitialized;
        bool traceEnabled;
        List< GameScreen > screens = new List< GameScreen >();
        /// <summary>
        /// This list is kept as a field and refilled each frame. Screens added or removed while
        /// updating do not disturb the loop, and RemoveScreen also takes a screen out of it so it
        /// is not updated later in the same frame.
        /// </summary>
        List< GameScreen > screensToUpdate = new List< GameScreen >();

        InputState input = new InputState();

        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

       // contructeur
       public ScreenManager( Game game )
            : base( game )
        {
        }

        // initialisation
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        // loads command
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch( GraphicsDevice );
            menuFont = content.Load<SpriteFont>("Font/menufont");
            menuFont2 = content.Load<SpriteFont>("Font/menufont2");
            menuFont3 = content.Load<SpriteFont>("Font/menufont3");
            hudFont = content.Load<SpriteFont>("Font/hudfont");
            objectiveFont = content.Load<SpriteFont>("Font/objectivefont");
            teamFont = content.Load<SpriteFont>("Font/teamfont");
            loadingFont = content.Load<SpriteFont>("Font/loadingfont");
            timerScreen = content.Load<SpriteFont>("Font/timerscreen");

            blankTextre = content.Load<Texture2D>( "Menu/blank" );

            foreach ( GameScreen screen in screens )
            {
                screen.LoadContent();
            }
        }

        // unload command 
        protected override void UnloadContent()
        {
            foreach ( GameScreen screen in screens )
            {
                screen.UnloadContent();
            }
        }

        // update the gamescreen 
        public override void Update( GameTime gameTime )
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach ( GameScreen screen in screens )
                screensToUpdate.Add( screen );

            // When the game window is not active, no screen receives input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while ( screensToUpdate.Count > 0 )
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt( screensToUpdate.Count - 1 );

                // Update the screen.
                screen.Update( gameTime, otherScreenHasFocus, coveredByOtherScreen );

                if ( screen.ScreenState == ScreenState.TransitionOn ||
                     screen.ScreenState == ScreenState.Active )
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if ( !otherScreenHasFocus )
                    {
                        // Only the topmost screen that is active or transitioning on gets input.
                        // Every screen below it sees otherScreenHasFocus as true.
                        screen.HandleInput( input );

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if ( !screen.IsPopup )
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if ( traceEnabled )
                TraceScreens();
        }

        // print the screen list
        void TraceScreens()
        {
            List< string > screenNames = new List< string >();

            foreach ( GameScreen screen in screens )
                screenNames.Add( screen.GetType().Name );

            Trace.WriteLine( string.Join( ", ", screenNames.ToArray() ) );
        }

        // drawing 
        public override void Draw(GameTime gameTime)
        {
            // Drawn from bottom to top, so later screens paint over earlier ones. Hidden screens
            // are skipped.
            foreach ( GameScreen screen in screens )
            {
                if ( screen.ScreenState == ScreenState.Hidden )
                    continue;

                screen.Draw( gameTime );
            }
        }

        // adds a screen to the game
        public void AddScreen( GameScreen screen, PlayerIndex? controllingPlayer )
        {
            // A null controllingPlayer keeps whatever value the screen already had.
            if ( controllingPlayer.HasValue )
                screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // Screens added before Initialize get their content loaded by the loop in LoadContent,
            // which base.Initialize triggers. Screens added later load here.
            if ( isInitialized )
                screen.LoadContent();

            screens.Add( screen );
        }

        // removing a screen from the game
        public void RemoveScreen( GameScreen screen )
        {
            // Content is unloaded only if it could have been loaded.
            if ( isInitialized )
                screen.UnloadContent();

            screens.Remove( screen );
            screensToUpdate.Remove( screen );
        }

        // gets all screens 
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        // luminosity
        public void FadeBackBufferToBlack( int alpha )
        {
            // The default Begin uses no camera matrix, so the whole viewport is covered. alpha is
            // cast to byte, which keeps only the low 8 bits, so callers pass 0 to 255.
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            spriteBatch.Draw( blankTextre, 
                              new Rectangle( 0, 0, viewport.Width, viewport.Height ),
                              Color.FromNonPremultiplied( 0, 0, 0, (byte)alpha ));

            spriteBatch.End();
        }
    }
}
