using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Xunit;

namespace Game2.Tests
{
    /// <summary>
    /// Missions 9 to 16 (map indices 8 to 15), loaded from their layouts and won through their own
    /// code. Flying by pad takes minutes, so the tests place the helicopters where the work is
    /// (with their ropes and loads) and hold them there; winch, hook, bucket and guns are worked
    /// with the pads.
    /// </summary>
    [Collection("Game")]
    public class ForestDesertMissionTests
    {
        const short Pulled = 32767, Released = -32768;
        static readonly FieldInfo masses = typeof(Simulation).GetField("masses", BindingFlags.NonPublic | BindingFlags.Instance);

        readonly GameFixture game;
        Level level;
        Helicopter[] helis;
        PlayerInfo[] players;
        Vector2[] pads;
        Vector2?[] at; // where each helicopter is held; null lets it go
        Vector2?[] held; // where Hover last held each one

        public ForestDesertMissionTests(GameFixture game)
        {
            this.game = game;
        }

        void Start(int map, int nbOfPlayers, Difficulty difficulty)
        {
            // A virtual trigger at 0 reads half pulled: released is the bottom of its axis.
            for (int i = 0; i < nbOfPlayers; i++)
            {
                game.Axis(GameFixture.TriggerLeft, Released, i);
                game.Axis(GameFixture.TriggerRight, Released, i);
            }
            game.StartMission(map, nbOfPlayers, difficulty);
            level = game.Level;
            helis = level.PlayerList.Take(nbOfPlayers).ToArray();
            players = game.Run(() => GameInfo.Instance.playerInfo.Take(nbOfPlayers).ToArray());
            pads = game.Run(() => helis.Select(h => h.geom.position).ToArray());
            at = new Vector2?[nbOfPlayers];
            held = new Vector2?[nbOfPlayers];
            // On the pads of the layout, with the work still to do.
            Assert.True(game.WaitFor(() => helis.All(h => h.landedAtBase) && !GameInfo.Instance.levelCompleted, 30));
        }

        SpriteData[] Layout(int id, int nbOfPlayers, Difficulty difficulty) => game.Run(() =>
        {
            GameInfo.Instance.difficulty = difficulty;
            return StorageManager.Instance.LoadLevel(id, nbOfPlayers).Sprites;
        });

        static Vector2[] Placed(SpriteData[] layout, string name) =>
            layout.Where(s => s.sprite.StartsWith(name)).Select(s => s.position).ToArray();

        Vector2[] Objectives(string name) => game.Run(() => GameInfo.Instance.ObjectivesPositions
            .Where((p, i) => GameInfo.Instance.ObjectivesName[i].StartsWith(name)).ToArray());

        static int Left(string objective) => GameInfo.Instance.ObjectivesName.Count(n => n.StartsWith(objective)); // game thread

