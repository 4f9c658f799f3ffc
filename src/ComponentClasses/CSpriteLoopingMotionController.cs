/*
 * Moves a point back and forth between a start and a target position on a repeating four-state
 * cycle: move to target, pause, move back to start, pause. Update adds the frame's elapsed seconds
 * to one shared timer, and whichever state is active reads that timer and resets it to zero when
 * it hands over to the next state. The moving states advance by adding one to the enum value, so
 * they depend on the declared order, and the start pause wraps back to the first state. Each leg's
 * duration scales with the start-to-target distance, and every setter that changes an endpoint or
 * the base time recomputes it. Callers read the result through GetCurrentPosition after each
 * Update.
 */
using Microsoft.Xna.Framework;

namespace SOLVEBEX.ComponentClasses
{
    public class CSpriteLoopingMotionController
    {

        /// <summary>
        /// The values must stay in cycle order with consecutive numbers, because state changes add
        /// one to the integer value; reordering them would break the loop.
        /// </summary>
        public enum EMotionState
        {
            MOVING_TO_TARGET = 0,
            PAUSE_AT_TARGET,
            MOVING_TO_START,
            PAUSE_AT_START,
        };

        public Vector2 StartPosition
        {
            get { return m_StartPosition; }
            // Setting the start restarts the whole cycle: the point snaps to the new start, motion
            // resumes toward the target, and the shared timer is cleared.
            set 
            { 
                m_StartPosition = value;
                m_CurrentPosition = value;
                m_MotionState = EMotionState.MOVING_TO_TARGET;
                m_TimeSpentInCurrentTargetState = 0.0;
                AdjustTransitionTimeSoConsistentSpeed();
            }
        }

        public Vector2 TargetPosition
        {
            get { return m_TargetPosition; }
            set 
            { 
                m_TargetPosition = value;
                AdjustTransitionTimeSoConsistentSpeed();
            }
        }

        private double TimeSpentInCurrentTargetState
        {
            get { return m_TimeSpentInCurrentTargetState; }
            set { m_TimeSpentInCurrentTargetState = value; }
        }

        /// <summary>
        /// Acts as seconds per 100 pixels of travel rather than a fixed duration, because the
        /// adjusted time multiplies it by distance * 0.01.
        /// </summary>
        public double TransitionTime
        {
            get { return m_TransitionTime; }
            set 
            { 
                m_TransitionTime = value;
                AdjustTransitionTimeSoConsistentSpeed();
            }
        }

        public double PauseTime
        {
            get { return m_PauseTime; }
            set { m_PauseTime = value; }
        }

        public EMotionState MotionState
        {
            get { return m_MotionState; }
            set { m_MotionState = value; }
        }

        /// <summary>
        /// Divides the adjusted time for that leg only; for example, 2.0 makes the outward leg take
        /// half as long, and values below 1 slow it down.
        /// </summary>
        public double SpeedAdjustMultiplierToTarget
        {
            get { return m_SpeedAdjustMultiplierToTarget; }
            set { m_SpeedAdjustMultiplierToTarget = value; }
        }

        public double SpeedAdjustMultiplierToStart
        {
            get { return m_SpeedAdjustMultiplierToStart; }
            set { m_SpeedAdjustMultiplierToStart = value; }
        }

        double m_TimeSpentInCurrentTargetState = 0.0;
        EMotionState m_MotionState = EMotionState.MOVING_TO_TARGET;

        Vector2 m_StartPosition = Vector2.Zero;
        Vector2 m_CurrentPosition = Vector2.Zero;
        Vector2 m_TargetPosition = Vector2.Zero;

        double m_TransitionTime = 2.0;
        /// <summary>
        /// Used until the first setter recomputes it, so a controller whose endpoints are never set
        /// still runs with this duration.
        /// </summary>
        double m_AdjustedTransitionTime = 0.5;
        /// <summary>
        /// Seconds spent at each end, compared directly against the shared timer.
        /// </summary>
        double m_PauseTime = 0.2f;

