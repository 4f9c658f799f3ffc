/*
 * Tags each entity kind. INVALID_ENTITY is first, so the default value 0 names no valid type.
 */
namespace SOLVEBEX.EntityTypes
{
    public enum EntityTypes
    {
        INVALID_ENTITY,
        MOVING_PLATFORM,
        POUNDING_BLOCK,
        CANNON,
        CANNONBALL,
        LIGHTNING_TRAP,
        PLAYER_TRAIL,
        COLLECTABLE,
        PROJECTILE_FRAGMENT,
        DEATH_BLOCK
    };
}
