/*
 * Checks CSerializableDictionary both through a level file and on its own. The first test writes a
 * level holding one animated map texture with XmlSerializer, reloads it with CLevel.Load, and
 * compares each animation's frame list and the sound callback. The second reads an empty,
 * self-closing dictionary element. It requires ReadXml to leave the reader on the next sibling,
 * where serialization of the enclosing element continues.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using SOLVEBEX.ComponentClasses;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CSerializableDictionaryTests
    {
        [Fact]
        public void ALevelsAnimatedMapTextureComesBackWithItsFramesAndSoundCallbacks()
        {
            CLevel level = new CLevel();
            CMapTextureAnimated animated = new CMapTextureAnimated();
            animated.AnimController.AddFrame("Default", new Rectangle(0, 0, 8, 8));
            animated.AnimController.AddFrame("Default", new Rectangle(8, 0, 8, 8));
            animated.AnimController.AddFrame("Other", new Rectangle(0, 8, 16, 4));
            // The callback is tied to frame 1 of Default and must come back with the same frame
            // and sound name.
            animated.AnimController.AddSoundCallback("Default", 1, "Thump");
            level.Layers[1].AnimatedTextureItems.Add(animated);

            // A GUID in the name keeps runs from sharing a file. The file is deleted before the
            // asserts, so a failed check does not leave it behind.
            string path = Path.Combine(Path.GetTempPath(), "solvebex-animated-" + System.Guid.NewGuid().ToString("N") + ".bbg");
            using (FileStream file = File.Create(path))
            {
                new XmlSerializer(typeof(CLevel)).Serialize(file, level);
            }

            CSpriteFrameAnimationController loaded = CLevel.Load(path).Layers[1].AnimatedTextureItems[0].AnimController;
            File.Delete(path);
            Assert.Equal(new[] { new Rectangle(0, 0, 8, 8), new Rectangle(8, 0, 8, 8) }, loaded.m_Anims["Default"]);
            Assert.Equal(new[] { new Rectangle(0, 8, 16, 4) }, loaded.m_Anims["Other"]);
            CAnimSoundCallbackData callback = Assert.Single(loaded.m_AnimSoundCallbacks["Default"]);
            Assert.Equal(1, callback.FrameNumber);
            Assert.Equal("Thump", callback.SoundName);
        }

        [Fact]
        public void ReadingAnEmptyDictionaryLeavesTheReaderAtTheNextElement()
        {
            XmlReader reader = XmlReader.Create(new StringReader("<root><dictionary /><next>1</next></root>"));
            reader.ReadStartElement("root");
            CSerializableDictionary<string, int> dictionary = new CSerializableDictionary<string, int>();
            dictionary.ReadXml(reader);
            Assert.Empty(dictionary);
            reader.MoveToContent();
            Assert.Equal("next", reader.Name);
        }
    }
}
