using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.EntityTypes;

namespace SOLVEBEX
{
    /// <summary>
    /// Position is the bottom-center of the character, so both collision rectangles extend up from
    /// the feet by m_Height and are centered horizontally on m_Position.X. The physics state lives
    /// in three parts: air or ground, the wall being slid on, and the moving entity being stood on
    /// or overlapped. Index fields use Constants.INVALID_INDEX to mean "none".
    /// </summary>
    class CGameCharacter
    {
        // Private Types
        protected enum ECharacterCollisionState { ECCS_ON_GROUND, ECCS_IN_AIR };

        /// <summary>
        /// ON_TOP means the character rides the entity, following its movement directly. INSIDE
        /// means the character overlaps it sideways, so collisions with that entity are skipped
        /// until they separate.
        /// </summary>
        protected enum EDynamicObjectState
        {
            NONE,
            INSIDE,
            ON_TOP
        };

        /// <summary>
        /// The RIGHT and LEFT states block horizontal movement toward the wall. The ON_WALL states
        /// refer to m_WallIndex in the level collision rectangles, and the ON_DYNAMIC states refer
        /// to m_DynamicWallIndex in the entity list. No code here ever sets the _BEGIN values.
        /// </summary>
        protected enum EWallState
        {
            NONE,
            ON_WALL_RIGHT,
            ON_WALL_LEFT,
            ON_DYNAMIC_RIGHT_BEGIN,
            ON_DYNAMIC_RIGHT,
            ON_DYNAMIC_LEFT_BEGIN,
            ON_DYNAMIC_LEFT
        };
        // Private Attributes
        protected Vector2 m_Position, m_Velocity;
        /// <summary>
        /// Holds the entity's position from the previous frame. The per-frame platform movement is
        /// the entity's current position minus this value, so it must be refreshed every frame the
        /// character rides the entity.
        /// </summary>
        protected Vector2 m_DynamicObjectPosition; // used to make the player move with a platform (this way we can instantly set their position instead of using velocities)
        /// <summary>
        /// m_WidthSmall is meant to be narrower than m_Width. Landing on a top surface requires the
        /// small rectangle to overlap it, so the character cannot perch on a corner that only the
        /// wide rectangle touches.
        /// </summary>
        protected int m_Width, m_WidthSmall, m_Height;
        protected int m_PathIndex, m_CollisionRectangleIndex, m_DynamicObjectIndex, m_DynamicWallIndex, m_WallIndex;
        protected ECharacterCollisionState m_CollisionState;
        protected EWallState m_WallState;
        protected EDynamicObjectState m_DynamicObjectState;

        // Interface
        public CGameCharacter(int width, int width_small, int height )
        {
            m_Position = new Vector2(0, 0);
            m_Velocity = new Vector2(0, 0);
            m_DynamicObjectPosition = new Vector2(0, 0);

            m_Width = width;
            m_WidthSmall = width_small;
            m_Height = height;

            // The character starts airborne with no surface references; gravity brings it down to
            // land.
            m_PathIndex = Constants.INVALID_INDEX;
            m_CollisionRectangleIndex = Constants.INVALID_INDEX;
            m_DynamicObjectIndex = Constants.INVALID_INDEX;
            m_DynamicWallIndex = Constants.INVALID_INDEX;
            m_WallIndex = Constants.INVALID_INDEX;

            m_CollisionState = ECharacterCollisionState.ECCS_IN_AIR;
            m_WallState = EWallState.NONE;
            m_DynamicObjectState = EDynamicObjectState.NONE;
        }

        public CGameCharacter(float x_pos, float y_pos, int width, int width_small, int height)
        {
            m_Position = new Vector2(x_pos, y_pos);
            m_Velocity = new Vector2(0, 0);
            m_DynamicObjectPosition = new Vector2(0, 0);

            m_Width = width;
            m_WidthSmall = width_small;
            m_Height = height;

            m_PathIndex = Constants.INVALID_INDEX;
            m_CollisionRectangleIndex = Constants.INVALID_INDEX;
            m_DynamicObjectIndex = Constants.INVALID_INDEX;
            m_DynamicWallIndex = Constants.INVALID_INDEX;
            m_WallIndex = Constants.INVALID_INDEX;

            m_CollisionState = ECharacterCollisionState.ECCS_IN_AIR;
            m_WallState = EWallState.NONE;
            m_DynamicObjectState = EDynamicObjectState.NONE;
        }

        public Rectangle CollisionRectangleLarge
        {
            // For example, a character at (100, 200) with width 20 and height 40 gives the
            // rectangle X=90, Y=160, W=20, H=40. The half width uses integer division, so an odd
            // width is off-center by one pixel.
            get { return new Rectangle( (int)(m_Position.X - m_Width / 2 ), (int)(m_Position.Y - m_Height), m_Width, m_Height); }   
        }


        public Rectangle CollisionRectangleSmall
        {
            get { return new Rectangle((int)(m_Position.X - m_WidthSmall / 2), (int)(m_Position.Y - m_Height), m_WidthSmall, m_Height); }
        }

        public Vector2 PositionForCollisionResolutionTest
        {
            // This is the mid-height point used to decide which side of the character an obstacle
            // lies on. With Y=200 and height 40, it is (X, 180).
            get { return new Vector2( m_Position.X, m_Position.Y - m_Height / 2 ); }
        }

