/*
 * Holds one level: four graphic layers, a collision layer, an entity manager and optional player
 * start and end points. Load fills it from an XML file with XmlSerializer, then loads the sprite
 * sheets its layers name and hands the level to the entity manager's PostLoad. Each frame, Update
 * runs entities before layers, and drawing goes one graphic layer at a time, with DebugDraw adding
 * collision shapes and start and end markers.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SOLVEBEX.EntityTypes;

namespace SOLVEBEX
{
    /// <summary>
    /// XmlSerializer reads and writes the public fields and read/write properties; the get-only
    /// properties at the end never reach the XML.
    /// </summary>
    public class CLevel
    {
        // Data Members
        private CLayer[] m_Layers;
        private CCollisionLayer m_CollisionLayer;
        private CEntityManager m_EntityManager;
        private String m_LevelPath = "";

        /// <summary>
        /// Public fields so the serializer stores them. A start or end position only counts while
        /// its flag is true.
        /// </summary>
        public bool m_HasPlayerStart;
        public bool m_HasPlayerEnd;
        public Vector2 m_PlayerStart;
        public Vector2 m_PlayerEnd;

        // Properties
        public CCollisionLayer CollisionLayer
        {
            get { return m_CollisionLayer; }
            set { m_CollisionLayer = value; }
        }

        public CLayer[] Layers
        {
            get { return m_Layers; }
            set { m_Layers = value; }
        }

        public String LevelPath
        {
            get { return m_LevelPath; }
            set { m_LevelPath = value; }
        }

        public CEntityManager EntityManager
        {
            get { return m_EntityManager; }
            set { m_EntityManager = value; }
        }
        
        // Functions
        public CLevel()
        {           
            // COLLISION is the last enum value (4), so this gives one slot per graphic layer, 0 to
            // 3. Collision has its own field.
            m_Layers = new CLayer[(int)Constants.LayerTypes.COLLISION];
            m_CollisionLayer = new CCollisionLayer();
            
            m_LevelPath = "";
            for (int i = 0; i < ((int)Constants.LayerTypes.COLLISION); i++)
            {
                m_Layers[i] = new CLayer();
            }

            m_HasPlayerStart = false;
            m_PlayerStart = new Vector2();
            m_HasPlayerEnd = false;
            m_PlayerEnd = new Vector2();

            m_EntityManager = new CEntityManager();
        }

		/// <summary>
		/// Never returns null. A missing or unreadable file gives a new empty level with the path
		/// set, and the error goes to Utils.DumpException. A failure after deserializing returns
		/// the level as far as it got.
		/// </summary>
		public static CLevel Load(String path)
         {           
             CLevel level = new CLevel();

             if (File.Exists(path))
             {
                 FileStream input_stream = null;
                 try
                 {
                     // The serializer runs the parameterless constructor and then sets what the
                     // file holds, so absent values keep their defaults. The Layers array is
                     // replaced by the file's, so its length comes from the file.
                     XmlSerializer deserializer = new XmlSerializer(typeof(CLevel));
                     input_stream = File.Open(path, FileMode.Open);
                     XmlReaderSettings reader_settings = new XmlReaderSettings();
                     // Skips DTDs and sets no resolver, so no external entities or documents are
                     // fetched.
                     reader_settings.DtdProcessing = DtdProcessing.Ignore;
                     reader_settings.XmlResolver = null;
                     level = (CLevel)deserializer.Deserialize(XmlReader.Create(input_stream, reader_settings));
                     // Comes after deserializing because it walks the layers read from the file.
                     level.LoadSpriteSheetsNeeded();
					 level.LevelPath = path;

                     level.EntityManager.PostLoad(level);
                 }
                 catch (Exception e)
                 {
                     Utils.DumpException(e);
                 }
                 finally
                 {
                     if (input_stream != null)
                     {
                         input_stream.Close();
                     }
                 }
             }

			 // Set again outside the try, so a missing or failed file still records the path.
			 level.LevelPath = path;

             return level;
         }

        public void LoadSpriteSheetsNeeded()
        {
            List<string> sprite_sheets_to_load = new List<string>();
            foreach (CLayer layer_to_check in m_Layers)
            {
                layer_to_check.AddNeededSpritesheetsToList(ref sprite_sheets_to_load);
            }

            foreach (string spritesheet_to_load in sprite_sheets_to_load)
            {
                Game1.LoadSpriteSheet(spritesheet_to_load);
            }
        }

        /// <summary>
        /// Entities update before the layers animate in the same frame.
        /// </summary>
        public void Update(GameTime game_time)
        {
            EntityManager.Update(game_time);

            foreach (CLayer update_layer in m_Layers)
            {
                update_layer.Update(game_time);
            }
        }

        /// <summary>
        /// layer must be one of the four graphic values, since COLLISION (4) is past the array's
        /// end. dead selects the layer's dead-world drawing.
        /// </summary>
        public void DrawLayer(SpriteBatch sprite_batch, Constants.LayerTypes layer, bool dead)
        {
            if(!dead)
            {
                m_Layers[(int)layer].Draw(sprite_batch);
            }
            else
            {
                m_Layers[(int)layer].DrawDead(sprite_batch);
            }
        }

        public void DebugDraw(SpriteBatch sprite_batch)
        {
            m_CollisionLayer.DebugDraw(sprite_batch);
            DrawLayerAgnosticItems(sprite_batch);
        }

        /// <summary>
        /// Each marker is a red cross 20 pixels across. For a start at (100, 50) the lines run (90,
        /// 40) to (110, 60) and (90, 60) to (110, 40).
        /// </summary>
        public void DrawLayerAgnosticItems(SpriteBatch sprite_batch)
        {
            if (m_HasPlayerStart)                        
            {
                Utils.DrawLine(sprite_batch, m_PlayerStart - new Vector2(10.0f, 10), m_PlayerStart + new Vector2(10.0f, 10), 
                    Color.Red, 2, 0);

                Utils.DrawLine(sprite_batch, m_PlayerStart - new Vector2(10.0f, -10), m_PlayerStart + new Vector2(10.0f, -10), 
                    Color.Red, 2, 0);
            }

            if (m_HasPlayerEnd)
            {
                Utils.DrawLine(sprite_batch, m_PlayerEnd - new Vector2(10.0f, 10), m_PlayerEnd + new Vector2(10.0f, 10),
                    Color.Red, 2, 0);

                Utils.DrawLine(sprite_batch, m_PlayerEnd - new Vector2(10.0f, -10), m_PlayerEnd + new Vector2(10.0f, -10),
                    Color.Red, 2, 0);
            }
        }

        public bool HasPlayerStart
        {
            get { return m_HasPlayerStart; }
        }

        public Vector2 PlayerStartPos
        {
            get { return m_PlayerStart; }
        }

        public bool HasPlayerEnd
        {
            get { return m_HasPlayerEnd; }
        }

        public Vector2 PlayerEndPos
        {
            get { return m_PlayerEnd; }
        }
    }
}
