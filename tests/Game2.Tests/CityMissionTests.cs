using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;
using static Game2.Tests.GameFixture;

namespace Game2.Tests
{
    /// <summary>
    /// Missions 1 to 8 (map indices 0 to 7), each loaded from its layout and won through its own
    /// code. Mission 1 is flown with the pad; elsewhere long flights are skipped by moving the
    /// helicopter near the next object, and landing, boarding, hooking and delivering are left to
    /// the game, the throttle and the winch worked with the pad.
    /// </summary>
    [Collection("Game")]
    public class CityMissionTests : IDisposable
    {
        // A trigger's axis runs from -32768 (let go) to 32767 (pulled); the throttle is up at -32767.
        const short Pulled = 32767, Released = -32768, Up = -32767, Down = 32767;
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly FieldInfo engineStarted = typeof(Helicopter).GetField("engineStarted", Hidden);
        static readonly FieldInfo maxTrust = typeof(Helicopter).GetField("maxTrust", Hidden);
        static readonly FieldInfo masses = typeof(Simulation).GetField("masses", Hidden);

        readonly GameFixture game;
        Level level;

        public CityMissionTests(GameFixture game)
        {
            this.game = game;
        }

        Helicopter Heli(int i) { return level.PlayerList[i]; }
        static GameInfo Info { get { return GameInfo.Instance; } }
        static PlayerInfo Player(int i) { return Info.playerInfo[i]; }
        float Y { get { return Heli(0).geom.position.Y; } }
        static Vector2 RopeEnd { get { return Player(0).ropePosition; } }
        float RopeBelow { get { return game.Run(() => RopeEnd.Y - Y); } }
        bool Completed { get { return game.Run(() => Info.levelCompleted); } }

        // Sticks centred and triggers let go on both pads, before and after each test.
        public void Dispose()
        {
            foreach (int axis in new[] { TriggerLeft, TriggerRight, RightY })
                for (int pad = 0; pad < 2; pad++)
                    game.Axis(axis, axis == RightY ? (short)0 : Released, pad);
        }

        void Start(int map, int players, Difficulty difficulty)
        {
            Dispose();
            game.StartMission(map, players, difficulty);
            level = game.Level;
        }

        /// <summary>
        /// The objects the level made of its layout, each with its objective arrow on it, and the
        /// scenery the layout named.
        /// </summary>
        T[] AssertLayout<T>(int count, string[] objectives, params string[] scenery) where T : DrawableComponent
        {
            T[] objects = game.Run(() => Info.DrawableComponentList.OfType<T>().ToArray());
            Assert.Equal(count, objects.Length);
            Assert.Equal(objectives, game.Run(() => Info.ObjectivesName.ToArray()));
            foreach (T o in objects)
                Assert.True(game.Run(() => Info.ObjectivesPositions[Info.ObjectivesId.IndexOf(o.id)] == o.geom.position));
            string[] names = game.Run(() => PhysicManager.Instance.geomList.Select(g => g.name).ToArray());
            foreach (string name in scenery)
                Assert.Contains(name, names);
            return objects;
        }

        /// <summary>
        /// Moves helicopters in one frame, with their ropes as they hang (so the ropes do not whip)
        /// and the camera, as if they had flown there.
        /// </summary>
        void Put(params (int i, float x, float y)[] spots)
        {
            game.Run(() =>
            {
                foreach (var s in spots)
                {
                    Helicopter h = Heli(s.i);
                    Vector2 move = new Vector2(s.x, s.y) - h.geom.position;
                    h.geom.position += move;
                    h.geom.velocity = Vector2.Zero;
                    object rope = h.GetType().GetField("rope", Hidden)?.GetValue(h);
                    if (rope != null)
                        foreach (Mass m in (Mass[])masses.GetValue(rope))
                            m.position += move;
                }
                Camera.Instance.Position = new Vector2(level.PlayerList.Where(h => h != null).Average(h => h.geom.position.X), Camera.Instance.Position.Y);
            });
            game.WaitFrames(4);
        }

        /// <summary>
        /// Sets helicopters down, throttle closed, on the surface whose top is given: over it first,
        /// clear of what they stood on, then touching it. They land, unhurt but for the bump.
        /// </summary>
        void Land(params (int i, float x, float top)[] spots)
        {
            foreach (var s in spots)
                game.Axis(RightY, Down, s.i);
            Put(spots.Select(s => (s.i, s.x, s.top - 200)).ToArray());
            Put(spots.Select(s => (s.i, s.x, s.top - 62)).ToArray());
            foreach (var s in spots)
            {
                Helicopter h = Heli(s.i);
                Assert.True(game.WaitFor(() => h.landed && h.geom.velocity == Vector2.Zero && h.life > 96, 30));
            }
        }