        /// <summary>
        /// Holds the helicopters at their points until the condition holds.
        /// </summary>
        bool Hover(Func<bool> until, int frames = 300)
        {
            return game.WaitFor(() =>
            {
                for (int i = 0; i < helis.Length; i++)
                {
                    Vector2? last = held[i];
                    held[i] = at[i];
                    if (at[i] == null)
                        continue;
                    Geom geom = helis[i].geom;
                    // The rope goes along when the point moves, not when the helicopter is taken
                    // back from where it sank while a button was pressed.
                    Vector2 by = at[i].Value - (last ?? geom.position);
                    geom.position = at[i].Value;
                    geom.velocity = geom.acceleration = geom.force = Vector2.Zero;
                    geom.angle = geom.angleForce = 0;
                    object rope = helis[i].GetType().GetField("rope", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(helis[i]);
                    if (rope != null && by.Length() > 1)
                        foreach (Mass mass in (Mass[])masses.GetValue(rope))
                            mass.position += by;
                }
                return until();
            }, frames);
        }

        /// <summary>
        /// Holds the helicopters until the camera is there: what it does not show does not collide.
        /// </summary>
        void FlyTo()
        {
            float x = at.Select((p, i) => p ?? helis[i].geom.position).Average(p => p.X);
            Assert.True(Hover(() => Math.Abs(Camera.Instance.Position.X - x) < 300));
        }

        /// <summary>
        /// Lets the helicopters go (held touching what is under them) until the condition holds.
        /// </summary>
        void SetDown(Func<bool> until, params int[] who)
        {
            foreach (int i in who)
                at[i] = null;
            Assert.True(Hover(until));
        }

        void Land(Func<bool> until)
        {
            at = pads.Select(p => (Vector2?)p).ToArray();
            FlyTo();
            SetDown(until, Enumerable.Range(0, helis.Length).ToArray());
        }

        /// <summary>
        /// Lets the ropes down with the left triggers, on the pads; gives where their ends hang.
        /// </summary>
        Vector2[] LowerRopes(int frames)
        {
            for (int i = 0; i < helis.Length; i++)
                game.Axis(GameFixture.TriggerLeft, Pulled, i);
            game.WaitFrames(frames);
            for (int i = 0; i < helis.Length; i++)
                game.Axis(GameFixture.TriggerLeft, Released, i);
            return Hang();
        }

        Vector2[] Hang() => game.Run(() => helis.Select((h, i) => players[i].ropePosition - h.geom.position).ToArray());

        /// <summary>
        /// Player i lets the rope end down onto the 64 px high cargo with X pressed, and lifts it
        /// 2 px a frame until it counts as lifted; gives how far it rose.
        /// </summary>
        float Hook(int i, Vector2 cargo)
        {
            float top = cargo.Y - 32;
            at[i] = new Vector2(cargo.X, top - 30) - Hang()[i];
            FlyTo();
            game.Axis(GameFixture.TriggerLeft, Pulled, i);
            Assert.True(Hover(() => players[i].ropePosition.Y > top - 10));
            game.Press(GameFixture.X, i);
            Assert.True(Hover(() => players[i].objOnRope, 60));
            game.Axis(GameFixture.TriggerLeft, Released, i);
            for (int up = 0; up < 50 && !game.Run(() => players[i].lifted); up++)
            {
                at[i] -= new Vector2(0, 2);
                Hover(() => false, 1);
            }
            Assert.True(game.Run(() => players[i].lifted));
            return cargo.Y - 32 - game.Run(() => players[i].ropePosition.Y);
        }

        /// <summary>
        /// A restarts the failed mission. Once the ropes have swung back still under the
        /// helicopters on their pads, they are let down again.
        /// </summary>
        void Restart()
        {
            game.Press(GameFixture.A);
            Assert.True(game.WaitFor(() => !GameInfo.Instance.levelFailed && helis.All(h => h.Active), 60));
            at = new Vector2?[helis.Length];
            held = new Vector2?[helis.Length];
            Vector2[] hang = Hang();
            for (int still = 0, frame = 0; still < 30; frame++)
            {
                Assert.True(frame < 1200);
                game.WaitFrames(1);
                Vector2[] now = Hang();
                still = now.Zip(hang, Vector2.Distance).Max() < 0.5f ? still + 1 : 0;
                hang = now;
            }
            LowerRopes(160);
        }

        /// <summary>
        /// Player one hooks the cargo, drops it from high up with X and is destroyed while it
        /// falls; the mission restarts.
        /// </summary>
        void DropAndRestart(Vector2 cargo)
        {
            Hook(0, cargo);
            at[0] -= new Vector2(0, 800);
            Hover(() => false, 30);
            game.Press(GameFixture.X);
            Hover(() => false, 40);
            game.Run(() => helis[0].life = 0);
            Assert.True(Hover(() => GameInfo.Instance.levelFailed, 60));
            Restart();
        }

        void Carry(int i, float x, float surface) => at[i] = new Vector2(x, surface - 20 - 64) - Hang()[i]; // 20 px over it

        /// <summary>
        /// Fills the bucket in the lake (past X 10000, below Y 1117), drops it with X over the point.
        /// </summary>
        void PutOut(float lake, Vector2 over, params int[] fires)
        {
            Vector2 hang = LowerRopes(120)[0];
            int[] strength = game.Run(() => GameInfo.Instance.fireStrength.ToArray());
            for (int drop = 0; drop < 12 && fires.Any(f => strength[f] > 0); drop++)
            {
                at[0] = new Vector2(lake, 1150) - hang;
                Assert.True(Hover(() => players[0].hasWater, 10));
                at[0] = over - new Vector2(0, 32) - hang;
                Hover(() => false, 2);
                game.Press(GameFixture.X);
                Hover(() => false, 120);
                int[] now = game.Run(() => GameInfo.Instance.fireStrength.ToArray());
                Assert.All(fires, f => Assert.True(now[f] < strength[f] || now[f] <= 0));
                strength = now;
            }
            Assert.All(fires, f => Assert.True(strength[f] <= 0));
        }

        [Fact]
        public void EveryLayoutInTheProgramFolderIsReadWholeAndHoldsAHelipadPerPlayer()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Levels", "XML");
            Assert.Equal(64, Directory.GetFiles(folder, "level*.xml").Length);
            for (int id = 1; id <= 16; id++)
                for (int nbOfPlayers = 1; nbOfPlayers <= 2; nbOfPlayers++)
                    foreach (Difficulty difficulty in new[] { Difficulty.Easy, Difficulty.Hard })
                    {
                        string file = Path.Combine(folder, "level" + id + nbOfPlayers + (int)difficulty + ".xml");
                        SpriteData[] layout = Layout(id, nbOfPlayers, difficulty);
                        Assert.Equal(Regex.Matches(File.ReadAllText(file), "<Sprite ").Count, layout.Length);
                        Assert.True(layout.Count(s => s.sprite == "helipad") >= nbOfPlayers, file);
                    }

            // A sprite written at a fractional position reads back where it was.
            XmlSerializer serializer = new XmlSerializer(typeof(SpriteList));
            StringWriter written = new StringWriter();
            serializer.Serialize(written, new SpriteList { Sprites = new[] { new SpriteData("Level1", "helipad", new Vector2(10.5f, 20.25f), 0, 1, 255, 255, true, false) } });
            Assert.Equal(new Vector2(10.5f, 20.25f), ((SpriteList)serializer.Deserialize(new StringReader(written.ToString()))).Sprites[0].position);
        }

