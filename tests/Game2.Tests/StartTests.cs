/*
 * Checks the screens shown at launch and the ways out of the press-start screen, using the shared
 * GameFixture. FirstScreens must hold a background under the press-start screen, and PressStart
 * brings the game to that screen before each press.
 */
using System.Linq;
using MenuGameState;
using Xunit;

namespace Game2.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void OpensOnThePressStartScreenWithItsContent()
        {
            GameScreen[] screens = game.FirstScreens;
            Assert.Equal(2, screens.Length);
            Assert.IsType<BackGroundScreen2>(screens[0]);
            Assert.IsType<PressStartScreen>(screens[1]);
            Assert.NotNull(game.Run(() => GameInfo.Instance.ScreenManager.MenuFont));
        }

        [Fact]
        public void StartSelectsTheStorageDeviceAndOpensTheMainMenu()
        {
            // Start on the press-start screen opens the main menu, with a storage device chosen
            // and storing not refused.
            game.PressStart();
            game.Press(GameFixture.Start);
            game.WaitForScreen<MainMenuScreen>();
            Assert.NotNull(game.Run(() => StorageManager.Instance.saveDevice));
            Assert.False(game.Run(() => StorageManager.Instance.refusedStoring));
        }

        [Fact]
        public void AOpensTheMainMenuAndBEndsTheGame()
        {
            game.PressStart();
            game.Press(GameFixture.A);
            game.WaitForScreen<MainMenuScreen>();

            // B on the same screen ends the game, seen as one more exit request within 30 frames.
            game.PressStart();
            int exits = game.ExitRequests;
            game.Press(GameFixture.B);
            Assert.True(game.WaitFor(() => game.ExitRequests == exits + 1, 30));
        }
    }
}
