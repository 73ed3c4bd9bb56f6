/*
 * Base for point-mass simulations. It allocates nbOfMasses Mass objects for one team, and a cycle
 * runs Initialize, Solve and Simulate in that order. Solve is empty here so that subclasses can
 * add their forces.
 */
using Microsoft.Xna.Framework;

namespace Game2
{
    // base simulation class containing common simulation methods
    class Simulation
    {
        protected Mass[] masses;
        protected int nbOfMasses;

        public Simulation(int playerTeam, int nbOfMasses, float mass)
        {
            this.nbOfMasses = nbOfMasses;

            masses = new Mass[nbOfMasses];

            for (int i = 0; i < nbOfMasses; ++i)
            {
                masses[i] = new Mass(i, playerTeam, mass);
            }
        }

        /// <summary>
        /// After Release the masses array is null, so no other member may be called on this
        /// instance.
        /// </summary>
        public virtual void Release()
        {
            for (int i = 0; i < nbOfMasses; ++i)
                masses[i] = null;

            masses = null;
        }

        public virtual void Initialize()
        {
            for (int i = 0; i < nbOfMasses; ++i)
            {
                masses[i].Initialize();
            }
        }

        public virtual void Solve()
        {
        }

        public virtual void Simulate()
        {
            for (int i = 0; i < nbOfMasses; ++i)
            {
                masses[i].Simulate();
            }
        }

        // will run one complete simulation cycle
        public virtual void Operate()
        {
            // The order matters: Rope.Solve applies forces, and Rope.Simulate pins the first mass
            // after the masses have moved.
            Initialize();
            Solve();
            Simulate();
        }

        public virtual void Dispose()
        {
            if (masses != null)
            {
                masses = null;
            }
        }
    }
}
