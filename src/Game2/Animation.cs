using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Game2
{
    /// <summary>
    /// Sprite sheet animation; frames are laid out on a numColl x numRow grid.
    /// </summary>
    public class Animation
    {
        Texture2D texture;
        int nbOfFrames;
        float frameTime;
        bool isLooping;

        public int numcoll;
        public int numrow;

        public bool isFinished;
        /// <summary>
        /// The width of a given frame.
        /// </summary>
        int frameWidth;

        /// <summary>
        /// The height of a given frame.
        /// </summary>
        int frameHeight;

        /// <summary>
        /// Constructs a new animation.
        /// </summary>
        public Animation(Texture2D texture, int nbOfFrames, float frameTime, bool isLooping,int numColl,int numRow)
        {
            this.texture = texture;
            this.nbOfFrames = nbOfFrames;
            this.frameTime = frameTime;
            this.isLooping = isLooping;
            this.numcoll = numColl;
            this.numrow = numRow;
            // Integer division: a 500 px texture split into 3 columns gives 166 px frames and
            // leaves the last 2 px unused. numColl and numRow must be non-zero.
            frameWidth = texture.Width / numColl;
            frameHeight = texture.Height / numRow;
        }

        /// <summary>
        /// Only drops the reference; the texture is not disposed here.
        /// </summary>
        public void Dispose()
        {
            texture = null;
        }


        /// <summary>
        /// Gets the width of a frame in the animation.
        /// </summary>
        public int FrameWidth
        {
            get { return frameWidth; }
        }

        /// <summary>
        /// Gets the height of a frame in the animation.
        /// </summary>
        public int FrameHeight
        {
            get { return frameHeight; }
        }

        /// <summary>
        /// Gets the number of frames in the animation.
        /// </summary>
        public int FrameCount
        {
            get { return nbOfFrames; }
        }

        /// <summary>
        /// Gets wether or not the animation is looping.
        /// </summary>
        public bool IsLooping
        {
            get { return isLooping; }
        }

        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public float FrameTime
        {
            get { return frameTime; }
            set { frameTime = value; }
        }
    }
}
