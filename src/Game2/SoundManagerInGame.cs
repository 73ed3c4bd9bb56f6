/*
 * Plays all in-game sounds through one shared object reached by Instance. Initialize loads every
 * effect from GameInfo's inGameContent and creates SoundEffectInstance objects for the sounds that
 * must loop or be stopped later. PlaySound maps a SoundInGame value to either a one-shot Play call
 * or Play on the matching instance, and StopSound stops those instances. Initialize must run
 * first: until then PlaySound does nothing, and StopSound uses the instances directly. Each
 * PlaySound call re-reads the master volume from GameInfo and applies it to every instance before
 * the chosen sound starts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Game2
{
    /// <summary>
    /// Sealed, with a private constructor and a static readonly field, so the single object is
    /// created when the type is first used and no other can be built.
    /// </summary>
    sealed class SoundManagerInGame
    {
        // THE ONLY INSTANCE OF THE CLASS
        private static readonly SoundManagerInGame instance = new SoundManagerInGame();

        // SOUNDS
        private SoundEffect helicoExplosion;
        private SoundEffect helicoStart;
        private SoundEffect helicoStop;
        /// <summary>
        /// The public instances are the sounds callers may start and stop. Each one is created in
        /// Initialize, so all of them are null until it runs.
        /// </summary>
        public SoundEffectInstance helicoStopInstance;
        private SoundEffect helicoAlarm;
        public SoundEffectInstance helicoAlarmInstance;
        /// <summary>
        /// The two torque alarms are kept as separate instances so each can loop and be stopped on
        /// its own.
        /// </summary>
        private SoundEffect helicoTorqueAlarm1;
        public SoundEffectInstance helicoTorqueAlarmInstance1;
        private SoundEffect helicoTorqueAlarm2;
        public SoundEffectInstance helicoTorqueAlarmInstance2;
        private SoundEffect screenAlarm;
        public SoundEffectInstance screenAlarmInstance;
        private SoundEffect helicoFuelAlarm;
        private SoundEffect rocketLauch;
        private SoundEffect rocketExplosion;
        private SoundEffect heliGun;
        private SoundEffect bulletImpact1;
        private SoundEffect persoHit1;
        private SoundEffect winch;
        public SoundEffectInstance winchInstance;
        private SoundEffect gunnerFire;
        private SoundEffect helicoLand;
        private SoundEffect barelhit;
        private SoundEffect barelexplode;
        private SoundEffect briquehit;
        private SoundEffect briqueexplode;
        private SoundEffect buildinghit;
        private SoundEffect buildingexplode;
        private SoundEffect done;
        private SoundEffect hook;
        private SoundEffect waterSplash;
        private SoundEffect waterDrop;
        private SoundEffect fire;
        public SoundEffectInstance fireInstance;
        private SoundEffect antiairfire;
        private SoundEffect antiairhit;
        private SoundEffect tankexplosion;
        private SoundEffect timber;
        private SoundEffect changeObj;
        // RANDOM
        private Random random;

        // INIT
        private bool initialized;

        // VOLUME
        public float volume = 1.0f;

        /// <summary>
        /// Private, so Instance is the only way to reach the object. All loading waits for
        /// Initialize.
        /// </summary>
        private SoundManagerInGame()
        {
            
        }

        // INSTANCE PROPERTY
        public static SoundManagerInGame Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Loads every effect from GameInfo.Instance.inGameContent. Calling it again creates new
        /// instances that replace the stored ones.
        /// </summary>
        public void Initialize()
        {
            initialized = true;
            random = new Random();
            
            helicoExplosion = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/explosion");
            helicoStart = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/start");
            helicoFuelAlarm = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/fuelAlarm");
            rocketLauch = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/Apache/RocketLauch");
            rocketExplosion = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/Apache/RocketExplosion");
            heliGun = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/Apache/HeliGun");
            helicoLand = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/helicoland");
            bulletImpact1 = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/Bullet/bulletImpact1");
            hook = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/hook");
            changeObj = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/change");
            barelhit = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/barelhit");
            barelexplode = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/barelexplode");
            briquehit = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/briquehit");
            briqueexplode = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/briqueexplode");
            buildinghit = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/buildinghit");
            buildingexplode = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/buildingexplode");
            tankexplosion = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Weapons/tankexposion");
            timber = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/timber");
            done = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/done");
            helicoStop = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/stop");
            // helicoStop does not loop, but it is kept as an instance so StopSound can cut it off.
            helicoStopInstance = helicoStop.CreateInstance();
            helicoStopInstance.IsLooped = false;
            // Instance volumes here use the volume field as it is at this point (1.0 unless
            // already changed). PlaySound overwrites them from GameInfo's sound volume on its next
            // call.
            helicoStopInstance.Volume = 0.5f*volume;
            helicoAlarm = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/HeliAlarm");
            helicoAlarmInstance = helicoAlarm.CreateInstance();
            // The alarm, both torque alarms, the screen alarm, the winch and the fire loop until
            // StopSound is called for them.
            helicoAlarmInstance.IsLooped = true;
            helicoAlarmInstance.Volume = 0.5f*volume;
            helicoTorqueAlarm1 = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/torqueAlarm");
            helicoTorqueAlarmInstance1 = helicoTorqueAlarm1.CreateInstance();
            helicoTorqueAlarmInstance1.IsLooped = true;
            helicoTorqueAlarmInstance1.Volume = 0.3f*volume;
            // Same asset name as torque alarm 1. The separate instance is what lets the two alarms
            // run on their own.
            helicoTorqueAlarm2 = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/torqueAlarm");
            helicoTorqueAlarmInstance2 = helicoTorqueAlarm2.CreateInstance();
            helicoTorqueAlarmInstance2.IsLooped = true;
            helicoTorqueAlarmInstance2.Volume = 0.3f*volume;
            screenAlarm = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/screenalarm");
            screenAlarmInstance = screenAlarm.CreateInstance();
            screenAlarmInstance.IsLooped = true;
            screenAlarmInstance.Volume = 0.3f*volume;
            persoHit1 = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/NPC/persoHit1");

            winch = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Helico/winch");
            winchInstance = winch.CreateInstance();
            winchInstance.IsLooped = true;
            winchInstance.Volume = 0.8f*volume;

            gunnerFire = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Weapons/gunnerFire");
            antiairfire = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Weapons/antiairfire");
            antiairhit = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/Weapons/antiairhit");


            waterDrop = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/waterDrop");
            waterSplash = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/waterSplash");

            fire = GameInfo.Instance.inGameContent.Load<SoundEffect>("Sound/InGame/other/fire");
            fireInstance = fire.CreateInstance();
            fireInstance.IsLooped = true;
            fireInstance.Volume = 0.6f * volume;
        }

        // SOUND METHODS

        public void PlaySound(SoundInGame sound)
        {
            // Before Initialize, every call returns without playing anything.
            if (initialized)
            {
                // The master volume is read from GameInfo on every call, and each instance gets
                // its own factor, so a settings change also reaches sounds that are already
                // looping. Example: soundVolume 0.5 sets the winch to 0.4 and the fire to 0.3.
                volume = GameInfo.Instance.soundVolume;
                helicoStopInstance.Volume = 0.3f * volume;
                helicoAlarmInstance.Volume = 0.5f * volume;
                helicoTorqueAlarmInstance1.Volume = 0.3f * volume;
                helicoTorqueAlarmInstance2.Volume = 0.3f * volume;
                winchInstance.Volume = 0.8f * volume;
                screenAlarmInstance.Volume = 0.3f * volume;
                fireInstance.Volume = 0.6f * volume;

                // One-shot sounds call SoundEffect.Play(volume, pitch, pan) with pitch and pan at
                // 0, so each call starts a new playback at factor × volume. A value that matches
                // no branch plays nothing.
                if (sound == SoundInGame.helicoExplosion)
                {
                    // Factors differ per sound. Example: with soundVolume 0.5, this explosion
                    // plays at 0.6 × 0.5 = 0.3.
                    helicoExplosion.Play(0.6f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.helicoStart)
                {
                    helicoStart.Play(0.4f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.helicoStop)
                {
                    // Instance-based sounds use the volumes set at the top of this call. The
                    // looped ones keep playing until StopSound is called.
                    helicoStopInstance.Play();
                    
                }
                else if (sound == SoundInGame.helicoAlarm)
                {
                    helicoAlarmInstance.Play();
                }
                else if (sound == SoundInGame.rocketLauch)
                {
                    rocketLauch.Play(0.4f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.rocketExplosion)
                {
                    rocketExplosion.Play(0.4f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.heliGun)
                {
                    heliGun.Play(0.4f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.bulletImpact1)
                {
                    bulletImpact1.Play(0.4f * volume, 0.0f, 0.0f);
                }  
                else if (sound == SoundInGame.persoHit1)
                {
                    persoHit1.Play(0.6f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.winch)
                {
                    winchInstance.Play();
                }
                else if (sound == SoundInGame.helicoTorqueAlarm1)
                {
                    helicoTorqueAlarmInstance1.Play();
                }
                else if (sound == SoundInGame.helicoTorqueAlarm2)
                {
                    helicoTorqueAlarmInstance2.Play();
                }
                else if (sound == SoundInGame.screenAlarm)
                {
                    screenAlarmInstance.Play();
                }
                else if (sound == SoundInGame.gunnerFire)
                {
                    // gunnerFire has the lowest factor, 0.2, so at full master volume it plays at
                    // 0.2.
                    gunnerFire.Play(0.2f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.antiairfire)
                {
                    antiairfire.Play(0.8f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.tankexplosion)
                {
                    tankexplosion.Play(0.8f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.antiairhit)
                {
                    antiairhit.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.helicoFuelAlarm)
                {
                    helicoFuelAlarm.Play(1.0f * volume, 0.0f, 0.0f);
                }
                
                else if (sound == SoundInGame.helicoland)
                {
                    helicoLand.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.barelhit)
                {
                    barelhit.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.barelexplode)
                {
                    barelexplode.Play(0.6f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.briquehit)
                {
                    briquehit.Play(0.5f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.briqueexplode)
                {
                    briqueexplode.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.buildinghit)
                {
                    buildinghit.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.buildingexplode)
                {
                    buildingexplode.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.done)
                {
                    done.Play(0.5f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.hook)
                {
                    hook.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.waterDrop)
                {
                    waterDrop.Play(1.0f * volume, 0.0f, 0.0f);
                }   
                else if (sound == SoundInGame.waterSplash)
                {
                    waterSplash.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.timber)
                {
                    timber.Play(1.0f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.changeObj) 
                {
                    changeObj.Play(0.7f * volume, 0.0f, 0.0f);
                }
                else if (sound == SoundInGame.fire)
                {
                    fireInstance.Play();
                }
            }
        }
        /// <summary>
        /// Only the seven instance-backed sounds can be stopped. One-shot sounds run to their end,
        /// and any other value is ignored. There is no initialized check here, so this needs
        /// Initialize to have run.
        /// </summary>
        public void StopSound(SoundInGame sound)
        {
            if (sound == SoundInGame.helicoAlarm)
            {
                helicoAlarmInstance.Stop();
            }
            else if (sound == SoundInGame.winch)
            {
                winchInstance.Stop();
            }
            else if (sound == SoundInGame.helicoStop)
            {
                helicoStopInstance.Stop();
            }
            else if (sound == SoundInGame.helicoTorqueAlarm1)
            {
                helicoTorqueAlarmInstance1.Stop();
            }
            else if (sound == SoundInGame.helicoTorqueAlarm2)
            {
                helicoTorqueAlarmInstance2.Stop();
            }
            else if (sound == SoundInGame.screenAlarm)
            {
                screenAlarmInstance.Stop();
            }
            else if (sound == SoundInGame.fire)
            {
                fireInstance.Stop();
            }
        }
        
        
    }
}
