/*
 * Holds a 2D camera position, rotation and clamped zoom and turns them into a view matrix for
 * sprite batches. Once a tracking target is set, each Update call snaps the position to that
 * character.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SOLVEBEX
{
    class CGameCamera
    {
        const float MAX_ZOOM = 15.0f;
        const float MIN_ZOOM = 0.1f;
        const float Y_TRACKING_CAMERA_OFFSET = 150.0f;

        private float m_Zoom;
        private float m_Rotation;
        private Vector2 m_Position;

        private bool m_Tracking;
        private CGameCharacter m_Target;

        public CGameCamera()
        {
            m_Zoom = 1.0f;
            m_Rotation = 0.0f;
            m_Position = new Vector2(-500, -200);

            m_Tracking = false;
            m_Target = null;
        }

        public string GetDebugString()
        {
            return "Camera Pos: " + m_Position.ToString() + " Zoom: " + m_Zoom.ToString();
        }
        public void SetTrackingTarget(ref CGameCharacter target)
        {
            m_Target = target;
            m_Tracking = true;
        }

        public Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public void Move(Vector2 delta)
        {
            m_Position += delta;
        }

        /// <summary>
        /// The matrix translates by minus the position, rotates, scales, then shifts to the
        /// viewport centre, so the camera position lands mid-screen. For an 800x600 viewport,
        /// position (100,50), zoom 2 and no rotation, world point (110,50) becomes (10,0), then
        /// (20,0), then (420,300).
        /// </summary>
        public Matrix GetCameraTransform(GraphicsDevice graphicsDevice)
        {
            Matrix transform = Matrix.CreateTranslation(
                                             new Vector3(-m_Position.X, -m_Position.Y, 0)) *
                                        Matrix.CreateRotationZ(m_Rotation) *
                                        Matrix.CreateScale(new Vector3(m_Zoom, m_Zoom, 1)) *
                                        Matrix.CreateTranslation(new Vector3(graphicsDevice.Viewport.Width * 0.5f, graphicsDevice.Viewport.Height * 0.5f, 0));
            return transform;
        }

        public float Zoom
        {
            get { return m_Zoom; }
            // Out-of-range values are clamped rather than rejected: 20 becomes 15 and 0 becomes
            // 0.1.
            set
            {
                m_Zoom = value;
                if (m_Zoom < MIN_ZOOM)
                {
                    m_Zoom = MIN_ZOOM;
                }
                if (m_Zoom > MAX_ZOOM)
                {
                    m_Zoom = MAX_ZOOM;
                }
            }
        }

        public float Rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }

        public void Update()
        {
            // Subtracting the offset lifts the camera 150 world units above the target. With no
            // rotation, the target therefore appears 150 × zoom pixels below the screen centre.
            if (m_Tracking && m_Target != null)
            {
                m_Position.X = m_Target.PositionX;
                m_Position.Y = m_Target.PositionY - Y_TRACKING_CAMERA_OFFSET;
            }
        }

        public void UpdateUsingDebugControls(ref Input.CInputState input_state)
        {
        }

    }
}
