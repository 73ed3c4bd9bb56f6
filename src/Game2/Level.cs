/*
 * Shared base for levels. The constructor loads the sprite list from storage, clears the shared
 * objective lists, lets the virtual LoadLevel turn sprites into components and objectives, and
 * then resets the shared GameInfo flags. Each Update first checks the completed and failed flags,
 * then updates active components and copies each helicopter's state into GameInfo.playerInfo.
 * Completion returns to map selection, while failure calls Reset, which restores objectives from
 * their backup copies and empties each player's cargo. Subclasses fill the two-slot playerList
 * after the base constructor returns.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Game2;
using MenuGameState;

namespace Game2
{
    class Level
    {
        #region Fields

        protected int nbOfPlayer = 1;
        protected PlayerIndex controllingPlayer;
        public int levelId;

        protected List<Vector2> HelicoStartPositionList;
        protected PlayerIndex?[] playingPlayers;
        /// <summary>
        /// Two slots, one per local player. A null slot means that player is not in the game, and
        /// every loop here checks for it.
        /// </summary>
        protected Helicopter[] playerList;

        protected SpriteList spriteList;

        private Texture2D textureCompleted;
        private Texture2D textureFailed;
        public int peopleSaved = 0;

        /// <summary>
        /// Seconds since the level was won or lost; past 8 the level moves on without input.
        /// </summary>
        private float timerEndLevel = 0;

        protected Vector2 playerDistance = Vector2.Zero;
        /// <summary>
        /// Bounds that subclasses clamp the camera zoom to; Level8 keeps it within 0.4 to 0.9.
        /// </summary>
        protected float minZoom = 0.4f;
        protected float maxZoom = 0.9f;
        /// <summary>
        /// Candidate zooms; Level8 takes the smaller of the two.
        /// </summary>
        protected float zoom1 = 1;
        protected float zoom2 = 1;

        /// <summary>
        /// Last camera target, reused when no helicopter is active.
        /// </summary>
        protected Vector2 oldCamPos = new Vector2();

        /// <summary>
        /// Read from the viewport when the level object is created, so GameInfo.ScreenManager must
        /// already be set.
        /// </summary>
        public Rectangle safeArea = GameInfo.Instance.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

        #endregion Fields

        #region Contructor

        public Level(int levelId, int nbOfPlayer, PlayerIndex?[] playingPlayers)
        {
            this.levelId = levelId;
            GameInfo.Instance.level = levelId;
            this.nbOfPlayer = nbOfPlayer;
            this.playingPlayers = playingPlayers;
            GameInfo.Instance.playingPlayers = playingPlayers;
            spriteList = new SpriteList();
            // Sprites for this id and player count come from StorageManager; LoadLevel below walks
            // them.
            spriteList = StorageManager.Instance.LoadLevel(this.levelId, nbOfPlayer);

            // Live objectives and their BCK copies are cleared before LoadLevel; subclasses fill
            // both there, and Reset restores the live ones from the copies.
            GameInfo.Instance.ObjectivesId.Clear();
            GameInfo.Instance.ObjectivesName.Clear();
            GameInfo.Instance.ObjectivesPositions.Clear();
            GameInfo.Instance.ObjectivesIdBCK.Clear();
            GameInfo.Instance.ObjectivesNameBCK.Clear();
            GameInfo.Instance.ObjectivesPositionsBCK.Clear();

            // This virtual call from the base constructor runs overrides before the subclass
            // constructor body. Overrides can use spriteList, but not playerList, which is created
            // just after, nor fields that the subclass constructor assigns.
            LoadLevel();

            // Created only now, so subclass constructors fill it after LoadLevel has run.
            playerList = new Helicopter[2];

            GameInfo.Instance.numberOfPlayer = nbOfPlayer;

            // Loaded through the in-game content manager, which GameplayScreen unloads when the
            // session ends.
            this.textureCompleted = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/levelCompleted");
            this.textureFailed = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/levelFailed");

            // Each new level starts unzoomed, neither won nor failed, unpaused and at objective
            // index 0.
            Camera.Instance.Zoom = 1f;
            GameInfo.Instance.levelCompleted = false;
            GameInfo.Instance.levelFailed = false;
            GameInfo.Instance.pause = false;
            GameInfo.Instance.objective = 0;
        }

        #endregion Constructor

        #region Public Method

        public virtual void LoadLevel()
        {
            // Default loader: every sprite, with its position, rotation, scale, intensity, alpha
            // and visibility, becomes a DrawableComponent.
            for (int i = 0; i < spriteList.Sprites.Length; i++)
            {
                new DrawableComponent(spriteList.Sprites[i].type, spriteList.Sprites[i].sprite, spriteList.Sprites[i].position,
                                        spriteList.Sprites[i].rotation, spriteList.Sprites[i].scale, spriteList.Sprites[i].intensity,
                                        spriteList.Sprites[i].alpha, spriteList.Sprites[i].visible);
            }
        }

        public virtual void Reset()
        {
            // Objectives come back first from the backup lists filled at load. Camera zoom, end
            // timer and flags are then cleared, so the failed banner disappears.
            ReAddObjective();
            Camera.Instance.Zoom = 1f;
            this.timerEndLevel = 0;
            GameInfo.Instance.levelCompleted = false;
            GameInfo.Instance.levelFailed = false;

            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null)
                {
                    // Only occupied slots are reset: cargo flags are cleared, all places are free
                    // again and mass returns to empty, which Update then copies to the
                    // helicopter's geometry.
                    GameInfo.Instance.playerInfo[i].dropObj = false;
                    GameInfo.Instance.playerInfo[i].hasWater = false;
                    GameInfo.Instance.playerInfo[i].objOnRope = false;
                    GameInfo.Instance.playerInfo[i].placesLeft = GameInfo.Instance.playerInfo[i].maxPlaces;
                    GameInfo.Instance.playerInfo[i].mass = GameInfo.Instance.playerInfo[i].massEmpty;
                }
            }
            this.peopleSaved = 0;
        }

        private void ReAddObjective()
        {
            GameInfo.Instance.ObjectivesId.Clear();
            GameInfo.Instance.ObjectivesName.Clear();
            GameInfo.Instance.ObjectivesPositions.Clear();
            // Rebuilt by index from the three backup lists, which are filled together and so must
            // stay the same length.
            for (int i = 0; i < GameInfo.Instance.ObjectivesIdBCK.Count; i++)
            {
                GameInfo.Instance.ObjectivesId.Add(GameInfo.Instance.ObjectivesIdBCK[i]);
                GameInfo.Instance.ObjectivesName.Add(GameInfo.Instance.ObjectivesNameBCK[i]);
                GameInfo.Instance.ObjectivesPositions.Add(GameInfo.Instance.ObjectivesPositionsBCK[i]);
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            // Checked first, so on a failed level levelCompleted is already cleared before the
            // components update.
            VerifyIfLevelCompleted(gameTime);

            UpdateDrawableComponentList(gameTime);

            for (int i = 0; i < 2; i++)
            {
                if (playerList[i] != null)
                {
                    // Helicopter values flow out to playerInfo, while mass flows the other way, so
                    // cargo changes made in playerInfo reach the physics body this frame.
                    GameInfo.Instance.playerInfo[i].position = this.playerList[i].geom.position;
                    GameInfo.Instance.playerInfo[i].life = (int)this.playerList[i].life;
                    GameInfo.Instance.playerInfo[i].trustPercent = (int)this.playerList[i].trustPercent;
                    GameInfo.Instance.playerInfo[i].fuel = (int)this.playerList[i].fuel;
                    this.playerList[i].geom.mass = GameInfo.Instance.playerInfo[i].mass;
                    GameInfo.Instance.playerInfo[i].active = this.playerList[i].Active;
                    GameInfo.Instance.playerInfo[i].landed = this.playerList[i].landed;
                }
            }

            // Keeps camera Y at 1035 or less after subclasses have moved it.
            if (Camera.Instance.Position.Y > 1035) { Camera.Instance.Position = new Vector2(Camera.Instance.Position.X, 1035); }
        }

        private void VerifyIfLevelCompleted(GameTime gameTime)
        {
            // Failure wins: if both flags are set, completion is cleared and the failure branch
            // below runs.
            if (GameInfo.Instance.levelFailed)
            { GameInfo.Instance.levelCompleted = false; }

            if (GameInfo.Instance.levelCompleted)
            {
                timerEndLevel += (float)(gameTime.ElapsedGameTime.TotalSeconds);
                // Reads the pad directly rather than InputState, so an A held from before the
                // banner also counts.
                GamePadState gamePadState = GamePad.GetState(controllingPlayer);
                // Leaves on A or after 8 seconds of accumulated game time, about 480 frames at 60
                // per second.
                if (gamePadState.IsButtonDown(Buttons.A) || timerEndLevel > 8)
                {
                    // Saves only when this id is higher than the saved one, so replaying an
                    // earlier level never lowers progress. For example, with a save at 5,
                    // finishing id 8 writes 8 and finishing id 3 writes nothing.
                    if (this.levelId > StorageManager.Instance.loadGameData.level)
                    { StorageManager.Instance.SaveGame(new SaveGameData(this.levelId)); }

                    MenuGameState.LoadingScreen.Load(GameInfo.Instance.ScreenManager, false, controllingPlayer, new ChooseMapScreen(controllingPlayer, playingPlayers, nbOfPlayer));
                }
            }
            else if (GameInfo.Instance.levelFailed)
            {
                timerEndLevel += (float)(gameTime.ElapsedGameTime.TotalSeconds);
                GamePadState gamePadState = GamePad.GetState(controllingPlayer);
                if (gamePadState.IsButtonDown(Buttons.A) || timerEndLevel > 8)
                {
                    // Level.Reset clears the failed flag and the timer, so this branch fires once
                    // per failure.
                    Reset();
                }
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
            // Components are drawn in list order, so later entries cover earlier ones; inactive
            // ones are skipped in both Draw and Update.
            for (int i = 0; i < GameInfo.Instance.DrawableComponentList.Count; i++)
            {
                if (GameInfo.Instance.DrawableComponentList[i].Active)
                { GameInfo.Instance.DrawableComponentList[i].Draw(gameTime); }
            }

            // A separate batch with no transform, so the banners sit at fixed screen positions
            // over the world; they stay hidden while paused.
            GameInfo.Instance.ScreenManager.SpriteBatch.Begin();
            if (GameInfo.Instance.levelCompleted && !GameInfo.Instance.pause)
            { GameInfo.Instance.ScreenManager.SpriteBatch.Draw(this.textureCompleted, new Vector2(300, 300), Color.White); }
            else if (GameInfo.Instance.levelFailed && !GameInfo.Instance.pause)
            { GameInfo.Instance.ScreenManager.SpriteBatch.Draw(this.textureFailed, new Vector2(400, 300), Color.White); }
            GameInfo.Instance.ScreenManager.SpriteBatch.End();
        }

        private void UpdateDrawableComponentList(GameTime gameTime)
        {
            for (int i = 0; i < GameInfo.Instance.DrawableComponentList.Count; i++)
            {
                if (GameInfo.Instance.DrawableComponentList[i].Active)
                { GameInfo.Instance.DrawableComponentList[i].Update(gameTime); }
            }
        }

        #endregion Public Methods

        #region Public Properties

        public Helicopter[] PlayerList
        {
            get { return playerList; }
            set { playerList = value; }
        }

        #region Dispose

        public virtual void Dispose()
        {
            // Each helicopter is disposed and its slot cleared. The textures are only dropped,
            // because the content manager that loaded them owns them.
            if (playerList[0] != null)
            {
                playerList[0].Dispose();
                playerList[0] = null;
            }

            if (playerList[1] != null)
            {
                playerList[1].Dispose();
                playerList[1] = null;
            }

            this.textureCompleted = null;
            this.textureFailed = null;
            playingPlayers = null;
            spriteList.Dispose();
            spriteList = null;
        }

        #endregion Private Disposables

        #endregion Public Properties
    }
}
