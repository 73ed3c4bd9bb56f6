/*
 * Applies a damped spring force between two masses: solve pushes or pulls them toward springLength
 * and damps their relative velocity, giving mass1 the force and mass2 its opposite.
 */
using Microsoft.Xna.Framework;

namespace Game2
{
    class Spring
    {
        Mass mass1, mass2;
        float springConstant;
        float springLength;
        float frictionConstant;

        public Spring(Mass mass1, Mass mass2, float springConstant,
            float springLength, float frictionConstant)
        {
            this.mass1 = mass1;
            this.mass2 = mass2;
            this.springConstant = springConstant;
            this.springLength = springLength;
            this.frictionConstant = frictionConstant;
        }

        public void solve()
        {
            Vector2 springVector = mass1.position - mass2.position;
            float r = springVector.Length();
            Vector2 force = Vector2.Zero;
            // Skipped at zero distance, where the direction would divide by zero. Example: length
            // 12, rest length 10 and constant 5 give a pull of 10 toward each other.
            if (r != 0)
            {
                force += -(springVector / r) * (r - springLength) * springConstant;
            }
            force += -(mass1.velocity - mass2.velocity) * frictionConstant;//Damping
            mass1.ApplyForce(force);
            mass2.ApplyForce(-force);
        }

        public void Dispose()
        {
            mass1 = null;
            mass2 = null;
        }

    }
} 
