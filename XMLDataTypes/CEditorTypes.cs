/*
 * Plain data holders for the values an editor gives each placed entity: a cannon, a moving
 * platform, a pounding block, a death block and a lightning trap's on/off pattern. The tests build
 * entities by passing these objects to the entity constructors, which copy or convert the values.
 * String fields start as empty strings, so an unset path or name is never null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XMLDataTypes
{
    /// <summary>
    /// The values a level editor places a cannon with.
    /// </summary>
    public class CEditorCannonType
    {
        public string SpriteSheetPath = "";
        public string CannonBasePath = "";
        public string CannonBarrelPath = "";
        public string CannonBallPath = "";
        public float PeriodBetweenShots;
        public float CannonBallVelocityInPixelsPerSecond;
        /// <summary>
        /// Given in degrees; the cannon test shows 90 here reading back as PiOver2 radians on the
        /// built cannon.
        /// </summary>
        public float BarrelRotationInDegrees;
        public float CannonBallDamage;
    }

    public class CEditorMovingPlatformType
    {
        public string SpriteSheetPath = "";
        public string TextureName = "";
        /// <summary>
        /// Offset from the start position to the end position; in the tests (100, 0) puts the end
        /// 100 pixels right of the start.
        /// </summary>
        public Vector2 TargetPositionChange;
        /// <summary>
        /// Scaled by distance: in the tests a value of 2 with a 100-pixel offset gives a transition
        /// time of 2.0.
        /// </summary>
        public float MotionTransitionTimePer100Pixels;
        public float MotionPauseTime;
    }

    public class CEditorPoundBlockType
    {
        public string SpriteSheetPath = "";
        public string TextureName = "";
        public Vector2 TargetPositionChange;
        public float DamagePerHit;
        public bool LeftEdgeCollides;
        public bool RightEdgeCollides;
        public bool TopEdgeCollides;
        public bool BottomEdgeCollides;
        public float MotionTransitionTimePer100Pixels;
        public float MotionPauseTime;
    }

    public class CEditorDeathBlockType
    {
        public string SpriteSheetPath = "";
        public string TextureName = "";
        public float RatioDamage;
    }

    /// <summary>
    /// One step of a lightning trap's on/off pattern.
    /// </summary>
    public class CEditorLightningTrapDisplayPeriod
    {
        public bool Visible;
        public float DisplayPeriodInSeconds;
    }

    public class CEditorLightningTrapDisplayPattern
    {
        public List<CEditorLightningTrapDisplayPeriod> Pattern = new List<CEditorLightningTrapDisplayPeriod>();
    }
}
