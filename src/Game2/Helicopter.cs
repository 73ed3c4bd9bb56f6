/*
 * Simulates a player-flown helicopter that reads one gamepad, burns fuel, takes damage and reports
 * its state into the shared GameInfo player record. Update damps velocity by difficulty, then
 * drives the alarms, the rotor animation, facing, position, landing checks, screen bounds, thrust
 * percentage, fuel and the over-torque timer. UpdateEngine turns stick input into a non-positive
 * trust value added to the geom force, and UpdatePhysics turns force and tilt into acceleration
 * and clamped velocity; UpdateSpriteAndGeom then moves the geom by that velocity on the next
 * Update. The two collision callbacks set the landing flags, fuel, life and the measured height
 * that these methods read. InitGeom must run after construction, and Reset restores every flag the
 * engine state machine relies on.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Game2
{
    /// <summary>
    /// A helicopter controlled by inputs.
    /// </summary>
    class Helicopter : DrawableComponent
    {
        /// <summary>
        /// Declaration of protected variables
        /// </summary>
        /// <param name="playerId">Id of the player</param>
        /// <param name="playerIndex">Id of player pad</param>
        /// <param name="trust">Trust of the helicopter</param>
        /// <param name="maxTrust">Max trust of the heli</param>
        /// <param name="speed">Speed of the heli</param>
        /// <param name="height">Height from the ground the heli</param>
        /// <param name="level">current level the heli is in</param>
        /// /// <param name="fuel">fuel of the heli</param>
        #region Fields
        protected int playerId;
        protected PlayerIndex playerIndex;
        /// <summary>
        /// Thrust value, kept between maxTrust and 0 by UpdateEngine, so a stronger thrust is a
        /// more negative number.
        /// </summary>
        protected float trust = 0;
        /// <summary>
        /// Absolute share of trust relative to maxTrust, from 0 to 100; it drives animation speed,
        /// fuel burn, smoke and horizontal acceleration.
        /// </summary>
        public float trustPercent = 0;
        /// <summary>
        /// Lower bound for trust; it is the divisor in trustPercent.
        /// </summary>
        protected float maxTrust = -1;
        /// <summary>
        /// Derived from trustPercent in Update: -1 at zero thrust, 0 at 50 percent, 0.5 at full
        /// thrust.
        /// </summary>
        protected float trustPitch = 0;
        public bool landed = false;
        public bool landedAtBase = false;
        public bool landedAtHospital = false;
        protected bool touchGround = false;
        /// <summary>
        /// Angle before this frame's rotation, used by UpdatePhysics to limit how fast the angle
        /// can change.
        /// </summary>
        protected float oldAngle;
        /// <summary>
        /// Vertical gap between the helicopter bottom and the top of the surface it touched;
        /// UpdateSpriteAndGeom reduces it by 0.1 per frame while lifting the helicopter.
        /// </summary>
        protected float diffYlanded;
        protected float posYlanded;
        /// <summary>
        /// Set in UpdatePhysics when the tilt is between a quarter and three quarters of a turn;
        /// landing while it is set sets life to 0.
        /// </summary>
        protected bool inverted;
        /// <summary>
        /// Facing direction, 1 or -1; the damage smoke is placed 10 units behind the helicopter
        /// with it.
        /// </summary>
        protected int side;

        public float fuel = 100;
        /// <summary>
        /// Scales both stick curves in UpdateEngine; its value is assigned outside this class's
        /// shown members.
        /// </summary>
        protected float trustFactor;
        /// <summary>
        /// Trust threshold for the over-torque timer; trust is below it only when thrust is
        /// stronger, because trust is negative.
        /// </summary>
        protected float maxTrustAlarm;
        protected float nbRefill = 0;

        public SoundEffectInstance helicoSoundInstance;

        /// <summary>
        /// Engine state machine flags handled in UpdateEngine: engineStart is the spin-up phase,
        /// engineStarted is running, engineStop is the spin-down phase and engineStoped is fully
        /// stopped.
        /// </summary>
        protected bool engineStart = false;
        protected bool engineStarted = false;
        protected bool engineStoped = true;
        protected bool engineStop = false;

        protected bool startSound = false;
        protected bool stopSound = false;
        protected bool fuelAlarm = false;

        /// <summary>
        /// Set by Reset so that the first press of A afterwards only clears this flag instead of
        /// starting the engine.
        /// </summary>
        protected bool reset = false;
        /// <summary>
        /// Milliseconds spent in the spin-up phase; the engine counts as running after 7000.
        /// </summary>
        protected float timerStart;
        /// <summary>
        /// Milliseconds spent with trust below maxTrustAlarm; alarm at 2000, extra fuel loss from
        /// 4000.
        /// </summary>
        protected float timerOverTorque;
        protected bool alarmStarted = false;

        protected bool hasRope = false;

        protected Level level;

        /// <summary>
        /// Small probe geom that falls below the helicopter to measure its height above whatever it
        /// hits.
        /// </summary>
        private Geom heightGeom;

        private Texture2D pixel;

        /// <summary>
        /// Distance to the ground measured by the probe; it gates ground smoke, the landing timer
        /// and the near-ground force term.
        /// </summary>
        protected float height;
        /// <summary>
        /// Milliseconds since the probe was last sent out; after 3000 without a hit the measurement
        /// is taken anyway.
        /// </summary>
        private float timerHeight = 0;
        #endregion

        /// <summary>
        /// Declarations for private variables
        /// </summary>
        /// <param name="currentGamePadState">The state of the pad</param>
        /// <param name="oldGamePadState">ol state of the pad</param>
        #region ThumbSticks
        /// <summary>
        /// Các thành phần điều khiển
        /// </summary>
        protected GamePadState currentGamePadState;
        protected GamePadState oldGamePadState;
        #endregion

        /// <summary>
        /// Declaration of animationPlayer for textureFly and animFly
        /// </summary>
        #region Textures and Animations
        protected AnimationPlayer animationPlayer;
        protected Texture2D textureFly;
        protected Animation animFly;

        public float life = 100;
        #endregion

        /// <summary>
        /// Milliseconds since touchdown; the landing sound and the 0.5 life loss happen only while
        /// it is 0, so bounces do not repeat them until the helicopter climbs above height 100 or
        /// 2000 ms pass.
        /// </summary>
        private float landTimer = 0;

        /// <summary>
        /// Constructor for Helicopter
        /// </summary>
        /// <param name="playerIndex">The player index</param>
        /// <param name="playerId">The id of the player</param>
        /// <param name="position">The position where the player should begin</param>
        /// <param name="level">the level where the player is</param>
        public Helicopter(PlayerIndex playerIndex, int playerId, Vector2 position, Level level)
        {
            this.playerIndex = playerIndex;
            this.playerId = playerId;
            this.position = position;
            this.level = level;

            // The probe is built from a single pixel texture, uses its own collision category and
            // takes the player id as team.
            pixel = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Helicopter/pixel");
            heightGeom = new Geom();
            heightGeom.CreateRectangleGeom(pixel, Vector2.Zero);
            heightGeom.OnCollision += HeightCollision;
            heightGeom.collisionCategory = (int)CollisionCategory.helicoFloat;
            heightGeom.team = playerId;

            side = -1;
            spriteEffect = SpriteEffects.None;
            // nbRefill is set only for level 5 (1) and for levels above 5 (10); other levels keep
            // 0.
            if (level.levelId == 5)
                nbRefill = 1f;
            else if (level.levelId > 5) // Niveaux spé
                nbRefill = 10f;


            GameInfo.Instance.playerInfo[playerId].initialized = true;
        }
        /// <summary>
        /// Init the geom.
        /// 
        /// We separate this because in the constructor, there is virtual methods inside the Geom. These methods use information
        /// in the Helicopter class.
        /// If we call this in the constructor, the informations aren't all initialized and the renderOn filter doesn't work.
        /// </summary>
        public void InitGeom()
        {
            // Wires the main geom's collision callback and tags it so that handlers receiving the
            // geom can find this helicopter.
            geom.OnCollision += OnCollision;
            geom.tag = this;
            geom.name = "helico";
        }
        /// <summary>
        /// Update the helipcopter
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Update(GameTime gameTime)
        {
            // Velocity is damped every frame, even when inactive: on Easy, Y loses 0.7 percent per
            // frame and X 0.1 percent; otherwise both lose 0.05 percent.
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
            {
                geom.velocity.X *= 0.999f;
                geom.velocity.Y *= 0.993f;
            }
            else
            {
                geom.velocity.X *= 0.9995f;
                geom.velocity.Y *= 0.9995f;
            }

            if (Active)
            {
                // The previous pad state is kept so that button presses are detected as edges, up
                // then down, in FlipSrite and UpdateEngine.
                oldGamePadState = currentGamePadState;

                currentGamePadState = GamePad.GetState(playerIndex);

                // The alarm and damage smoke start once when life drops to 20 or less, and the
                // flag clears again if life rises above 20.
                if (life > 20)
                    alarmStarted = false;
                else if (life <= 20 && !alarmStarted)
                {
                    alarmStarted = true;
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoAlarm);
                    if (playerId == 0)
                        ParticleManager.Instance.helicoSmokeEmitter0.Start();
                    else
                        ParticleManager.Instance.helicoSmokeEmitter1.Start();
                }

                // While the alarm is active the damage smoke emitter follows the helicopter each
                // frame, offset 10 units opposite to its facing.
                if (alarmStarted)
                {
                    if (playerId == 0)
                        ParticleManager.Instance.helicoSmokeEmitter0.Reset(new Vector2(geom.position.X - 10 * side, geom.position.Y), Vector2.One);
                    else
                        ParticleManager.Instance.helicoSmokeEmitter1.Reset(new Vector2(geom.position.X - 10 * side, geom.position.Y), Vector2.One);
                }

                //Lorsque le trust augmente, la vitesse de rotation de la livery diminue
                if (engineStarted)
                    animationPlayer.Animation.FrameTime = 20 - (trustPercent / 5.1f);
                FlipSrite();
                animationPlayer.Update(gameTime);
                
                // Position is moved by the velocity computed in the previous UpdatePhysics call,
                // then checked against the screen.
                UpdateSpriteAndGeom(gameTime);
                
                StayInScreen();

                // Example: trust -0.5 with maxTrust -1 gives 50; trustPitch then becomes 0.
                trustPercent = Math.Abs(trust / maxTrust * 100);
                if (trustPercent <= 50)
                    trustPitch = -(1 - (trustPercent / 50));
                else
                    trustPitch = (trustPercent / 100) - .5f;


                // At full thrust fuel falls by 0.00625 per frame, so a full tank of 100 lasts
                // 16000 frames; at zero thrust nothing is burned here.
                fuel -= (trustPercent / 16000);
                // The low-fuel sound plays once below 10; fuelAlarm is cleared only by Reset.
                if (fuel < 10 && !fuelAlarm)
                {
                    fuelAlarm = true;
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoFuelAlarm);
                }
                // Running dry clamps fuel at 0 and fails the level.
                if (fuel < 0)
                {
                    fuel = 0;
                    GameInfo.Instance.levelFailed = true;
                }

                // Ground smoke is shown only when within 150 units of the ground and above half
                // thrust, placed at the measured ground point below the helicopter.
                if (height < 150 && trustPercent > 50)
                {
                    if (playerId == 0)
                    {
                        ParticleManager.Instance.smokeEmitter0.Start();
                        ParticleManager.Instance.smokeEmitter0.Reset(new Vector2(geom.position.X, geom.position.Y + height), Vector2.Zero);
                    }
                    else
                    {
                        ParticleManager.Instance.smokeEmitter1.Start();
                        ParticleManager.Instance.smokeEmitter1.Reset(new Vector2(geom.position.X, geom.position.Y + height), Vector2.Zero);
                    }
                }
                else
                {
                    // Each player owns its own emitters, so only this player's smoke is stopped.
                    if (playerId == 0)
                        ParticleManager.Instance.smokeEmitter0.Stop();
                    if (playerId == 1)
                        ParticleManager.Instance.smokeEmitter1.Stop();

                }               

                //Lorsque le trust est a son max, on essaye de voler le plus bas possible tout en ayant assez de vitesse pour ne pas s'ecraser 
                if (trust < maxTrustAlarm)
                {
                    // The alarm sound is requested on every frame from 2000 ms on; from 4000 ms,
                    // trust/3 is added to fuel each frame, which lowers it since trust is negative
                    // (trust -0.9 costs 0.3 per frame).
                    timerOverTorque += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (timerOverTorque >= 2000)
                    {                        
                        GameInfo.Instance.playerInfo[playerId].overTorque = true;
                        if (playerId == 0)                            
                            SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoTorqueAlarm1);
                        else
                            SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoTorqueAlarm2);
                    }
                    if (timerOverTorque >= 4000)
                        fuel += trust / 3;
                }
                else
                {
                    // Leaving the over-torque range clears the shared flag, restarts the timer and
                    // stops this player's torque alarm.
                    GameInfo.Instance.playerInfo[playerId].overTorque = false;
                    timerOverTorque = 0;
                    if (playerId == 0)
                        SoundManagerInGame.Instance.StopSound(SoundInGame.helicoTorqueAlarm1);
                    else
                        SoundManagerInGame.Instance.StopSound(SoundInGame.helicoTorqueAlarm2);
                }
            }
            else
            {
                // An inactive helicopter silences its alarms and engine sounds, stops its smoke
                // and fails the level on every Update.
                if (playerId == 0)
                    SoundManagerInGame.Instance.StopSound(SoundInGame.helicoTorqueAlarm1);
                else
                    SoundManagerInGame.Instance.StopSound(SoundInGame.helicoTorqueAlarm2);
                SoundManagerInGame.Instance.StopSound(SoundInGame.helicoStop);
                SoundManagerInGame.Instance.StopSound(SoundInGame.helicoAlarm);
                
                if (playerId == 0)
                {
                    ParticleManager.Instance.smokeEmitter0.Stop();
                    ParticleManager.Instance.helicoSmokeEmitter0.Stop();
                }
                else
                {
                    ParticleManager.Instance.smokeEmitter1.Stop();
                    ParticleManager.Instance.helicoSmokeEmitter1.Stop();
                }

                GameInfo.Instance.levelFailed = true;
                
            }



        }
        /// <summary>
        /// Update the current sprites and geom.
        /// Check if the helicopter isn't too low.
        /// Quickly update the geoms also.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        private void UpdateSpriteAndGeom(GameTime gameTime)
        {
            // Velocity is applied here, and Y is held just below -1170 so the helicopter cannot
            // rise past that limit.
            geom.position += geom.velocity;
            if (geom.position.Y < -1170)
                geom.position.Y = -1169;
            position = geom.position;

            // Losing contact clears all landing flags so the next contact counts as a new
            // touchdown.
            if (!geom.Colliding)
            {
                landed = false;
                landedAtBase = false;
                landedAtHospital = false;
                touchGround = false;
            }

            // This block runs once per touchdown, since touchGround stays set until contact is
            // lost.
            if (landed && !touchGround)
            {

                // Hard landing damage: beyond 2 horizontal or 1.5 vertical speed, life drops by 15
                // times the sum of both speeds, so velocity (3, 1) costs 60.
                if (geom.velocity.X > 2 || geom.velocity.Y > 1.5 || geom.velocity.X < -2 || geom.velocity.Y < -1.5)
                    life -= Math.Abs(geom.velocity.X * 15) + Math.Abs(geom.velocity.Y * 15);


                touchGround = true;
                // All motion is zeroed on touchdown so the helicopter rests on the surface.
                geom.acceleration = Vector2.Zero;
                geom.velocity = Vector2.Zero;
                geom.force = Vector2.Zero;

                if (landTimer == 0)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoland);
                    life -= .5f;
                }
                landTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (landTimer > 2000)                
                    landTimer = 0;
            }

            if (height > 100)
                landTimer = 0;

            if (landed)
            {          
                // Touching down while inverted sets life to 0 and skips the height probe for this
                // frame.
                if (inverted)
                {
                    life = 0;
                    return;
                }
                else
                {
                    // The helicopter is eased up by 0.1 per frame until it is within 4 units of
                    // the surface top.
                    if (diffYlanded > 4)
                    {
                        geom.position.Y -= .1f;
                        diffYlanded -= .1f;

                    }
                }
            }

            //**************************************************************************** heightGeom
            heightGeom.Update(gameTime);
            // The probe drops 20 units per frame; if HeightCollision has not fired within 3000 ms,
            // the height is taken from where the probe has fallen and it is sent out again from
            // just below the helicopter.
            timerHeight += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (timerHeight >= 3000)
            {
                timerHeight = 0;
                height = Math.Abs(heightGeom.position.Y - position.Y);
                heightGeom.position = new Vector2(geom.position.X, geom.position.Y + geom.height / 2 + 10);
            }
            else
                heightGeom.position.Y += 20;
            //****************************************************************************
        }
        /// <summary>
        /// If the player Y position is behind the safe area, add to outOf screen 1, -1 Y
        /// </summary>
        private void StayInScreen()
        {

            // The bounds are half the safe area scaled by the camera zoom plus a 150 unit margin;
            // with a 1280 wide safe area at zoom 1, the helicopter is out once it is more than 790
            // units left or right of the camera center.
            float zoom = Camera.Instance.Zoom;

            // The shared flag is cleared first and set again if any of the four bounds is crossed.
            GameInfo.Instance.playerInfo[playerId].outOfScreen = false;

            if (geom.position.X < Camera.Instance.Position.X - safeArea.Width / 2 / zoom - 150)
                GameInfo.Instance.playerInfo[playerId].outOfScreen = true;
            else if (geom.position.X > Camera.Instance.Position.X + safeArea.Width / 2 / zoom + 150)
                GameInfo.Instance.playerInfo[playerId].outOfScreen = true;

            if (geom.position.Y < Camera.Instance.Position.Y - safeArea.Height / 2 / zoom - 150)
                GameInfo.Instance.playerInfo[playerId].outOfScreen = true;
            else if (geom.position.Y > Camera.Instance.Position.Y + safeArea.Height / 2 / zoom + 150)
                GameInfo.Instance.playerInfo[playerId].outOfScreen = true;
        }

        /// <summary>
        /// Get the current velocity and change the angle of the sprite so it looks inclined.
        /// </summary>
        public virtual void FlipSrite()
        {
            // Beyond 1.5 units of horizontal speed the helicopter faces its direction of travel;
            // between -1.5 and 1.5 it keeps its last facing.
            if (geom.velocity.X > 1.5)
            {
                spriteEffect = SpriteEffects.None;
                side = 1;
                geom.flip = false;
            }
            else if (geom.velocity.X < -1.5)
            {
                spriteEffect = SpriteEffects.FlipHorizontally;
                side = -1;
                geom.flip = true;
            }

            // A fresh Y press turns the helicopter around only while nearly still horizontally, so
            // it cannot face against fast travel.
            if (oldGamePadState.IsButtonUp(Buttons.Y) && currentGamePadState.IsButtonDown(Buttons.Y) &&
                geom.velocity.X < 1.5 && geom.velocity.X > -1.5)
            {
                if (spriteEffect == SpriteEffects.None)
                {
                    spriteEffect = SpriteEffects.FlipHorizontally;
                    side = -1;
                    geom.flip = true;
                }
                else
                {
                    spriteEffect = SpriteEffects.None;
                    side = 1;
                    geom.flip = false;
                }
            }
        }


        /// <summary>
        /// Squares the stick value but keeps its sign, so 0.5 gives 0.25 and -0.5 gives -0.25,
        /// giving finer control near the center.
        /// </summary>
        private float PowerCurveTrust(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 2) * Math.Sign(value);
        }
        /// <summary>
        /// Cubes the stick value with its sign kept, so 0.5 gives 0.125, a softer start than the
        /// thrust curve.
        /// </summary>
        private float PowerCurveAngle(float value)
        {
            return (float)Math.Pow(Math.Abs(value), 3) * Math.Sign(value);
        }

        /// <summary>
        /// Function to start and stop the engine of the heli
        /// </summary>
        public void UpdateEngine(GameTime gameTime)
        {
            if (engineStarted)
            {
                // The left stick X adds rotational force only while the engine is running.
                geom.angleForce += PowerCurveAngle(currentGamePadState.ThumbSticks.Left.X) * trustFactor;
                if (fuel >= 0.01f)
                {
                    // Pushing the right stick up gives a negative increment, so trust grows
                    // stronger; the result is clamped between maxTrust and 0 before it is added to
                    // the vertical force.
                    trust += PowerCurveTrust(-currentGamePadState.ThumbSticks.Right.Y) * trustFactor;

                    if (trust < maxTrust)
                        trust = maxTrust;
                    else if (trust > 0)
                        trust = 0.0f;

                    geom.force.Y += trust;
                }
                else
                {                    
                    // With no fuel, a small constant 0.0035 is added to the vertical force each
                    // frame instead of trust.
                    geom.force.Y += 0.0035f;
                }
            }

            // The A button branches are checked in order and only on a fresh press: start when
            // stopped, landed, fueled, unpaused and not just reset; stop when running and landed;
            // otherwise unpause; otherwise clear the reset flag.
            if (oldGamePadState.IsButtonUp(Buttons.A) && currentGamePadState.IsButtonDown(Buttons.A)
                && !engineStarted && engineStoped && !GameInfo.Instance.pause && fuel > 0 && !reset && landed)
            {
                engineStart = true;
                engineStop = false;
                engineStoped = false;
            }
            else if (oldGamePadState.IsButtonUp(Buttons.A) && currentGamePadState.IsButtonDown(Buttons.A)
                && engineStarted && !engineStoped && !GameInfo.Instance.pause && landed)
            {
                engineStop = true;
                engineStarted = false;
                engineStart = false;
            }
            else if (oldGamePadState.IsButtonUp(Buttons.A) && currentGamePadState.IsButtonDown(Buttons.A)
                && GameInfo.Instance.pause)
            {
                GameInfo.Instance.pause = false;
            }            
            else if (oldGamePadState.IsButtonUp(Buttons.A) && currentGamePadState.IsButtonDown(Buttons.A))
                reset = false;


            // Spin-up: the start sound plays once, frame time drops by 1 per frame down to 21, and
            // after 7000 ms the engine runs with frame time 20.
            if (engineStart && fuel > 0)
            {
                if (!startSound)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoStart);
                    animationPlayer.play = true;
                }
                startSound = true;

                timerStart += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (animationPlayer.Animation.FrameTime > 21)
                    animationPlayer.Animation.FrameTime -= 1;

                if (timerStart > 7000)
                {
                    animationPlayer.Animation.FrameTime = 20;
                    engineStart = false;
                    engineStarted = true;
                    startSound = false;
                    timerStart = 0;
                }
            }
            else if (engineStop)
            {
                // Spin-down: the stop sound plays once, and each frame raises frame time by 0.71,
                // fades the engine volume by 0.002 and moves trust 0.002 toward 0; from 20 to 350
                // this takes about 465 frames.
                if (!stopSound && !engineStoped)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.helicoStop);
                    stopSound = true;
                }

                if (animationPlayer.Animation.FrameTime < 350)
                {             
                    animationPlayer.Animation.FrameTime += .71f; // Evite d'arriver a 350 juste en dessous pour ne pas avoir a tout refaire apres.
                    if (helicoSoundInstance.Volume > 0.01f)
                        helicoSoundInstance.Volume -= 0.002f;
                    if (trust < -0.01f)
                        trust += 0.002f;
                }
                else if (stopSound)
                {
                    // Once the rotor is slow enough the engine is fully stopped and trust is
                    // cleared.
                    trust = 0;
                    animationPlayer.play = false;
                    engineStop = false;
                    engineStoped = true;
                    timerStart = 0;
                    helicoSoundInstance.Stop();
                    stopSound = false;
                }
            }

            // Running out of fuel forces the spin-down regardless of input or landing.
            if (fuel < 0.01f)
            {
                fuel = 0;
                engineStop = true;
                engineStarted = false;
                engineStart = false;
            }
        }

        /// <summary>
        /// The force increse with the trust and force depend on the angle.
        /// So, if the helicopter isn't straight, it'll move in that direction.
        /// </summary>
        public void UpdatePhysics()
        {
            // Kept so the angle change made this frame can be limited below.
            oldAngle = geom.angle;

            //Angle Force est determiné par le joystick gauche en  X 
            geom.angle += geom.angleForce / geom.mass;


            // Rotational force decays by 1.5 percent per frame when the stick is held almost fully
            // over, and by 4 percent otherwise.
            if (currentGamePadState.ThumbSticks.Left.X > 0.985f ||
                currentGamePadState.ThumbSticks.Left.X < -.985f)
                geom.angleForce *= .985f;
            else
                geom.angleForce *= .96f;



            // Within a quarter turn of upright the angle is scaled by antiAngleForce; past it the
            // tilt is scaled by 1.001 or 0.999 depending on the range, and the wrap below maps
            // ±3π/2 onto ∓π/2.
            if (geom.angle < MathHelper.PiOver2 && geom.angle > -MathHelper.PiOver2)
                geom.angle *= geom.antiAngleForce;

            else if (Math.Abs(geom.angle) < MathHelper.Pi || Math.Abs(geom.angle) > MathHelper.PiOver2 * 3)
                geom.angle *= 1.001f;
            else if (Math.Abs(geom.angle) < MathHelper.TwoPi)
                geom.angle *= .999f;

            if (geom.angle >= MathHelper.PiOver2 * 3)
                geom.angle = -MathHelper.PiOver2;
            else if (geom.angle <= -MathHelper.PiOver2 * 3)
                geom.angle = MathHelper.PiOver2;


            // Changes between 0.02 and 1 radian are pulled back 0.012 toward the old angle; larger
            // jumps, such as the wrap, are not limited.
            if (Math.Abs(oldAngle - geom.angle) > .02 && Math.Abs(oldAngle - geom.angle) < 1)
            {
                if (oldAngle < geom.angle)
                    geom.angle -= .012f;
                else
                    geom.angle += .012f;
            }

            //Acceleration is influenced by the trust factor and the angle of the helicopter
            if (trustPercent > 1)
            {
                geom.acceleration.X = geom.angle * (trustPercent / 4000);
                geom.acceleration.Y = geom.force.Y / geom.mass;
            }

            if (geom.affectedByGravity)
                geom.acceleration.Y -= geom.gravity;

            //Quand on touche le sol les axes Y et Angle deviennent 0 sauf quand on prend le dessus
            if (landed)
            {
                // While landed rotation is stopped, and positive Y acceleration is discarded, so
                // only a negative one can lift the helicopter off.
                geom.angleForce = 0;
                if (geom.acceleration.Y > 0)
                    geom.acceleration = Vector2.Zero;
            }

            //update the geom velocity and acceleration
            geom.velocity += geom.acceleration;
            // Velocity is clamped to ±6 horizontally and from -3 to 15 vertically; force is
            // clamped to ±maxForce.
            geom.velocity = Vector2.Clamp(geom.velocity, new Vector2(-6, -3), new Vector2(6, 15));
            geom.force = Vector2.Clamp(geom.force, -geom.maxForce, geom.maxForce);


            //update force
            if (!landed)
            {
                // Tilt in either direction adds |angle|/12 * mass/15 to the vertical force; angle
                // 0.3 with mass 15 adds 0.025.
                if (geom.angle > 0.01f)
                    geom.force.Y += geom.angle / 12 * geom.mass / 15;
                else if (geom.angle < -0.01)
                    geom.force.Y -= geom.angle / 12 * geom.mass / 15;

                // Between 50 and 1000 units above ground the force is reduced by 2/height, so 0.02
                // at height 100 and 0.004 at 500.
                if (height > 50 && height < 1000)
                    geom.force.Y -= 2 / height;

                // Upside-down tilt adds |angle|/4 to the vertical force and sets the inverted flag
                // read on landing.
                if (Math.Abs(geom.angle) > MathHelper.PiOver2 && Math.Abs(geom.angle) < MathHelper.PiOver2 * 3)
                {
                    geom.force.Y += Math.Abs(geom.angle) / 4;
                    inverted = true;
                }
                else
                    inverted = false;

                // Moving against the tilt adds velocity * angle / 14, a negative value; speed 4
                // with angle -0.35 adds -0.1.
                if (geom.velocity.X > 0 && geom.angle < 0)
                    geom.force.Y += geom.velocity.X * geom.angle / 14;

                if (geom.velocity.X < 0 && geom.angle > 0)
                    geom.force.Y += geom.velocity.X * geom.angle / 14;
            }




            // The final velocity is published for other components through the shared player
            // record.
            GameInfo.Instance.playerInfo[playerId].Velocity = geom.velocity;
        }
        #region Draw
        /// <summary>
        /// Draw the helicopter
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Draw(GameTime gameTime)
        {
            if (Active)
            {
                // Each helicopter opens and closes its own sprite batch with the camera matrix,
                // drawing the rotor animation at the geom position and angle.
                transfoMatrix = Camera.Instance.CreateTransfoMatrix(1, 1);
                GameInfo.Instance.ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, transfoMatrix);
                animationPlayer.Draw(geom.position, Color.White, geom.angle, 1, spriteEffect);
                GameInfo.Instance.ScreenManager.SpriteBatch.End();
            }
        }
        #endregion

        /// <summary>
        /// Collision with a multi category other than a multiplier or a parachute and filter if the collsion is with the base
        /// </summary>
        /// <param name="geom1">The heli geom</param>
        /// <param name="geom2">The colliding multi</param>
        private void HeightCollision(Geom geom1, Geom geom2)
        {
            // Any hit except the multiplier categories gives a height measurement: the distance
            // from the probe's rectangle to the helicopter, after which the probe is sent out
            // again and its timer restarts.
            if (geom2.collisionCategory < (int)CollisionCategory.multiplicator1
                || geom2.collisionCategory > (int)CollisionCategory.multiplicator6)
            {
                height = Math.Abs(geom1.rectangle.Y - position.Y);
                heightGeom.position = new Vector2(geom.position.X, geom.position.Y + geom.height / 2 + 10);
                timerHeight = 0;
            }
        }
        /// <summary>
        /// Collision with another geom: detect the landing, refuel at the base, damage or kill the player
        /// </summary>
        /// <param name="geom1">The heli geom</param>
        /// <param name="geom2">The colliding geom</param>
        private void OnCollision(Geom geom1, Geom geom2)
        {
            // Contact with anything other than a multiplier or the owner category counts as a
            // landing surface.
            if (geom2.collisionCategory < (int)CollisionCategory.multiplicator1
                || geom2.collisionCategory > (int)CollisionCategory.multiplicator6)
            {

                if (geom2.collisionCategory != (int)CollisionCategory.owner)
                {
                    if (geom2.name == "Helipad" || geom2.name == "helipad")
                    {
                        landedAtBase = true;
                        // Each collision callback on a helipad adds 0.3 fuel while fuel is below
                        // 99, so the tank can end slightly above 99.
                        if (fuel < 99)
                            fuel += .3f;
                    }
                    else if (geom2.name == "HelipadH" || geom2.name == "destroyer4")
                        landedAtHospital = true;
                    else if (geom2.name.StartsWith("tree"))
                        life -= 1;

                    // The gap to the surface top is recorded for the upward easing in
                    // UpdateSpriteAndGeom.
                    landed = true;
                    diffYlanded = Math.Abs((geom2.rectangle.Top) -geom1.Rectangle.Bottom);
                    posYlanded = geom2.rectangle.Top + geom2.height / 2;
                }
            }

            // The helicopter is killed when its top plus 40 is below the other geom's top, for
            // anything but sea, multipliers, destroyer-named geoms and the owner; with top 100
            // against a surface top of 130, 140 > 130 kills it. Sea kills only once the helicopter
            // top is below the sea top, and otherwise each sea contact costs 30 life.
            if (((geom1.rectangle.Top + 40 > geom2.rectangle.Top
                && geom2.collisionCategory != (int)CollisionCategory.sea
                && (geom2.collisionCategory < (int)CollisionCategory.multiplicator1
                || geom2.collisionCategory > (int)CollisionCategory.multiplicator6))
                && (!geom2.name.StartsWith("destroyer") && geom2.collisionCategory != (int)CollisionCategory.owner))
                || (geom1.rectangle.Top > geom2.rectangle.Top && geom2.collisionCategory == (int)CollisionCategory.sea))
                life = 0;

            else if (geom2.collisionCategory == (int)CollisionCategory.sea)
                life -= 30;
        }
        /// <summary>
        /// Reset the geom position
        /// </summary>
        /// <param name="position">New postition</param>
        public virtual void Reset(Vector2 position)
        {
            // Restores position, tilt, fuel, life, thrust and motion, and forces the engine state
            // machine back to fully stopped.
            geom.position = position;
            geom.angle = 0;
            inverted = false;
            fuel = 100;
            life = 100;
            trust = 0;
            trustPercent = 0;
            trustPitch = 0;
            Active = true;         
            geom.angle = 0;
            geom.angleForce = 0;
            geom.Colliding = false;
            
            geom.acceleration = Vector2.Zero;
            geom.velocity = Vector2.Zero;

            animationPlayer.play = false;
            // Frame time 350 matches the spin-down end value, so the rotor appears stopped.
            animationPlayer.Animation.FrameTime = 350;
            helicoSoundInstance.Stop();
            helicoSoundInstance.Volume = 0;
            SoundManagerInGame.Instance.StopSound(SoundInGame.winch);
            SoundManagerInGame.Instance.StopSound(SoundInGame.helicoAlarm);
            SoundManagerInGame.Instance.StopSound(SoundInGame.helicoStart);
            SoundManagerInGame.Instance.StopSound(SoundInGame.helicoStop);
            if (playerId == 0)
            {
                ParticleManager.Instance.smokeEmitter0.Stop();
                ParticleManager.Instance.helicoSmokeEmitter0.Stop();
            }
            else
            {
                ParticleManager.Instance.smokeEmitter1.Stop();
                ParticleManager.Instance.helicoSmokeEmitter1.Stop();
            }
            timerStart = 0;
            engineStart = false;
            engineStarted = false;
            engineStop = false;
            engineStoped = true;
            startSound = false;
            stopSound = false;
            fuelAlarm = false;
            // Makes the next A press only clear this flag, and clears the shared lifted flag.
            reset = true;
            GameInfo.Instance.playerInfo[playerId].lifted = false;
        }

        /// <summary>
        /// Getter for the heli player id
        /// </summary>
        public int PlayerId
        {
            get { return playerId; }
        }
        /// <summary>
        /// Free memory from the object
        /// </summary>
        public override void Dispose()
        {
            // Releases the probe geom and the animation objects, then lets the base class dispose
            // the rest.
            helicoSoundInstance = null;

            if (heightGeom != null)
            {
                heightGeom.Dispose();
                heightGeom = null;
            }
            pixel = null;

            if (animationPlayer != null)
            {
                animationPlayer.Dispose();
                animationPlayer = null;
            }

            if (animFly != null)
            {
                animFly.Dispose();
                animFly = null;
            }

            textureFly = null;

            base.Dispose();
        }

    }
}