        public Vector2 PositionForDrawing
        {
            get { return new Vector2( m_Position.X - m_Width / 2, m_Position.Y - m_Height ); }
        }

        public bool IsStandingOnAnEntity
        {
            get { return m_DynamicObjectIndex != Constants.INVALID_INDEX && m_DynamicObjectState == EDynamicObjectState.ON_TOP; }
        }

        public virtual void DoDeathRectangleReplacement() { }

        /// <summary>
        /// Order matters within a frame. First, stale wall and platform references are dropped.
        /// Next, the platform movement is applied, then the X movement, then gravity. After that,
        /// entity collisions are resolved, and level collisions come last. Several branches return
        /// early, so later steps are skipped on those frames.
        /// </summary>
        public void Update(GameTime game_time, CLevel current_level)
        {
            float elapsed_time = (float)(game_time.ElapsedGameTime.TotalSeconds);
            Vector2 old_position = new Vector2(m_Position.X, m_Position.Y);
			// check if we are still in contact with the wall we are sliding down, or with the dynamic object we where on/in (it could have moved, and we got pushed off it)
			// if we are not then there is no point in hanging on to it for the wall slide reset
			if (m_WallState != EWallState.NONE) 
			{
				// Entity walls are released once the rectangles no longer touch on either axis.
				// Level walls, just below, are released only when the character leaves the wall's
				// vertical span.
				if( m_DynamicWallIndex != Constants.INVALID_INDEX )
				{
					Rectangle large_rectangle = CollisionRectangleLarge;
					Rectangle obj_rectangle = current_level.EntityManager.Entities[ m_DynamicWallIndex ].CollisionRectangle;

					if (large_rectangle.Bottom < obj_rectangle.Top || large_rectangle.Top > obj_rectangle.Bottom ||
						large_rectangle.Right < obj_rectangle.Left || large_rectangle.Left > obj_rectangle.Right)
					{
						m_DynamicWallIndex = Constants.INVALID_INDEX;
						m_WallState = EWallState.NONE;
					}
				}
				
				if(m_WallIndex != Constants.INVALID_INDEX)
				{
					Rectangle large_rectangle = CollisionRectangleLarge;
					Rectangle obj_rectangle = current_level.CollisionLayer.CollisionRectangles[ m_WallIndex ].Rectangle;

					if (large_rectangle.Bottom < obj_rectangle.Top || large_rectangle.Top > obj_rectangle.Bottom)
					{
						m_WallIndex = Constants.INVALID_INDEX;
						m_WallState = EWallState.NONE;
					}
				}
			}

			// if we are on top of a dymanic object (entity) then rather than using velocities to move the player, we will directly set their position
			// in this way, we prevent so much jittering as they move with the platform
			if (m_DynamicObjectIndex != Constants.INVALID_INDEX && m_DynamicObjectState == EDynamicObjectState.ON_TOP)
			{
				// This is the platform's movement since the last frame. It is applied as a direct
				// position change rather than through velocity. Movement toward a wall the
				// character is pressed against is zeroed, and movement away from it releases the
				// wall.
				Vector2 dynamic_movement_vector = current_level.EntityManager.Entities[m_DynamicObjectIndex].Position - m_DynamicObjectPosition;

				switch (m_WallState) 
				{
					case EWallState.ON_WALL_RIGHT:
					case EWallState.ON_DYNAMIC_RIGHT:
						if (dynamic_movement_vector.X < 0) 
						{
							m_WallState = EWallState.NONE;
						}
						else if (dynamic_movement_vector.X > 0)
						{
							dynamic_movement_vector.X = 0;
						}
						break;

					case EWallState.ON_WALL_LEFT:
					case EWallState.ON_DYNAMIC_LEFT:
						if (dynamic_movement_vector.X > 0) 
						{
							m_WallState = EWallState.NONE;
						}
						else if (dynamic_movement_vector.X < 0)
						{
							dynamic_movement_vector.X = 0;
						}
						break;
				}
				m_Position += dynamic_movement_vector;
				m_DynamicObjectPosition = current_level.EntityManager.Entities[ m_DynamicObjectIndex ].Position;
			}

			// apply the new X position using the incoming velocity and check for any collisions
			// there is different logic given if the player is currently hanging off a wall or not
			switch (m_WallState)
			{
				// While pressed against a wall, pushing into it zeroes the X velocity. Pushing
				// away releases the wall and moves the character on the same frame.
				case EWallState.NONE:
					m_Position.X += m_Velocity.X * elapsed_time;
					break;

				case EWallState.ON_WALL_RIGHT:
				case EWallState.ON_DYNAMIC_RIGHT:
					if (m_Velocity.X < 0)
					{
						m_WallState = EWallState.NONE;
						m_Position.X += m_Velocity.X * elapsed_time;
					}
					else if (m_Velocity.X > 0)
					{
						m_Velocity.X = 0;
					}
					break;

				case EWallState.ON_WALL_LEFT:
				case EWallState.ON_DYNAMIC_LEFT:
					if (m_Velocity.X > 0)
					{
						m_WallState = EWallState.NONE;
						m_Position.X += m_Velocity.X * elapsed_time;
					}
					else if (m_Velocity.X < 0)
					{
						m_Velocity.X = 0;
					}
					break;
			}

			// if we are in the air, apply the new Y position using the incoming velocity (gravity)
			if (m_CollisionState == ECharacterCollisionState.ECCS_IN_AIR)
			{
				// Position is integrated before gravity is added, so a jump's first frame uses the
				// unaccelerated launch speed. The acceleration is 900 units per second squared;
				// for example, a frame of 1/60 s adds 15 to Y velocity.
				m_Position.Y += m_Velocity.Y * elapsed_time;
				m_Velocity.Y += Constants.GRAVITY * elapsed_time;
			}

			// if we are on the ground, and not touching a path (ie. we are on a platform)
			switch (m_CollisionState)
			{
                // Grounded characters are still pushed out of moving entities, then checked for
                // leaving the one they ride or overlap.
                case ECharacterCollisionState.ECCS_ON_GROUND:
				{
					// Test Colliding with dynamic Entities
					Vector2 entity_resolution_vector = new Vector2(0, 0);
					if (DoAABBCollisionWithEntitiesAndGetResolutionVector(current_level.EntityManager.Entities, ref entity_resolution_vector))
					{
						m_Position += entity_resolution_vector;
					}

					// test to see if we have been moved off the platform and should continue falling
					// test against all entities now, not just dynamic objects
					if(m_DynamicObjectState == EDynamicObjectState.ON_TOP && m_DynamicObjectIndex != Constants.INVALID_INDEX )
					{
						Rectangle player_small_rectangle = CollisionRectangleSmall;

                        // Only the horizontal extent is checked, using the narrow rectangle. Once
                        // its edges pass the platform's edges, the character starts falling with
                        // zero vertical speed.
                        if (player_small_rectangle.Left > current_level.EntityManager.Entities[m_DynamicObjectIndex].CollisionRectangle.Right || player_small_rectangle.Right < current_level.EntityManager.Entities[m_DynamicObjectIndex].CollisionRectangle.Left)
						{
							m_DynamicObjectIndex = Constants.INVALID_INDEX;
							m_DynamicObjectState = EDynamicObjectState.NONE;
							TakeOff();
						}
					}

					// test to see if we have left the entity, if so then reset the inside flag
					if (m_DynamicObjectState == EDynamicObjectState.INSIDE && m_DynamicObjectIndex != Constants.INVALID_INDEX )
					{
                        Rectangle large_rectangle = CollisionRectangleLarge;

                        if (!current_level.EntityManager.Entities[m_DynamicObjectIndex].CollisionRectangle.Intersects(large_rectangle)) // NOTE: n.b. Im not sure if I should still be using the large rectangle to calculate this
						{
							m_DynamicObjectIndex = Constants.INVALID_INDEX;
							m_DynamicObjectState = EDynamicObjectState.NONE;
						}
					}

					break;
				}

                case ECharacterCollisionState.ECCS_IN_AIR:
				{
					// Test Colliding with dynamic Entities on ground
					if (m_Velocity.Y > 0)
					{
						// use a rectangle resulting from gravity so that if the velocity makes the entity and then resolution vector become both zero then there will
						// be no movement
						Vector2 fake_velocity_resolution_vector = new Vector2(0, 0);
						if (DoAABBCollisionWithEntitiesAndGetResolutionVector(current_level.EntityManager.Entities, ref fake_velocity_resolution_vector))
						{
							m_Position += fake_velocity_resolution_vector;

							if (fake_velocity_resolution_vector.Y < 0)
							{
								Land();
							}
						}
					}
					// Test Colliding with dynamic Entities on head
					else if (m_Velocity.Y < 0)
					{
						Vector2 entity_resolution_vector = new Vector2(0, 0);
						if (DoAABBCollisionWithEntitiesAndGetResolutionVector(current_level.EntityManager.Entities, ref entity_resolution_vector))
						{
							m_Position += entity_resolution_vector;
						}
					}

					break;
				}
			}

			// if we are in the air, first test to see if we can collide with a path (when falling (velocity > 0)
			// so that we can slide along it instead of falling through it
			switch (m_CollisionState)
			{
                case ECharacterCollisionState.ECCS_ON_GROUND:
				{
					// Test Colliding with Level
					Vector2 resolution_vector = new Vector2(0, 0);
					// The general push-out is applied before the path handoff checks so they read
					// the corrected position.
					if (DoAABBCollisionAndGetResolutionVector(current_level.CollisionLayer.CollisionRectangles, ref resolution_vector))
					{
						m_Position += resolution_vector;
					}

					// test to see if we are on a path - save a bool so that after we test for general collisions and test for a case where we want to take off,
					// but havent because we are still on a path then we don't do
					bool is_on_a_path = false;

					if (m_CollisionRectangleIndex != Constants.INVALID_INDEX)
					{
						// test to see if we need to take off the top of a collision rectangle and "move to" a cresting path that we also travel over
						// see if we're standing over the intersect of a path you can jump off and jump to another one you didnt know was there
						int path_index = 0;
						foreach (CPath path in current_level.CollisionLayer.Paths)
						{
							int section = path.GetSectionContainingX(PositionX);
							if (section != Constants.INVALID_INDEX)
							{
								float path_y = path.GetInterpolatedY(section, PositionX);
								float collision_y = current_level.CollisionLayer.CollisionRectangles[m_CollisionRectangleIndex].Top;
								
								// The character moves from a block top onto a path only when the
								// path lies above the block top and by less than 5 units. For
								// example, a block top at 300 and a path at 297 qualifies, while a
								// path at 294 does not.
								if (path_y < collision_y && System.Math.Abs(path_y - collision_y) < Constants.COLLISION_TRANSITION_Y_FUDGE_VALUE)
								{
									// set the players position
									PositionY = path_y;

									// store the path index the player is now on
									m_PathIndex = path_index;

									// turn off the m_CollisionRectangleIndex as now the player is touching a path on top of a collision rectangle
									m_CollisionRectangleIndex = Constants.INVALID_INDEX;

									// set the path test to succeed
									is_on_a_path = true;

									// the first path that qualifies takes over; the block index
									// is gone, so no later path can be tested against it
									break;
								}
							}

							path_index++;
						}

						// Falling off a block edge is checked only when no path took over this
						// frame.
						if (is_on_a_path == false && m_CollisionRectangleIndex != Constants.INVALID_INDEX)
						{
							// see if the player has jumped off the edge of the collision rectangle
							Rectangle player_small_rectangle = CollisionRectangleSmall;
                            if (player_small_rectangle.Left > current_level.CollisionLayer.CollisionRectangles[m_CollisionRectangleIndex].Right || player_small_rectangle.Right < current_level.CollisionLayer.CollisionRectangles[m_CollisionRectangleIndex].Left)
							{
								m_CollisionRectangleIndex = Constants.INVALID_INDEX;
								TakeOff();

								// because we are taking off and we caught a resolution vector when colliding with the collision rectangle we
								// were on, we are no longer on top of a collision rectangle, but we are dipping into a collision rectangle below,
								// so if we don't return we will get a snap to the top of a collision rectangle
								return;
							}
						}
					}
					else if (m_PathIndex != Constants.INVALID_INDEX)
					{
						// If the path no longer covers the character's X, desired_y keeps the
						// current Y and desired_section stays invalid. That value later signals that
						// the character fell off the path's end.
						float desired_y = PositionY;

						Rectangle player_small_rectangle = CollisionRectangleSmall;
						
						int desired_section = current_level.CollisionLayer.Paths[m_PathIndex].GetSectionContainingX(PositionX);
						if (desired_section != Constants.INVALID_INDEX)
						{
							desired_y = current_level.CollisionLayer.Paths[m_PathIndex].GetInterpolatedY(desired_section, PositionX);

                            // This test rectangle uses the wide width, despite its name, and is
                            // placed where the path would put the character. A block hit there
                            // takes over from the path, snapping the character to its top.
                            player_small_rectangle = new Rectangle((int)(PositionX - m_Width / 2), (int)(desired_y - m_Height), m_Width, m_Height);
						}

						// test to see if we have collided with any collision rectangles on the path we are on
						int rectangle_index = 0;
						foreach (CCollisionRectangle collision_rectangle in current_level.CollisionLayer.CollisionRectangles)
						{
							if (player_small_rectangle.Intersects(collision_rectangle.Rectangle))
							{
								PositionY = collision_rectangle.Top;
								m_CollisionRectangleIndex = rectangle_index;
								m_PathIndex = Constants.INVALID_INDEX;
								is_on_a_path = true;
							}
							rectangle_index++;
						}

						if (is_on_a_path == false)
						{
							// see if we are standing over the intersect of a path you can jump off and jump to another one you didnt know was there ( no collision rectangle needed )
							int path_index = 0;
							foreach (CPath path in current_level.CollisionLayer.Paths)
							{
								// The current path is skipped, and the counter must advance on
								// every loop, including the continue branch.
								if (path_index != m_PathIndex)
								{
									bool have_stored_intersection = false;
									Vector2 intersection_position = new Vector2();
									// Path crossings are cached after the first geometric test. A
									// cached "no crossing" skips the path entirely, and a cached
									// crossing within 5 units of X allows a switch.
									if (path.IsThereAStoredIntersection(m_PathIndex, ref have_stored_intersection, ref intersection_position))
									{
										if (have_stored_intersection == false)
										{
											path_index++;
											continue;
										}
										else if (System.Math.Abs(intersection_position.X - PositionX) < Constants.PATH_INTERSECTION_TRANSITION_FUDGE_VALUE)
										{
											// test to see if the target path would put us on, or under the next path, if it would put us on top then change paths
											float new_y = path.GetInterpolatedY(path.GetSectionContainingX(PositionX), PositionX);
											float old_y = current_level.CollisionLayer.Paths[m_PathIndex].GetInterpolatedY(
												current_level.CollisionLayer.Paths[m_PathIndex].GetSectionContainingX(PositionX), PositionX);

											// The switch happens when the other path is at or
											// above the current one (smaller or equal Y), as when
											// the crossing is first found below.
											if (new_y <= old_y)
											{
												PositionY = new_y;
												m_PathIndex = path_index;
												is_on_a_path = true;
											}
										}
									}
									else
									{
										// find which section of the target path we are on now
										// if the intersection touches the edges off the sections ignore it
										int to_path_section = path.GetSectionContainingX(PositionX);
										if (to_path_section != Constants.INVALID_INDEX)
										{
											int from_path_section = current_level.CollisionLayer.Paths[m_PathIndex].GetSectionContainingX(PositionX);

											Vector2 point_a1 = path.GetPositionOfPoint(to_path_section);
											Vector2 point_a2 = path.GetPositionOfPoint(to_path_section + 1);
											Vector2 point_b1 = current_level.CollisionLayer.Paths[m_PathIndex].GetPositionOfPoint(from_path_section);
											Vector2 point_b2 = current_level.CollisionLayer.Paths[m_PathIndex].GetPositionOfPoint(from_path_section + 1);

											// The current segments of both paths are intersected,
											// and the result is stored on both paths in both
											// directions, so the test runs once per pair.
											if (Utils.LineIntersection(ref point_a1, ref point_a2, ref point_b1, ref point_b2, ref intersection_position))
											{
												path.AddIntersection(m_PathIndex, true, ref intersection_position);
												current_level.CollisionLayer.Paths[m_PathIndex].AddIntersection(path_index, true, ref intersection_position);

												if (System.Math.Abs(intersection_position.X - PositionX) < Constants.PATH_INTERSECTION_TRANSITION_FUDGE_VALUE)
												{
													// test to see if the target path would put us on, or under the next path, if it would put us on top then change paths
													// ( sections and positions do not nessesarily line up ) so just do a vertical line from our position and see the difference
													// between the intersection in y's and the two paths to see which one is above
													float new_y = path.GetInterpolatedY(to_path_section, PositionX);
													float old_y = current_level.CollisionLayer.Paths[m_PathIndex].GetInterpolatedY(from_path_section, PositionX);

													if (new_y <= old_y)
													{
														PositionY = new_y;
														m_PathIndex = path_index;
														is_on_a_path = true;
													}
												}
											}
											else
											{
												path.AddIntersection(m_PathIndex, false, ref intersection_position);
												current_level.CollisionLayer.Paths[m_PathIndex].AddIntersection(path_index, false, ref intersection_position);
											}
										}
									}
								}
								path_index++;
							}
						}

						// fix for death condition
						// if we are "taking off" from a path then we don't want to put the character where it was on the path, that could be below a rectangle, we want
						// to just leave them where they are as they haven't collided with any rectangles this frame
						// N.B. a desirable side effect of this fix is that the m_PathIndex is no longer able to just be set to -1 to activate "fall off the path" logic for the character
						// they have to also get knocked off the end if wanted - GOOD
						if (is_on_a_path == false && m_PathIndex != Constants.INVALID_INDEX)
						{
							// if the active path is no longer on the current paths x range, then just take off from death rectangles
							// to solve paths JITTERING (n.b. hence the -1) between two paths of decreasing length when you pass under the end of the path
							if (desired_section == Constants.INVALID_INDEX)
							{
								m_PathIndex = Constants.INVALID_INDEX;
								TakeOff();
								return;
							}
							else
							{
								PositionY = desired_y;
								return;
							}
						}
					}

					break;
				}
                case  ECharacterCollisionState.ECCS_IN_AIR:
				{
					// if we have no x velocity this means we are likely on a path, so test to see if we need to land on one of the new paths
					if (m_Velocity.Y >= 0)
					{
						// if falling actually run over the paths
						int path_index = 0;
						foreach (CPath path in current_level.CollisionLayer.Paths)
						{
							// test to see if we are crossing the path
							int old_section = path.GetSectionContainingX(old_position.X);

							int desired_section = path.GetSectionContainingX(PositionX);

							if (old_section != Constants.INVALID_INDEX && desired_section != Constants.INVALID_INDEX)
							{
								float old_y = path.GetInterpolatedY(old_section, old_position.X);
								float desired_y = path.GetInterpolatedY(desired_section, PositionX);


								// A landing needs the feet to cross the path between frames: at or
								// above it before, and at or below it now. Every crossed path is
								// applied in list order, so the last one crossed wins.
								if (old_position.Y <= old_y && PositionY >= desired_y)
								{
									PositionY = desired_y;

									m_PathIndex = path_index;
									m_CollisionRectangleIndex = Constants.INVALID_INDEX;

									m_Velocity.Y = 0;

									Land();
								}
							}

							path_index++;
						}

						// test for hit on collision rectangles
						Vector2 collision_resolution_vector = new Vector2(0, 0);
						if (DoAABBCollisionAndGetResolutionVector(current_level.CollisionLayer.CollisionRectangles, ref collision_resolution_vector))
						{
							m_Position += collision_resolution_vector;

							if (collision_resolution_vector.Y < 0)
							{
								Land();
							}
						}

						// test for hit on deathrectangles
						if (DoAABBCollisionAndGetResolutionVector(current_level.CollisionLayer.DeathRectangles, ref collision_resolution_vector))
						{
							DoDeathRectangleReplacement();
							return;
						}
					}
					else if (m_Velocity.Y < 0)
					{
						// test for hit on collision rectangles ( if jumping )
						Vector2 collision_resolution_vector = new Vector2(0, 0);
						if (DoAABBCollisionAndGetResolutionVector(current_level.CollisionLayer.CollisionRectangles, ref collision_resolution_vector))
						{
							m_Position += collision_resolution_vector;
						}
					}

					break;
				}
			}
			
        }

