using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Game2
{
    /// <summary>
    /// Class that owns every particle emitter of a mission as a singleton. The gameplay objects
    /// reach the emitters through the public fields, start, stop and place them; this class only
    /// builds them, updates them and draws them.
    /// </summary>
    public sealed class ParticleManager
    {
        // Singleton method
        private static readonly ParticleManager instance = new ParticleManager();

        // Attributs

        // Helicopter and tank deaths: a burst of fire and a cloud of smoke
        public ExplosionEmitter explosionEmitter;
        public ExplosionEmitter smokeExplosionEmitter;

        // Rocket and shell impacts, shared by every rocket
        public ExplosionEmitter rocketExplosionEmitter;
        public ExplosionEmitter rocketSmokeExEmitter;

        // Bullet impacts
        public ExplosionEmitter bulletExplosionEmitter;

        /// <summary>
        /// Rocket trails, named rocketSmokeEmitterXY: X is the rocket id + 1 (1 to 5) and Y the
        /// player id (0 or 1), so each of the five pooled rockets of each Apache has its own trail.
        /// </summary>
        public RocketSmokeEmitter rocketSmokeEmitter10, rocketSmokeEmitter20, rocketSmokeEmitter30, rocketSmokeEmitter40, rocketSmokeEmitter50;
        public RocketSmokeEmitter rocketSmokeEmitter11, rocketSmokeEmitter21, rocketSmokeEmitter31, rocketSmokeEmitter41, rocketSmokeEmitter51;

        // Smoke of a damaged helicopter (life <= 20), one per player
        public HeliSmokeEmitter helicoSmokeEmitter0;
        public HeliSmokeEmitter helicoSmokeEmitter1;

        // Rotor downwash dust when flying low, one per player
        public SmokeEmitter smokeEmitter0;
        public SmokeEmitter smokeEmitter1;

        // Water of the HueyCivil bucket: 1 for player 0, 2 for player 1
        public WaterDropEmitter waterDropEmitter1;
        public WaterDropEmitter waterDropEmitter2;

        /// <summary>
        /// Fires of Level10 and Level12. Emitter i + 1 belongs to GameInfo.firePositions[i] and
        /// fireStrength[i]; the levels set ParticleCount from the strength every frame, so the
        /// fire shrinks as the water puts it out.
        /// </summary>
        public ForestFire forestFireEmitter1, forestFireEmitter2, forestFireEmitter3, forestFireEmitter4;
        public ForestFire forestSmokeEmitter1, forestSmokeEmitter2, forestSmokeEmitter3, forestSmokeEmitter4;

        // Smoke of the car accident wreck (Level5 draws the wreck)
        public AlarmSmokeEmitter carAccidentSmokeEmitter;

        // Every emitter above, in drawing order (smoke first, fire on top)
        List<Emitter> emitters;

        /// <summary>
        /// Getter of ParticleManager
        /// </summary>
        public static ParticleManager Instance
        {
            get
            {
                return instance;
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Constructor of ParticleManager
        /// </summary>
        private ParticleManager()
        {
            emitters = new List<Emitter>();
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Builds new emitters for a mission. Called before the level is built, because the level
        /// constructors already start some of them, and again before every mission, because the
        /// in-game content (the textures) is unloaded after each one and the emitters keep their
        /// particles and started flag.
        /// </summary>
        public void CreateEmitters()
        {
            // Particle textures, unloaded with the in-game content after each mission
            Texture2D explosionTexture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Particles/explosion");
            Texture2D smokeTexture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Particles/smoke");
            Texture2D fireTexture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Particles/fire");
            Texture2D waterTexture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Particles/water");

            // Modifiers: smoke rises and drifts with the wind, water falls
            Gravity smokeRise = new Gravity(-40);
            smokeRise.Enabled = true;
            Wind wind = new Wind(20);
            wind.Enabled = true;
            Gravity waterFall = new Gravity(150);
            waterFall.Enabled = true;

            emitters.Clear();

            // A fire adds one particle every 30 ms (two frames), about 30 per second, and the
            // levels cap it at fireStrength * 0.002 (100 to 140 at the start). Lifetimes of 3.5 s
            // and more keep about 105 particles alive, so the cap, and the fire, shrink with the
            // strength as soon as the water hits it.

            // Smoke of the fires, 90 units above each fire, wider than the flames.
            // (ForestFire.Update does not apply the modifiers.)
            forestSmokeEmitter1 = AddForestFire(smokeTexture, 4f, 30, smokeRise, wind);
            forestSmokeEmitter2 = AddForestFire(smokeTexture, 4f, 30, smokeRise, wind);
            forestSmokeEmitter3 = AddForestFire(smokeTexture, 4f, 30, smokeRise, wind);
            forestSmokeEmitter4 = AddForestFire(smokeTexture, 4f, 30, smokeRise, wind);

            // Flames: 3.5 s at up to 25 units/s (doubled by Particle) keeps them within about
            // 175 units of the fire, inside the 200 units where the water drops count.
            forestFireEmitter1 = AddForestFire(fireTexture, 3.5f, 25);
            forestFireEmitter2 = AddForestFire(fireTexture, 3.5f, 25);
            forestFireEmitter3 = AddForestFire(fireTexture, 3.5f, 25);
            forestFireEmitter4 = AddForestFire(fireTexture, 3.5f, 25);

            // The wreck smoke is placed here because Level7, Level8 and Level13 only start it
            // (Level5 places it again every frame); an orientation of zero would give NaN speeds.
            carAccidentSmokeEmitter = new AlarmSmokeEmitter(smokeTexture, new Vector2(13150, 1440), 3f, 30);
            carAccidentSmokeEmitter.Reset(new Vector2(13150, 1440), Vector2.One);
            Add(carAccidentSmokeEmitter, smokeRise, wind);

            // Damaged helicopter smoke; the speed is drawn from [MaxRadius - 10, MaxRadius), so
            // MaxRadius must stay above 10
            helicoSmokeEmitter0 = new HeliSmokeEmitter(0, smokeTexture, Vector2.Zero, 2f, 40);
            Add(helicoSmokeEmitter0, smokeRise, wind);
            helicoSmokeEmitter1 = new HeliSmokeEmitter(1, smokeTexture, Vector2.Zero, 2f, 40);
            Add(helicoSmokeEmitter1, smokeRise, wind);

            // Downwash dust, short lived (same MaxRadius rule as above)
            smokeEmitter0 = new SmokeEmitter(smokeTexture, Vector2.Zero, 1f, 60);
            Add(smokeEmitter0);
            smokeEmitter1 = new SmokeEmitter(smokeTexture, Vector2.Zero, 1f, 60);
            Add(smokeEmitter1);

            // Rocket trails, short and thin
            rocketSmokeEmitter10 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter20 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter30 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter40 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter50 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter11 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter21 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter31 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter41 = AddRocketSmoke(smokeTexture, smokeRise);
            rocketSmokeEmitter51 = AddRocketSmoke(smokeTexture, smokeRise);

            // Water drops: 2 s at up to 200 units/s (doubled by Particle) let the drops fall a few
            // hundred units below the bucket onto the fire (WaterDropEmitter.Update does not
            // apply the modifier).
            waterDropEmitter1 = new WaterDropEmitter(waterTexture, Vector2.Zero, 2f, 200);
            Add(waterDropEmitter1, waterFall);
            waterDropEmitter2 = new WaterDropEmitter(waterTexture, Vector2.Zero, 2f, 200);
            Add(waterDropEmitter2, waterFall);

            // Explosions: the smoke clouds first so the fire bursts are drawn over them
            smokeExplosionEmitter = new ExplosionEmitter(smokeTexture, Vector2.Zero, 3f, 80, 60, Color.DimGray, 0.02f);
            Add(smokeExplosionEmitter, smokeRise, wind);
            rocketSmokeExEmitter = new ExplosionEmitter(smokeTexture, Vector2.Zero, 2f, 40, 40, Color.Gray, 0.02f);
            Add(rocketSmokeExEmitter, smokeRise, wind);

            explosionEmitter = new ExplosionEmitter(explosionTexture, Vector2.Zero, 1.2f, 120, 150, Color.Orange);
            Add(explosionEmitter);
            rocketExplosionEmitter = new ExplosionEmitter(explosionTexture, Vector2.Zero, 0.8f, 50, 100, Color.Orange);
            Add(rocketExplosionEmitter);
            bulletExplosionEmitter = new ExplosionEmitter(explosionTexture, Vector2.Zero, 0.3f, 8, 60, Color.Yellow);
            Add(bulletExplosionEmitter);
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Adds an emitter to the list with its modifiers
        /// </summary>
        /// <param name="emitter">emitter to add</param>
        /// <param name="modifiers">modifiers applied to its particles</param>
        private void Add(Emitter emitter, params Modifier[] modifiers)
        {
            emitter.Modifiers.AddRange(modifiers);
            emitters.Add(emitter);
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Creates and adds a fire or fire smoke emitter; its position and size are set by the
        /// level every frame
        /// </summary>
        private ForestFire AddForestFire(Texture2D texture, float lifeTime, int maxRadius, params Modifier[] modifiers)
        {
            ForestFire emitter = new ForestFire(texture, Vector2.Zero, lifeTime, maxRadius);
            Add(emitter, modifiers);
            return emitter;
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Creates and adds a rocket trail; the rocket places it every frame
        /// </summary>
        private RocketSmokeEmitter AddRocketSmoke(Texture2D texture, Modifier smokeRise)
        {
            RocketSmokeEmitter emitter = new RocketSmokeEmitter(texture, Vector2.Zero, 0.8f, 20);
            Add(emitter, smokeRise);
            return emitter;
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Update every emitter
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < emitters.Count; i++)
            {
                emitters[i].Update(gameTime);
            }
        }

        //-----------------------------------------------------------------
        /// <summary>
        /// Draw every emitter in world coordinates. Particle.Draw does not call Begin, so all the
        /// particles share this one Begin/End. The particles fade by the alpha of their colour,
        /// which NonPremultiplied keeps.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime)
        {
            Matrix transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);
            SpriteBatch spriteBatch = GameInfo.Instance.ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);

            for (int i = 0; i < emitters.Count; i++)
            {
                emitters[i].Draw();
            }

            spriteBatch.End();
        }
    }
}