        void StartEngine()
        {
            game.Press(A);
            Assert.True(game.WaitFor(() => (bool)engineStarted.GetValue(Heli(0)), 500));
        }

        /// <summary>
        /// Works player one's throttle to hold the helicopter at the height given (read at each
        /// step) until the condition holds; false after the given frames.
        /// </summary>
        bool Fly(Func<float> targetY, Func<bool> until, int frames, Action each = null)
        {
            Helicopter h = Heli(0);
            int end = game.Run(() => game.Frame) + frames;
            while (true)
            {
                var step = game.Run(() =>
                {
                    float v = MathHelper.Clamp((targetY() - h.geom.position.Y) / 80, -1.2f, 1.2f);
                    float a = MathHelper.Clamp((v - h.geom.velocity.Y) / 40, -0.01f, 0.01f);
                    // The throttle giving that acceleration against gravity (0.05) and the force
                    // bound (0.03); the stick moves the throttle there.
                    float want = ((0.05f - a) * h.geom.mass - 0.03f) / -(float)maxTrust.GetValue(h) * 100;
                    return (until(), game.Frame > end, MathHelper.Clamp((want - h.trustPercent) / 3, -1, 1));
                });
                if (step.Item1 || step.Item2)
                    return step.Item1;
                game.Axis(RightY, (short)(-Math.Sign(step.Item3) * Math.Sqrt(Math.Abs(step.Item3)) * 32767));
                if (each != null)
                    each();
            }
        }

        // Starts the engine and climbs, letting the rope down on the way.
        void TakeOff()
        {
            StartEngine();
            game.Axis(TriggerLeft, Pulled);
            Assert.True(Fly(() => 880, () => Heli(0).geom.position.Y < 890, 900));
            game.Axis(TriggerLeft, Released);
        }

        /// <summary>
        /// Hovers the Skycrane over a material with the hook just above it, lets the hook a few
        /// pixels into its top with LT, and presses X until the hook takes it.
        /// </summary>
        void Hook(Material m)
        {
            Vector2 p = game.Run(() => m.geom.position);
            float top = p.Y - 32, y = top - 20 - RopeBelow;
            Put((0, p.X - 40, y));
            bool down = false;
            Assert.True(Fly(() => y, () => Player(0).objOnRope, 600, () =>
            {
                var now = game.Run(() => (RopeEnd.Y < top + 3, Player(0).takeObj || Player(0).objOnRope));
                if (now.Item1 != down)
                    game.Axis(TriggerLeft, (down = now.Item1) ? Pulled : Released);
                if (!now.Item2)
                    game.Press(X);
            }));
            game.Axis(TriggerLeft, Released);
        }

        /// <summary>
        /// Lifts the hooked material, takes it over a spot and sets it down on the surface whose top
        /// is given; the hook lets it go as it lands.
        /// </summary>
        void Carry(float x, float top)
        {
            float y = game.Run(() => Y) - 150;
            Assert.True(Fly(() => y, () => Player(0).lifted, 600));
            Assert.True(game.Run(() => Player(0).objOnRope));
            Put((0, x - 40, top - 84 - RopeBelow));
            Assert.True(Fly(() => Y + top + 8 - (RopeEnd.Y + 64), () => !Player(0).objOnRope, 600));
        }

        // Back over the pad, landed with the throttle.
        void Home()
        {
            Put((0, 2626, 900));
            Assert.True(Fly(() => 1100, () => Heli(0).landedAtBase, 900));
            game.Axis(RightY, Down);
        }

        [Fact]
        public void Mission1TakeOffAboveTheLineAndLandBackOnThePad()
        {
            Start(0, 1, Difficulty.Easy);
            AssertLayout<Survivor>(0, new[] { "Base" }, "helipad");
            Helicopter h = Heli(0);
            Assert.True(game.WaitFor(() => h.landedAtBase, 10));
            Assert.False(Completed);
            StartEngine();
            Assert.False(Completed);

            game.Axis(RightY, Up);
            Assert.True(game.WaitFor(() => h.geom.position.Y < 770, 900));
            Assert.False(game.Run(() => h.landed || h.landedAtBase));
            Assert.True(Fly(() => 1100, () => h.landed, 900));
            game.Axis(RightY, Down);
            Assert.True(game.Run(() => h.landedAtBase && h.life > 98 && Math.Abs(h.geom.position.X - 2626) < 1));
            Assert.True(game.WaitFor(() => Info.levelCompleted, 10));

            // A touchdown at 3 a frame down and 3 back costs 15 life for each of them.
            Put((0, 2626, 1086 - 200));
            float life = game.Run(() => h.life);
            game.Run(() => { h.geom.position = new Vector2(2626, 1086 - 66); h.geom.velocity = new Vector2(-3, 3); });
            Assert.True(game.WaitFor(() => h.landed, 10));
            Assert.InRange(game.Run(() => life - h.life), 88, 96);
        }

