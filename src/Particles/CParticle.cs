/*
 * Models one particle with simple motion and a lifetime. Initialize resets it for reuse, Update
 * advances it by a time step, and Active stays true while its elapsed time is below its lifetime.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX.Particles
{
    class CParticle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        private float lifetime;
        private float timeSinceStart;
        private float scale;
        private float rotation;
        private float rotationSpeed;

        public float Lifetime { get { return lifetime; } set { lifetime = value; } }
        public float TimeSinceStart { get { return timeSinceStart; } set { timeSinceStart = value; } }
        public float Scale { get { return scale; } set { scale = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        public float RotationSpeed { get { return rotationSpeed; } set { rotationSpeed = value; } }

        /// <summary>
        /// A lifetime of 0 or less makes the particle inactive straight after Initialize.
        /// </summary>
        public bool Active { get { return TimeSinceStart < Lifetime; }}

        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Lifetime = lifetime;
            Scale = scale;
            RotationSpeed = rotationSpeed;
            TimeSinceStart = 0;
            // Starts at a random angle between 0 and two pi, so particles from one burst do not
            // all share an orientation.
            Rotation = CParticleHelpers.RandomBetween(0, MathHelper.TwoPi);
        }

        /// <summary>
        /// Velocity is updated before position, so this step's acceleration already moves the
        /// particle. For example, v = 0, a = 10 and dt = 0.1 give v = 1 and a move of 0.1.
        /// </summary>
        public void Update(float dt)
        {
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;
        }
    }
}
