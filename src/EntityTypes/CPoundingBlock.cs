/*
 * Turns a moving platform into a crushing block that damages the player when they are caught
 * against one of its enabled edges. Each frame, Update lets the base class move the block and
 * rebuilds four edge strips from the sprite's bounding box. It then tests the player's small
 * collision rectangle against those strips, subject to a per-hit cooldown.
 * FindIntersectingRectanglesAtEnds caches the level collision tiles that overlap the block at
 * either end of its path. A solid thump plays when a pause begins while the block touches one of
 * them. The edge flags must be set before the regions and speed multipliers are built, because
 * both read them.
 */
using System.Collections.Generic;
using XMLDataTypes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.ComponentClasses;
using SOLVEBEX.Sound;

namespace SOLVEBEX.EntityTypes
{
    public class CPoundingBlock : CMovingPlatform
    {
        // Collision Area Variables
        private Rectangle m_TopEdgeCollisionRegion;
        /// <summary>
        /// Each edge strip is a quarter of the block's height thick and covers the middle 80% of
        /// its side. It is shifted outward by COLLISION_REGION_FUZZINESS, and a strip is only
        /// rebuilt while its edge flag is set.
        /// </summary>
        private Rectangle m_BottomEdgeCollisionRegion;
        private Rectangle m_LeftEdgeCollisionRegion;
        private Rectangle m_RightEdgeCollisionRegion;
        /// <summary>
        /// Pixels each strip is pushed out past the bounding box, so the player is caught slightly
        /// before actually overlapping the block.
        /// </summary>
        private int COLLISION_REGION_FUZZINESS = 12;

        // Which sides of our block can crush the player?
        private bool m_LeftEdgeCollidable = true;
        /// <summary>
        /// Besides choosing which strips are tested, these flags decide which leg of the path gets
        /// a speed multiplier in SetSpeedAdjustMultipliers.
        /// </summary>
        private bool m_RightEdgeCollidable = true;
        private bool m_TopEdgeCollidable = true;
        private bool m_BottomEdgeCollidable = true;
        // How much does it hurt?
        private float m_DamagePerHit = 0.1f;

        // Lists
        private List<Rectangle> m_IntersectingBlocks = new List<Rectangle>();

        // Timer Variables
        private double m_TimeLeftBeforeCanDamagePlayerAgain = 0;

        // Debug Variables
        private static bool m_DebugDrawCollisionEdges = false;

        // Public Accessor and Mutators
        public bool LeftEdgeCrushes
        {
            get { return m_LeftEdgeCollidable; }
            set { m_LeftEdgeCollidable = value; }
        }

        public bool RightEdgeCrushes
        {
            get { return m_RightEdgeCollidable; }
            set { m_RightEdgeCollidable = value; }
        }

        public bool TopEdgeCrushes
        {
            get { return m_TopEdgeCollidable; }
            set { m_TopEdgeCollidable = value; }
        }

        public bool BottomEdgeCrushes
        {
            get { return m_BottomEdgeCollidable; }
            set { m_BottomEdgeCollidable = value; }
        }

        public float DamagePerHit
        {
            get { return m_DamagePerHit; }
            set { m_DamagePerHit = value; }
        }

        // Default Constructor (just in case)
        public CPoundingBlock()
        {
            m_Type = EntityTypes.POUNDING_BLOCK;
        }

        // Basic Constructor
        public CPoundingBlock(Vector2 start_pos, Vector2 end_pos, string sprite_sheet_path,
            string main_texture_path, int depth) : base(start_pos, end_pos, sprite_sheet_path, main_texture_path, depth)
        {
            m_Type = EntityTypes.POUNDING_BLOCK;

            // Uses the level that is current at construction; PostLoad repeats the scan with the
            // level being loaded.
            FindIntersectingRectanglesAtEnds(Game1.Instance.CurrentLevel);
            SetSpeedAdjustMultipliers();
        }

