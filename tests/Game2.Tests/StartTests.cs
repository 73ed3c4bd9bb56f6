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
            GameScreen[] screens = game.Run(() => GameInfo.Instance.ScreenManager.GetScreens());
            Assert.IsType<BackGroundScreen2>(screens[0]);
            Assert.IsType<PressStartScreen>(screens.Last());
            Assert.True(game.WaitFor(() => screens.Last().ScreenState == ScreenState.Active));
            Assert.NotNull(game.Run(() => GameInfo.Instance.ScreenManager.MenuFont));
        }
    }
}
