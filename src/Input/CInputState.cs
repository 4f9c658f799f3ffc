/*
 * Tracks keyboard and gamepad input for two player slots and answers per-frame questions about it.
 * Update must run once per frame before any query: it moves the current states into the last-state
 * arrays and reads fresh ones, and the edge checks compare the two. A null PlayerIndex means
 * either slot for key and button checks, done by recursing into PlayerIndex.One and Two, but only
 * slot One for thumbstick checks. Higher-level actions such as scrolling, moving, jumping and
 * selecting combine keys, D-pad buttons and sticks through these lower checks.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SOLVEBEX.Input
{
    // updated and employed some
    // suggestions listed in here
    // http://forums.create.msdn.com/forums/p/25277/145451.aspx
    public class CInputState
    {
        /// <summary>
        /// Number of player slots held; the edge checks return false for PlayerIndex.Three and Four
        /// because their index is not below this.
        /// </summary>
        public const int MAX_INPUTS = 2;
        private KeyboardState[] m_CurrentKeyboardStates;
        private KeyboardState[] m_LastKeyboardStates;

        private GamePadState[] m_CurrentGamePadStates;
        private GamePadState[] m_LastGamePadStates;

        /// <summary>
        /// Latches true for a slot once its gamepad has been seen connected; Update never sets it
        /// back to false.
        /// </summary>
        private bool[] m_GamePadWasConnected;

        // The method employed to account for multiple players
        // is use a PlayerIndex value to determine which
        // player to check, or Null for all players
        public KeyboardState[] CurrentKeyboardStates
        {
            get { return m_CurrentKeyboardStates; }
        }
        public KeyboardState[] LastKeyboardStates
        {
            get { return m_LastKeyboardStates; }
        }
        public GamePadState[] CurrentGamePadStates
        {
            get { return m_CurrentGamePadStates; }
        }
        public GamePadState[] LastGamePadStates
        {
            get { return m_LastGamePadStates; }
        }
        public bool[] GamePadWasConnected
        {
            get { return m_GamePadWasConnected; }
        }

        /// <summary>
        /// All states start as default structs, so after the first Update the last states are those
        /// defaults.
        /// </summary>
        public CInputState()
        {
            m_CurrentGamePadStates = new GamePadState[MAX_INPUTS];
            m_LastGamePadStates = new GamePadState[MAX_INPUTS];
            m_CurrentKeyboardStates = new KeyboardState[MAX_INPUTS];
            m_LastKeyboardStates = new KeyboardState[MAX_INPUTS];
            m_GamePadWasConnected = new bool[MAX_INPUTS];
        }


        public void Update()
        {
            for (int i = 0; i < MAX_INPUTS; i++)
            {
                // Copying current into last before reading fresh states is what lets the edge
                // checks compare two consecutive frames. KeyboardState and GamePadState are
                // structs, so these assignments copy the values.
                m_LastGamePadStates[i] = m_CurrentGamePadStates[i];
                m_LastKeyboardStates[i] = m_CurrentKeyboardStates[i];

                m_CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
                m_CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);

                // A disconnected pad in a later frame leaves the flag set.
                if (m_CurrentGamePadStates[i].IsConnected)
                {
                    m_GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// Rising edge: true only on the frame the key goes from up to down, for example last frame
        /// up and this frame down. With null, a fresh press in either slot counts.
        /// </summary>
        public bool IsNewKeyBeingPressed(Keys key, PlayerIndex? player_index)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);

                if (index < MAX_INPUTS)
                {
                    return (CurrentKeyboardStates[index].IsKeyDown(key) &&
                        LastKeyboardStates[index].IsKeyUp(key));
                }
                else
                {
                    return false; // player index not supported.
                }
            }
            else
            {
                return (
                    IsNewKeyBeingPressed(key, PlayerIndex.One) ||
                    IsNewKeyBeingPressed(key, PlayerIndex.Two)
                    );
            }
        }

        /// <summary>
        /// Falling edge: true only on the frame the key goes from down to up, so a held key reports
        /// nothing until it is let go.
        /// </summary>
        public bool HasKeyBeenPressedAndReleased(Keys key, PlayerIndex? player_index = null)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);

                if (index < MAX_INPUTS)
                {
                        return (CurrentKeyboardStates[index].IsKeyUp(key) &&
                            LastKeyboardStates[index].IsKeyDown(key));
                }
                else
                {
                    return false; // player index not supported.
                }
            }
            else
            {
                return (
                    HasKeyBeenPressedAndReleased(key, PlayerIndex.One) ||
                    HasKeyBeenPressedAndReleased(key, PlayerIndex.Two)
                );
            }
        }

        /// <summary>
        /// Gamepad counterpart of IsNewKeyBeingPressed, with the same rising-edge rule and the same
        /// slot bound.
        /// </summary>
        public bool IsNewButtonBeingPressed(Buttons button, PlayerIndex? player_index)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);

                if (index < MAX_INPUTS)
                {
                        return (CurrentGamePadStates[index].IsButtonDown(button) &&
                            LastGamePadStates[index].IsButtonUp(button));
                }
                else
                {
                    return false; // player index not supported.
                }
            }
            else
            {
                return (
                    IsNewButtonBeingPressed(button, PlayerIndex.One) ||
                    IsNewButtonBeingPressed(button, PlayerIndex.Two)
                    );
            }
        }

        /// <summary>
        /// Fires on the frame a button is released; with null, a release in either slot counts.
        /// </summary>
        public bool HasButtonBeenPressedAndReleased(Buttons button, PlayerIndex? player_index = null)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);

                if (index < MAX_INPUTS)
                {
                        return (CurrentGamePadStates[index].IsButtonUp(button) &&
                            LastGamePadStates[index].IsButtonDown(button));
                }
                else
                {
                    return false; // player index not supported.
                }
            }
            else
            {
                return (
                    HasButtonBeenPressedAndReleased(button, PlayerIndex.One) ||
                    HasButtonBeenPressedAndReleased(button, PlayerIndex.Two)
                    );

            }
        }

        /// <summary>
        /// A release of Escape, P, Pause, Start or Back counts; with null, both slots are checked
        /// one after the other.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? player_index = null)
        {
            if (player_index.HasValue)
            {
                return (
                    HasKeyBeenPressedAndReleased(Keys.Escape, player_index) ||
                    HasKeyBeenPressedAndReleased(Keys.P, player_index) ||
                    HasKeyBeenPressedAndReleased(Keys.Pause, player_index) ||
                    HasButtonBeenPressedAndReleased(Buttons.Start, player_index) ||
                    HasButtonBeenPressedAndReleased(Buttons.Back, player_index)
                    );
            }
            else
            {
                return (IsPauseGame(PlayerIndex.One) || IsPauseGame(PlayerIndex.Two));
            }
        }

        /// <summary>
        /// Reads held state rather than edges, and only slot 0, so it is true on every frame that
        /// left Shift and Escape are both down.
        /// </summary>
        public bool IsExitGameBeingHeld()
        {
            int player_index = 0;
            return
            (
                CurrentKeyboardStates[player_index].IsKeyDown(Keys.Escape) &&
                CurrentKeyboardStates[player_index].IsKeyDown(Keys.LeftShift)
            );
        }

        /// <summary>
        /// Held-state check of the current frame only; with null, true if either slot has the key
        /// down.
        /// </summary>
        public bool IsKeyDown(Keys key, PlayerIndex? player_index)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);
                return (CurrentKeyboardStates[index].IsKeyDown(key));
            }
            else
            {
                return (IsKeyDown(key, PlayerIndex.One) || IsKeyDown(key, PlayerIndex.Two));
            }
        }

        /// <summary>
        /// With null this is true if the key is up in either slot, not in both, so it is not the
        /// inverse of IsKeyDown with null.
        /// </summary>
        public bool IsKeyUp(Keys key, PlayerIndex? player_index)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);
                return (CurrentKeyboardStates[index].IsKeyUp(key));
            }
            else
            {
                return (IsKeyUp(key, PlayerIndex.One) || IsKeyUp(key, PlayerIndex.Two));
            }
        }

        /// <summary>
        /// Held-state check of the current gamepad frame; with null, true if either slot's pad has
        /// the button down.
        /// </summary>
        public bool IsButtonDown(Buttons button, PlayerIndex? player_index)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);
                return (CurrentGamePadStates[index].IsButtonDown(button));
            }
            else
            {
                return (IsButtonDown(button, PlayerIndex.One) || IsButtonDown(button, PlayerIndex.Two));
            }
        }

        public bool IsButtonUp(Buttons button, PlayerIndex? player_index)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);
                return (CurrentGamePadStates[index].IsButtonUp(button));
            }
            else
            {
                return (IsButtonUp(button, PlayerIndex.One) || IsButtonUp(button, PlayerIndex.Two));
            }

        }

        /// <summary>
        /// Held state: true on every frame the input is down, so a caller that wants one step per
        /// push has to throttle it, as the graphics options screen does with its input delay. Up
        /// arrow, W, D-pad up and either stick count.
        /// </summary>
        public bool IsScrollUpActionSelected(PlayerIndex? player_index)
        {
            return (
                IsKeyDown(Keys.Up, player_index) || IsKeyDown(Keys.W, player_index) ||
                IsButtonDown(Buttons.DPadUp, player_index) ||
                IsThumbStickPushingUp(ThumbStickType.LEFT_STICK, player_index) ||
                IsThumbStickPushingUp(ThumbStickType.RIGHT_STICK, player_index)
            );
        }

        /// <summary>
        /// Mirror of IsScrollUpActionSelected, using Down, S, D-pad down and either stick pushed
        /// down.
        /// </summary>
        public bool IsScrollDownActionSelected(PlayerIndex? player_index)
        {
            return (
                IsKeyDown(Keys.Down, player_index) || IsKeyDown(Keys.S, player_index) ||
                IsButtonDown(Buttons.DPadDown, player_index) ||
                IsThumbStickPushingDown(ThumbStickType.LEFT_STICK, player_index) ||
                IsThumbStickPushingDown(ThumbStickType.RIGHT_STICK, player_index)
            );
        }

        /// <summary>
        /// Unlike scrolling, moving reads only the left stick and has no letter key, so D does not
        /// move right.
        /// </summary>
        public bool IsPlayerMoveRightActionSelected(PlayerIndex? player_index)
        {
            return (
                IsKeyDown(Keys.Right, player_index) ||
                IsButtonDown(Buttons.DPadRight, player_index) ||
                IsThumbStickPushingRight(ThumbStickType.LEFT_STICK, player_index)
            );
        }

        public bool IsPlayerMoveLeftActionSelected(PlayerIndex? player_index)
        {
            return (
                IsKeyDown(Keys.Left, player_index) ||
                IsButtonDown(Buttons.DPadLeft, player_index) ||
                IsThumbStickPushingLeft(ThumbStickType.LEFT_STICK, player_index)
            );
        }

        /// <summary>
        /// Held state, true for as long as A or Space is down; HasPlayerReleasedJump below fires
        /// once, on release.
        /// </summary>
        public bool IsPlayerHoldingJump(PlayerIndex? player_index)
        {
            return (
                IsButtonDown(Buttons.A, player_index) ||
                IsKeyDown(Keys.Space, player_index)
            );
        }

        public bool HasPlayerReleasedJump(PlayerIndex? player_index)
        {
            return (
                HasButtonBeenPressedAndReleased(Buttons.A, player_index) ||
                HasKeyBeenPressedAndReleased(Keys.Space, player_index)
            );
        }

        /// <summary>
        /// Every input here fires on release. Space and A are also the jump inputs, so one release
        /// can count as both a jump release and a selection.
        /// </summary>
        public bool IsSelectionBeingMade(PlayerIndex? player_index)
        {
            return (
                HasKeyBeenPressedAndReleased(Keys.Space, player_index) ||
                HasKeyBeenPressedAndReleased(Keys.Enter, player_index) ||
                HasKeyBeenPressedAndReleased(Keys.Select, player_index) ||
                // XBox 360 'Start' Button is recomended for game options. 
                HasButtonBeenPressedAndReleased(Buttons.Start, player_index) ||
                HasButtonBeenPressedAndReleased(Buttons.A, player_index)
            );
        }

        /// <summary>
        /// Uses the press edge of Enter, while IsSelectionBeingMade uses its release, so a single
        /// Enter press toggles on the frame it goes down and can count as a selection on the frame
        /// it comes up.
        /// </summary>
        public bool IsEditorToggle(PlayerIndex? player_index)
        {
            if (player_index != null) 
            {
                return
                (
                    IsNewKeyBeingPressed(Keys.Enter, player_index)
                );
            }
            else
            {
                return 
                (
                    IsEditorToggle(PlayerIndex.One) ||
                    IsEditorToggle(PlayerIndex.Two)
                );
            }
        }

        //
        // THUMB STICKS
        //

        public enum ThumbStickType
        {
            /// <summary>
            /// The stick checks test only for RIGHT_STICK and treat any other value as the left
            /// stick.
            /// </summary>
            LEFT_STICK = 0,
            RIGHT_STICK = 1,
        }

        /// <summary>
        /// Returns the raw stick vector, each axis in the range -1 to 1 as XNA reports it; null
        /// reads slot One only, not both slots.
        /// </summary>
        public Vector2 GetThumbStickDirectionVector(ThumbStickType stick, PlayerIndex? player_index)
        {
            if (player_index.HasValue)
            {
                int index = (int)(player_index.Value);

                if (stick == ThumbStickType.RIGHT_STICK)
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Right);
                }
                else
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Left);
                }
            }
            else
            {
                return (GetThumbStickDirectionVector(stick, PlayerIndex.One));
            }
        }

        /// <summary>
        /// Any positive X counts; the only filtering of small pushes is the dead zone
        /// GamePad.GetState applies, as no threshold is used here.
        /// </summary>
        public bool IsThumbStickPushingRight(ThumbStickType stick, PlayerIndex? player_index)
        {
            if (player_index != null)
            {
                int index = (int)(player_index.Value);

                if (stick == ThumbStickType.RIGHT_STICK)
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Right.X > 0);
                }
                else
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Left.X > 0);
                }
            }
            else
            {
                return (IsThumbStickPushingRight(stick, PlayerIndex.One));
            }

        }

        /// <summary>
        /// Any negative X counts; with null only slot One's pad is read.
        /// </summary>
        public bool IsThumbStickPushingLeft(ThumbStickType stick, PlayerIndex? player_index)
        {
            if (player_index != null)
            {
                int index = (int)(player_index.Value);

                if (stick == ThumbStickType.RIGHT_STICK)
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Right.X < 0);
                }
                else
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Left.X < 0);
                }
            }
            else
            {
                return (IsThumbStickPushingLeft(stick, PlayerIndex.One));
            }
        }

        /// <summary>
        /// XNA reports stick Y as positive when pushed up, so up uses Y &gt; 0 and down uses Y &lt;
        /// 0, the reverse of screen coordinates.
        /// </summary>
        public bool IsThumbStickPushingUp(ThumbStickType stick, PlayerIndex? player_index)
        {
            if (player_index != null)
            {
                int index = (int)(player_index.Value);

                if (stick == ThumbStickType.RIGHT_STICK)
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Right.Y > 0);
                }
                else
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Left.Y > 0);
                }
            }
            else
            {
                return (IsThumbStickPushingUp(stick, PlayerIndex.One));
            }

        }

        /// <summary>
        /// Any negative Y, a push toward the player, counts; with null only slot One is read.
        /// </summary>
        public bool IsThumbStickPushingDown(ThumbStickType stick, PlayerIndex? player_index)
        {
            if (player_index != null)
            {
                int index = (int)(player_index.Value);

                if (stick == ThumbStickType.RIGHT_STICK)
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Right.Y < 0);
                }
                else
                {
                    return (CurrentGamePadStates[index].ThumbSticks.Left.Y < 0);
                }
            }
            else
            {
                return (IsThumbStickPushingDown(stick, PlayerIndex.One));
            }
        }

    }
}