        // NOTE: n.b. Coupling time - despite having two overrides, we are going to use the smaller collision rectangle for all collisions
        private bool DoAABBCollisionAndGetResolutionVector(List<CCollisionRectangle> collision_rectangles, ref Vector2 resolution_vector)
        {
            bool collision_detected = false;

            Rectangle player_large_rectangle = CollisionRectangleLarge;
            Rectangle player_small_rectangle = CollisionRectangleSmall;
            Vector2 position_for_collision_test = PositionForCollisionResolutionTest;

            // test each collision rectangle in the layer
            int index = 0;
            foreach (var collision_rectangle in collision_rectangles)
            {
                // we implement a semi sorted check ( given that all the rectangles are sorted left to right, then if the right side of our large rectangle is
                // left of the current collision rectangle we can early out, no more rectangles will be able to test true )
                if (player_large_rectangle.Right < collision_rectangle.Left)
                {
                    break;
                }

                // run an AABB test on them
                if (player_large_rectangle.Intersects(collision_rectangle.Rectangle))
                {
                    // if we got here then a collision has been detected
                    collision_detected = true;

                    // find the resolution vector for each of the left, right, up, down, test to see which one has the smallest depth in the collision
                    // and then apply only that one
                    Rectangle penetration_rectangle = Rectangle.Intersect(player_large_rectangle, collision_rectangle.Rectangle);

                    // first calculate the left right
                    if (collision_rectangle.Center.X < position_for_collision_test.X)             // if the collision rectangle is on my left
                    {
                        resolution_vector.X = penetration_rectangle.Width;
                    }
                    else if (collision_rectangle.Center.X > position_for_collision_test.X)           // if the collison rectangle is on my right
                    {
                        resolution_vector.X = -penetration_rectangle.Width;
                    }

                    // now the top down
                    if (collision_rectangle.Center.Y < position_for_collision_test.Y)             // if the collision rectangle is above me
                    {
                        resolution_vector.Y = penetration_rectangle.Height;
                    }
                    else if (collision_rectangle.Center.Y > position_for_collision_test.Y)           // if the collison rectangle is below me
                    {
                        resolution_vector.Y = -penetration_rectangle.Height;
                    }

                    // A corner hit is resolved along the shallower axis only. A top landing also
                    // needs the character to be falling and the small rectangle to overlap the
                    // block. Otherwise that block reports no hit, though earlier hits still count.
                    if( resolution_vector.X != 0 && resolution_vector.Y != 0 )
                    {
                        if( System.Math.Abs( resolution_vector.X ) > System.Math.Abs( resolution_vector.Y ) )
                        {
                            resolution_vector.X = 0;
							if( m_Velocity.Y > 0 )  // NOTE: n.b. added so we have to be falling for top land so we can't climb on the corner of a collision rectangle
                            {
								// NOTE: n.b. The way this works now, if you are on top of a dynamic object ( platform ) and run into a column then if you then jump you will 
								// land on top of it rather than fall off it, because it tests to see if you collide with its collision rectangle instead
								if (player_small_rectangle.Intersects(collision_rectangle.Rectangle))
								{
									m_CollisionRectangleIndex = index;
									m_Velocity.Y = 0;
								}
								else
								{
									collision_detected = false;
								}
                            }
                            else
                            {
                                m_Velocity.Y = 0;
                            }
                        }
                        else
                        {
                            // check to see if we can hang off the wall
                            if (collision_rectangle.IsWallSlidable)
                            {
                                // Wall sliding starts only when the vertical overlap is over 10
                                // units, so a shallow corner graze does not attach the character
                                // to the wall.
                                if( resolution_vector.Y < Constants.WALL_SLIDE_LEEWAY_UP || resolution_vector.Y > Constants.WALL_SLIDE_LEEWAY_DOWN )
                                {
                                    if (resolution_vector.X < 0)
                                    {
                                        m_WallState = EWallState.ON_WALL_RIGHT;
                                        m_WallIndex = index;
                                    }
                                    else
                                    {
                                        m_WallState = EWallState.ON_WALL_LEFT;
                                        m_WallIndex = index;
                                    }
                                }
                            }

                            m_Velocity.X = 0;
                            resolution_vector.Y = 0;
                        }
                    }
                }

                index++;
            }

            return collision_detected;
        }

