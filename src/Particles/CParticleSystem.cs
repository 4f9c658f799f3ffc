/*
 * Emits bursts of particles configured by a content settings asset and keeps them in a single pool
 * that grows as needed. LoadContent must run first: it loads the settings and, through the
 * settings' texture name, the texture that Draw uses. AddParticles fills each burst from inactive
 * pool entries before creating new ones. Update advances only active particles by the frame's
 * elapsed seconds, and Draw renders the active ones into a batch the caller has begun.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XMLDataTypes;

namespace SOLVEBEX.Particles
{
    /// <summary>
    /// Starts, moves and draws particles with the texture and ranges of a settings asset. Particles
    /// that are no longer active are reused, so their number stays bounded.
    /// </summary>
    public class CParticleSystem
    {
        private string m_SettingsAssetName;
        private CParticleSettings m_Settings;
        private Texture2D m_Texture;
        private Vector2 m_Origin;
        private List<CParticle> m_Particles = new List<CParticle>();

        public CParticleSystem(string settings_asset_name)
        {
            m_SettingsAssetName = settings_asset_name;
        }

        public void LoadContent()
        {
            m_Settings = Game1.Instance.Content.Load<CParticleSettings>(m_SettingsAssetName);
            m_Texture = Game1.Instance.Content.Load<Texture2D>(m_Settings.TextureName);
            // Half the texture size, so each particle rotates and scales about its centre; a 16 by
            // 8 texture gives (8, 4).
            m_Origin = new Vector2(m_Texture.Width / 2.0f, m_Texture.Height / 2.0f);
        }

        public void AddParticles(Vector2 position, Vector2 velocity)
        {
            // Random.Next excludes its upper bound, so the + 1 makes MaxNumParticles reachable;
            // with 3 and 5 a burst has 3, 4 or 5 particles.
            int num_particles = CParticleHelpers.Random.Next(m_Settings.MinNumParticles, m_Settings.MaxNumParticles + 1);

            for (int i = 0; i < num_particles; ++i)
            {
                // A linear search for a particle to reuse; the pool never shrinks and ends at the
                // largest number of particles active at once.
                CParticle particle = m_Particles.Find(p => !p.Active);
                if (particle == null)
                {
                    particle = new CParticle();
                    m_Particles.Add(particle);
                }

                float angle = CParticleHelpers.RandomBetween(0, MathHelper.TwoPi);
                // A random unit vector, so bursts spread in every direction; both the random speed
                // and the random acceleration act along it, and the speed is added to the
                // emitter's velocity.
                Vector2 direction = new Vector2((float)System.Math.Cos(angle), (float)System.Math.Sin(angle));
                Vector2 start_velocity = velocity + direction * CParticleHelpers.RandomBetween(m_Settings.MinInitialSpeed, m_Settings.MaxInitialSpeed);
                Vector2 acceleration = direction * CParticleHelpers.RandomBetween(m_Settings.MinAcceleration, m_Settings.MaxAcceleration);

                particle.Initialize(position, start_velocity, acceleration,
                    CParticleHelpers.RandomBetween(m_Settings.MinLifetime, m_Settings.MaxLifetime),
                    CParticleHelpers.RandomBetween(m_Settings.MinScale, m_Settings.MaxScale),
                    CParticleHelpers.RandomBetween(m_Settings.MinRotationSpeed, m_Settings.MaxRotationSpeed));
            }
        }

        public void Update(GameTime game_time)
        {
            // Seconds since the last update, the single time step handed to every active particle.
            float dt = (float)game_time.ElapsedGameTime.TotalSeconds;
            foreach (CParticle particle in m_Particles)
            {
                if (particle.Active)
                {
                    particle.Update(dt);
                }
            }
        }

        /// <summary>
        /// The caller opens the batch, with its blend state and camera transform.
        /// </summary>
        public void Draw(SpriteBatch sprite_batch)
        {
            foreach (CParticle particle in m_Particles)
            {
                if (particle.Active)
                {
                    // White leaves the texture untinted; with depth 0, the caller's batch settings
                    // decide the draw order.
                    sprite_batch.Draw(m_Texture, particle.Position, null, Color.White, particle.Rotation, m_Origin, particle.Scale, SpriteEffects.None, 0.0f);
                }
            }
        }
    }
}
