using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MenuGameState;
using Microsoft.Xna.Framework.Media;

namespace Game2
{
    // Iterates through all the frames of a sprite animation
    public class AnimationPlayer
    {
        // The animation we are playing
        Animation animation;

        // Our position in the animation
        int frameIndex;

        // And the time in the animation
        float time;

        //position et rectangle du master
        Rectangle source;

        //random
        Random random;
        //play
        public bool play;

        public AnimationPlayer()
        {
        }

        /// starts playing the given animation.
        public void PlayAnimation(Animation animation)
        {
            // Frames are laid out row by row, numcoll per row. Example: numcoll 4, frame 6, width
            // 32, height 32 gives column 2, row 1, so the source is at (64, 32).
            source = new Rectangle(frameIndex % animation.numcoll * animation.FrameWidth,
                (int)Math.Floor((double)(frameIndex / animation.numcoll)) * animation.FrameHeight, animation.FrameWidth, animation.FrameHeight);
                
            // Calling either overload always resumes playback and recomputes the source rectangle,
            // even when the same animation is already playing.
            play = true;

            random = new Random();

            // If this animation is already running, then don't affect it
            if (this.Animation == animation)
            {
                return;
            }

            if (animation.IsLooping)
            {
                frameIndex = 0;
            }
            else
            {
                frameIndex = 0;
            }

            this.animation = animation;
            animation.isFinished = false;
            time = 0.0f;
        }

        public void PlayAnimation(Animation animation, int frame)
        {
            source = new Rectangle(frameIndex % animation.numcoll * animation.FrameWidth,
                (int)Math.Floor((double)(frameIndex / animation.numcoll)) * animation.FrameHeight, animation.FrameWidth, animation.FrameHeight);

            play = true;

            random = new Random();

            // If this animation is already running, then don't affect it
            if (this.Animation == animation)
            {
                return;
            }

            // A start frame is honoured only for looping animations; one-shot animations always
            // begin at frame 0.
            if (animation.IsLooping)
            {
                frameIndex = frame;
            }
            else
            {
                frameIndex = 0;
            }

            this.animation = animation;
            animation.isFinished = false;
            time = 0.0f;
        }

        /// Advances the time position and draws the current frame of the animation. 
        public void Update(GameTime gameTime)
        {
            if (this.Animation != null && play == true)
            // Process passing time...
            {   
                    // Time is in milliseconds, so FrameTime must be in milliseconds too. The loop
                    // catches up several frames when one update spans more than one frame time.
                    time += gameTime.ElapsedGameTime.Milliseconds;

                    while (time > this.Animation.FrameTime)
                    {
                        // Advance the frame index; looping or clamping as appropriate
                        time -= this.Animation.FrameTime;
                        if (this.Animation.IsLooping)
                        {
                            
                            frameIndex = (frameIndex + 1) % this.Animation.FrameCount;
                        }
                        else
                        {
                            // Non-looping animations stop on the last frame rather than wrapping.
                            frameIndex = Math.Min(frameIndex + 1, this.Animation.FrameCount - 1);
                        }
                    }
                    source = new Rectangle(FrameIndex % this.Animation.numcoll * this.Animation.FrameWidth, 
                        (int)Math.Floor((double)(frameIndex / animation.numcoll)) * this.Animation.FrameHeight, this.Animation.FrameWidth, this.Animation.FrameHeight);
            }     
        }

        /// Draws the current frame of the animation at the provided location.
        public void Draw(Vector2 position, Color color, float rotation, float scale, SpriteEffects spriteEffects)
        {
 
            if (this.Animation != null)
            {
                GameInfo.Instance.ScreenManager.SpriteBatch.Draw(this.Animation.Texture, position, source, color, rotation, Origin, scale, spriteEffects, 0);
            }
        }

        /// <summary>
        /// Disposes the animation itself, so an Animation shared with another player becomes
        /// unusable there as well.
        /// </summary>
        public void Dispose()
        {
            animation.Dispose();
            animation = null;
            random = null;
        }

        //GETTER

        public int FrameIndex
        {
            get
            {
                return frameIndex;
            }
        }

        public Animation Animation
        {
            get
            {
                return animation;
            }
        }

        public Vector2 Origin
        {
            get
            {
                // The origin is the frame centre, so rotation and scaling pivot about the middle
                // and position marks the centre.
                return new Vector2(Animation.FrameWidth / 2.0f, Animation.FrameHeight/2);
            }
        }
    }
}
