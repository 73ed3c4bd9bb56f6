/*
 * Holds one helicopter's shared state as public fields; Level14 reads the seat and mass fields
 * when unloading at base.
 */
using Microsoft.Xna.Framework;
namespace Game2
{
    public class PlayerInfo
    {
        public bool initialized = false;
        public Vector2 position;
        public Vector2 Velocity;
        public int trustPercent;
        public int life;
        public float fuel;
        /// <summary>
        /// maxPlaces minus placesLeft is the number aboard; e.g. 4 and 1 mean 3 carried.
        /// </summary>
        public int placesLeft;
        public int maxPlaces;
        public float mass;
        public float massEmpty;
        public bool active;
        public bool landed;
        public bool objOnRope;
        public bool dropObj;
        public bool overTorque;
        public bool takeObj;
        public bool lifted;
        public bool outOfScreen;
        public bool hasWater;

        public Vector2 ropePosition;
    }
} 