        [Fact]
        public void Mission9SurvivorsWinchedUpOrPickedUpAndLandedAtBaseWinIt()
        {
            Start(8, 1, Difficulty.Hard);
            Assert.Equal(9, level.levelId);
            Vector2[] victims = Placed(Layout(9, 1, Difficulty.Hard), "survivor");
            Assert.Equal(victims, Objectives("Victim"));

            // The rope let down onto the first survivor hooks it; winched up, it takes a seat.
            at[0] = victims[0] - new Vector2(0, 92) - LowerRopes(120)[0];
            FlyTo();
            Assert.False(game.Run(() => players[0].objOnRope));
            game.Axis(GameFixture.TriggerLeft, Pulled);
            Assert.True(Hover(() => players[0].objOnRope));
            game.Axis(GameFixture.TriggerLeft, Released);
            game.Axis(GameFixture.TriggerRight, Pulled);
            Assert.True(Hover(() => players[0].placesLeft == 3));
            game.Axis(GameFixture.TriggerRight, Released);
            Land(() => level.peopleSaved == 1);
            Assert.False(game.Run(() => GameInfo.Instance.levelCompleted));

            at[0] = victims[1] - new Vector2(0, 28);
            FlyTo();
            SetDown(() => players[0].placesLeft == 3, 0);
            Land(() => GameInfo.Instance.levelCompleted);
        }

        [Fact]
        public void Mission10WaterDroppedFromTheBucketPutsTheFireOutAndThenTheLandingAtBaseWinsIt()
        {
            Start(9, 1, Difficulty.Easy);
            Vector2 fire = new Vector2(2400, 1040);
            Assert.Equal(new[] { fire }, Objectives("Fire"));
            Assert.True(game.Run(() => ParticleManager.Instance.forestFireEmitter1.Started && ParticleManager.Instance.forestFireEmitter1.ParticleCount == 100));

            PutOut(10600, fire, 0);
            Assert.True(game.WaitFor(() => Left("Fire") == 0, 10));
            Assert.True(game.Run(() => ParticleManager.Instance.forestFireEmitter1.ParticleCount <= 0));
            Land(() => GameInfo.Instance.levelCompleted);
        }

        [Fact]
        public void Mission11MaterialsSetDownOnTheOilRigPalettesOnHardWinIt()
        {
            Start(10, 1, Difficulty.Hard);
            SpriteData[] layout = Layout(11, 1, Difficulty.Hard);
            Vector2[] materials = Placed(layout, "material"), palettes = Placed(layout, "palette");
            Assert.Equal(materials, Objectives("Material"));
            Material first = game.Run(() => GameInfo.Instance.DrawableComponentList.OfType<Material>()
                .OrderBy(d => Vector2.Distance(d.geom.position, materials[0])).First());

            // Dropped from 100 px, the load breaks on the palette: the mission fails, nothing is
            // delivered.
            LowerRopes(160);
            Hook(0, materials[0]);
            Carry(0, palettes[0].X, palettes[0].Y - 8 - 80);
            FlyTo();
            game.Press(GameFixture.X);
            Assert.True(Hover(() => GameInfo.Instance.levelFailed && !first.Active, 120));
            Hover(() => false, 10);
            Assert.False(game.Run(() => first.delivered));
            Restart();
            // A load that was falling at the restart falls from rest on its next drop.
            DropAndRestart(materials[0]);

            for (int m = 0; m < 2; m++)
            {
                Hook(0, materials[m]);
                // The load sinks some 20 px more as the rope stretches under it: it comes over the
                // palette 40 px higher, and goes down to 20 px over it once the rope has settled.
                Carry(0, palettes[m].X, palettes[m].Y - 8 - 40);
                FlyTo();
                Hover(() => false, 60);
                Carry(0, palettes[m].X, palettes[m].Y - 8);
                Hover(() => false, 5);
                game.Press(GameFixture.X);
                Assert.True(Hover(() => Left("Material") == 1 - m, 60));
                Assert.False(game.Run(() => GameInfo.Instance.levelFailed));
            }
            Land(() => GameInfo.Instance.levelCompleted);
        }

