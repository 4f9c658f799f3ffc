/*
 * Shared values for debug camera speeds, movement, collision tolerances, graphic layers and wall
 * sliding.
 */
namespace SOLVEBEX
{
    public class Constants
    {
        public const int INVALID_ID = -1;
        public const int INVALID_INDEX = -1;

        // Debugging
        public const float CAMERA_DEBUG_MOVE_SPEED = 5.0f;
        public const float CAMERA_DEBUG_ZOOM_SPEED = 0.1f;
        public const float CAMERA_DEBUG_ROTATE_SPEED = 0.5f;

        // Movement
        public const float FRICTION = 800;
        public const float GRAVITY = 900;

        public const float PATH_INTERSECTION_TRANSITION_FUDGE_VALUE = 5.0f;

        public const float COLLISION_TRANSITION_Y_FUDGE_VALUE = 5.0f;
        public const float RECT_IN_AIR_X_INTERSETION_FUDGE_VALUE = 5.0f;

        // Graphics
        public const int NUMBER_OF_GRAPHIC_LAYERS = 4;
        public const int MAX_DEPTH = 9;

        /// <summary>
        /// The order is the layer index. The first four are the graphic layers 0 to 3, and
        /// COLLISION, at 4, doubles as their count in CLevel.
        /// </summary>
        public enum LayerTypes
        {
            BACKGROUND_FAR,
            BACKGROUND_NEAR,
            PLAYABLE,
            FOREGROUND,
            COLLISION
        };

        /// <summary>
        /// Display names in the same order as LayerTypes, one for each of its five values.
        /// </summary>
        public static string[] LAYER_STRINGS = { "Background Far", "Background Near", "Playable", "Foreground", "Collision" };

        // Wall Jumping
        public const float WALL_SLIDE_LEEWAY_UP = -10.0f;
        public const float WALL_SLIDE_LEEWAY_DOWN = 10.0f;
    }
}
