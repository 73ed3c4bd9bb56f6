/*
 * Holds the program-wide settings and match state in a single shared object that screens read and
 * change through GameInfo.Instance. The instance is built once with empty objective lists and a
 * shared Random. The per-game arrays stay null until InitializeForGame runs. Assigning
 * ScreenManager also creates the ContentManager used for in-game assets, so that setter must run
 * before anything loads through inGameContent or draws through the screen manager's SpriteBatch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MenuGameState;
using Microsoft.Xna.Framework.Media;

namespace Game2
{ 
    public sealed class GameInfo
    {
        //variables
        public float soundVolume = 0.5f;
        public float musicVolume = 0.5f;

        /// <summary>
        /// Stored only here; whatever reads it decides its unit.
        /// </summary>
        public int physicsUpdateSpeed=30;

        public Difficulty difficulty;
        public ContentManager inGameContent;

        /// <summary>
        /// Created eagerly when the type is first used, and the private constructor blocks any
        /// second instance, so every caller shares this one object.
        /// </summary>
        private static readonly GameInfo instance = new GameInfo();

        private ScreenManager screenManager;

        public Random random;

        public PlayerInfo[] playerInfo;
        public int numberOfPlayer;

        private List<DrawableComponent> drawableComponentList;

        public bool heliCollision;
        public bool levelCompleted;
        public bool levelFailed;
        public bool pause;

        public HelicoType helicoType;
        public int level;

        public Vector2[] firePositions;
        public int[] fireStrength;
        public int waterStrength;

        public int enemyKilled;
        public List<int> ObjectivesId;
        public List<Vector2> ObjectivesPositions;
        public List<string> ObjectivesName;

        public List<int> ObjectivesIdBCK;
        public List<Vector2> ObjectivesPositionsBCK;
        public List<string> ObjectivesNameBCK;

        public int objective;

        public Nullable<PlayerIndex>[] playingPlayers;

        private GameInfo()
        {
            random = new Random();
            
            drawableComponentList = new List<DrawableComponent>();
            ObjectivesId = new List<int>();
            ObjectivesPositions = new List<Vector2>();
            ObjectivesName = new List<string>();
            ObjectivesIdBCK = new List<int>();
            ObjectivesPositionsBCK = new List<Vector2>();
            ObjectivesNameBCK = new List<string>();
        }

        /// <summary>
        /// Must be called before playerInfo, firePositions or fireStrength are used, since the
        /// constructor leaves them null. Each call replaces the arrays, resetting two players and
        /// four fire slots with zeroed positions and strengths.
        /// </summary>
        public void InitializeForGame()
        {
            playerInfo = new PlayerInfo[2];
            playerInfo[0] = new PlayerInfo();
            playerInfo[1] = new PlayerInfo();


            firePositions = new Vector2[4];
            for (int i = 0; i < 4; i++)
            {
                firePositions[i] = Vector2.Zero;
            }
            fireStrength = new int[4];
        }

        public ScreenManager ScreenManager
        {
            get
            {
                return screenManager;
            }
            set
            {
                // The field is assigned first because the next line reads it back through
                // Instance.ScreenManager to reach the game's services. Every assignment replaces
                // inGameContent with a fresh manager rooted at "Content".
                screenManager = value;
                inGameContent = new ContentManager(Instance.ScreenManager.Game.Services);
                inGameContent.RootDirectory = "Content";
            }
        }

        public static GameInfo Instance
        {
            get
            {
                return instance;
            }
        }

        internal List<DrawableComponent> DrawableComponentList
        {
            get { return drawableComponentList; }
            set { drawableComponentList = value; }
        }
    }
}