        // same as above just with list of rectangles instead of collision rectangles
        private bool DoAABBCollisionAndGetResolutionVector(List<Rectangle> collision_rectangles, ref Vector2 resolution_vector)
        {
            bool collision_detected = false;

            Rectangle player_large_rectangle = CollisionRectangleLarge;
            Rectangle player_small_rectangle = CollisionRectangleSmall;
            Vector2 position_for_collision_test = PositionForCollisionResolutionTest;

            // test each collision rectangle in the layer
            int index = 0;
            foreach (var collision_rectangle in collision_rectangles)
            {
                // we implement a semi sorted check ( given that all the rectangles are sorted left to right, then if the right side of our large rectangle is
                // left of the current collision rectangle we can early out, no more rectangles will be able to test true )
                if (player_large_rectangle.Right < collision_rectangle.Left)
                {
                    break;
                }

                // run an AABB test on them
                if (player_large_rectangle.Intersects(collision_rectangle))
                {
                    // if we got here then a collision has been detected
                    collision_detected = true;

                    // find the resolution vector for each of the left, right, up, down, test to see which one has the smallest depth in the collision
                    // and then apply only that one
                    Rectangle penetration_rectangle = Rectangle.Intersect(player_large_rectangle, collision_rectangle);

                    // first calculate the left right
                    if (collision_rectangle.Center.X < position_for_collision_test.X)             // if the collision rectangle is on my left
                    {
                        resolution_vector.X = penetration_rectangle.Width;
                    }
                    else if (collision_rectangle.Center.X > position_for_collision_test.X)           // if the collison rectangle is on my right
                    {
                        resolution_vector.X = -penetration_rectangle.Width;
                    }

                    // now the top down
                    if (collision_rectangle.Center.Y < position_for_collision_test.Y)             // if the collision rectangle is above me
                    {
                        resolution_vector.Y = penetration_rectangle.Height;
                    }
                    else if (collision_rectangle.Center.Y > position_for_collision_test.Y)           // if the collison rectangle is below me
                    {
                        resolution_vector.Y = -penetration_rectangle.Height;
                    }

                    if (resolution_vector.X != 0 && resolution_vector.Y != 0)
                    {
                        if (System.Math.Abs(resolution_vector.X) > System.Math.Abs(resolution_vector.Y))
                        {
                            resolution_vector.X = 0;
                            if (m_Velocity.Y > 0) // n.b. added so we have to be falling for top land so we can't climb on the corner of a collision rectangle
                            {
                                if (player_small_rectangle.Intersects(collision_rectangle))
                                {
                                    m_CollisionRectangleIndex = index;
                                    m_Velocity.Y = 0;
                                }
                                else
                                {
                                    collision_detected = false;
                                }
                            }
                            else
                            {
                                m_Velocity.Y = 0;
                            }
                        }
                        else
                        {
                            if (resolution_vector.Y < Constants.WALL_SLIDE_LEEWAY_UP || resolution_vector.Y > Constants.WALL_SLIDE_LEEWAY_DOWN)
                            {
                                if( resolution_vector.X < 0 )
                                {
                                    m_WallState = EWallState.ON_WALL_RIGHT;
                                    m_WallIndex = index;
                                }
                                else
                                {
                                    m_WallState = EWallState.ON_WALL_LEFT;
                                    m_WallIndex = index;
                                }
                            }

                            m_Velocity.X = 0;
                            resolution_vector.Y = 0;
                        }
                    }
                }

                index++;
            }

            return collision_detected;
        }

