/*
 * Pairs a lightning visibility flag with how many seconds that state is displayed.
 */
using SOLVEBEX.ComponentClasses;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using XMLDataTypes;
using SOLVEBEX.Sound;

namespace SOLVEBEX.EntityTypes
{
    public class CLightningVisibilityTiming
    {
        public bool m_Visible;
        public float m_DisplayPeriodInSeconds;

        /// <summary>
        /// Defaults to visible for one second.
        /// </summary>
        public CLightningVisibilityTiming()
        {
            m_Visible = true;
            m_DisplayPeriodInSeconds = 1.0f;
        }

        /// <summary>
        /// Sets both the flag and its display duration at once.
        /// </summary>
        public CLightningVisibilityTiming(bool visible, float seconds)
        {
            m_Visible = visible;
            m_DisplayPeriodInSeconds = seconds;
        }
    }
}
