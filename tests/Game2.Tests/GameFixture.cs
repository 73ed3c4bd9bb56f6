using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game2.Tests
{
    /// <summary>
    /// Runs the real Game1 on a thread of its own for the whole test run. Tests hand it actions
    /// that run inside its Update, wait for frames, and press the buttons of a virtual SDL pad.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public const int A = 0, B = 1, X = 2, Back = 4, Start = 6, DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;
        public const int LeftX = 0, LeftY = 1, RightX = 2, RightY = 3, TriggerLeft = 4, TriggerRight = 5;

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        static readonly FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);

        readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        readonly Thread thread;
        readonly IntPtr[] pads = new IntPtr[3];
        volatile bool closing;
        Exception failure;

        public MenuGameState.Game1 Game { get; private set; }
        public int Frame { get; private set; }
        public string SaveFolder { get; private set; }
        /// <summary>
        /// The screens that the program opened on.
        /// </summary>
        public MenuGameState.GameScreen[] FirstScreens { get; private set; }
        /// <summary>
        /// How many times the program asked to end; the shared game is kept running.
        /// </summary>
        public int ExitRequests { get; private set; }

        public GameFixture()
        {
            // Saves go to a folder of this run, not the user's.
            SaveFolder = Path.Combine(Path.GetTempPath(), "game2-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveFolder);
            ManualResetEventSlim ready = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    Game = new MenuGameState.Game1();
                    // A virtual trigger at 0 reads half pulled: released is the bottom of its axis.
                    for (int i = 0; i < pads.Length; i++)
                    {
                        pads[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
                        SDL_JoystickSetVirtualAxis(pads[i], TriggerLeft, short.MinValue);
                        SDL_JoystickSetVirtualAxis(pads[i], TriggerRight, short.MinValue);
                    }
                    Game.Components.Add(new Driver(this));
                    ready.Set();
                    Game.Run();
                }
                catch (Exception e)
                {
                    failure = e;
                    ready.Set();
                }
            });
            thread.Start();
            ready.Wait();
            WaitFrames(10);
            FirstScreens = Screens;
        }

        class Driver : GameComponent
        {
            readonly GameFixture fixture;

            public Driver(GameFixture fixture) : base(fixture.Game)
            {
                this.fixture = fixture;
                UpdateOrder = 1000;
            }

            public override void Update(GameTime gameTime)
            {
                if (!fixture.closing && (bool)shouldExit.GetValue(Game))
                {
                    shouldExit.SetValue(Game, false);
                    fixture.ExitRequests++;
                }
                Action action;
                while (fixture.actions.TryDequeue(out action))
                    action();
                fixture.Frame++;
            }
        }

        /// <summary>
        /// Runs a function inside the game's Update and returns its result.
        /// </summary>
        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            actions.Enqueue(() =>
            {
                try { result = function(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("the game stopped updating", failure);
            if (error != null)
                throw new Exception("in the game's update", error);
            return result;
        }

        public void Run(Action action)
        {
            Run(() => { action(); return 0; });
        }

        public void WaitFrames(int frames)
        {
            int until = Run(() => Frame) + frames;
            while (Run(() => Frame) < until) { }
        }

        /// <summary>
        /// Waits until the condition holds inside an update, at most the given number of frames.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int frames = 600)
        {
            for (int i = 0; i < frames; i++)
            {
                if (Run(condition))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Holds or releases a button of pad 0, 1 or 2 (players one, two and three), or of several
        /// pads in the same frame.
        /// </summary>
        public void Hold(int button, bool down, params int[] pad)
        {
            Run(() =>
            {
                foreach (int p in pad.Length == 0 ? new[] { 0 } : pad)
                    SDL_JoystickSetVirtualButton(pads[p], button, (byte)(down ? 1 : 0));
            });
            WaitFrames(2);
        }

        public void Press(int button, int pad = 0)
        {
            Hold(button, true, pad);
            Hold(button, false, pad);
        }

        public void Axis(int axis, short value, int pad = 0)
        {
            Run(() => SDL_JoystickSetVirtualAxis(pads[pad], axis, value));
            WaitFrames(2);
        }

        public MenuGameState.GameScreen[] Screens
        {
            get { return Run(() => GameInfo.Instance.ScreenManager.GetScreens()); }
        }

        /// <summary>
        /// Waits until the top screen is of the given type and active.
        /// </summary>
        public T WaitForScreen<T>(int frames = 600) where T : MenuGameState.GameScreen
        {
            Assert.True(WaitFor(() =>
            {
                MenuGameState.GameScreen[] screens = GameInfo.Instance.ScreenManager.GetScreens();
                return screens.Length > 0 && screens[screens.Length - 1] is T &&
                    screens[screens.Length - 1].ScreenState == MenuGameState.ScreenState.Active;
            }, frames), "no active " + typeof(T).Name + " on top");
            return (T)Screens[Screens.Length - 1];
        }

        /// <summary>
        /// Starts over as the program starts: only the press-start screen.
        /// </summary>
        public MenuGameState.GameScreen PressStart()
        {
            Run(() =>
            {
                foreach (MenuGameState.GameScreen screen in GameInfo.Instance.ScreenManager.GetScreens())
                    GameInfo.Instance.ScreenManager.RemoveScreen(screen);
                GameInfo.Instance.ScreenManager.AddScreen(new MenuGameState.PressStartScreen(), null);
            });
            return WaitForScreen<MenuGameState.PressStartScreen>();
        }

        /// <summary>
        /// Loads a mission the way the mission list does, behind the slow loading screen, for
        /// player one or players one and two. Past the fourth mission it starts behind the trial
        /// check: the test sets the paid state for that start, and sets trial mode back after.
        /// </summary>
        public MenuGameState.GameScreen StartMission(int map, int players = 1, Difficulty difficulty = Difficulty.Easy)
        {
            // The press-start screen sets up the storage that the menus after a mission use.
            if (Run(() => StorageManager.Instance.saveGameData == null))
                MainMenu();
            Run(() =>
            {
                foreach (MenuGameState.GameScreen screen in GameInfo.Instance.ScreenManager.GetScreens())
                    GameInfo.Instance.ScreenManager.RemoveScreen(screen);
                Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = map <= 3;
                GameInfo.Instance.difficulty = difficulty;
                StorageManager.Instance.LoadGame();
                PlayerIndex?[] playing = { PlayerIndex.One, players == 2 ? PlayerIndex.Two : (PlayerIndex?)null };
                MenuGameState.LoadingScreen.Load(GameInfo.Instance.ScreenManager, true, PlayerIndex.One,
                    new GameplayScreen(map, players, playing, PlayerIndex.One));
            });
            MenuGameState.GameScreen gameplay = WaitForScreen<GameplayScreen>();
            Run(() => Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = true);
            return gameplay;
        }

        /// <summary>
        /// The mission that the gameplay screen on top plays.
        /// </summary>
        internal Level Level
        {
            get
            {
                return Run(() => (Level)typeof(GameplayScreen).GetField("level", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(GameInfo.Instance.ScreenManager.GetScreens().OfType<GameplayScreen>().Single()));
            }
        }

        /// <summary>
        /// From the press-start screen to the main menu with Start on player one's pad.
        /// </summary>
        public MenuGameState.GameScreen MainMenu()
        {
            PressStart();
            Press(Start);
            return WaitForScreen<MenuGameState.MainMenuScreen>();
        }

        public void Dispose()
        {
            closing = true;
            if (failure == null)
            {
                actions.Enqueue(() => Game.Exit());
                thread.Join(TimeSpan.FromSeconds(20));
            }
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
