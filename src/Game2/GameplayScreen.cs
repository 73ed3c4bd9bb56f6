/*
 * Runs one play session as a screen. LoadContent builds the HUD, sets up the shared singleton
 * managers and then creates the level chosen by id; the level constructors already rely on those
 * managers. Each Update runs collision, the level, physics, the HUD and particles in that order,
 * unless another screen has focus, in which case it only raises the pause flag. Draw paints back
 * to front and fades during transitions. UnloadContent tears the session down, disposing the
 * shared drawable components before the level, HUD, content and physics.
 */
using System;
using MenuGameState;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Game2
{
    class GameplayScreen : GameScreen
    {
        #region Field

        private HUD hud;
        private Level level;
        /// <summary>
        /// Switch index into LoadLevel, not the number in the level class name: 0 creates Level1
        /// and 7 creates Level8.
        /// </summary>
        private int levelId = 1;

        private int nbOfPlayer;
        /// <summary>
        /// Pads by player slot, handed to the level; a slot without a value gets no helicopter.
        /// </summary>
        private PlayerIndex?[] playingPlayers;
        /// <summary>
        /// Passed to the level, which reads this pad's A button to leave the end-of-level banners.
        /// </summary>
        private PlayerIndex controllingPlayer;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(int levelId, int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
        {
            // GameScreen.UpdateTransition moves TransitionPosition by elapsed time over these
            // spans; at 60 updates per second the fade-in takes about 90 frames and the fade-out
            // about 30.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            this.levelId = levelId;
            this.nbOfPlayer = nbOfPlayer;
            this.playingPlayers = playingPlayers;
            this.controllingPlayer = controllingPlayer;
        }

        #endregion Constructor

        #region Abstract Methods

        public override void LoadContent()
        {
            hud = new HUD(nbOfPlayer);
            // Managers are set up before LoadLevel because level constructors use them; for
            // example, Level8 starts an emitter that CreateEmitters makes.
            PhysicManager.Instance.Initialize();
            ParticleManager.Instance.CreateEmitters();
            GameInfo.Instance.InitializeForGame();
            SoundManagerInGame.Instance.Initialize();
            SoundManagerMenu.Instance.Initialize();

            LoadLevel();

            // Resets the game clock so the time spent loading is not handed to the first Update as
            // one long frame.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            // Shared components are disposed before the level and content go away, and the list is
            // emptied so the next session starts with none.
            for (int i = 0; i < GameInfo.Instance.DrawableComponentList.Count; i++)
            {
                GameInfo.Instance.DrawableComponentList[i].Dispose();
                GameInfo.Instance.DrawableComponentList[i] = null;
            }

            GameInfo.Instance.DrawableComponentList.Clear();

            level.Dispose();
            level = null;

            hud.Dispose();
            hud = null;

            // Runs after the level and HUD have dropped their references, since Level loads its
            // banner textures through this content manager.
            GameInfo.Instance.inGameContent.Unload();

            PhysicManager.Instance.Unload();
        }

        #endregion Abstract Methds

        #region Private Method

        private void LoadLevel()
        {
            // Default physics rate for every level; only Level16 raises it to 100 below.
            GameInfo.Instance.physicsUpdateSpeed = 30;

            // Ids outside 0 to 15 fall through to Level1. The level object can store a different
            // id: case 7 builds Level8, which passes 8 to Level.
            switch (this.levelId)
            {
                case 0:
                    level = new Level1(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 1:
                    level = new Level2(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 2:
                    level = new Level3(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 3:
                    level = new Level4(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 4:
                    level = new Level5(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 5:
                    level = new Level6(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 6:
                    level = new Level7(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 7:
                    level = new Level8(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 8:
                    level = new Level9(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 9:
                    level = new Level10(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 10:
                    level = new Level11(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 11:
                    level = new Level12(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 12:
                    level = new Level13(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 13:
                    level = new Level14(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
                case 14:
                    level = new Level15(nbOfPlayer, playingPlayers, controllingPlayer); 
                    break;
                case 15: 
                    level = new Level16(nbOfPlayer, playingPlayers, controllingPlayer);
                    GameInfo.Instance.physicsUpdateSpeed = 100;
                    break;
                default:
                    level = new Level1(nbOfPlayer, playingPlayers, controllingPlayer);
                    break;
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Reads all four gamepads rather than only the players in the game, so Start on any pad
        /// pauses and that pad controls the pause screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            for (int i = 0; i < 4; ++i) // 0 = player one, 1 = player two , 2 = player three, 3 = player four
            {
                // Only the frame Start goes down counts, so a held Start is not seen again on
                // later frames, and one pause screen is pushed even when two pads press at once.
                if (input.CurrentGamePadStates[i].IsButtonDown(Buttons.Start) && input.LastGamePadStates[i].IsButtonUp(Buttons.Start))
                {
                    SoundManagerMenu.Instance.PlaySound(SoundInMenu.select);
                    // Level.Draw hides the completed and failed banners while this flag is set.
                    GameInfo.Instance.pause = true;
                    ScreenManager.AddScreen(new PauseGameScreen(), (PlayerIndex)i);
                    break;
                }
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update advances the transition and records focus, which IsActive depends
            // on.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // While the pause screen or any other screen holds focus, nothing below runs, so no
            // physics, level timers or particles advance.
            if (otherScreenHasFocus)
            {
                GameInfo.Instance.pause = true;
            }
            else
            {
                // The level runs after collisions are found and before physics integrates. The HUD
                // is updated after Level.Update has copied helicopter values into
                // GameInfo.playerInfo for this frame.
                PhysicManager.Instance.UpdateCollision(gameTime);

                level.Update(gameTime);

                PhysicManager.Instance.UpdatePhysics(gameTime);

                hud.Update(gameTime);

                ParticleManager.Instance.Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Later draws cover earlier ones: level, particles, physics shapes, then the HUD on
            // top.
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            level.Draw(gameTime);

            ParticleManager.Instance.Draw(gameTime);

            PhysicManager.Instance.Draw(spriteBatch, gameTime);

            hud.Draw(gameTime);

            // TransitionAlpha is 255 minus TransitionPosition times 255, so the fade amount equals
            // TransitionPosition times 255. A position of 1 is fully black, 0.5 gives 128, and 0
            // skips the fade.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion Public Methods
    }
}