        // Editor Constructor
        public CPoundingBlock(ref Vector2 mouse_pos, CEditorPoundBlockType pound_block_data)
        {
            // These paths must be set before the padding lookup below, which reads them.
            SpriteSheetPath = pound_block_data.SpriteSheetPath;
            TexturePath = pound_block_data.TextureName;

            m_Type = EntityTypes.POUNDING_BLOCK;
            Vector2 mouse_pos_adjusted = mouse_pos;

            // See if we can center the editor object newly created on the mouse's position or not
            int height_padding = m_Sprite.BoundingYPadding;
            int width_padding = m_Sprite.BoundingXPadding;
            // The texture's source size is added only when its sheet is already loaded and holds
            // the texture; otherwise the offset comes from the bounding padding alone.
            if (Game1.HasSpriteSheetBeenLoaded(SpriteSheetPath))
            {
                SpriteSheetRuntime.SpriteSheet ptr_sheet = Game1.GetSpriteSheetReference(SpriteSheetPath);
                if (ptr_sheet != null)
                {
                    if (ptr_sheet.ContainsTexture(m_TexturePath))
                    {
                        Rectangle source_rect = ptr_sheet.SourceRectangle(TexturePath);
                        height_padding += source_rect.Height;
                        width_padding += source_rect.Width;
                    }
                }
            }

            // We're not going to set m_BasicCollisionRect because we don't have the dimensions...
            mouse_pos_adjusted.Y -= (height_padding / 2);
            // Halving (integer division) centres the block on the cursor. For example, a 64 by 48
            // texture with no padding moves the start 32 pixels left and 24 up.
            mouse_pos_adjusted.X -= (width_padding / 2);
            StartPosition = mouse_pos_adjusted;
            Position = mouse_pos_adjusted;
            // The editor's travel vector is both added to the centred start and stored as the
            // position difference.
            EndPosition = mouse_pos_adjusted + pound_block_data.TargetPositionChange;
            m_PositionDifference = pound_block_data.TargetPositionChange;

            DamagePerHit = pound_block_data.DamagePerHit;
            LeftEdgeCrushes = pound_block_data.LeftEdgeCollides;
            RightEdgeCrushes = pound_block_data.RightEdgeCollides;
            TopEdgeCrushes = pound_block_data.TopEdgeCollides;
            BottomEdgeCrushes = pound_block_data.BottomEdgeCollides;
            m_MotionController.TransitionTime = pound_block_data.MotionTransitionTimePer100Pixels;
            m_MotionController.PauseTime = pound_block_data.MotionPauseTime;

            // Texture setup also rebuilds the edge strips, so it must come after the edge flag
            // assignments above. The tile scan after it reads the sprite's frame size.
            SetupTextureFromSpritesheetData();
            FindIntersectingRectanglesAtEnds(Game1.Instance.CurrentLevel);
            SetSpeedAdjustMultipliers();
        }

        // We should adjust the speed if the platform is trapping the player (just feel safer this way)
        private void SetSpeedAdjustMultipliers()
        {
            // Only the sign of each component matters, so the halving never changes a branch.
            // Negative X means the target lies right of the start; negative Y means it lies below
            // it, with screen Y growing downward.
            Vector2 position_dif = (m_StartPosition - m_EndPosition) * 0.5f;
            // Both multipliers are reset first, so a repeat call after flags or positions change
            // leaves no stale 3.0 behind.
            m_MotionController.SpeedAdjustMultiplierToStart = 1.0;
            m_MotionController.SpeedAdjustMultiplierToTarget = 1.0;

            // Each crushing edge sets 3.0 on the leg where that edge leads. With the target to the
            // right, the left edge leads on the way back to start and the right edge on the way to
            // the target. If start and end share an X, neither branch fires.
            if (LeftEdgeCrushes && position_dif.X < 0.0f)
                m_MotionController.SpeedAdjustMultiplierToStart = 3.0;
            if (LeftEdgeCrushes && position_dif.X > 0.0f)
                m_MotionController.SpeedAdjustMultiplierToTarget = 3.0;

            if (RightEdgeCrushes && position_dif.X < 0.0f)
                m_MotionController.SpeedAdjustMultiplierToTarget = 3.0;
            if (RightEdgeCrushes && position_dif.X > 0.0f)
                m_MotionController.SpeedAdjustMultiplierToStart = 3.0;

            // Same rule vertically: with the target below, the top edge leads on the return to
            // start and the bottom edge on the way to the target.
            if (TopEdgeCrushes && position_dif.Y < 0.0f)
                m_MotionController.SpeedAdjustMultiplierToStart = 3.0;
            if (TopEdgeCrushes && position_dif.Y > 0.0f)
                m_MotionController.SpeedAdjustMultiplierToTarget = 3.0;

            if (BottomEdgeCrushes && position_dif.Y < 0.0f)
                m_MotionController.SpeedAdjustMultiplierToTarget = 3.0;
            if (BottomEdgeCrushes && position_dif.Y > 0.0f)
                m_MotionController.SpeedAdjustMultiplierToStart = 3.0;
        }

        protected override void SetupTextureFromSpritesheetData()
        {
            base.SetupTextureFromSpritesheetData();

            // The strips are derived from the bounding box the base setup has just produced.
            RecalculateCollisionRegions();
        }