        [Fact]
        public void Mission2ASurvivorPickedUpByLandingIsUnloadedAtTheHospitalThenBothAreAtBase()
        {
            Start(1, 2, Difficulty.Hard);
            Survivor[] s = AssertLayout<Survivor>(1, new[] { "Base", "Hospital", "Victim 1" }, "HelipadH", "helipad", "ground");
            Assert.Equal(new Vector2(5000, 1054), game.Run(() => s[0].geom.position));
            Land((0, 4900, 1086));
            Assert.True(game.Run(() => !Heli(0).landedAtBase && !Heli(0).landedAtHospital));
            Assert.True(game.WaitFor(() => !s[0].Active && Player(0).placesLeft == 3 && !Info.ObjectivesName.Contains("Victim 1"), 10));
            Land((0, 2626, 1086));
            Assert.True(game.Run(() => Heli(0).landedAtBase && Heli(1).landedAtBase && !Info.levelCompleted));
            Land((0, 700, 1086));
            Assert.True(game.Run(() => Heli(0).landedAtHospital && level.peopleSaved == 1 && Player(0).placesLeft == 4 && !Info.levelCompleted));
            Land((0, 2626, 1086));
            Assert.True(Completed);
        }

        [Fact]
        public void Mission3ThreeSurvivorsAtTwoSitesRideTogetherToTheHospital()
        {
            Start(2, 1, Difficulty.Hard);
            Survivor[] s = AssertLayout<Survivor>(3, new[] { "Base", "Hospital", "Victim 1", "Victim 2", "Victim 3" }, "HelipadH", "helipad", "ground");
            foreach (var (x, boarded) in new[] { (8700, 1), (9300, 2), (1400, 0) })
            {
                Land((0, x, 1086));
                Assert.True(game.WaitFor(() => !s[boarded].Active, 10));
            }
            Assert.Equal(1, game.Run(() => Player(0).placesLeft));
            Land((0, 700, 1086));
            Assert.True(game.Run(() => level.peopleSaved == 3 && !Info.levelCompleted));
            Land((0, 2626, 1086));
            Assert.True(Completed);
        }

        [Fact]
        public void Mission4TheSurvivorOnTheRoofIsHookedWithTheRopeAndWinchedAboard()
        {
            Start(3, 1, Difficulty.Easy);
            Survivor[] s = AssertLayout<Survivor>(2, new[] { "Base", "Hospital", "Victim 1", "Victim 2" }, "HelipadH", "helipad", "Building5a", "ground");
            Land((0, 4700, 1086));
            Assert.True(game.WaitFor(() => !s[0].Active, 10));

            // Over the roof, the rope let down with LT until it hooks him, and wound up with RT.
            TakeOff();
            Put((0, 5210, 766 - 20 - RopeBelow));
            float y = game.Run(() => Y);
            game.Axis(TriggerLeft, Pulled);
            Assert.True(Fly(() => y, () => Player(0).objOnRope, 300));
            game.Axis(TriggerLeft, Released);
            Assert.True(game.Run(() => s[1].Active && Player(0).placesLeft == 3));
            game.Axis(TriggerRight, Pulled);
            Assert.True(Fly(() => y, () => !s[1].Active, 600));
            game.Axis(TriggerRight, Released);
            Assert.True(game.Run(() => Player(0).placesLeft == 2 && !Player(0).objOnRope));

            Land((0, 700, 1086));
            Assert.Equal(2, game.Run(() => level.peopleSaved));
            Land((0, 2626, 1086));
            Assert.True(Completed);
        }