        [Fact]
        public void Mission12WaterOnBothOilRigFiresOnHardPutsThemOutAndTheLandingAtBaseWinsIt()
        {
            Start(11, 1, Difficulty.Hard);
            Vector2[] fires = { new Vector2(19286, 874), new Vector2(19444, 944) };
            Assert.Equal(fires, Objectives("Fire"));
            Assert.True(game.Run(() => ParticleManager.Instance.forestFireEmitter2.Started && ParticleManager.Instance.forestFireEmitter2.ParticleCount == 120));

            PutOut(18700, (fires[0] + fires[1]) / 2, 0, 1);
            Assert.True(game.WaitFor(() => Left("Fire") == 0, 10));
            Land(() => GameInfo.Instance.levelCompleted);
        }

        [Fact]
        public void Mission13WorkersLandedOnTheBoatWinItAlsoAfterARestartInTwoPlayerHard()
        {
            Start(12, 2, Difficulty.Hard);
            SpriteData[] layout = Layout(13, 2, Difficulty.Hard);
            Vector2[] workers = Placed(layout, "survivor"), rigs = Placed(layout, "oilrig");
            Assert.Equal(Placed(layout, "destroyer4")[0].X, Objectives("Boat")[0].X);
            // The rigs the level found sink, the workers' objectives with them.
            Assert.Equal(3, game.Run(() => GameInfo.Instance.DrawableComponentList.Count(d =>
                rigs.Any(r => d.geom?.name?.StartsWith("oilrig") == true && r.X == d.geom.position.X && r.Y < d.geom.position.Y))));
            Assert.All(Objectives("Victim"), (p, w) => Assert.True(p.X == workers[w].X && p.Y > workers[w].Y && p.Y < workers[w].Y + 5));

            Vector2 onRig = new Vector2(0, -28), onBoat = new Vector2(15440, 1040);
            at[0] = workers[0] + onRig;
            at[1] = workers[1] + new Vector2(0, -200);
            FlyTo();
            SetDown(() => players[0].placesLeft == 3, 0);
            at[0] = onBoat;
            at[1] = onBoat + new Vector2(276, -200);
            FlyTo();
            SetDown(() => level.peopleSaved == 1, 0);

            // Destroyed on its pad (rope and all), the mission fails and starts again.
            at = pads.Select(p => (Vector2?)p).ToArray();
            FlyTo();
            game.Run(() => helis[0].life = 0);
            Assert.True(game.WaitFor(() => GameInfo.Instance.levelFailed, 60));
            game.Press(GameFixture.A);
            Assert.True(game.WaitFor(() => !GameInfo.Instance.levelFailed && helis[0].Active, 60));

            at[0] = workers[0] + onRig;
            at[1] = workers[1] + onRig;
            FlyTo();
            SetDown(() => players[0].placesLeft == 3 && players[1].placesLeft == 3, 0, 1);
            at[0] = workers[2] + onRig;
            at[1] = game.Run(() => helis[1].geom.position);
            FlyTo();
            SetDown(() => players[0].placesLeft == 2, 0);
            at[0] = onBoat;
            at[1] = onBoat + new Vector2(276, 0);
            FlyTo();
            SetDown(() => level.peopleSaved == 3, 0, 1);
            Land(() => GameInfo.Instance.levelCompleted);
        }