        private void RecalculateCollisionRegions()
        {
            // Keeps the basic collision rectangle in step with the sprite's bounding box before
            // the strips are derived from it.
            m_BasicCollisionRect = m_Sprite.BoundingBoxRect;
            Rectangle rect = m_BasicCollisionRect;

            // Postion our collision regions
            int edge_height = rect.Height / 4;
            // For a 64 by 64 box at (0,0): thickness 16, inset 6, length 52. That gives top
            // (6,-12,52,16), bottom (6,60,52,16), left (-12,6,16,52) and right (60,6,16,52); the
            // side strips also take their thickness from the height.
            if (TopEdgeCrushes == true)
                m_TopEdgeCollisionRegion = new Rectangle(rect.Left + (rect.Width / 10), rect.Top - COLLISION_REGION_FUZZINESS, rect.Width - (rect.Width / 5), edge_height);
            if (BottomEdgeCrushes == true)
                m_BottomEdgeCollisionRegion = new Rectangle(rect.Left + (rect.Width / 10), rect.Bottom - edge_height + COLLISION_REGION_FUZZINESS, rect.Width - (rect.Width / 5), edge_height);
            if (LeftEdgeCrushes == true)
                m_LeftEdgeCollisionRegion = new Rectangle(rect.Left - COLLISION_REGION_FUZZINESS, rect.Top + (rect.Height / 10), edge_height, rect.Height - (rect.Height / 5));
            if (RightEdgeCrushes == true)
                m_RightEdgeCollisionRegion = new Rectangle(rect.Right - edge_height + COLLISION_REGION_FUZZINESS, rect.Top + (rect.Height / 10), edge_height, rect.Height - (rect.Height / 5));
        }

        // It's ouch time!
        private void DamageAndImplementTimer(bool vertical)
        {
            // Runs at most once per Update, since every caller returns right after it.
            Game1.ModifyPlayerHealth(-DamagePerHit);
            CSoundManager.PlayCueStatic("Thump", false);
            // Vertical hits set a 5 second cooldown and horizontal hits half a second, counted
            // down in Update.
            m_TimeLeftBeforeCanDamagePlayerAgain = (vertical) ? 5.0f : 0.5f;
        }

