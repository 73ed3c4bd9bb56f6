/*
 * Models a helicopter rope as a chain of point masses joined by springs. Update runs one Operate
 * cycle when more than 15 ms have built up since the last step. Solve then publishes the rope end,
 * applies spring, gravity and air-friction forces, and flags masses that rise past the helicopter.
 * Simulate moves the masses and pins the first one to the anchor, which is the helicopter point
 * plus distanceY. Draw feeds each mass position and Active flag into a PrimitiveLine.
 */
using Microsoft.Xna.Framework;

namespace Game2
{
    class Rope : Simulation
    {
        // applied constants, etc.
        public float distanceY;
        private Spring[] springs;
        private Vector2 helicoPosition;
        private int helicoOffset;
        /// <summary>
        /// gravity and airFrictionConstant are public so the Skycrane can make a loaded rope
        /// heavier and less damped.
        /// </summary>
        public Vector2 gravity;
        private Vector2 ropeConnectionPosition;
        private Vector2 ropeConnectionVelocity;
        private float groundRepulsionConstant;
        private float groundFrictionConstant;
        private float groundAbsorbtionConstant;
        private float groundHeight;
        public Vector2 airFrictionConstant;

        // Graphical
        private float timer;
        private int playerId;
        private PrimitiveLine line;
        public Vector2 endPosition;
        public bool endActive;

        public Rope(int helicoOffset, int distanceY, Vector2 pos, int playerTeam, int nbOfMasses, float mass, float springConstant, float springLength, float springFrictionConstant, Vector2 gravity, Vector2 airFrictionConstant, float groundRepulsionConstant, float groundFrictionConstant, float groundAbsorbtionConstant)
            : base(playerTeam, nbOfMasses, mass)
        {
            this.helicoOffset = helicoOffset;
            this.distanceY = distanceY;
            this.playerId = playerTeam; // playerTeam is also the player ID
            this.gravity = gravity;
            this.airFrictionConstant = airFrictionConstant;
            this.groundFrictionConstant = groundFrictionConstant;
            this.groundRepulsionConstant = groundRepulsionConstant;
            this.groundAbsorbtionConstant = groundAbsorbtionConstant;

            // This is replaced by 2000 on the first step taken in Update.
            this.groundHeight = 0;

            line = new PrimitiveLine();

            for (int i = 0; i < nbOfMasses; ++i)
            {
                // All masses start stacked on the spawn point. The line gets one vertex per mass,
                // so Draw can address vertex i by the mass index.
                masses[i].position.X = pos.X;
                masses[i].position.Y = pos.Y;
                line.AddVector(masses[i].position);
            }

            // There is one spring per neighbouring pair, so 20 masses give 19 springs.
            springs = new Spring[nbOfMasses - 1];
            for (int i = 0; i < nbOfMasses - 1; ++i)
            {
                springs[i] = new Spring(masses[i], masses[i + 1], springConstant, springLength, springFrictionConstant);
            }
        }

        public override void Release()
        {
            base.Release();

            for (int i = 0; i < nbOfMasses - 1; ++i)
                springs[i] = null;

            springs = null;
        }

        /// <summary>
        /// The last mass position is copied to playerInfo.ropePosition before any force is applied,
        /// so it reflects the end of the previous step.
        /// </summary>
        public override void Solve()
        {
            // transmit position of end of rope to check for payload psb (Reduce calculation required logically)
            GameInfo.Instance.playerInfo[playerId].ropePosition = masses[nbOfMasses - 1].position;

            for (int i = 0; i < nbOfMasses - 1; ++i)
            {
                springs[i].solve();
            }

            for (int i = 0; i < nbOfMasses; ++i)
            {
                masses[i].ApplyForce(gravity * masses[i].mass);
                // airFrictionConstant multiplies per axis, so X and Y damping can differ.
                masses[i].ApplyForce(-masses[i].velocity * airFrictionConstant);

                // Calculate forces exerced when one of the segments of the rope touch the heli
                Vector2 tmpVec = Vector2.Zero;
                // A mass above helicoPosition.Y + helicoOffset is pushed sideways toward the
                // helicopter's X with factor groundAbsorbtionConstant / 20. With 2.0 the factor is
                // 0.1, so a mass 50 units to the left gets a force of 5. It is also marked
                // inactive, which Draw and endActive read.
                if (masses[i].position.Y < helicoPosition.Y + helicoOffset)
                {
                    tmpVec = helicoPosition - masses[i].position;
                    tmpVec.Y = 0;
                    masses[i].ApplyForce(tmpVec * groundAbsorbtionConstant / 20);
                    masses[i].Active = false;
                }
                else
                    masses[i].Active = true;
            }
        }

        // Complete simulation cycle
        public override void Simulate()
        {
            // The masses move first; the anchored first mass is then overwritten below.
            base.Simulate();

            // Add forces applied only to the end of the rope connected to the helicopter
            this.ropeConnectionPosition += this.ropeConnectionVelocity;

            // The anchor may not drop below groundHeight, which is 2000 after the first step.
            if (ropeConnectionPosition.Y > groundHeight)
            {
                ropeConnectionPosition.Y = groundHeight;
                ropeConnectionVelocity.Y = 0;
            }

            // Writing mass 0 after base.Simulate makes it follow the anchor exactly, whatever
            // forces it received.
            masses[0].position = ropeConnectionPosition;
            masses[0].velocity = ropeConnectionVelocity;
        }

        // Called to update the physical state of the rope and to update graphical and other variables
        public void Update(GameTime gameTime, Vector2 helicoPosition, float height)
        {
            this.timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // This is a fixed step: Operate runs once after more than 15 ms, and the timer then
            // resets to 0 so leftover time is dropped. At 60 fps that is one step per frame.
            if (this.timer > 15)
            {
                // Update Variables
                this.groundHeight = 2000;
                this.helicoPosition = helicoPosition;
                // A negative distanceY places the anchor above the helicopter point; -340 puts it
                // 340 units higher.
                ropeConnectionPosition = new Vector2(helicoPosition.X, helicoPosition.Y + distanceY);

                this.Operate();

                this.timer = 0.0f;
            }

            // Vectors for graphical effect and other applications
            endPosition = masses[masses.Length - 1].geom.position;
            // endPosition is read from the last mass's geom rather than its position field.
            endActive = masses[masses.Length - 1].Active;
        }

        // Draw the rope using the positions of the masses
        public void Draw()
        {
            // Vertex i follows mass i, and the mass's Active flag goes along with it.
            for (int i = 0; i < nbOfMasses; i++)
                line.UpdatePosition(i, masses[i].position, masses[i].Active);

            line.Draw();
        }
        public void Dispose()
        {
            springs = null;

            if (line != null)
            {
                line.Dispose();
                line = null;
            }

            base.Dispose();
        }
    }
}
