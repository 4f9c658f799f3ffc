/*
 * Extends the basic sprite with a frame animation controller. Each Update first moves the sprite,
 * then advances the animation. Drawing takes its source frame from the controller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.ComponentClasses;

namespace SOLVEBEX
{
    public class CSpriteAnimated : CSprite
    {
        private CSpriteFrameAnimationController m_FrameAnimController = new CSpriteFrameAnimationController();
        public CSpriteFrameAnimationController AnimController
        {
            get { return m_FrameAnimController; }
        }

        /// <summary>
        /// Only the getter is replaced, so assigning Source still stores into the base frame field,
        /// which this getter does not read.
        /// </summary>
        public override Microsoft.Xna.Framework.Rectangle Source
        {
            get
            {
                return m_FrameAnimController.Source;
            }
        }

        public float FrameTime
        {
            get { return m_FrameAnimController.FrameTime; }
            set { m_FrameAnimController.FrameTime = value; }
        }

        public CSpriteAnimated(Vector2 location, Texture2D texture, Rectangle initial_frame, Vector2 velocity)
            : base(location, texture, initial_frame, velocity)
        {
        }

        public override void Update(GameTime game_time)
        {
            base.Update(game_time);

            m_FrameAnimController.Update(game_time);
        }
    }
}