        /// <summary>
        /// The first edge that hits deals damage and returns, which also skips the pause-sound
        /// check for that frame.
        /// </summary>
        public override void Update(GameTime game_time)
        {
            // See if we are hurting our player
            CSpriteLoopingMotionController.EMotionState old_state = m_MotionController.MotionState;
            // The state before base.Update is kept so that a transition caused by this frame's
            // movement can be detected below.
            base.Update(game_time);
            // Rebuilt every frame because base.Update may have moved the block.
            RecalculateCollisionRegions();

            // Deal damage to the player if we touching the corresponding edges of the rectangle
            if (m_TimeLeftBeforeCanDamagePlayerAgain > 0.0)
            {
                // No edge is tested while the cooldown runs. The value may dip slightly below
                // zero, which only ends the cooldown, and the next hit overwrites it.
                m_TimeLeftBeforeCanDamagePlayerAgain -= game_time.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                Rectangle player_col_area;
                // If no player rectangle is available, no damage is dealt this frame.
                if (Game1.GetPlayerCollisionRectangleSmall(out player_col_area))
                {
                    if (BottomEdgeCrushes &&
                        m_BottomEdgeCollisionRegion.Intersects(player_col_area))
                    {
                        // The player's top must be below the strip's top, so they are under the
                        // block rather than above it.
                        if(m_BottomEdgeCollisionRegion.Top < player_col_area.Top)
                        {
                            // Velocity check for ones who are moving along a horizontal path
                            Vector2 vel = GetVelocity();
                            // Hits only while the block moves down, so a block that is rising or
                            // travelling sideways does not hurt a player below it.
                            if(vel.Y > 0.0f)
                            {
                                DamageAndImplementTimer(true);
                                return;
                            }
                        }
                    }
                    if (TopEdgeCrushes &&
                        m_TopEdgeCollisionRegion.Intersects(player_col_area))
                    {
                        // The player's bottom must be above the strip's bottom, so they sit on top
                        // of the block. Unlike the bottom edge, no velocity is checked here.
                        if(m_TopEdgeCollisionRegion.Bottom > player_col_area.Bottom)
                        {
                            DamageAndImplementTimer(true);
                            return;
                        }
                    }
                    if (LeftEdgeCrushes &&
                        m_LeftEdgeCollisionRegion.Intersects(player_col_area))
                    {
                        // The player's right side must lie left of the strip's right side, so they
                        // are on the block's left.
                        if(m_LeftEdgeCollisionRegion.Right > player_col_area.Right)
                        {
                            DamageAndImplementTimer(false);
                            return;
                        }
                    }
                    if (RightEdgeCrushes &&
                        m_RightEdgeCollisionRegion.Intersects(player_col_area))
                    {
                        // Mirror of the left test: the player's left side must lie right of the
                        // strip's left side.
                        if(m_RightEdgeCollisionRegion.Left < player_col_area.Left)
                        {
                            DamageAndImplementTimer(false);
                            return;
                        }
                    }
                }
            }
            /*
             * Using the motion controller state change instead of the stopped/reversed attributes yields more fine control over where the sound plays.
             */
            // Play sound if desired
            CSpriteLoopingMotionController.EMotionState new_state = m_MotionController.MotionState;
            // Sound plays only on the frame the controller enters a pause state, not while it
            // stays paused.
            if (new_state != old_state)
            {
                if (new_state == CSpriteLoopingMotionController.EMotionState.PAUSE_AT_TARGET ||
                    new_state == CSpriteLoopingMotionController.EMotionState.PAUSE_AT_START)
                {
                    // Only play a sound if we are close to another block, ie: close to switching places as we never intersect the other block
                    foreach(Rectangle rect in m_IntersectingBlocks)
                    {
                        // One thump however many cached tiles the block overlaps.
                        if (CollisionRectangle.Intersects(rect))
                        {
                            // Positional cue placed at the block's current point on its path.
                            CSoundManager.PlayCueStaticAtPosition("ThumpSolid", m_MotionController.GetCurrentPosition(), true, false);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filled box plus a two-pixel outline, both in magenta.
        /// </summary>
        private void DrawEdgeSprite(Rectangle rect, SpriteBatch sprite_batch)
        {
            Utils.DrawBoxFilled(sprite_batch, rect, Color.Magenta);
            Utils.DrawBox(sprite_batch, rect, Color.Magenta, 2);
        }

        // Use for debug purposes
        public override void Draw(SpriteBatch sprite_batch)
        {
            base.Draw(sprite_batch);

            // A static flag, so it switches the overlay for every pounding block at once.
            if (m_DebugDrawCollisionEdges == true)
            {
                if (TopEdgeCrushes == true)
                    DrawEdgeSprite(m_TopEdgeCollisionRegion, sprite_batch);
                if (BottomEdgeCrushes == true)
                    DrawEdgeSprite(m_BottomEdgeCollisionRegion, sprite_batch);
                if (LeftEdgeCrushes == true)
                    DrawEdgeSprite(m_LeftEdgeCollisionRegion, sprite_batch);
                if (RightEdgeCrushes == true)
                    DrawEdgeSprite(m_RightEdgeCollisionRegion, sprite_batch);

                // Black line from the start position to the end position, showing the travel path.
                Utils.DrawLine(sprite_batch, StartPosition, m_EndPosition, Color.Black, 2);
            }
        }

        // Override to recalib our intersecting rects list
        public override void PostLoad(CLevel new_level)
        {
            base.PostLoad(new_level);

            // Rescans tiles against the loaded level, then rebuilds the multipliers.
            FindIntersectingRectanglesAtEnds(new_level);
            SetSpeedAdjustMultipliers();
        }

        // We'll just find all the rectangles we intersect with here
        private void FindIntersectingRectanglesAtEnds(CLevel new_level)
        {
            // Cleared so that repeat calls (constructor, then PostLoad) don't pile up duplicates.
            m_IntersectingBlocks.Clear();

            // Block footprint at the path's start: the frame shrunk by the bounding padding on
            // every side. For example, a 64-wide frame with X padding 4 gives a 56-wide rectangle
            // starting 4 pixels in.
            Rectangle current_position = new Rectangle(
            (int)m_MotionController.StartPosition.X + m_Sprite.BoundingXPadding,
            (int)m_MotionController.StartPosition.Y + m_Sprite.BoundingYPadding,
            m_Sprite.FrameWidth - m_Sprite.BoundingXPadding * 2,
            m_Sprite.FrameHeight - m_Sprite.BoundingYPadding * 2);

            Rectangle target_position = new Rectangle(
                (int)m_MotionController.TargetPosition.X + m_Sprite.BoundingXPadding,
                (int)m_MotionController.TargetPosition.Y + m_Sprite.BoundingYPadding,
                m_Sprite.FrameWidth - m_Sprite.BoundingXPadding * 2,
                m_Sprite.FrameHeight - m_Sprite.BoundingYPadding * 2);

            // A tile touching either end footprint is stored once, even when it touches both.
            foreach (CCollisionRectangle tile_rect in new_level.CollisionLayer.CollisionRectangles)
            {
                if (current_position.Intersects(tile_rect.Rectangle) ||
                    target_position.Intersects(tile_rect.Rectangle))
                {
                    m_IntersectingBlocks.Add(tile_rect.Rectangle);
                }
            }
        }
    }
}
