/*
 * Emits particles at a tracked collectable's current position every 0.2 seconds of game time and
 * draws them in their own additive sprite batch using the camera transform. The parameterless
 * constructor leaves both references null, which makes Update and Draw do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX
{
    public class CFirstCollectableParticles
    {
        Particles.CParticleSystem m_Particles;
        EntityTypes.CCollectable m_Collectable;
        /// <summary>
        /// Starts at 0, so the first Update emits at once; after each emission it is reset to 0.2.
        /// </summary>
        float m_TimeTillParticle;

        public CFirstCollectableParticles()
        {
            m_Particles = null;
            m_Collectable = null;
            m_TimeTillParticle = 0.0f;
        }

        public CFirstCollectableParticles(ref EntityTypes.CCollectable collectable)
        {
            m_Collectable = collectable;
            m_TimeTillParticle = 0.0f;
            m_Particles = new Particles.CParticleSystem(@"XMLData\MemoryParticle");
            m_Particles.LoadContent();
        }

        public void Update(GameTime game_time)
        {
            if (m_Collectable != null && m_Particles != null)
            {
                m_TimeTillParticle -= (float)game_time.ElapsedGameTime.TotalSeconds;
                if (m_TimeTillParticle < 0.0f)
                {
                    m_Particles.AddParticles(m_Collectable.Position, Vector2.Zero);
                    m_TimeTillParticle = 0.2f;
                }
                m_Particles.Update(game_time);
            }
        }

        public void Draw(SpriteBatch sprite_batch, ref Matrix camera_transform)
        {
            if (m_Particles != null)
            {
                // Begins and ends its own batch, so callers must invoke Draw outside any open
                // Begin/End pair.
                sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, camera_transform);
                m_Particles.Draw(sprite_batch);
                sprite_batch.End();
            }
        }


    }
}
