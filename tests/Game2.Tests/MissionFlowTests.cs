/*
 * Plays missions through the shared GameFixture and checks what a player meets: engine sound,
 * pause screens, the failure explosion and restart, the save written on a win, and the heads-up
 * values. StartMission puts the game in a mission, and Level.PlayerList gives its helicopters. The
 * tests set the helicopters' public fields directly to force a crash, a win or HUD values. Private
 * particle data is read through two FieldInfo fields cached once for the class. Each test waits a
 * bounded number of frames for an effect before asserting it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MenuGameState;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Game2.Tests
{
    [Collection("Game")]
    public class MissionFlowTests
    {
        /// <summary>
        /// Emitter keeps its particles in a private list and Particle keeps its colour in a private
        /// field, so both are read by reflection.
        /// </summary>
        static readonly FieldInfo particles = typeof(Emitter).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo particleColor = typeof(Particle).GetField("color", BindingFlags.NonPublic | BindingFlags.Instance);

        readonly GameFixture game;

        public MissionFlowTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void PauseResumesTheMissionAndQuitsToTheMainMenuWithItsSoundsStopped()
        {
            // At full sound volume the engine fades in up to 1 and no further.
            game.Run(() => GameInfo.Instance.soundVolume = 1f);
            game.StartMission(0);
            Helicopter helicopter = game.Level.PlayerList[0];
            // After A, the engine sound must be playing within 600 frames.
            game.Press(GameFixture.A);
            Assert.True(game.WaitFor(() => helicopter.helicoSoundInstance.State == SoundState.Playing, 600));
            SoundEffectInstance engine = helicopter.helicoSoundInstance;
            // Once the volume reaches exactly 1, it must still be 1 ten frames later.
            Assert.True(game.WaitFor(() => engine.Volume == 1f, 200));
            game.WaitFrames(10);
            Assert.Equal(1f, game.Run(() => engine.Volume));
            game.Run(() => GameInfo.Instance.soundVolume = 0.5f);

            // Start opens the pause screen, and A on it resumes the mission.
            game.Press(GameFixture.Start);
            game.WaitForScreen<PauseGameScreen>();
            game.Press(GameFixture.A);
            game.WaitForScreen<GameplayScreen>();

            // Start resumes too; held on, it does not pause again. Start on two pads at once
            // opens one pause screen.
            game.Press(GameFixture.Start);
            game.WaitForScreen<PauseGameScreen>();
            game.Hold(GameFixture.Start, true);
            game.WaitForScreen<GameplayScreen>();
            game.WaitFrames(10);
            Assert.Empty(game.Screens.OfType<PauseGameScreen>());
            game.Hold(GameFixture.Start, false);
            game.Hold(GameFixture.Start, true, 0, 1);
            game.Hold(GameFixture.Start, false, 0, 1);
            game.WaitForScreen<PauseGameScreen>();
            Assert.Single(game.Screens.OfType<PauseGameScreen>());
            game.Press(GameFixture.A);
            game.WaitForScreen<GameplayScreen>();

            game.Press(GameFixture.Start);
            game.WaitForScreen<PauseGameScreen>();
            // The second pause entry quits to the main menu. Ten frames later, the engine instance
            // kept from the mission is no longer playing.
            game.Press(GameFixture.DPadDown);
            game.Press(GameFixture.A);
            game.WaitForScreen<MainMenuScreen>();
            game.WaitFrames(10);
            Assert.NotEqual(SoundState.Playing, engine.State);
        }
    
        [Fact]
        public void ADestroyedHelicopterExplodesShowsTheFailedBannerAndTheMissionRestartsWithItsObjectives()
        {
            // Mission 1 runs before mission 0, so mission 0's objectives and start position are
            // taken after another mission has been played.
            game.StartMission(1);
            game.StartMission(0);
            string[] objectives = game.Run(() => GameInfo.Instance.ObjectivesName.ToArray());
            Helicopter helicopter = game.Level.PlayerList[0];
            Vector2 start = game.Run(() => helicopter.geom.position);

            // Setting life to 0 must set levelFailed within 60 frames, with the explosion emitter
            // started and the helicopter inactive.
            game.Run(() => helicopter.life = 0);
            Assert.True(game.WaitFor(() => GameInfo.Instance.levelFailed, 60));
            Assert.True(game.Run(() => ParticleManager.Instance.explosionEmitter.Started && !helicopter.Active));
            // The explosion's particles keep their orange as they fade.
            Color[] colors = game.Run(() => ((List<Particle>)particles.GetValue(ParticleManager.Instance.explosionEmitter))
                .Select(p => (Color)particleColor.GetValue(p)).ToArray());
            Assert.NotEmpty(colors);
            // ToVector3 drops alpha, so only the red, green and blue parts are held to
            // Color.Orange.
            Assert.All(colors, c => Assert.Equal(Color.Orange.ToVector3(), c.ToVector3()));

            // A after the failure restarts the mission: levelFailed clears, the helicopter is
            // active again within 2 units of where it began, and the objective names match those
            // read before the crash.
            game.Press(GameFixture.A);
            Assert.True(game.WaitFor(() => !GameInfo.Instance.levelFailed, 60));
            Assert.True(game.WaitFor(() => helicopter.Active && Vector2.Distance(helicopter.geom.position, start) < 2, 120));
            Assert.Equal(objectives, game.Run(() => GameInfo.Instance.ObjectivesName.ToArray()));
        }

        [Fact]
        public void WinningAMissionSavesItsIdAndTheMissionListReadsItBack()
        {
            game.StartMission(1);
            // Setting levelCompleted and pressing A ends mission 1 on the mission list, after
            // helicohero.xml has been written under the fixture's save folder.
            game.Run(() => GameInfo.Instance.levelCompleted = true);
            game.Press(GameFixture.A);
            game.WaitForScreen<ChooseMapScreen>();
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(game.SaveFolder, "helicohero", "helicohero.xml")));

            // As after a restart: nothing in memory, the save file read again by the mission list.
            game.Run(() => { StorageManager.Instance.loadGameData = null; StorageManager.Instance.tempLevelSave = 0; });
            PlayerIndex?[] players = { PlayerIndex.One, null };
            // The new ChooseMapScreen reads the file back. The saved level is 2, one past the won
            // mission 1, and the list opens on it. Last() picks the screen just added, since the
            // one reached after the win may still be listed.
            game.Run(() => GameInfo.Instance.ScreenManager.AddScreen(new ChooseMapScreen(PlayerIndex.One, players, 1), null));
            Assert.Equal(2, game.Run(() => StorageManager.Instance.loadGameData.level));
            Assert.Equal(2, game.Run(() => (int)typeof(ChooseMapScreen).GetField("mapChosen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(GameInfo.Instance.ScreenManager.GetScreens().OfType<ChooseMapScreen>().Last())));
        }

        [Fact]
        public void TheHudFollowsTheHelicopterAndBCyclesTheObjective()
        {
            game.StartMission(1);
            Helicopter helicopter = game.Level.PlayerList[0];
            // After two frames, the HUD player info shows life 42 and the fuel as an int; the fuel
            // must also still be below 50.
            game.Run(() => { helicopter.life = 42; helicopter.fuel = 37; });
            game.WaitFrames(2);
            Assert.Equal(42, game.Run(() => GameInfo.Instance.playerInfo[0].life));
            Assert.True(game.Run(() => GameInfo.Instance.playerInfo[0].fuel == (int)helicopter.fuel && helicopter.fuel < 50));
            // With A pressed and the right stick's Y axis held at -32767, trustPercent must rise
            // above 0 within 600 frames; the stick is then centred.
            game.Press(GameFixture.A);
            game.Axis(GameFixture.RightY, -32767);
            Assert.True(game.WaitFor(() => GameInfo.Instance.playerInfo[0].trustPercent > 0, 600));
            game.Axis(GameFixture.RightY, 0);

            // B moves the shown objective on by one and wraps at the count: with 3 objectives, 2
            // becomes 0. More than one objective is needed for the change to be visible.
            int objectives = game.Run(() => GameInfo.Instance.ObjectivesName.Count);
            Assert.True(objectives > 1);
            int shown = game.Run(() => GameInfo.Instance.objective);
            game.Press(GameFixture.B);
            Assert.Equal((shown + 1) % objectives, game.Run(() => GameInfo.Instance.objective));
        }
    }
}