        double m_SpeedAdjustMultiplierToTarget = 1.0;
        double m_SpeedAdjustMultiplierToStart = 1.0;
 
        public CSpriteLoopingMotionController()
        {
            
        }

        public Vector2 GetCurrentPosition()
        {
            return m_CurrentPosition;
        }

        /// <summary>
        /// Example: start (0,0), target (300,400) gives a distance of 500, a multiplier of 5, and
        /// with TransitionTime 2.0 an adjusted time of 10 seconds. Equal endpoints give zero.
        /// </summary>
        private void AdjustTransitionTimeSoConsistentSpeed()
        {
            Vector2 distance = m_TargetPosition - m_StartPosition;
            float multiplier = distance.Length() * 0.01f;
            m_AdjustedTransitionTime = m_TransitionTime * multiplier;
        }

        /// <summary>
        /// The fraction of the leg completed is the elapsed time over the leg's duration (adjusted
        /// time / speed_mult). With adjusted time 4 and multiplier 2, the leg lasts 2 s, so after 1
        /// s the point sits halfway. The endpoints are passed by ref but only read.
        /// </summary>
        private void ProcessMovingTo(ref Vector2 moving_from, ref Vector2 moving_to, double speed_mult)
        {
            Vector2 distance = moving_to - moving_from;
            
            float scale_factor = (float)(m_TimeSpentInCurrentTargetState / (m_AdjustedTransitionTime / speed_mult));
            bool move_to_next_state = false;

            // Clamps the final frame so the point lands exactly on the endpoint instead of
            // overshooting. Time beyond the end is discarded when the timer resets. A zero-length
            // leg passes this test at once, so the point jumps and the state advances in that same
            // frame.
            if (m_TimeSpentInCurrentTargetState >= (m_AdjustedTransitionTime / speed_mult))
            {
                scale_factor = 1.0f;
                move_to_next_state = true;
            }

            m_CurrentPosition = moving_from + (distance * scale_factor);

            if (move_to_next_state)
            {
                // Only reached from a moving state, so adding one always lands on the matching
                // pause state.
                m_MotionState = (EMotionState) (((int) m_MotionState) + 1);
                m_TimeSpentInCurrentTargetState = 0.0;
            }
        }

        private void ProcessPause()
        {
            if (m_TimeSpentInCurrentTargetState >= m_PauseTime)
            {
                // The last state has no successor, so it wraps explicitly to restart the loop.
                if (m_MotionState == EMotionState.PAUSE_AT_START)
                {
                    m_MotionState = EMotionState.MOVING_TO_TARGET;
                }
                else
                {
                    // Only PAUSE_AT_TARGET reaches this branch; adding one moves it to
                    // MOVING_TO_START.
                    m_MotionState = (EMotionState)(((int)m_MotionState) + 1);
                }
                m_TimeSpentInCurrentTargetState = 0.0;
            }
        }

        public void Update(GameTime game_time)
        {
            // The timer grows before the dispatch, so the current frame's time counts toward the
            // active state. A state change resets it, which means the new state begins counting on
            // the next frame.
            m_TimeSpentInCurrentTargetState += game_time.ElapsedGameTime.TotalSeconds;

            switch (m_MotionState)
            {
                case EMotionState.MOVING_TO_TARGET:
                {
                    ProcessMovingTo(ref m_StartPosition, ref m_TargetPosition, m_SpeedAdjustMultiplierToTarget);
                    break;
                }
                case EMotionState.PAUSE_AT_TARGET:
                {
                    ProcessPause();
                    break;
                }
                case EMotionState.MOVING_TO_START:
                {
                    // The return leg swaps the endpoints, so the same interpolation runs from the
                    // target back to the start.
                    ProcessMovingTo(ref m_TargetPosition, ref m_StartPosition, m_SpeedAdjustMultiplierToStart);
                    break;
                }
                case EMotionState.PAUSE_AT_START:
                {
                    ProcessPause();
                    break;
                }
            }
        }
    }
}
