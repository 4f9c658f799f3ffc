/*
 * A map texture whose source rectangle comes from a frame animation controller rather than from a
 * fixed rectangle. The full constructor builds a looping "Default" animation from numbered frames
 * in an already loaded sprite sheet. Update must be called each frame for the frames to advance.
 */
using System.Linq;

using SOLVEBEX.ComponentClasses;
using SpriteSheetRuntime;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SOLVEBEX
{
    public class CMapTextureAnimated : CMapTexture
    {
        // Properties
        public CSpriteFrameAnimationController AnimController
        {
            get { return m_FrameAnimController; }
            set { m_FrameAnimController = value; }
        }

        public string BaseTextureName { get { return m_BaseTextureName; } set { m_BaseTextureName = value; } }

        private CSpriteFrameAnimationController m_FrameAnimController = new CSpriteFrameAnimationController();
        private string m_BaseTextureName = "";

        /// <summary>
        /// Any read of SourceRectangle gets the controller's current frame instead of the rectangle
        /// passed to the base.
        /// </summary>
        protected override Rectangle SourceRectangle
        {
            get
            {
                return m_FrameAnimController.Source;
            }
        }
        
        // Functions
        public CMapTextureAnimated()
        {
            BaseTextureName = "";
        }

        public CMapTextureAnimated(string sprite_sheet_path, string base_texture_name, Rectangle source_rect, Rectangle dead_source_rect,
            ref Vector2 position, int num_frames, int depth, float seconds_per_frame) :
            base(sprite_sheet_path, source_rect, dead_source_rect, ref position, depth)
        {
            BaseTextureName = base_texture_name;
            AnimController.DefaultFrame = source_rect;
            AnimController.FrameTime = seconds_per_frame;

            // If the sheet is not loaded yet, or comes back null, no frames are added and no
            // animation is started.
            if(Game1.HasSpriteSheetBeenLoaded(sprite_sheet_path))
            {
                SpriteSheet sprite_sheet = Game1.GetSpriteSheetReference(sprite_sheet_path);

                if (sprite_sheet != null)
                {
                    // Note: Frame names run from "AnimationTextureName1" to "AnimationTextureNameX" 
                    //       where X is the number of frames
                    for (int i = 1; i <= num_frames; ++i)
                    {
                        // With base name "Torch" and num_frames 3 this adds Torch1, Torch2 and
                        // Torch3. A num_frames of 0 or less adds none, but the animation is still
                        // started.
                        string next_frame_name = BaseTextureName + i.ToString();

                        AnimController.AddFrame("Default", sprite_sheet.SourceRectangle(next_frame_name));                        
                    }

                    AnimController.PlayAnim("Default", true, true);
                }
            }
        }

        /// <summary>
        /// Not an override; whatever owns this texture has to call it.
        /// </summary>
        public void Update(GameTime game_time)
        {
            AnimController.Update(game_time);
        }

    }
}
