/*
 * Drives the player character: it reads input each update to set velocity, facing and animation
 * state, and hands movement and collision to the CGameCharacter base through base.Update. Health
 * is a 0..1 value that crops the drawn sprite; a second, outline animation controller plays the
 * same animation names in lockstep and fills the lost part. When health first reaches zero the
 * world switches to its "dead" state and health refills, after which health drains each update and
 * dead-variant animations, particles and collectables that heal instead of hurt come into play.
 * StartPlayer must run before Update does anything, because m_IsActive gates the whole update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.ComponentClasses;
using SOLVEBEX.Input;

namespace SOLVEBEX
{
    class CPlayer : CGameCharacter
    {
        // Constants
        private const float MAX_PLAYER_WALK_VELOCITY = 400.0f;
        /// <summary>
        /// Walking and running caps in units per second along X; the ground and air steering clamp
        /// velocity to whichever one m_IsRunning selects.
        /// </summary>
        private const float MAX_PLAYER_RUN_VELOCITY = 600.0f;
        private const float RUN_TO_WALK_MAX_VELOCITY_CHANGE = 3.3333333f;
        /// <summary>
        /// Added to X velocity once per update while a direction is held: 400 / 13.333333 = 30
        /// updates to reach the walk cap from rest, and 600 / 20 = 30 updates to reach the run cap.
        /// </summary>
        private const float PLAYER_ACCELERATION_WALK = 13.333333f;
        private const float PLAYER_ACCELERATION_RUN = 20.0f;
        /// <summary>
        /// Distance rules for TryAndCreateCollectable: a new collectable must be at least 100 units
        /// from the player and, after the first, at least 300 units from the nearest existing
        /// collectable.
        /// </summary>
        private static float PLAYER_TO_COLLECTABLE_MIN_DIST = 100f;
        private static float COLLECTABLE_TO_LAST_MIN_DIST = 300f;
        /// <summary>
        /// Health change applied by CollideWithCollectable: negative while the world is alive,
        /// positive once it is dead.
        /// </summary>
        private const float COLLECTABLE_DAMAGE = -0.1f;
        private const float COLLECTABLE_HEALTH_INCREASE = 0.15f;

        /// <summary>
        /// Seconds during which ModifyPlayerHealth ignores every further change, healing included,
        /// once a change has been applied.
        /// </summary>
        private const double SECONDS_INVULNERABLE_ON_TAKING_DAMAGE = 0.5;

        /// <summary>
        /// Negative Y is upward here; Update treats a positive Y velocity as falling. The two times
        /// are milliseconds since m_JumpStart: UpdateJump forces the hop speed for the first 80 ms
        /// and the stronger jump speed until 350 ms.
        /// </summary>
        private const float HOP_VELOCITY = -150.0f;
        private const float JUMP_VELOCITY = -300.0f;
        private const double HOP_TIME = 80.0;
        private const double JUMP_TIME = 350.0;
        /// <summary>
        /// Milliseconds after a wall jump during which air steering is ignored, so the push away
        /// from the wall is not cancelled by holding toward it.
        /// </summary>
        private const double WALL_JUMP_NO_RETURN = 250.0;
        
        /// <summary>
        /// Seconds between particle spawns while the world is dead; see UpdateParticles.
        /// </summary>
        private const float TIME_BETWEEN_PARTICLES = 0.3f;
        
        /// <summary>
        /// Seconds the damage flash lasts after StartFlashing.
        /// </summary>
        private const float FLASHING_TIME = 1.0f;

        public const string RUNNING_MAN_SPRITESHEET = "XMLData\\RunningMan";

        /// <summary>
        /// Subtracted once per HealthCheck call while the world is dead, so a full bar drains to
        /// zero after 1200 updates.
        /// </summary>
        private const float HEALTH_LOSS_PER_FRAME = 1f/1200f;

        /// <summary>
        /// Logical animation states; SwitchAnimation maps each one to a living or "Dead" animation
        /// name. EPA_NONE is the default and is left in place only if the sprite sheet could not be
        /// used.
        /// </summary>
        enum EPlayerAnimations
        {
            EPA_NONE,
            EPA_STAND,
            EPA_WALL_SLIDE,
            EPA_RUN,
            EPA_JUMP,
            EPA_FALL
        }

        // Fields
        private CSpriteFrameAnimationController m_FrameAnimController = new CSpriteFrameAnimationController();
        /// <summary>
        /// Plays the outline frames under the same animation names as m_FrameAnimController; every
        /// PlayAnim and Update call is made on both, so their frames stay matched.
        /// </summary>
        private CSpriteFrameAnimationController m_DamageAnimController = new CSpriteFrameAnimationController();
        private CFadeAnimController m_FadeAnimController = new CFadeAnimController();

        /// <summary>
        /// False until StartPlayer runs; Update does nothing while it is false.
        /// </summary>
        private bool m_IsActive;
        private bool m_IsRunning;
        /// <summary>
        /// Set by a successful jump or wall jump and cleared only when the jump input is released,
        /// so holding jump cannot retrigger a jump on landing or on touching a wall.
        /// </summary>
        private bool m_IsJumping;
        private bool m_IsWallJumping;
        /// <summary>
        /// Enabled on the first landing after StartPlayer; from then on Update drops trail outlines
        /// while the player moves.
        /// </summary>
        private bool m_CanPlaceOutlines;
        private bool m_HasCreatedFirstCollectable;

        private bool m_IsFlashing;
        /// <summary>
        /// Seconds since StartFlashing; compared with FLASHING_TIME.
        /// </summary>
        private double m_TotalSecondsFlashing;

        private SpriteEffects m_SpriteEffect;

        private float m_PlayerHealth;
        /// <summary>
        /// Seconds left of invulnerability; counts down in Update and may go slightly negative,
        /// which still reads as vulnerable.
        /// </summary>
        private double m_TimeUntilCanDamage;
        /// <summary>
        /// TotalGameTime in milliseconds when the current jump or wall jump began.
        /// </summary>
        private double m_JumpStart;

        private Vector2 m_LastOutlinePos;
        private Vector2 m_LastCollectablePos;
        /// <summary>
        /// True when m_LastGroundPos may be used as a respawn point by DoDeathRectangleReplacement.
        /// It is cleared while grounded, because the position is still being updated, and set on
        /// leaving the ground or jumping.
        /// </summary>
        private bool m_HasLastGroundPos;
        private Vector2 m_LastGroundPos;

        EPlayerAnimations m_CurrentAnimation;

        /// <summary>
        /// Counts updates since the last trail outline. It keeps growing while the player stands
        /// still, so the first moving update after a pause of 15 or more updates drops an outline
        /// at once.
        /// </summary>
        private int m_UpdatesSinceOutline;

        private Particles.CParticleSystem m_Particles;
        private float m_TimeTillParticle;
        /// <summary>
        /// Set in Draw to the top of the drawn sprite, so particles spawn above the player's head.
        /// </summary>
        private Vector2 m_ParticleStartPos;

        // Constructors
        public CPlayer(int width, int width_small, int height) : base(width, width_small, height)
        {
            // Sets up frames and sounds only if the sprite sheet is already loaded or loads now.
            // If it cannot be obtained, neither controller gets any frames and m_CurrentAnimation
            // keeps its default EPA_NONE.
            m_IsActive = false;
            m_IsRunning = false;
            m_IsJumping = false;
            m_IsWallJumping = false;
            m_HasCreatedFirstCollectable = false;
            m_CanPlaceOutlines = false;
            m_SpriteEffect = SpriteEffects.None;

            m_LastOutlinePos = new Vector2();
            m_LastCollectablePos = new Vector2();

            m_HasLastGroundPos = false;
            m_LastGroundPos = new Vector2();

            if (Game1.HasSpriteSheetBeenLoaded(RUNNING_MAN_SPRITESHEET) || Game1.LoadSpriteSheet(RUNNING_MAN_SPRITESHEET))
            {
                SpriteSheetRuntime.SpriteSheet spritesheet = Game1.GetSpriteSheetReference(RUNNING_MAN_SPRITESHEET);

                if (spritesheet != null)
                {
                    //Set play anims
                    {
                        // Each animation has a living name and a "Dead" twin; SwitchAnimation
                        // chooses between them based on Game1.Instance.IsWorldDead.
                        m_FrameAnimController.AddFrame("Stand", spritesheet.SourceRectangle("stand1"));

                        m_FrameAnimController.AddFrame("StandDead", spritesheet.SourceRectangle("stand_dead1"));

                        m_FrameAnimController.AddFrame("WallSlide", spritesheet.SourceRectangle("wall_slide1"));

                        m_FrameAnimController.AddFrame("WallSlideDead", spritesheet.SourceRectangle("wall_slide_dead1"));

                        // The jump and fall animations reuse frames 3 to 6 of the run cycle; frame
                        // 4 appears in both.
                        m_FrameAnimController.AddFrame("JumpUp", spritesheet.SourceRectangle("running3"));
                        m_FrameAnimController.AddFrame("JumpUp", spritesheet.SourceRectangle("running4"));

                        m_FrameAnimController.AddFrame("JumpUpDead", spritesheet.SourceRectangle("running_dead3"));
                        m_FrameAnimController.AddFrame("JumpUpDead", spritesheet.SourceRectangle("running_dead4"));

                        m_FrameAnimController.AddFrame("FallDown", spritesheet.SourceRectangle("running4"));
                        m_FrameAnimController.AddFrame("FallDown", spritesheet.SourceRectangle("running5"));
                        m_FrameAnimController.AddFrame("FallDown", spritesheet.SourceRectangle("running6"));

                        m_FrameAnimController.AddFrame("FallDownDead", spritesheet.SourceRectangle("running_dead4"));
                        m_FrameAnimController.AddFrame("FallDownDead", spritesheet.SourceRectangle("running_dead5"));
                        m_FrameAnimController.AddFrame("FallDownDead", spritesheet.SourceRectangle("running_dead6"));

                        string rect_name;
                        // Builds the 12-frame run cycle from "running1".."running12" and its dead
                        // twin in a single pass.
                        for (int i = 1; i <= 12; ++i)
                        {
                            rect_name = "running" + i;
                            m_FrameAnimController.AddFrame("Run", spritesheet.SourceRectangle(rect_name));
                            if (i == 1 || i == 6 || i == 12)
                            {
                                // Frame indices are zero-based, so the footstep sound fires on
                                // frames 0, 5 and 11, which come from "running1", "running6" and
                                // "running12".
                                m_FrameAnimController.AddSoundCallback("Run", i - 1, "Footstep");
                            }

                            rect_name = "running_dead" + i;
                            m_FrameAnimController.AddFrame("RunDead", spritesheet.SourceRectangle(rect_name));
                        }
                    }

                    //Set damage anims
                    {
                        // Same animation names and frame counts as the play animations, but with
                        // outline frames, so a frame index shown in one controller has a matching
                        // outline in the other.
                        m_DamageAnimController.AddFrame("Stand", spritesheet.SourceRectangle("stand_outline1"));

                        m_DamageAnimController.AddFrame("StandDead", spritesheet.SourceRectangle("stand_outline_dead1"));

                        m_DamageAnimController.AddFrame("WallSlide", spritesheet.SourceRectangle("wall_slide_outline1"));

                        m_DamageAnimController.AddFrame("WallSlideDead", spritesheet.SourceRectangle("wall_slide_outline_dead1"));

                        m_DamageAnimController.AddFrame("JumpUp", spritesheet.SourceRectangle("running_outline3"));
                        m_DamageAnimController.AddFrame("JumpUp", spritesheet.SourceRectangle("running_outline4"));

                        m_DamageAnimController.AddFrame("JumpUpDead", spritesheet.SourceRectangle("running_outline_dead3"));
                        m_DamageAnimController.AddFrame("JumpUpDead", spritesheet.SourceRectangle("running_outline_dead4"));

                        m_DamageAnimController.AddFrame("FallDown", spritesheet.SourceRectangle("running_outline4"));
                        m_DamageAnimController.AddFrame("FallDown", spritesheet.SourceRectangle("running_outline5"));
                        m_DamageAnimController.AddFrame("FallDown", spritesheet.SourceRectangle("running_outline6"));

                        m_DamageAnimController.AddFrame("FallDownDead", spritesheet.SourceRectangle("running_outline_dead4"));
                        m_DamageAnimController.AddFrame("FallDownDead", spritesheet.SourceRectangle("running_outline_dead5"));
                        m_DamageAnimController.AddFrame("FallDownDead", spritesheet.SourceRectangle("running_outline_dead6"));

                        string rect_name;
                        for (int i = 1; i <= 12; ++i)
                        {
                            rect_name = "running_outline" + i;
                            m_DamageAnimController.AddFrame("Run", spritesheet.SourceRectangle(rect_name));

                            rect_name = "running_outline_dead" + i;
                            m_DamageAnimController.AddFrame("RunDead", spritesheet.SourceRectangle(rect_name));
                        }
                    }

                    // Both controllers start on Stand together so their frames match from the
                    // first Draw.
                    m_FrameAnimController.PlayAnim("Stand", false, true);
                    m_DamageAnimController.PlayAnim("Stand", false, true);
                    m_CurrentAnimation = EPlayerAnimations.EPA_STAND;
                }
            }

            // Health runs from 0 (empty) to 1 (full); Draw uses it to crop the sprite.
            m_PlayerHealth = 1.0f;

            m_Particles = new Particles.CParticleSystem("XMLData\\PlayerParticle");
            m_Particles.LoadContent();
            m_TimeTillParticle = 0.0f;
            // m_Position may not be set yet when this runs; Draw overwrites this value every
            // frame.
            m_ParticleStartPos = m_Position;
        }

        // Methods
        public void StartPlayer( Vector2 player_start )
        {
            // Resets movement and collision state for a fresh start or respawn. Health,
            // invulnerability, flashing and the current animation are left untouched, so
            // DoDeathRectangleReplacement can call this after changing health.
            m_IsActive = true;
            m_Position = player_start;
            // The invalid indices mean the player belongs to no collision rectangle or path until the
            // base class finds one.
            m_CollisionRectangleIndex = Constants.INVALID_INDEX;
            m_PathIndex = Constants.INVALID_INDEX;
            // Starting in the air means the first landing runs the landing branch in Update, which
            // enables outline placement.
            m_CollisionState = ECharacterCollisionState.ECCS_IN_AIR;
            m_IsRunning = false;
            m_IsJumping = false;
            m_IsWallJumping = false;
            m_HasCreatedFirstCollectable = false;
            m_CanPlaceOutlines = false;
            m_WallState = EWallState.NONE;
            m_SpriteEffect = SpriteEffects.None;
            m_HasLastGroundPos = false;
            m_UpdatesSinceOutline = 0;
        }

        /// <summary>
        /// Acceleration applied per update: 20 while running, 13.333333 while walking.
        /// </summary>
        private float GetAcceleration()
        {
            if (!m_IsRunning)
                return PLAYER_ACCELERATION_WALK;
            else
                return PLAYER_ACCELERATION_RUN;
        }

        /// <summary>
        /// Crops the sprite to the player's health. The main frame keeps only its bottom
        /// health-fraction, and the outline frame keeps the matching top part. Example: height 64
        /// at health 0.5 gives a new height of 32, so source.Y moves down 32 with height 32, and
        /// damage_rect drops to height 32 at its original Y. The minimum is a tenth of the height:
        /// at health 0.05 the new height of 3.2 is raised to 6.4, which rounds to 6.
        /// </summary>
        private void ModifySourceRectByPlayerHealth(ref Rectangle source_rect, ref Rectangle damage_rect)
        {
            float new_height = source_rect.Height;
            float min_height = new_height / 10.0f;

            new_height *= m_PlayerHealth;

            if( new_height < min_height )
            {
                new_height = min_height;
            }

            // Moving Y down by the removed amount keeps the bottom part of the frame (the feet),
            // so the body appears to fill from the ground up.
            source_rect.Y += source_rect.Height - (int) ( new_height + 0.5f );

            source_rect.Height = (int) (new_height + 0.5f);
            // The outline rectangle loses exactly what the main rectangle keeps, so that together
            // they cover the full frame height.
            damage_rect.Height -= (int) (new_height + 0.5f);
        }

        /// <summary>
        /// Starts a jump only if the last jump's input has been released. It records the start time
        /// that UpdateJump measures from, and marks the current ground position as a valid respawn
        /// point.
        /// </summary>
        public bool AttemptJump( GameTime game_time )
        {
            if (m_IsJumping == false)
            {
                m_IsJumping = true;
                m_JumpStart = game_time.TotalGameTime.TotalMilliseconds;
                Jump(HOP_VELOCITY);
                m_HasLastGroundPos = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// right is true when the player clings to a left wall, so the push goes away from the wall
        /// at walking speed with the hop's upward speed. Facing is turned the same way, and
        /// steering is locked for WALL_JUMP_NO_RETURN.
        /// </summary>
        public bool AttemptWallJump( GameTime game_time, bool right )
        {
            if (m_IsJumping == false)
            {
                m_IsJumping = true;
                m_IsWallJumping = true;
                m_JumpStart = game_time.TotalGameTime.TotalMilliseconds;
                Jump(right ? MAX_PLAYER_WALK_VELOCITY : -MAX_PLAYER_WALK_VELOCITY, HOP_VELOCITY);
                m_SpriteEffect = ( right ? SpriteEffects.None : SpriteEffects.FlipHorizontally );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called only while jump is held in the air. It overrides vertical speed based on time
        /// since m_JumpStart: hop speed under 80 ms, then jump speed under 350 ms. After that the
        /// velocity is left alone. Releasing jump early stops the overrides, which makes jumps
        /// shorter.
        /// </summary>
        public void UpdateJump( GameTime game_time )
        {
            double jump_time = game_time.TotalGameTime.TotalMilliseconds - m_JumpStart;

            if( jump_time < HOP_TIME )
            {
                m_Velocity.Y = HOP_VELOCITY;
            }
            else if( jump_time < JUMP_TIME )
            {
                m_Velocity.Y = JUMP_VELOCITY;
            }
        }

        /// <summary>
        /// Runs at the start of every active update. The first time health reaches zero, health
        /// refills and the world turns dead, and the current animation restarts as its dead twin.
        /// If health reaches zero again while the world is dead, the losing ending is shown.
        /// Otherwise health drains by HEALTH_LOSS_PER_FRAME while the world is dead.
        /// </summary>
        private void HealthCheck()
        {
            if (m_PlayerHealth <= 0.0f)
            {
                if (Game1.Instance.IsWorldDead == true)
                {
                    Game1.Instance.EndScreen.ShowEndingMessage(false);
                }
                else
                {
                    m_PlayerHealth = 1.0f;
                    Game1.Instance.IsWorldDead = true;
                    SwitchAnimation();
                }
            }
            else if (Game1.Instance.IsWorldDead == true)
            {
                m_PlayerHealth -= HEALTH_LOSS_PER_FRAME;
                // The clamp keeps the drain from going below zero, so the next call sees exactly
                // zero.
                m_PlayerHealth = Math.Max(0f, m_PlayerHealth);
            }
        }

        /// <summary>
        /// Particles are spawned and updated only while the world is dead. The timer starts at
        /// zero, so the first spawn happens on the first dead update, then once every 0.3 seconds
        /// at the head position that Draw recorded.
        /// </summary>
        private void UpdateParticles(GameTime game_time)
        {
            if (Game1.Instance.IsWorldDead == true)
            {
                m_TimeTillParticle -= (float)game_time.ElapsedGameTime.TotalSeconds;
                if (m_TimeTillParticle < 0.0f)
                {
                    m_Particles.AddParticles(m_ParticleStartPos, Vector2.Zero);
                    m_TimeTillParticle = TIME_BETWEEN_PARTICLES;
                }

                m_Particles.Update(game_time);
            }
        }

        /// <summary>
        /// Order of work: health check, saving the respawn point, base movement and collision, fall
        /// and landing animation changes, timers, trail outlines, flashing, then input. Input
        /// changes velocity only after base.Update has used it, so what the player presses moves
        /// the character on the next update.
        /// </summary>
        public void Update( GameTime game_time, CLevel current_level )
        {
            if (m_IsActive)
            {
                HealthCheck();

                ECharacterCollisionState last_collision_state = m_CollisionState;
                float last_vel_y = m_Velocity.Y;

                // While on solid ground (not on a moving entity), keep refreshing the respawn
                // point. It stays unusable until the player leaves the ground.
                if ((m_CollisionState == ECharacterCollisionState.ECCS_ON_GROUND)&&(IsStandingOnAnEntity == false))
                {
                    m_HasLastGroundPos = false;
                    m_LastGroundPos = m_Position;

                    if (m_Velocity.X != 0.0f)
                    {
                        Vector2 nrmlvel = m_Velocity;
                        nrmlvel.Normalize();

                        // Sets the respawn point 32 units behind the direction of travel, away
                        // from the edge the player may be running off. Example: velocity (250, 0)
                        // normalises to (1, 0), so X moves back by 32.
                        m_LastGroundPos.X -= 32.0f * nrmlvel.X;
                    }
                }

                base.Update(game_time, current_level);

                if (last_collision_state == CGameCharacter.ECharacterCollisionState.ECCS_ON_GROUND && m_CollisionState == ECharacterCollisionState.ECCS_IN_AIR)
                {
                    m_HasLastGroundPos = true;
                }

                // Vertical velocity crossing from rising or still to positive marks the top of a
                // jump or stepping off a ledge, so the fall animation starts.
                if (last_vel_y <= 0.0f && m_Velocity.Y > 0.0f)
                {
                    m_FrameAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "FallDownDead" : "FallDown", false, true);
                    m_DamageAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "FallDownDead" : "FallDown", false, true);
                    m_CurrentAnimation = EPlayerAnimations.EPA_FALL;
                }
                else if (m_CurrentAnimation != EPlayerAnimations.EPA_FALL && last_vel_y > 0.0f && m_Velocity.Y > 0.0f && m_WallState == EWallState.NONE)
                {
                    m_FrameAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "FallDownDead" : "FallDown", false, true);
                    m_DamageAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "FallDownDead" : "FallDown", false, true);
                    m_CurrentAnimation = EPlayerAnimations.EPA_FALL;
                }

                #region Stop Jump Stuff
                if (last_collision_state != m_CollisionState)
                {
                    // Leaving the air means landing: stand pose, a footstep sound, and trail
                    // outlines enabled from the first landing on.
                    if (last_collision_state == ECharacterCollisionState.ECCS_IN_AIR)
                    {
                        m_FrameAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "StandDead" : "Stand", false, true);
                        m_DamageAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "StandDead" : "Stand", false, true);
                        m_CurrentAnimation = EPlayerAnimations.EPA_STAND;

                        SOLVEBEX.Sound.CSoundManager.PlayCueStatic("Footstep", false);

                        if (m_CanPlaceOutlines == false)
                        {
                            m_CanPlaceOutlines = true;
                        }
                    }
                }
                #endregion Stop Jump Stuff

                m_FrameAnimController.Update(game_time);
                m_DamageAnimController.Update(game_time);

                //Update time until can damage me again
                if (m_TimeUntilCanDamage > 0.0)
                {
                    m_TimeUntilCanDamage -= game_time.ElapsedGameTime.TotalSeconds;
                }

                #region Input Stuff
                // Ends the wall-jump steering lock once 250 ms have passed since the wall jump.
                if (m_IsWallJumping)
                {
                    TimeSpan curr_time = game_time.TotalGameTime;

                    if ((curr_time.TotalMilliseconds - m_JumpStart) > WALL_JUMP_NO_RETURN)
                    {
                        m_IsWallJumping = false;
                    }
                }

                if (m_CanPlaceOutlines)
                {
                    m_UpdatesSinceOutline++;

                    if (m_UpdatesSinceOutline >= 15)
                    {
                        // Outlines are dropped only while moving; the counter is reset only when
                        // one is actually created.
                        if (m_Velocity.X != 0.0f || m_Velocity.Y != 0.0f)
                        {
                            m_UpdatesSinceOutline = 0;
                            CreatePlayerOutline();
                        }
                    }
                }

                if (m_IsFlashing)
                {
                    m_FadeAnimController.HandleFading(game_time);

                    m_TotalSecondsFlashing += game_time.ElapsedGameTime.TotalSeconds;

                    if (m_TotalSecondsFlashing >= FLASHING_TIME)
                    {
                        m_IsFlashing = false;
                    }
                }

                // Input is ignored while the front end is showing. Physics, animation and health
                // keep updating.
                if (Game1.Instance.FrontEnd.Visible == false)
                {
                    CInputState input_state = Game1.Instance.CurrentInputState;

                    m_IsRunning = (input_state.IsKeyDown(Keys.LeftShift, PlayerIndex.One) || input_state.IsKeyDown(Keys.RightShift, PlayerIndex.One) ||
                        input_state.IsButtonDown(Buttons.X, PlayerIndex.One));

                    // Releasing jump re-arms AttemptJump and AttemptWallJump.
                    if (m_IsJumping && input_state.HasPlayerReleasedJump(PlayerIndex.One))
                        m_IsJumping = false;

                    EPlayerAnimations next_animation = m_CurrentAnimation;

                    if (m_CollisionState == ECharacterCollisionState.ECCS_ON_GROUND)
                    {
                        if (input_state.IsPlayerMoveRightActionSelected(PlayerIndex.One))
                        {
                            // Pressing against a leftward speed above 50 stops the player dead for
                            // a sharp turn instead of slowing gradually. At 50 or below,
                            // acceleration is simply added.
                            if (m_Velocity.X < -50.0f)
                            {
                                m_SpriteEffect = SpriteEffects.None;
                                m_Velocity.X = 0.0f;
                            }
                            else
                            {
                                // Example while walking from rest: 13.333333 per update, capped at
                                // 400. Holding shift raises the cap to 600, and releasing it with
                                // speed above 400 snaps the speed down to 400 on the next update.
                                m_Velocity.X = Math.Min(m_Velocity.X + GetAcceleration(),
                                    m_IsRunning ? MAX_PLAYER_RUN_VELOCITY : MAX_PLAYER_WALK_VELOCITY);
                                m_SpriteEffect = SpriteEffects.None;
                            }

                            next_animation = EPlayerAnimations.EPA_RUN;
                        }
                        else if (input_state.IsPlayerMoveLeftActionSelected(PlayerIndex.One))
                        {
                            if (m_Velocity.X > 50.0f)
                            {
                                m_SpriteEffect = SpriteEffects.FlipHorizontally;
                                m_Velocity.X = 0.0f;
                            }
                            else
                            {
                                m_Velocity.X = Math.Max(m_Velocity.X - GetAcceleration(),
                                    -(m_IsRunning ? MAX_PLAYER_RUN_VELOCITY : MAX_PLAYER_WALK_VELOCITY));
                                m_SpriteEffect = SpriteEffects.FlipHorizontally;
                            }

                            next_animation = EPlayerAnimations.EPA_RUN;
                        }
                        else
                        {
                            // On the ground with no direction held, horizontal speed drops to zero
                            // at once, without sliding.
                            m_Velocity.X = 0.0f;

                            next_animation = EPlayerAnimations.EPA_STAND;
                        }

                        if (input_state.IsPlayerHoldingJump(PlayerIndex.One))
                        {
                            if (AttemptJump(game_time))
                            {
                                next_animation = EPlayerAnimations.EPA_JUMP;
                            }
                        }
                    }
                    else if (m_CollisionState == ECharacterCollisionState.ECCS_IN_AIR)
                    {
                        // Touching a wall turns the sprite to face away from it while sliding
                        // down.
                        if (m_WallState == EWallState.ON_WALL_LEFT || m_WallState == EWallState.ON_DYNAMIC_LEFT)
                        {
                            m_SpriteEffect = SpriteEffects.None;

                            next_animation = EPlayerAnimations.EPA_WALL_SLIDE;
                        }
                        else if (m_WallState == EWallState.ON_WALL_RIGHT || m_WallState == EWallState.ON_DYNAMIC_RIGHT)
                        {
                            m_SpriteEffect = SpriteEffects.FlipHorizontally;

                            next_animation = EPlayerAnimations.EPA_WALL_SLIDE;
                        }


                        // UpdateJump runs before any wall jump below, so a wall jump started this
                        // update takes its upward speed from Jump and not from this call.
                        if (input_state.IsPlayerHoldingJump(PlayerIndex.One))
                        {
                            UpdateJump(game_time);
                        }
                        

                        if (m_WallState != EWallState.NONE)
                        {
                            if (input_state.IsPlayerHoldingJump(PlayerIndex.One))
                            {
                                if (AttemptWallJump(game_time, m_WallState == EWallState.ON_WALL_LEFT || m_WallState == EWallState.ON_DYNAMIC_LEFT))
                                {
                                    next_animation = EPlayerAnimations.EPA_JUMP;
                                }
                            }
                        }
                        else
                        {
                            // Air steering: pressing against the current direction zeroes
                            // horizontal speed first and accelerates only from the next update.
                            // The wall-jump lock skips this so the push cannot be undone.
                            if (m_IsWallJumping == false)
                            {
                                if (input_state.IsPlayerMoveRightActionSelected(PlayerIndex.One))
                                {
                                    if (m_Velocity.X < 0.0f)
                                    {
                                        m_Velocity.X = 0.0f;
                                    }
                                    else
                                    {
                                        m_Velocity.X += GetAcceleration();
                                    }

                                    m_SpriteEffect = SpriteEffects.None;
                                }
                                else if (input_state.IsPlayerMoveLeftActionSelected(PlayerIndex.One))
                                {
                                    if (m_Velocity.X > 0.0f)
                                    {
                                        m_Velocity.X = 0.0f;
                                    }
                                    else
                                    {
                                        m_Velocity.X -= GetAcceleration();
                                    }

                                    m_SpriteEffect = SpriteEffects.FlipHorizontally;
                                }
                            }

                            // This clamp applies even with no direction held, so releasing run in
                            // mid-air cuts speed to the walk cap. It is skipped while touching a
                            // wall.
                            if (m_Velocity.X < 0)
                            {
                                m_Velocity.X = Math.Max(m_Velocity.X, -(m_IsRunning ? MAX_PLAYER_RUN_VELOCITY : MAX_PLAYER_WALK_VELOCITY));
                            }
                            else if (m_Velocity.X > 0)
                            {
                                m_Velocity.X = Math.Min(m_Velocity.X, m_IsRunning ? MAX_PLAYER_RUN_VELOCITY : MAX_PLAYER_WALK_VELOCITY);
                            }
                        }
                    }

                    // Animations restart only when the logical state changes, so a held run is not
                    // restarted every update.
                    if (next_animation != m_CurrentAnimation)
                    {
                        m_CurrentAnimation = next_animation;
                        SwitchAnimation();
                    }
                #endregion Input Stuff
                }

                UpdateParticles(game_time);
            }
        }

        /// <summary>
        /// Restarts both controllers on the animation for m_CurrentAnimation, choosing the dead
        /// twin while the world is dead. HealthCheck calls it when the world dies, so the current
        /// pose swaps to its dead version at once. Run is the only animation started with the first
        /// flag true.
        /// </summary>
        public void SwitchAnimation()
        {
            switch (m_CurrentAnimation)
            {
                case EPlayerAnimations.EPA_STAND:
                    m_FrameAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "StandDead" : "Stand", false, true);
                    m_DamageAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "StandDead" : "Stand", false, true);
                    break;
                case EPlayerAnimations.EPA_WALL_SLIDE:
                    m_FrameAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "WallSlideDead" : "WallSlide", false, true);
                    m_DamageAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "WallSlideDead" : "WallSlide", false, true);
                    break;
                case EPlayerAnimations.EPA_RUN:
                    m_FrameAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "RunDead" : "Run", true, true);
                    m_DamageAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "RunDead" : "Run", true, true);
                    break;
                case EPlayerAnimations.EPA_JUMP:
                    m_FrameAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "JumpUpDead" : "JumpUp", false, true);
                    m_DamageAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "JumpUpDead" : "JumpUp", false, true);
                    break;
                case EPlayerAnimations.EPA_FALL:
                    m_FrameAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "FallDownDead" : "FallDown", false, true);
                    m_DamageAnimController.PlayAnim(Game1.Instance.IsWorldDead ? "FallDownDead" : "FallDown", false, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called by the base class when the player hits a death area. Nothing happens unless a
        /// respawn point is usable. Otherwise health is set to zero through ModifyPlayerHealth,
        /// which is ignored during invulnerability. The player is then moved to 10 units above the
        /// last ground position with zero velocity. The next HealthCheck then either kills the
        /// world or, if it is already dead, ends the game.
        /// </summary>
        public override void DoDeathRectangleReplacement()
        {
            if (m_HasLastGroundPos )
            {
                Vector2 pos = m_LastGroundPos;
                pos.Y -= 10.0f;

                ModifyPlayerHealth(-m_PlayerHealth);
                StartPlayer(pos);
                m_Velocity = Vector2.Zero;
            }
        }

        public bool IsInvulnerable()
        {
            return (m_TimeUntilCanDamage > 0.0);
        }

        /// <summary>
        /// Ignored entirely while invulnerable. A change is limited to ±1 and health stays within
        /// 0..1, and every applied change, healing included, starts 0.5 s of invulnerability. A
        /// positive amount plays the pickup sound and cancels flashing. Zero or negative plays the
        /// hurt sound and flashes.
        /// </summary>
        public void ModifyPlayerHealth( float amount )
        {
            if (IsInvulnerable() == false)
            {
                amount = MathHelper.Clamp(amount, -1.0f, 1.0f);

                m_PlayerHealth += amount;
                m_PlayerHealth = Math.Max(m_PlayerHealth, 0.0f);
                m_PlayerHealth = Math.Min(m_PlayerHealth, 1.0f);

                m_TimeUntilCanDamage = SECONDS_INVULNERABLE_ON_TAKING_DAMAGE;

                if (amount > 0.0f)
                {
                    SOLVEBEX.Sound.CSoundManager.PlayCueStatic("PickupMemory", false);
                    m_IsFlashing = false;
                    
                }
                else
                {
                    SOLVEBEX.Sound.CSoundManager.PlayCueStatic("Ouch", false);
                    StartFlashing();
                }
            }
        }

        /// <summary>
        /// Fades alpha between 255 and 100 using the bounce fade, with 0.75 as its last argument,
        /// until Update clears the flag after FLASHING_TIME.
        /// </summary>
        private void StartFlashing()
        {
            m_IsFlashing = true;
            m_FadeAnimController.StartFading(255, 100, CFadeAnimController.FadeType.BOUNCE, 0.75f);
            m_TotalSecondsFlashing = 0.0;
        }

        /// <summary>
        /// Opens and closes its own sprite batch with the camera transform, then a second additive
        /// batch for particles while the world is dead. Any batch the caller has open must be ended
        /// first.
        /// </summary>
        public void Draw( SpriteBatch sprite_batch, ref Matrix camera_transform )
        {
            sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera_transform);

            Rectangle source = m_FrameAnimController.Source;
            Rectangle damage_source = m_DamageAnimController.Source;

            // The particle spawn point is derived here, so it uses the position at draw time; it
            // is lifted by the sprite height after drawing.
            m_ParticleStartPos = m_Position;


            ModifySourceRectByPlayerHealth(ref source, ref damage_source);

            Color color = Color.White;
            if (m_IsFlashing)
            {
                color *= m_FadeAnimController.CurAlphaAsZeroToOne;
            }

            // The outline is drawn only when health is below full. Its origin uses the uncropped
            // outline height, so the cropped rectangle lands on the top part of the body. The main
            // frame's origin uses its cropped height, so it ends at m_Position; the two stack into
            // one full-height figure.
            if (m_PlayerHealth < 1.0f)
            {
                sprite_batch.Draw(Game1.GetSpriteSheetTexture(RUNNING_MAN_SPRITESHEET), m_Position, damage_source, 
                    color, 0.0f, new Vector2(m_DamageAnimController.Source.Width / 2, m_DamageAnimController.Source.Height), 1.0f, m_SpriteEffect, 0.0f);
            }

            sprite_batch.Draw(Game1.GetSpriteSheetTexture(RUNNING_MAN_SPRITESHEET), m_Position, source, 
                color, 0.0f, new Vector2( source.Width / 2, source.Height), 1.0f, m_SpriteEffect, 0.0f);
            
            // Uses the cropped height, so particles spawn from the top of the visible body and
            // sink as health drops.
            m_ParticleStartPos.Y -= source.Height;
            sprite_batch.End();

            if (Game1.Instance.IsWorldDead)
            {
                sprite_batch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, camera_transform);

                m_Particles.Draw(sprite_batch);
                sprite_batch.End();
            }
        }

        /// <summary>
        /// Leaves a trail entity at the current pose using the outline frame, centred vertically on
        /// the sprite because m_Position is at the feet.
        /// </summary>
        public void CreatePlayerOutline()
        {
            m_LastOutlinePos = m_Position;
            Rectangle source = m_DamageAnimController.Source;
            Vector2 pos = m_Position;
            pos.Y -= source.Height / 2.0f;
            EntityTypes.CPlayerTrail trail_type = new EntityTypes.CPlayerTrail( ref source, ref pos, m_SpriteEffect);
            Game1.Instance.CurrentLevel.EntityManager.AddEntity(trail_type);
        }

        /// <summary>
        /// Places a collectable at position only if it keeps its distance. The first one only needs
        /// to be at least 100 units from the player. Later ones also need at least 300 units from
        /// the nearest collectable the entity manager reports. Example: with the player 150 away
        /// and the nearest collectable 250 away, nothing is created.
        /// </summary>
        public void TryAndCreateCollectable( ref Vector2 position )
        {
            if (m_HasCreatedFirstCollectable == false)
            {
                Vector2 diff = PositionForCollisionResolutionTest - position;

                float dist_from_player = diff.Length();

                if (dist_from_player >= PLAYER_TO_COLLECTABLE_MIN_DIST)
                {
                    CreateCollectable(ref position);

                    m_HasCreatedFirstCollectable = true;
                    m_LastCollectablePos = position;
                }
            }
            else
            {
                Vector2 closest_collectable = Game1.Instance.CurrentLevel.EntityManager.GetClosestCollectableToPos(ref position);

                Vector2 diff = closest_collectable - position;

                float dist_from_last_collectable = diff.Length();

                float dist_from_player = (PositionForCollisionResolutionTest - position).Length();

                if (dist_from_player >= PLAYER_TO_COLLECTABLE_MIN_DIST && dist_from_last_collectable >= COLLECTABLE_TO_LAST_MIN_DIST)
                {
                    CreateCollectable(ref position);

                    m_HasCreatedFirstCollectable = true;
                    m_LastCollectablePos = position;
                }
            }
        }

        /// <summary>
        /// Always creates the collectable and counts it. The collectable that makes the global
        /// dropped count exactly 1 is flagged and registered with the entity manager for particles.
        /// </summary>
        public void CreateCollectable( ref Vector2 position )
        {
            EntityTypes.CCollectable new_collectable = new EntityTypes.CCollectable(ref position);
            Game1.Instance.CurrentLevel.EntityManager.AddEntity(new_collectable);

            ++Game1.Instance.CollectablesCounter.NumDropped;

            if (Game1.Instance.CollectablesCounter.NumDropped == 1)
            {
                new_collectable.FirstDropped = true;
                Game1.Instance.CurrentLevel.EntityManager.RegisterFirstCollectableForParticles(ref new_collectable);
            }
        }

        /// <summary>
        /// Touching a collectable hurts by 0.1 while the world is alive and heals by 0.15 once it
        /// is dead. Both go through ModifyPlayerHealth, so contact during invulnerability has no
        /// effect.
        /// </summary>
        public void CollideWithCollectable( bool is_world_dead )
        {
            float amount = is_world_dead ? COLLECTABLE_HEALTH_INCREASE : COLLECTABLE_DAMAGE;

            ModifyPlayerHealth(amount);
        }
    }
}
