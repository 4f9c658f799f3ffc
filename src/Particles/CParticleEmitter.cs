/*
 * Spawns particles at a steady rate along the path an emitter travels between frames.
 * CParticleHelpers supplies a shared random generator and a helper for picking a value in a range.
 * Each Update carries the unspent fraction of the emission interval into the next frame, so the
 * rate stays even however long frames are. It spreads spawn points along the line from the old
 * position to the new one and passes the frame's velocity to each particle. The stored position is
 * always replaced by the new one, even when no time passed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX.Particles
{
    /// <summary>
    /// Helper class for random number generation.
    /// </summary>
    public static class CParticleHelpers
    {
        /// <summary>
        /// A single instance shared by all callers. System.Random is not thread-safe, so calls
        /// should stay on one thread.
        /// </summary>
        public static readonly Random Random = new Random();

        /// <summary>
        /// Returns a random float in the specified range.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            // NextDouble returns a value in [0, 1), so the result lies in [min, max).
            return min + (float)Random.NextDouble() * (max - min);
        }
    }
    
    class CParticleEmitter
    {
        private CParticleSystem particleSystem;
        private float timeBetweenParticles;
        private Vector2 position;
        private float timeLeftOver;

        public Vector2 Position
        {
            get { return position; }
        }


        public CParticleEmitter(CParticleSystem particleSystem,
            float particlesPerSecond, Vector2 initialPosition)
        {
            this.particleSystem = particleSystem;
            // A rate of zero gives an infinite interval, so the emit loop never runs.
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.position = initialPosition;
        }


        public void Update(GameTime gameTime, Vector2 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Frames with no elapsed time emit nothing, which also avoids dividing by zero below.
            if (dt > 0)
            {
                Vector2 posDelta = (newPosition - position) / dt;

                float timeToSpend = timeLeftOver + dt;
                // Example: 10 per second (0.1 s interval), 0.05 s left over and a 0.16 s frame
                // give 0.21 s to spend. Particles land at 0.05 s and 0.15 s, which are fractions
                // 0.3125 and 0.9375 of the path, and 0.01 s carries over.
                float currentTime = -timeLeftOver;

                // The comparison is strict, so time exactly equal to one interval carries over
                // rather than emitting.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    float mu = currentTime / dt;

                    Vector2 pos = Vector2.Lerp(position, newPosition, mu);

                    particleSystem.AddParticles(pos, posDelta);
                }

                timeLeftOver = timeToSpend;
            }

            position = newPosition;
        }
    }
}