        [Fact]
        public void Mission14SoldiersBroughtToBaseWinItAndTheGunnerFiresOnlyAtAHelicopterThatComesNear()
        {
            Start(13, 1, Difficulty.Easy);
            SpriteData[] layout = Layout(14, 1, Difficulty.Easy);
            Vector2[] soldiers = Placed(layout, "survivor");
            Assert.Equal(soldiers, Objectives("Victim"));
            Gunner gunner = game.Run(() => GameInfo.Instance.DrawableComponentList.OfType<Gunner>().Single());
            Vector2 gunnerAt = Placed(layout, "gunner").Single();
            Assert.Equal(gunnerAt, game.Run(() => gunner.geom.position));

            for (int s = 0; s < soldiers.Length; s++)
            {
                at[0] = soldiers[s] - new Vector2(0, 28);
                FlyTo();
                SetDown(() => players[0].placesLeft == 3 - s, 0);
            }
            float life = game.Run(() => helis[0].life);
            Assert.False(game.Run(() => gunner.attack));
            at[0] = gunnerAt - new Vector2(400, 160);
            FlyTo();
            Assert.True(Hover(() => gunner.attack && helis[0].life < life - 2));
            Land(() => GameInfo.Instance.levelCompleted);
            Assert.Equal(3, level.peopleSaved);
        }

        [Fact]
        public void Mission15CannonsSetDownOnTheZoneWinItInTwoPlayerAndOneBesideItKeepsItsObjective()
        {
            Start(14, 2, Difficulty.Easy);
            SpriteData[] layout = Layout(15, 2, Difficulty.Easy);
            Vector2[] cannons = Placed(layout, "acannon"), zones = Placed(layout, "xzone");
            Assert.Equal(cannons, Objectives("Cannon"));

            LowerRopes(160);
            // A cannon that was falling at the restart falls from rest on its next drop.
            DropAndRestart(cannons[0]);
            at[1] = cannons[1] - new Vector2(0, 300);
            Hook(0, cannons[0]);
            Hook(1, cannons[1]);
            // One beside the zone, one on it (within 65 px of its centre).
            Carry(0, zones[0].X - 300, 1094);
            Carry(1, zones[1].X + 40, zones[1].Y - 8);
            FlyTo();
            // Dropping the cannon, and setting it down, leave the Skycrane at its empty mass, 15
            // on easy.
            game.Press(GameFixture.X, 0);
            Assert.Equal(15, game.Run(() => players[0].mass));
            game.Press(GameFixture.X, 1);
            Assert.True(Hover(() => Left("Cannon") == 1, 60));
            Hover(() => false, 30);
            Assert.Single(Objectives("Cannon 1"));
            Assert.True(game.Run(() => !GameInfo.Instance.levelFailed && players.All(p => p.mass == 15)));

            // Set down on the ground, the cannon counts as lifted 50 px above where it rests.
            Assert.InRange(Hook(0, Objectives("Cannon 1")[0]), 49, 58);
            Carry(0, zones[0].X, zones[0].Y - 8);
            FlyTo();
            game.Press(GameFixture.X, 0);
            Assert.True(Hover(() => Left("Cannon") == 0, 60));
            Land(() => GameInfo.Instance.levelCompleted);
        }

        [Fact]
        public void Mission16TheApacheGunAndRocketsDestroyTheEnemiesAndTheLandingAtBaseWinsIt()
        {
            Start(15, 1, Difficulty.Hard);
            SpriteData[] layout = Layout(16, 1, Difficulty.Hard);
            Vector2[] enemies = Placed(layout, "evehicle").Concat(Placed(layout, "gunner")).ToArray();
            Assert.Equal(enemies, Objectives("Enemy"));
            Assert.Equal(new[] { typeof(AntiAir), typeof(Tank), typeof(Gunner) },
                game.Run(() => GameInfo.Instance.DrawableComponentList.OfType<NPC>().Select(n => n.GetType()).ToArray()));

            // The gun on the anti-air vehicle, rockets on the tank, the gun on the gunner. Collisions
            // are tested every 100 ms here: from 512.5 px the gun's 25 px steps meet the narrow gunner.
            for (int e = 0; e < 3; e++)
            {
                at[0] = new Vector2(enemies[e].X - 512.5f, 1050);
                FlyTo();
                // A rocket that meets the gunner's fire on the way explodes there: one more then.
                if (e == 1)
                    for (int r = 0; r < 8 && game.Run(() => GameInfo.Instance.enemyKilled) < 2; r++)
                    {
                        game.Axis(GameFixture.TriggerRight, Pulled);
                        game.Axis(GameFixture.TriggerRight, Released);
                        Hover(() => GameInfo.Instance.enemyKilled == 2, 40);
                    }
                else
                    game.Axis(GameFixture.TriggerLeft, Pulled);
                Assert.True(Hover(() => GameInfo.Instance.enemyKilled == e + 1));
                game.Axis(GameFixture.TriggerLeft, Released);
            }
            Assert.Empty(Objectives("Enemy"));
            Land(() => GameInfo.Instance.levelCompleted);
        }
    }
}
