/*
 * Content tests that run inside a CTestGame. They check that a built sprite sheet serves the right
 * rectangles and pixels, and that every sprite name used by the player, collectables and each
 * listed level's entities exists in both its normal and dead-world form. They also check that
 * particles expire and that each editor data type reaches the entity built from it. Private fields
 * are read through the test game's reflection helpers Field and Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SOLVEBEX.EntityTypes;
using SOLVEBEX.Particles;
using SpriteSheetRuntime;
using XMLDataTypes;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CContentTests
    {
        [Fact]
        public void ABuiltSheetGivesTheRectanglesOfItsDescriptionAndItsTexture()
        {
            using (CTestGame test = new CTestGame())
            {
                const string SHEET = @"XMLData\SpriteSheets\MenusSpriteSheet";
                // The first load of a path reports true and a repeated load of the same path
                // reports false.
                Assert.True(Game1.LoadSpriteSheet(SHEET));
                Assert.False(Game1.LoadSpriteSheet(SHEET));
                // Both 64 by 64 rectangles lie side by side in the 128 by 64 texture checked
                // below.
                Assert.Equal(new Rectangle(64, 0, 64, 64), Game1.GetSourceRectangle(SHEET, "BlackTexture"));
                Assert.Equal(new Rectangle(0, 0, 64, 64), Game1.GetSourceRectangle(SHEET, "Triangle"));
                Texture2D texture = Game1.GetSpriteSheetTexture(SHEET);
                Assert.Equal(128, texture.Width);
                Assert.Equal(64, texture.Height);
                Color[] pixel = new Color[1];
                // Pixel (100, 10) falls inside the BlackTexture rectangle, x 64 to 127, so the
                // texture data is checked as well as the description.
                texture.GetData(0, new Rectangle(100, 10, 1, 1), pixel, 0, 1);
                Assert.Equal(Color.Black, pixel[0]);

                SpriteSheet sheet = Game1.GetSpriteSheetReference(SHEET);
                // An unknown name gives false from ContainsTexture but an exception from
                // SourceRectangle, so ContainsTexture is the way to test a name without throwing.
                Assert.False(sheet.ContainsTexture("Missing"));
                Assert.Throws<KeyNotFoundException>(() => sheet.SourceRectangle("Missing"));
            }
        }

        [Fact]
        public void EverySheetHoldsEveryNameTheCodeAndTheLevelsLookUp()
        {
            using (CTestGame test = new CTestGame())
            {
                // Building the player and a collectable must not throw, and the collectable must
                // hold a sprite afterwards.
                new CPlayer(64, 44, 96);
                Vector2 origin = Vector2.Zero;
                Assert.NotNull(CTestGame.Get(new CCollectable(ref origin), "m_Sprite"));

                // Loads every level the front end lists, not only the first, so a missing name in
                // any level fails here.
                foreach (CLevelInfo info in test.Game.FrontEnd.LevelList.Levels)
                {
                    CLevel level = CLevel.Load(info.LevelPath);
                    Assert.NotEmpty(level.CollisionLayer.CollisionRectangles);
                    foreach (CBaseEntity entity in level.EntityManager.Entities)
                    {
                        List<string> names = new List<string>();
                        string sheet_path = null;
                        // Only cannons, moving platforms and death blocks contribute names; any
                        // other entity leaves the list empty and is skipped by the loop below.
                        if (entity is CCannon cannon)
                        {
                            sheet_path = cannon.SpriteSheetPath;
                            names.AddRange(new[] { cannon.CannonBaseTexturePath, cannon.CannonBarrelTexturePath, cannon.CannonBallTexturePath });
                        }
                        else if (entity is CMovingPlatform platform)
                        {
                            sheet_path = platform.SpriteSheetPath;
                            names.Add(platform.TexturePath);
                        }
                        else if (entity is CDeathBlock death_block)
                        {
                            sheet_path = death_block.SpriteSheetPath;
                            names.Add(death_block.TextureName);
                        }
                        foreach (string name in names)
                        {
                            SpriteSheet sheet = Game1.GetSpriteSheetReference(sheet_path);
                            Assert.True(sheet.ContainsTexture(name), name);
                            // Each name must also exist with the dead-world suffix appended, so
                            // the sheet holds a dead-world variant of every texture named.
                            Assert.True(sheet.ContainsTexture(name + CBaseEntity.DEAD_WORLD_TEXTURE_PATH_ADDITION), name);
                        }
                    }
                }
            }
        }

        [Fact]
        public void ParticlesPastTheirLifetimeAreNoLongerDrawn()
        {
            using (CTestGame test = new CTestGame())
            {
                CParticleSystem particles = new CParticleSystem(@"XMLData\MemoryParticle");
                particles.LoadContent();
                particles.AddParticles(new Vector2(10, 10), Vector2.Zero);
                Assert.True(CDeadWorldTests.HasActiveParticles(particles));
                // One 5-second step must outlast the lifetime of every particle from this asset,
                // after which none is active.
                particles.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(5)));
                Assert.False(CDeadWorldTests.HasActiveParticles(particles));
            }
        }

        [Fact]
        public void EditorConstructorsBuildEntitiesWithTheDataValues()
        {
            using (CTestGame test = new CTestGame())
            {
                const string SHEET = @"XMLData\SpriteSheets\EntitySpriteSheet";
                Vector2 position = new Vector2(500, 300);

                CEditorCannonType cannon_data = new CEditorCannonType { SpriteSheetPath = SHEET, CannonBasePath = "cannon_base", CannonBarrelPath = "cannon_barrel", CannonBallPath = "cannon_ball", PeriodBetweenShots = 3f, CannonBallVelocityInPixelsPerSecond = 120f, BarrelRotationInDegrees = 90f, CannonBallDamage = 0.3f };
                // With a 90-degree barrel, the built cannon holds the angle as PiOver2 radians,
                // compared to four decimals because the conversion is done in floats.
                CCannon cannon = new CCannon(ref position, ref cannon_data);
                Assert.Equal("cannon_barrel", cannon.CannonBarrelTexturePath);
                Assert.Equal(3f, cannon.PeriodBetweenShots);
                Assert.Equal(120f, cannon.CannonBallVelocity);
                Assert.Equal(MathHelper.PiOver2, cannon.BarrelRotation, 4);
                Assert.Equal(0.3f, cannon.CannonBallDamage);
                // The position is moved 32 pixels up and left of the one given: 500 - 32 = 468 and
                // 300 - 32 = 268.
                Assert.Equal(new Vector2(468, 268), cannon.Position);
                // The collision box is the union of the base and barrel sprite boxes.
                Assert.Equal(Rectangle.Union(test.Field<CSprite>(cannon, "m_BaseSprite").BoundingBoxRect, test.Field<CSprite>(cannon, "m_BarrelSprite").BoundingBoxRect), cannon.CollisionRectangle);

                CEditorMovingPlatformType platform_data = new CEditorMovingPlatformType { SpriteSheetPath = SHEET, TextureName = "platform", TargetPositionChange = new Vector2(100, 0), MotionTransitionTimePer100Pixels = 2f, MotionPauseTime = 0.5f };
                CMovingPlatform platform = new CMovingPlatform(ref position, ref platform_data);
                // The platform starts at (500 - 96, 300 - 16) and ends at its start plus the (100,
                // 0) offset.
                Assert.Equal(new Vector2(404, 284), platform.StartPosition);
                Assert.Equal(new Vector2(504, 284), platform.EndPosition);
                // At 2 per 100 pixels, a 100-pixel move gives a 2-second transition.
                Assert.Equal(2.0, platform.m_MotionController.TransitionTime);
                Assert.Equal(0.5, platform.m_MotionController.PauseTime);

                CEditorPoundBlockType pound_data = new CEditorPoundBlockType { SpriteSheetPath = SHEET, TextureName = "pounding_block", TargetPositionChange = new Vector2(0, 150), DamagePerHit = 0.4f, BottomEdgeCollides = true, LeftEdgeCollides = true, MotionTransitionTimePer100Pixels = 1f, MotionPauseTime = 2f };
                // The sheet is loaded before the pounding block is built; unlike the other
                // constructors, this one takes its data by value.
                Game1.LoadSpriteSheet(SHEET);
                CPoundingBlock pound = new CPoundingBlock(ref position, pound_data);
                Assert.Equal(0.4f, pound.DamagePerHit);
                // Each edge's collide flag becomes the matching crush flag: bottom and left are
                // set, and top and right stay false.
                Assert.True(pound.BottomEdgeCrushes && pound.LeftEdgeCrushes);
                Assert.False(pound.TopEdgeCrushes || pound.RightEdgeCrushes);
                Assert.Equal(pound.StartPosition + new Vector2(0, 150), pound.EndPosition);
                Assert.Equal(2.0, pound.m_MotionController.PauseTime);

                CEditorDeathBlockType death_data = new CEditorDeathBlockType { SpriteSheetPath = SHEET, TextureName = "death_block", RatioDamage = 0.7f };
                CDeathBlock death_block = new CDeathBlock(ref position, ref death_data);
                Assert.Equal("death_block", death_block.TextureName);
                Assert.Equal(0.7f, death_block.Damage);

                CEditorLightningTrapDisplayPattern pattern = new CEditorLightningTrapDisplayPattern();
                pattern.Pattern.Add(new CEditorLightningTrapDisplayPeriod { Visible = false, DisplayPeriodInSeconds = 2f });
                // The trap runs between two points and copies its pattern into one timing entry
                // per period.
                CLightningTrapEntity trap = new CLightningTrapEntity(position, new Vector2(500, 400), pattern);
                CLightningVisibilityTiming timing = Assert.Single(trap.m_DisplayTiming);
                Assert.False(timing.m_Visible);
                Assert.Equal(2f, timing.m_DisplayPeriodInSeconds);

                Rectangle tile = new Rectangle(0, 0, 64, 32);
                // The last constructor argument, 1, comes back as the texture's depth of 1f.
                Assert.Equal(1f, new CMapTexture("tiles", tile, tile, ref position, 1).m_Depth);
            }
        }
    }
}