        // updated to allow wall sliding
        private bool DoAABBCollisionWithEntitiesAndGetResolutionVector(List<CBaseEntity> entities, ref Vector2 resolution_vector)
        {
            bool collision_detected = false;

            Rectangle player_large_rectangle = CollisionRectangleLarge;
            Rectangle player_small_rectangle = CollisionRectangleSmall;
            Rectangle entity_rectangle;
            Vector2 position_for_collision_test = PositionForCollisionResolutionTest;

            // test each collision rectangle in the layer
            int index = 0;
            foreach (var entity in entities)
            {
                // if the entity is not a moving object then we don't have to test it
                if (entity.IsMovingSceneryObject())
                {
                    // if we are inside the block right now then skip the collision because we are going to be pushed out by it ( and it would feel odd if we collided badly before then )
                    if (m_DynamicObjectState == EDynamicObjectState.INSIDE && m_DynamicObjectIndex == index)
                    {
                        index++;
                        continue;
                    }

                    entity_rectangle = entity.CollisionRectangle;

                    // run an AABB test on them
                    if (player_large_rectangle.Intersects(entity_rectangle))
                    {
                        // if we got here then a collision has been detected
                        collision_detected = true;

                        // find the resolution vector for each of the left, right, up, down, test to see which one has the smallest depth in the collision
                        // and then apply only that one
                        Rectangle penetration_rectangle = Rectangle.Intersect(player_large_rectangle, entity_rectangle);

                        // first calculate the left right
                        if (entity_rectangle.Center.X < position_for_collision_test.X)             // if the collision rectangle is on my left
                        {
                            resolution_vector.X = penetration_rectangle.Width;
                        }
                        else if (entity_rectangle.Center.X > position_for_collision_test.X)           // if the collison rectangle is on my right
                        {
                            resolution_vector.X = -penetration_rectangle.Width;
                        }

                        // now the top down
                        if (entity_rectangle.Center.Y < position_for_collision_test.Y)             // if the collision rectangle is above me
                        {
                            resolution_vector.Y = penetration_rectangle.Height;
                        }
                        else if (entity_rectangle.Center.Y > position_for_collision_test.Y)           // if the collison rectangle is below me
                        {
                            resolution_vector.Y = -penetration_rectangle.Height;
                        }

                        if (resolution_vector.X != 0 && resolution_vector.Y != 0)
                        {
                            if (System.Math.Abs(resolution_vector.X) > System.Math.Abs(resolution_vector.Y))
                            {
                                resolution_vector.X = 0;

                                // new addition for moving objects
                                if (resolution_vector.Y < 0) // means the entity is below the player
                                {
                                    // if we hit the very top edge then update the entity stuff, else just return and not be on top of the object
                                    if (player_small_rectangle.Intersects(entity_rectangle))
                                    {
                                        m_DynamicObjectIndex = index;
                                        m_DynamicObjectState = EDynamicObjectState.ON_TOP;
                                        m_DynamicObjectPosition = entity.Position;
                                        m_Velocity.Y = 0;
                                    }
                                    else
                                    {
                                        collision_detected = false;
                                    }
                                }
                                else if (m_CollisionState == ECharacterCollisionState.ECCS_IN_AIR)         // If we are falling up into the one we are allready on, update the entity stuff
                                {
                                    // When falling into an entity from below it while airborne,
                                    // the vertical push is dropped if the downward speed is at
                                    // least the push. This avoids killing the velocity and causing
                                    // jitter; otherwise vertical speed is zeroed.
                                    if (m_Velocity.Y > 0 && resolution_vector.Y > 0 && m_Velocity.Y >= resolution_vector.Y)
                                    {
	                                    resolution_vector.Y = 0; // N.B. This line caused a big bug instead of it was jitters, had to do trailsim and test to see was causing it, the other line was
	                                    // in the idea that things would go wrong if you hit your head on a fast moving thing and it stopped the velocity when it shouldn't
	                                    // some care with this line = big wins everywhere!
                                    }
                                    else
                                    {
	                                    m_Velocity.Y = 0;
                                    }
                                }
                                else if( resolution_vector.Y > 0 )   // if we are inside the object, update the entity stuff
                                {
                                    m_DynamicObjectIndex = index;
                                    m_DynamicObjectState = EDynamicObjectState.INSIDE;
                                    resolution_vector.Y = 0;
                                }
                                
                            }
                            else
                            {
                                bool can_slide = resolution_vector.Y < Constants.WALL_SLIDE_LEEWAY_UP || resolution_vector.Y > Constants.WALL_SLIDE_LEEWAY_DOWN;

                                resolution_vector.Y = 0;

                                // new addition for moving objects
                                if (m_Position.X < entity_rectangle.X + entity_rectangle.Width && m_Position.X > entity_rectangle.X )
                                {
                                    m_DynamicObjectIndex = index;
                                    m_DynamicObjectState = EDynamicObjectState.INSIDE;
                                    resolution_vector.X = 0;
                                }
                                else if (entity.DoesObjectPreventWallSliding() == false)
                                {
                                    // check to see if we can hang off the wall
                                    if (can_slide)
                                    {
                                        if (resolution_vector.X < 0)
                                        {
                                            m_DynamicWallIndex = index;
                                            m_WallState = EWallState.ON_DYNAMIC_RIGHT;
                                        }
                                        else
                                        {
                                            m_DynamicWallIndex = index;
                                            m_WallState = EWallState.ON_DYNAMIC_LEFT;
                                        }

                                        // When the character is already moving away at least as
                                        // fast as the push, the push is dropped. Otherwise
                                        // horizontal speed is zeroed.
                                        if (m_Velocity.X < 0 && resolution_vector.X < 0 && m_Velocity.X <= resolution_vector.X )
                                        {
                                            resolution_vector.X = 0;
                                        }
                                        else if (m_Velocity.X > 0 && resolution_vector.X > 0 && m_Velocity.X >= resolution_vector.X )
                                        {
                                            resolution_vector.X = 0;
                                        }
                                        else
                                        {
                                            m_Velocity.X = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                index++;
            }

            return collision_detected;
        }
        
        protected void Land()
        {
            m_CollisionState = ECharacterCollisionState.ECCS_ON_GROUND;

            // don't get stuck to dynamic objects when you land
            m_WallState = EWallState.NONE;
        }

        /// <summary>
        /// Taking off starts the fall from zero vertical speed and drops any platform reference.
        /// Path and block indices are cleared by the callers.
        /// </summary>
        private void TakeOff()
        {
            m_Velocity.Y = 0;
            m_CollisionState = ECharacterCollisionState.ECCS_IN_AIR;
            m_DynamicObjectState = EDynamicObjectState.NONE;
            m_DynamicObjectIndex = Constants.INVALID_INDEX;
        }

        protected void Jump(float jump_speed)
        {
            m_Velocity.Y = jump_speed;
            m_CollisionState = ECharacterCollisionState.ECCS_IN_AIR;
            m_PathIndex = Constants.INVALID_INDEX;
            m_CollisionRectangleIndex = Constants.INVALID_INDEX;
            m_WallState = EWallState.NONE;
            m_DynamicObjectState = EDynamicObjectState.NONE;
            m_DynamicObjectIndex = Constants.INVALID_INDEX;
        }

        /// <summary>
        /// A jump toward the wall the character is on loses its horizontal speed. The wall state is
        /// then cleared unconditionally, along with all surface references.
        /// </summary>
        protected void Jump(float x_velocity, float y_velocity)
        {
            if (x_velocity > 0)
            {
                if (m_WallState == EWallState.ON_DYNAMIC_RIGHT || m_WallState == EWallState.ON_WALL_RIGHT)
                {
                    x_velocity = 0;
                    m_WallState = EWallState.NONE;
                }
            }
            else if (x_velocity < 0)
            {
                if (m_WallState == EWallState.ON_DYNAMIC_LEFT || m_WallState == EWallState.ON_WALL_LEFT)
                {
                    x_velocity = 0;
                    m_WallState = EWallState.NONE;
                }
            }

            m_Velocity.X = x_velocity;
            m_Velocity.Y = y_velocity;
            m_CollisionState = ECharacterCollisionState.ECCS_IN_AIR;
            m_PathIndex = Constants.INVALID_INDEX;
            m_CollisionRectangleIndex = Constants.INVALID_INDEX;
            m_WallState = EWallState.NONE;
            m_DynamicObjectState = EDynamicObjectState.NONE;
            m_DynamicObjectIndex = Constants.INVALID_INDEX;
        }
        

        public void DebugDraw( SpriteBatch sprite_batch )
        {
            Utils.DrawBox(sprite_batch, CollisionRectangleLarge, Color.Yellow, 2, 0);
            Utils.DrawBox(sprite_batch, CollisionRectangleSmall, Color.Green, 2, 0);
        }

        public float PositionX
        {
            get { return m_Position.X; }
            set { m_Position.X = value; }
        }

        public float PositionY
        {
            get { return m_Position.Y; }
            set { m_Position.Y = value; }
        }
    }
}
