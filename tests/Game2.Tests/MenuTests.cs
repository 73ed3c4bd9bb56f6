/*
 * Drives the real menu screens through a shared GameFixture: it presses simulated pad buttons,
 * then checks which screens appear and what private state they hold. Open starts from the main
 * menu and counts Down presses to reach an entry. ChooseMap builds on Open to seat player one and
 * reach the mission list. Field reads a screen's private fields by reflection. Progress writes a
 * save through StorageManager and returns the earlier value, so tests that change progress restore
 * it in a finally block. All tests share the fixture's running game, so each one first reaches the
 * main menu, either directly or through Open.
 */
using System;
using System.Reflection;
using MenuGameState;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Game2.Tests
{
    /// <summary>
    /// Putting the class in the "Game" collection makes xUnit run its tests one after another with
    /// the other classes in that collection, never in parallel.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Short names for the fixture's d-pad buttons, which move menu selections.
        /// </summary>
        const int Down = GameFixture.DPadDown, Up = GameFixture.DPadUp, Left = GameFixture.DPadLeft, Right = GameFixture.DPadRight;
        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// A private field of a screen (the menu selection, the seats, the chosen mission).
        /// </summary>
        T Field<T>(object screen, string name)
        {
            Type type = screen.GetType();
            // The field may be declared on a base screen class, so the loop climbs BaseType until
            // GetField finds it; if no class in the chain declares the name, type becomes null and
            // the next GetField call throws.
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            // The value is read inside game.Run, as every other read of game state in these tests
            // is.
            return game.Run(() => (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen));
        }

        void Press(int button, int times = 1, int pad = 0)
        {
            // Each iteration is one full press on the given pad, so a times of 3 moves a menu
            // selection by three entries.
            for (int i = 0; i < times; i++)
                game.Press(button, pad);
        }

        /// <summary>
        /// As the tests use them, the main menu entries are 0 player choice, 1 options, 2 credits,
        /// 3 unlock full game and 4 exit. Open&lt;CreditsScreen&gt;(2) moves the selection from 0
        /// to 2 and then presses A.
        /// </summary>
        T Open<T>(int downs) where T : GameScreen
        {
            game.MainMenu();
            Press(Down, downs);
            game.Press(GameFixture.A);
            return game.WaitForScreen<T>();
        }

        /// <summary>
        /// Player one takes a seat and opens the mission list.
        /// </summary>
        ChooseMapScreen ChooseMap()
        {
            // From the first entry, A on pad 0 takes a seat, and Start on the same pad moves on to
            // the mission list.
            Open<ChoosePlayerScreen>(0);
            game.Press(GameFixture.A);
            game.Press(GameFixture.Start);
            return game.WaitForScreen<ChooseMapScreen>();
        }

        /// <summary>
        /// Saves the given progress through the storage device (selected by the main menu) and
        /// returns the one saved before.
        /// </summary>
        int Progress(int level)
        {
            return game.Run(() =>
            {
                // Loading first fills loadGameData, so its level is the old progress, read before
                // the new save replaces it.
                StorageManager.Instance.LoadGame();
                int saved = StorageManager.Instance.loadGameData.level;
                StorageManager.Instance.SaveGame(new SaveGameData(level));
                return saved;
            });
        }

        [Fact]
        public void MainMenuMovesOncePerPressAndOpensEachEntry()
        {
            GameScreen menu = game.MainMenu();
            // Holding Down counts as a single press: the selection moves to 1 and is still 1 three
            // frames later, so a held button does not repeat.
            game.Hold(Down, true);
            Assert.Equal(1, Field<int>(menu, "selectedEntry"));
            game.WaitFrames(3);
            Assert.Equal(1, Field<int>(menu, "selectedEntry"));
            game.Hold(Down, false);
            game.Press(GameFixture.A);
            game.WaitForScreen<OptionScreen>();
            // Reaching credits with two Down presses relies on MainMenu leaving the selection at 0
            // again.
            Open<CreditsScreen>(2);
            Open<ChoosePlayerScreen>(0);

            menu = game.MainMenu();
            // Entry 3 opens no screen. Success is the Guide's sign-in counter rising by one within
            // 30 frames, with the same main menu instance found afterwards.
            int signIns = Guide.SignInShown;
            Press(Down, 3);
            game.Press(GameFixture.A);
            Assert.True(game.WaitFor(() => Guide.SignInShown == signIns + 1, 30), "Unlock Full Game did not reach the sign-in");
            Assert.Same(menu, game.WaitForScreen<MainMenuScreen>());

            int exits = game.ExitRequests;
            // The selection is still on entry 3 after the sign-in, so one Down reaches Exit, seen
            // only as one more exit request on the fixture.
            game.Press(Down);
            game.Press(GameFixture.A);
            Assert.True(game.WaitFor(() => game.ExitRequests == exits + 1, 30), "Exit did not end the game");
        }

        [Fact]
        public void OptionsChangeTheVolumesByATenthWithinZeroAndOne()
        {
            // The volumes are global GameInfo state seen by later tests, so they are saved here
            // and put back in finally.
            float sound = game.Run(() => GameInfo.Instance.soundVolume), music = game.Run(() => GameInfo.Instance.musicVolume);
            try
            {
                // Values near the ends test both bounds: sound 0.9 plus two steps of 0.1 stops at
                // 1.0, and music 0.1 minus two steps stops at 0.0.
                game.Run(() => { GameInfo.Instance.soundVolume = 0.9f; GameInfo.Instance.musicVolume = 0.1f; });
                Open<OptionScreen>(1);
                // Right raises and Left lowers the selected volume by 0.1; the first row is sound,
                // and Down selects music.
                Press(Right, 2);
                Assert.Equal(1.0, game.Run(() => GameInfo.Instance.soundVolume), 3);
                Press(Left);
                Press(Down);
                Press(Left, 2);
                Assert.Equal(0.9, game.Run(() => GameInfo.Instance.soundVolume), 3);
                Assert.Equal(0.0, game.Run(() => GameInfo.Instance.musicVolume), 3);
                Press(Right);
                Assert.Equal(0.1, game.Run(() => GameInfo.Instance.musicVolume), 3);
                // The menu's ambiance sound instance follows the music volume at once, so it reads
                // 0.1 too.
                Assert.Equal(0.1, game.Run(() => SoundManagerMenu.Instance.ambianceInstance.Volume), 3);
                // Up returns to sound, still at 0.9, so one Left gives 0.8.
                Press(Up);
                Press(Left);
                Assert.Equal(0.8, game.Run(() => GameInfo.Instance.soundVolume), 3);
                game.Press(GameFixture.B);
                game.WaitForScreen<MainMenuScreen>();
            }
            finally
            {
                game.Run(() => { GameInfo.Instance.soundVolume = sound; GameInfo.Instance.musicVolume = music; });
            }
        }

        [Fact]
        public void CreditsAreShownAndBGoesBack()
        {
            // Credits is entry 2, and B from it returns to the main menu.
            Open<CreditsScreen>(2);
            game.Press(GameFixture.B);
            game.WaitForScreen<MainMenuScreen>();
        }

        [Fact]
        public void PadsJoinAndLeaveAndTheControllingPadStartsOrGoesBack()
        {
            ChoosePlayerScreen screen = Open<ChoosePlayerScreen>(0);
            // Seats fill in the order pads join. Pad 1 presses A first and gets seat 0
            // (PlayerIndex.Two), and pad 0 gets seat 1 (PlayerIndex.One). Pad 2 then finds both
            // seats taken, so the array is unchanged.
            game.Press(GameFixture.A, pad: 1);
            game.Press(GameFixture.A);
            game.Press(GameFixture.A, 2);
            Assert.Equal(new PlayerIndex?[] { PlayerIndex.Two, PlayerIndex.One }, Field<PlayerIndex?[]>(screen, "playingPlayers"));
            // B from a seated pad frees its seat. With both seats empty the screen stays open, and
            // only a further B from pad 0 returns to the main menu.
            game.Press(GameFixture.B, pad: 1);
            game.Press(GameFixture.B);
            Assert.Equal(new PlayerIndex?[] { null, null }, Field<PlayerIndex?[]>(screen, "playingPlayers"));
            Assert.Same(screen, game.WaitForScreen<ChoosePlayerScreen>());
            game.Press(GameFixture.B);
            game.WaitForScreen<MainMenuScreen>();

            screen = Open<ChoosePlayerScreen>(0);
            game.Press(GameFixture.A);
            // With only pad 0 seated, Start from pad 1 leaves the same screen in place, while
            // Start from pad 0 opens the mission list.
            game.Press(GameFixture.Start, pad: 1);
            Assert.Same(screen, game.WaitForScreen<ChoosePlayerScreen>());
            game.Press(GameFixture.Start);
            game.WaitForScreen<ChooseMapScreen>();
        }

        [Fact]
        public void MissionListStopsAtProgressAndTrialAndStartsTheChosenMission()
        {
            // The main menu is opened first so that Progress has a storage device to save through.
            game.MainMenu();
            int saved = Progress(2);
            try
            {
                ChooseMapScreen screen = ChooseMap();
                // With progress 2 the list opens on mission 2, and neither Left nor Down moves
                // past it; three Up presses stop at mission 0 rather than going below.
                Assert.Equal(2, Field<int>(screen, "mapChosen"));
                Press(Left);
                Press(Down);
                Assert.Equal(2, Field<int>(screen, "mapChosen"));
                Press(Up, 3);
                Assert.Equal(0, Field<int>(screen, "mapChosen"));
                game.Press(GameFixture.B);
                game.WaitForScreen<MainMenuScreen>();

                // With progress 10 the list opens on 3 and still cannot pass it, so the highest
                // reachable mission is capped apart from progress.
                Progress(10);
                // Easy is set first so that the change to Hard checked below comes from the
                // presses.
                game.Run(() => GameInfo.Instance.difficulty = Difficulty.Easy);
                screen = ChooseMap();
                Assert.Equal(3, Field<int>(screen, "mapChosen"));
                Press(Left);
                Press(Down);
                Assert.Equal(3, Field<int>(screen, "mapChosen"));
                // These presses end on mission index 1 at Hard difficulty, both read back once the
                // gameplay screen is up; a loading screen must appear within 30 frames first.
                Press(Up, 3);
                Press(Right);
                Press(Up);
                Press(GameFixture.A, 3);
                Press(Down);
                game.Press(GameFixture.A);
                Assert.True(game.WaitFor(() => Array.Exists(GameInfo.Instance.ScreenManager.GetScreens(), s => s is LoadingScreen), 30), "no loading screen");
                game.WaitForScreen<GameplayScreen>();
                Assert.Equal(1, game.Run(() => GameInfo.Instance.level));
                Assert.Equal(Difficulty.Hard, game.Run(() => GameInfo.Instance.difficulty));
            }
            finally
            {
                // Every test shares one save, so the progress read at the start is written back.
                Progress(saved);
            }
        }

        [Fact]
        public void OnePlayerInTheSecondSeatStartsTheMission()
        {
            game.MainMenu();
            // With progress 0 the list opens on the first mission, and A starts it.
            int saved = Progress(0);
            try
            {
                Open<ChoosePlayerScreen>(0);
                // Pad 1 takes seat 0 and pad 0 takes seat 1, then pad 1 leaves, so only the second
                // seat is filled when pad 0 presses Start.
                game.Press(GameFixture.A, pad: 1);
                game.Press(GameFixture.A);
                game.Press(GameFixture.B, pad: 1);
                game.Press(GameFixture.Start);
                game.WaitForScreen<ChooseMapScreen>();
                game.Press(GameFixture.A);
                game.WaitForScreen<GameplayScreen>();
                // Once the mission runs, GameInfo keeps the empty first seat: null first,
                // PlayerIndex.One second.
                game.WaitFrames(30);
                Assert.Equal(new PlayerIndex?[] { null, PlayerIndex.One }, game.Run(() => GameInfo.Instance.playingPlayers));
            }
            finally
            {
                Progress(saved);
            }
        }
    }
}
