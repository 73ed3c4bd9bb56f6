using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace MenuGameState
{
    /// <summary>
    /// Enum describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

        /// <summary>
        /// Content manager for this screen's menu assets; nothing in this class loads or unloads
        /// through it.
        /// </summary>
        public ContentManager menuContent;

        /// <summary>
        /// Indicates if it's a popup screen 
        /// </summary>
        bool isPopup = false;
        public bool IsPopup
        {
            get { return isPopup; }
            set { isPopup = value; }
        }

        System.TimeSpan transistionOnTime = System.TimeSpan.Zero;
        public TimeSpan TransitionOnTime
        {
            get { return transistionOnTime; }
            protected set { transistionOnTime = value; }
        }

        TimeSpan transitionOffTime = System.TimeSpan.Zero;
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        /// <summary>
        /// 1 means fully off (invisible) and 0 means fully on, so a new screen starts hidden and
        /// fades in from there.
        /// </summary>
        float transitionPosition = 1;
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        public byte TransitionAlpha
        {
            // Inverts the position into an opacity: position 0 gives 255 (opaque), 1 gives 0, and
            // 0.25 gives 191.
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        ScreenState screenState;
        public ScreenState ScreenState
        {
            get { return screenState; }
            set { screenState = value; }
        }

        bool isExiting = false;
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }

        bool otherScreenHasFocus;
        /// <summary>
        /// True only when no screen above holds focus and this screen is active or still fading in;
        /// a fading-out screen never counts as active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                    (ScreenState == MenuGameState.ScreenState.Active ||
                     ScreenState == MenuGameState.ScreenState.TransitionOn);
            }
            
        }
        ScreenManager screenManager;
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }

        PlayerIndex? controllingPlayer;
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }

        #endregion Fields and Properties

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Update the Screen
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            // Stored before the state changes so IsActive reflects this frame's focus.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = MenuGameState.ScreenState.TransitionOff;
                
                // Fades toward position 1; RemoveScreen runs only once the fade-off has fully
                // finished.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                }
            }
            else
            {
                // A covered screen fades off but stays in the manager as Hidden rather than being
                // removed.
                if (coveredByOtherScreen) // If an other screen is above
                {
                    if (UpdateTransition(gameTime, transitionOffTime, 1))
                    {
                        // Still busy transitioning.
                        screenState = MenuGameState.ScreenState.TransitionOff;
                    }
                    else
                    {
                        // Transition finished!
                        screenState = MenuGameState.ScreenState.Hidden;
                    }
                }
                else
                {
                    // Otherwise the screen should transition on and become active.
                    if (UpdateTransition(gameTime, transistionOnTime, -1))
                    {
                        // Still busy transitioning.
                        screenState = MenuGameState.ScreenState.TransitionOn;
                    }
                    else
                    {
                        // Transition finished!
                        screenState = MenuGameState.ScreenState.Active;
                    }
                }
            }
        }

        /// <summary>
        /// Helper for updating the screen transition position.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // How much should we move by?
            float transitionDelta;

            // A zero duration would divide by zero, so the whole transition completes in one step
            // instead.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // Clamping keeps an overshoot (such as 1.07 after a long frame) from leaking into
                // TransitionAlpha, where a value above 1 would overflow the byte cast.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                // False means the transition reached its end, true means it is still in progress.
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }

        public virtual void HandleInput(InputState input)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Starts removal: instant when there is no off-transition, otherwise deferred until Update
        /// finishes fading the screen out.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                isExiting = true;
            }
        }
    }
}