        [Fact]
        public void Mission5TwoHelicoptersBringTheRoadAccidentVictimsToTheHospitalInTurn()
        {
            Start(4, 2, Difficulty.Easy);
            Survivor[] s = AssertLayout<Survivor>(2, new[] { "Base", "Hospital", "Victim 1", "Victim 2" }, "HelipadH", "helipad", "ground");
            Land((0, 12800, 1420), (1, 13500, 1420));
            Assert.True(game.WaitFor(() => !s[0].Active && !s[1].Active && Player(0).placesLeft == 3 && Player(1).placesLeft == 3, 10));
            Land((0, 700, 1086), (1, 2984, 1086));
            Assert.Equal(1, game.Run(() => level.peopleSaved));
            Land((0, 2626, 1086), (1, 700, 1086));
            Assert.True(game.Run(() => level.peopleSaved == 2 && !Info.levelCompleted));
            Land((1, 2984, 1086));
            Assert.True(Completed);
        }

        [Fact]
        public void Mission6TheSkycraneHooksBothMaterialsAndSetsThemOnThePalettes()
        {
            Start(5, 1, Difficulty.Hard);
            Material[] m = AssertLayout<Material>(2, new[] { "Base", "Construction Site", "Material 1", "Material 2" }, "palette", "helipad", "ground");
            TakeOff();
            Hook(m[0]);
            Carry(9396, 1334);
            Assert.True(game.Run(() => m[0].delivered && !m[1].delivered && !Info.ObjectivesName.Contains("Material 1")));
            Hook(m[1]);
            Carry(9524, 1334);
            Assert.True(game.Run(() => m[1].delivered && !Info.levelCompleted));
            Home();
            Assert.True(Completed);
        }

        [Fact]
        public void Mission7TheSkycranePutsOneMaterialOnTheBuildingAndTheOtherOnTopOfIt()
        {
            Start(6, 1, Difficulty.Easy);
            Material[] m = AssertLayout<Material>(2, new[] { "Base", "Construction Site", "Material 1", "Material 2" }, "Building5a", "helipad", "ground");
            TakeOff();
            Hook(m[0]);
            Carry(1102, 830);
            // Set down, the load leaves the Skycrane at its empty mass, 15 on easy.
            Assert.True(game.Run(() => m[0].delivered && Player(0).mass == 15));
            Hook(m[1]);
            Carry(1102, 766);
            Assert.True(game.Run(() => m[1].delivered));
            Home();
            Assert.True(Completed);
        }

        [Fact]
        public void Mission8SurvivorsLandedAtBaseCountAgainAfterAFailedAttempt()
        {
            Start(7, 2, Difficulty.Hard);
            Survivor[] s = AssertLayout<Survivor>(2, new[] { "Base", "Victim 1", "Victim 2" }, "helipad", "ground");
            // Player one lands by survivor k (player two alongside, in sight), then both at base.
            Action<int, float> rescue = (k, x) =>
            {
                Land((0, x - 100, 1121), (1, x + 300, 1121));
                Assert.True(game.WaitFor(() => !s[k].Active, 10));
                Land((0, 5252, 1086), (1, 6352, 1121));
            };
            rescue(0, 3000);
            Assert.True(game.Run(() => level.peopleSaved == 1 && Player(0).placesLeft == 4));

            // With the last survivor aboard, a hard landing on the base pad destroys the helicopter
            // as both land there: the failure wins, nothing is saved and A restarts the mission.
            string save = Path.Combine(game.SaveFolder, "helicohero", "helicohero.xml");
            string saved = File.Exists(save) ? File.ReadAllText(save) : null;
            Land((0, 7900, 1121), (1, 8300, 1121));
            Assert.True(game.WaitFor(() => !s[1].Active, 10));
            Put((0, 7900, 1121 - 200), (1, 8300, 1121 - 200));
            Assert.True(game.Run(() => !Heli(0).landed && !Heli(1).landed));
            Put((0, 5252, 1086 - 64 - 60), (1, 6352, 1121 - 62));
            Assert.True(game.WaitFor(() => Info.levelFailed && !Heli(0).Active && Heli(0).landedAtBase && Heli(1).landedAtBase && level.peopleSaved == 2, 120));
            game.Press(A);
            Assert.True(game.WaitFor(() => !Info.levelFailed && Heli(0).Active && s[0].Active && s[1].Active && Heli(0).landedAtBase, 60));
            Assert.Equal(saved, File.Exists(save) ? File.ReadAllText(save) : null);
            Assert.Equal(new[] { "Base", "Victim 1", "Victim 2" }, game.Run(() => Info.ObjectivesName.ToArray()));

            rescue(0, 3000);
            Assert.False(Completed);
            rescue(1, 8000);
            Assert.True(Completed);
        }
    }
}
