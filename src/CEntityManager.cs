/*
 * Keeps the game's entities in two active lists, one for projectiles and one for everything else,
 * and runs their update, draw and world-switch steps over both lists. Additions and scheduled
 * deletions wait in pending lists and are applied only after both update loops. This lets entity
 * code add or remove entities mid-update without editing a list being enumerated. A particle
 * effect around one registered collectable is updated and drawn only while Game1 reports the world
 * dead. PreSerialize drops transient entity types before saving, and PostLoad hands each remaining
 * entity the new level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


using SOLVEBEX.EntityTypes;

namespace SOLVEBEX
{
    public class CEntityManager
    {
        /// <summary>
        /// Non-projectile active entities; the only list scanned by PreSerialize, PostLoad and
        /// GetClosestCollectableToPos.
        /// </summary>
        private List<CBaseEntity> m_Entities;
        private List<CBaseEntity> m_ProjectileEntities;
        /// <summary>
        /// Entities queued by AddEntity, sorted into the two active lists by AddPendingEntities.
        /// </summary>
        private List<CBaseEntity> m_EntitiesToAdd;
        private List<CBaseEntity> m_EntitiesToDelete;

        /// <summary>
        /// Null until RegisterFirstCollectableForParticles is called; Update and DrawParticles skip
        /// it while null.
        /// </summary>
        private CFirstCollectableParticles m_FirstCollectableParticles;

        public List<CBaseEntity> Entities
        {
            get { return m_Entities; }
            set { m_Entities = value; }
        }

        public CEntityManager()
        {
            m_Entities = new List<CBaseEntity>();
            m_ProjectileEntities = new List<CBaseEntity>();
            m_EntitiesToAdd = new List<CBaseEntity>();
            m_EntitiesToDelete = new List<CBaseEntity>();
            m_FirstCollectableParticles = null;
        }

        public void AddEntity(CBaseEntity entity)
        {
            //Keep a list of entites to add at the end of the update
            m_EntitiesToAdd.Add(entity);
        }

        /// <summary>
        /// Duplicates are ignored, so scheduling the same entity twice in one frame removes it
        /// once.
        /// </summary>
        public void ScheduleEntityDeletion(CBaseEntity entity)
        {
            if (!m_EntitiesToDelete.Contains(entity))
            {
                m_EntitiesToDelete.Add(entity);
            }
        }

        /// <summary>
        /// Removes at once, so it must not be called on an entity while Update is enumerating that
        /// entity's list; ScheduleEntityDeletion defers the removal instead. An entity in none of
        /// the lists is left untouched.
        /// </summary>
        public void DeleteEntity(CBaseEntity entity)
        {
            //Check the active list first, then the list still waiting to be added
            if (entity.IsProjectile())
            {
                if (!m_ProjectileEntities.Remove(entity))
                {
                    m_EntitiesToAdd.Remove(entity);
                }
            }
            else if (!m_Entities.Remove(entity))
            {
                m_EntitiesToAdd.Remove(entity);
            }
        }

        public void Update(GameTime game_time)
        {
            //Update each entity
            foreach (CBaseEntity entity in m_Entities)
            {
                entity.Update(game_time);
            }

            //Same for other ents
            foreach (CBaseEntity entity in m_ProjectileEntities)
            {
                entity.Update(game_time);
            }

            //Add waiting entities
            AddPendingEntities();

            //Delete pending entities
            DeletePendingEntities();

            // While the world is alive the effect is neither advanced nor drawn, and its emission
            // timer and particles keep their state.
            if (Game1.Instance.IsWorldDead)
            {
                if (m_FirstCollectableParticles != null)
                {
                    m_FirstCollectableParticles.Update(game_time);
                }
            }
        }

        /// <summary>
        /// Public, so callers can flush queued entities outside Update. Each entity goes to the
        /// projectile list when IsProjectile() is true and to the main list otherwise, then the
        /// queue is emptied.
        /// </summary>
        public void AddPendingEntities()
        {
            foreach (CBaseEntity entity in m_EntitiesToAdd)
            {
                //Projectile or other entity?
                if (entity.IsProjectile())
                {
                    m_ProjectileEntities.Add(entity);
                }
                else
                {
                    m_Entities.Add(entity);
                }
            }
            m_EntitiesToAdd.Clear();
        }

        /// <summary>
        /// Runs after AddPendingEntities in Update, so an entity added and scheduled for deletion
        /// in the same frame is first placed in its active list and then removed from it. Null
        /// entries are skipped.
        /// </summary>
        private void DeletePendingEntities()
        {
            foreach (CBaseEntity ent in m_EntitiesToDelete)
            {
                if (ent != null)
                {
                    DeleteEntity(ent);
                }
            }

            m_EntitiesToDelete.Clear();
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            foreach (CBaseEntity entity in m_Entities)
            {
                entity.Draw(sprite_batch);
            }

            foreach (CBaseEntity entity in m_ProjectileEntities)
            {
                entity.Draw(sprite_batch);
            }
        }

        public void DrawParticles(SpriteBatch sprite_batch, ref Matrix camera_offset)
        {
            if (Game1.Instance.IsWorldDead)
            {
                if (m_FirstCollectableParticles != null)
                {
                    m_FirstCollectableParticles.Draw(sprite_batch, ref camera_offset);
                }
            }
        }

        /// <summary>
        /// Cannonballs, player trails and collectables return true; every other type is kept for
        /// saving.
        /// </summary>
        private bool ShouldntSerialize(EntityTypes.EntityTypes ent_type)
        {
            //One of the ent types we don't want to serialize?
            switch (ent_type)
            {
                case EntityTypes.EntityTypes.CANNONBALL:
                case EntityTypes.EntityTypes.PLAYER_TRAIL:
                case EntityTypes.EntityTypes.COLLECTABLE:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Candidates are gathered first because DeleteEntity removes from m_Entities, which would
        /// break the foreach enumerator. Only m_Entities is scanned, so entities still pending or
        /// in the projectile list are not filtered here.
        /// </summary>
        public void PreSerialize()
        {
            List<CBaseEntity> ents_to_remove = new List<CBaseEntity>();
            foreach (CBaseEntity entity in m_Entities)
            {
                if (ShouldntSerialize(entity.EntityType))
                {
                    ents_to_remove.Add(entity);
                }
            }

            //Remove the entites we don't want to serialize
            foreach (CBaseEntity entity in ents_to_remove)
            {
                DeleteEntity(entity);
            }
        }

        public void PostLoad(CLevel new_level)
        {
            foreach (CBaseEntity entity in m_Entities)
            {
                entity.PostLoad(new_level);
            }
        }

        /// <summary>
        /// Returns the position, not the entity, of the nearest COLLECTABLE in m_Entities, or
        /// Vector2.Zero when there is none. Because the test is &lt;=, a tie goes to the later
        /// entity: from (0,0), collectables at (3,4) and then (0,5) are both 5 away, so (0,5) is
        /// returned.
        /// </summary>
        public Vector2 GetClosestCollectableToPos(ref Vector2 comparison_position)
        {
            float closestDistance = 100000000.0f;
            Vector2 closestVec = Vector2.Zero;

            foreach (CBaseEntity entity in m_Entities)
            {
                if (entity.EntityType == EntityTypes.EntityTypes.COLLECTABLE)
                {
                    Vector2 vecToEntity = comparison_position - entity.Position;
                    float entDistance = vecToEntity.Length();
                    if (entDistance <= closestDistance)
                    {
                        closestDistance = entDistance;
                        closestVec = entity.Position;
                    }
                }
            }

            return closestVec;
        }

        /// <summary>
        /// Forwarded to the active entities in both lists; entities still waiting to be added are
        /// not told.
        /// </summary>
        public void ChangeWorldType(bool world_dead)
        {
            foreach (CBaseEntity entity in m_Entities)
            {
                entity.ChangeWorldType(world_dead);
            }

            foreach (CBaseEntity entity in m_ProjectileEntities)
            {
                entity.ChangeWorldType(world_dead);
            }
        }

        /// <summary>
        /// Replaces any previously registered effect with a new one that tracks this collectable.
        /// </summary>
        public void RegisterFirstCollectableForParticles(ref EntityTypes.CCollectable first_collectable)
        {
            m_FirstCollectableParticles = new CFirstCollectableParticles(ref first_collectable);
        }
    }
}
