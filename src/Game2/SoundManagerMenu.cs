/*
 * Plays and stops the menu's sounds through one shared instance created when the class is first
 * used. Initialize must run first: it loads the looped ambiance and four effects, and until it
 * runs PlaySound and StopSound do nothing. The ambiance volume is GameInfo's musicVolume rounded
 * to one decimal, while effects play at soundVolume.
 */
using System;
using Microsoft.Xna.Framework.Audio;


namespace Game2
{
    /// <summary>
    /// Class that manage the sounds
    /// </summary>
    sealed class SoundManagerMenu
    {
        // Sounds
        SoundEffect ambiance;
        /// <summary>
        /// This field is public and stays null until Initialize runs.
        /// </summary>
        public SoundEffectInstance ambianceInstance;
        SoundEffect setSound, select, change, cancel;
        private Random random;
        /// <summary>
        /// The flag guards PlaySound and StopSound. SetMusic has no such guard and needs Initialize
        /// to have run.
        /// </summary>
        bool initialized = false;

        /// <summary>
        /// Private constructor
        /// </summary>
        private SoundManagerMenu()
        {
        }

        /// <summary>
        /// Get the instance
        /// </summary>
        public static SoundManagerMenu Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// The instance
        /// </summary>
        private static readonly SoundManagerMenu instance
            = new SoundManagerMenu();

        /// <summary>
        /// Initialize the sound manager
        /// </summary>
        public void Initialize()
        {
            this.initialized = true;
            random = new Random();

            // loading sounds
            this.ambiance = MenuInfo.Instance.menuContent.Load<SoundEffect>("Sound/Menu/helicoMenu2");

            this.ambianceInstance = ambiance.CreateInstance();
            // Looping keeps the ambiance playing until StopSound is called with Ambiance.
            this.ambianceInstance.IsLooped = true;

            this.setSound = MenuInfo.Instance.menuContent.Load<SoundEffect>("Sound/InGame/other/done");
            this.select = MenuInfo.Instance.menuContent.Load<SoundEffect>("Sound/Menu/select");
            this.change = MenuInfo.Instance.menuContent.Load<SoundEffect>("Sound/Menu/change");
            this.cancel = MenuInfo.Instance.menuContent.Load<SoundEffect>("Sound/Menu/cancel");
        }

        public void SetMusic()
        {
            double vol = GameInfo.Instance.musicVolume;
            // The music volume is rounded to one decimal place, so 0.46 becomes 0.5 and 0.44
            // becomes 0.4.
            this.ambianceInstance.Volume = (float)Math.Round(vol, 1);        
        }

        public void PlaySound(SoundInMenu sound)
        {
            float vol = GameInfo.Instance.musicVolume;
            if (initialized)
            {
                switch (sound)
                {
                    case SoundInMenu.Ambiance:
                        this.ambianceInstance.Volume = (float) Math.Round(vol, 1);
                        this.ambianceInstance.Play();
                        break;
                    case SoundInMenu.SetSound:
                        this.setSound.Play(GameInfo.Instance.soundVolume,0.0f,0.0f);
                        break;
                    case SoundInMenu.select:
                        this.select.Play(GameInfo.Instance.soundVolume, 0.0f, 0.0f);
                        break;
                    case SoundInMenu.change:
                        // The change sound plays at a tenth of the effect volume; every effect
                        // plays with pitch and pan at zero.
                        this.change.Play(0.1f * GameInfo.Instance.soundVolume, 0.0f, 0.0f);
                        break;
                    case SoundInMenu.cancel:
                        this.cancel.Play(GameInfo.Instance.soundVolume, 0.0f, 0.0f);
                        break;
                }
            }
        }

        public void StopSound(SoundInMenu sound)
        {
            if (initialized)
            {
                switch (sound)
                {
                    case SoundInMenu.Ambiance:
                        // Only the ambiance can be stopped; any other value passes through the
                        // switch with no effect.
                        this.ambianceInstance.Stop();
                        break;
                }
            }
        }
    }
}
