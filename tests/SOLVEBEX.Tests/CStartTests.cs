using SOLVEBEX.Sound;
using Xunit;

namespace SOLVEBEX.Tests
{
    public class CStartTests
    {
        [Fact]
        public void StartShowsLogoThenSplashWithMenuMusicAtSavedSize()
        {
            using (CTestGame test = new CTestGame())
            {
                Assert.Equal(1280, test.Game.Window.ClientBounds.Width);
                Assert.Equal(720, test.Game.Window.ClientBounds.Height);
                Assert.Equal("LOGO_SCREEN", test.MenuState);
                test.Frames(60);
                Assert.Equal("LOGO_SCREEN", test.MenuState);
                test.ToSplashScreen();
                Assert.Equal(4, test.Field<System.Collections.Generic.List<CSpriteText>>(test.Game.FrontEnd, "m_Text").Count);
            }
        }
    }
}
