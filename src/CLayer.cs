/*
 * Holds a map layer's static and animated textures and passes drawing, updating and spritesheet
 * collection on to each item. Draw and DrawDead forward the matching call to every item, static
 * items first and animated ones after. AddNeededSpritesheetsToList merges this layer's sheet paths
 * into a caller's list, which collects the distinct paths across layers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.ComponentClasses;

namespace SOLVEBEX
{
    public class CLayer
    {
        // the level data
        private List<CMapTexture> m_TextureItems;
        public List<CMapTexture> TextureItems
        {
            get { return m_TextureItems; }
            set { m_TextureItems = value; }
        }

        /// <summary>
        /// This list is created at the field and the static list in the constructor, so a new layer
        /// never holds a null list.
        /// </summary>
        private List<CMapTextureAnimated> m_AnimatedTextureItems = new List<CMapTextureAnimated>();
        public List<CMapTextureAnimated> AnimatedTextureItems
        {
            get { return m_AnimatedTextureItems; }
            set { m_AnimatedTextureItems = value; }
        }

        public CLayer()
        {
            m_TextureItems = new List<CMapTexture>();
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            // draw each item
            foreach (CMapTexture item in m_TextureItems)
            {
                item.Draw(sprite_batch);
            }

            // draw each animated item
            foreach (CMapTextureAnimated item in m_AnimatedTextureItems)
            {
                item.Draw(sprite_batch);
            }
        }

        public void DrawDead(SpriteBatch sprite_batch)
        {
            // draw each item
            foreach (CMapTexture item in m_TextureItems)
            {
                item.DrawDead(sprite_batch);
            }

            // draw each animated item
            foreach (CMapTextureAnimated item in m_AnimatedTextureItems)
            {
                item.DrawDead(sprite_batch);
            }
        }
        /// <summary>
        /// Only animated items receive the game time; static items are not updated.
        /// </summary>
        public void Update(GameTime game_time)
        {
            // update each animated item
            foreach (CMapTextureAnimated item in m_AnimatedTextureItems)
            {
                item.Update(game_time);
            }
        }

        /// <summary>
        /// The caller's list is changed in place. A path already present, from this layer or an
        /// earlier one, is not added again, so calling this for every layer leaves each sheet
        /// listed once. Contains is a linear scan, so the cost grows with list length times item
        /// count.
        /// </summary>
        public void AddNeededSpritesheetsToList(ref List<string> spritesheets)
        {
            // add any spritesheets needed
            foreach (CMapTexture item in m_TextureItems)
            {
                // if spritesheet is not already in the list
                if (!spritesheets.Contains(item.SpriteSheetPath))
                {
                    spritesheets.Add(item.SpriteSheetPath);
                }
            }
            // add any spritesheets needed
            foreach (CMapTextureAnimated item in m_AnimatedTextureItems)
            {
                // if spritesheet is not already in the list
                if (!spritesheets.Contains(item.SpriteSheetPath))
                {
                    spritesheets.Add(item.SpriteSheetPath);
                }
            }
        }
    }
}
