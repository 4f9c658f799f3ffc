/*
 * Runs the end-of-game screen. ShowEndingMessage switches the game to FINISHED, saves scores, and
 * builds four fading texts over a full-screen fade sprite while the menu music starts. Update
 * animates them, accepts a selection once four seconds have passed, and fades the texts out. When
 * the message and instruction texts reach zero alpha, it resets the player, age, collectables and
 * sounds and moves the game to LOADING. While the texts are null, before a showing or after that
 * reset, Update and Draw do nothing. A win gives black text over a white fade, and a loss gives
 * white text over black.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SOLVEBEX.ComponentClasses;
using SOLVEBEX.Sound;

namespace SOLVEBEX.GUI
{
    public class CEndMessageScreen
    {
        private CSpriteText m_MessageText = null;
        private CSpriteText m_InstructionText = null;
        private CSpriteText m_AgeText = null;
        private CSpriteText m_ScoreText = null;

        private CSpriteFadeOut m_FadeOutSprite = null;

        private bool m_Fading = false;
        private bool m_WonGame = false;
        private double m_TimeBeenDisplayedFor = 0.0;

        /// <summary>
        /// Starts invalid and is set invalid again when the screen closes, so each showing starts
        /// the menu cue once.
        /// </summary>
        private int m_MusicHandle = CSoundManager.INVALID_SOUND_HANDLE;

        //! The collected ratio we need to achieve to get a 'great' score.
        private float GREAT_SCORE_RATIO = 0.9f;
        //! The collected ratio we need to achieve to get a 'good' score.
        private float GOOD_SCORE_RATIO = 0.6f;
        //! The collected ratio we need to achieve to get an 'OK' score.
        private float OK_SCORE_RATIO = 0.4f;
        //! The collected ratio we need to achieve to get a 'bad' score. (anything less is classed as 'terrible')
        private float BAD_SCORE_RATIO = 0.2f;

        public CEndMessageScreen() { }

        public void Update(GameTime game_time)
        {
            // Only two fields are tested because all five are assigned in the same
            // ShowEndingMessage call and cleared together below.
            if (m_MessageText != null && m_InstructionText != null)
            {
                m_MessageText.Update(game_time);
                m_InstructionText.Update(game_time);
                m_AgeText.Update(game_time);
                m_ScoreText.Update(game_time);
                m_FadeOutSprite.Update(game_time);

                m_TimeBeenDisplayedFor += game_time.ElapsedGameTime.TotalSeconds;

                if (m_Fading)
                {
                    // Only the message and instruction alphas are tested; the age and score texts
                    // started their fade from the message's alpha at the same moment with the same
                    // one-second duration.
                    if (m_MessageText.CurAlpha == 0 && m_InstructionText.CurAlpha == 0)
                    {
                        // Nulling the texts returns the screen to idle, so Update and Draw skip it
                        // until the next ShowEndingMessage call.
                        m_Fading = false;
                        m_MessageText = null;
                        m_InstructionText = null;
                        m_AgeText = null;
                        m_FadeOutSprite = null;
                        m_ScoreText = null;
                        m_MusicHandle = CSoundManager.INVALID_SOUND_HANDLE;
                        Game1.Instance.IsWorldDead = false;
                        Game1.Instance.ResetPlayer();

                        Game1.Instance.FrontEnd.PickLevel();
                        Game1.Instance.CurrentGameState = Game1.GameState.LOADING;

                        Game1.Instance.PlayerAge.Reset();
                        Game1.Instance.CollectablesCounter.Reset();
                        CSoundManager.Instance.RemoveAllActiveSounds();
                    }
                }
                else if (m_TimeBeenDisplayedFor > 4.0f)
                {
                    // Input is ignored during the first four seconds of each showing;
                    // ShowEndingMessage resets that timer.
                    if (Game1.Instance.CurrentInputState.IsSelectionBeingMade(null))
                    {
                        m_Fading = true;
                        m_MessageText.StartFading(m_MessageText.CurAlpha, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 1.0f);
                        // The age and score texts fade from the message text's alpha rather than
                        // their own, which matches because all three faded in from 120 to 255 over
                        // 0.2.
                        m_AgeText.StartFading(m_MessageText.CurAlpha, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 1.0f);
                        m_ScoreText.StartFading(m_MessageText.CurAlpha, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 1.0f);
                        m_InstructionText.StartFading(m_InstructionText.CurAlpha, 0, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 1.0f);
                    }
                }
            }
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            if (m_MessageText != null)
            {
                // Opens and closes its own batch, so it must be called outside any Begin/End pair.
                // The backdrop is drawn first so that the texts appear over it.
                sprite_batch.Begin();
                
                m_FadeOutSprite.Draw(sprite_batch);
                m_MessageText.Draw(sprite_batch);
                m_AgeText.Draw(sprite_batch);
                m_ScoreText.Draw(sprite_batch);
                m_InstructionText.Draw(sprite_batch);
                
                sprite_batch.End();
            }
        }

        private string ChooseEndGameMessage()
        {
            string message = "";

            // The ratio uses float division. If nothing was dropped, 0/0 gives NaN, which fails
            // every threshold and leads to the terrible message, while n/0 gives infinity, which
            // counts as great.
            float percentage_collectables = (float)Game1.Instance.CollectablesCounter.NumCollected / (float)Game1.Instance.CollectablesCounter.NumDropped;

            // Sorts age into four buckets for the message arrays: 60 gives 2.4, truncated to 2,
            // and 110 gives 4.4, which is clamped to 3.
            int age = (int)(Game1.Instance.PlayerAge.PlayerAge / 25.0f);
            age = System.Math.Max(age, 0);
            age = System.Math.Min(age, 3);

            // Thresholds are checked from the highest down and include their boundary: a ratio of
            // 0.65 gets GOOD, and exactly 0.9 gets GREAT.
            if (m_WonGame)
            {
                if (percentage_collectables >= GREAT_SCORE_RATIO)
                {
                    message = GUIConstants.GREAT_SCORES_WON[age];
                }
                else if (percentage_collectables >= GOOD_SCORE_RATIO)
                {
                    message = GUIConstants.GOOD_SCORES_WON[age];
                }
                else if (percentage_collectables >= OK_SCORE_RATIO)
                {
                    message = GUIConstants.OK_SCORES_WON[age];
                }
                else if (percentage_collectables >= BAD_SCORE_RATIO)
                {
                    message = GUIConstants.BAD_SCORES_WON[age];
                }
                else
                {
                    message = GUIConstants.TERRIBLE_SCORES_WON[age];
                }
            }
            else
            {
                if (percentage_collectables >= GREAT_SCORE_RATIO)
                {
                    message = GUIConstants.GREAT_SCORES_LOST[age];
                }
                else if (percentage_collectables >= GOOD_SCORE_RATIO)
                {
                    message = GUIConstants.GOOD_SCORES_LOST[age];
                }
                else if (percentage_collectables >= OK_SCORE_RATIO)
                {
                    message = GUIConstants.OK_SCORES_LOST[age];
                }
                else if (percentage_collectables >= BAD_SCORE_RATIO)
                {
                    message = GUIConstants.BAD_SCORES_LOST[age];
                }
                else
                {
                    message = GUIConstants.TERRIBLE_SCORES_LOST[age];
                }
            }
            return message;
        }

        /// <summary>
        /// A true argument counts as a win. The score update and save run before, and regardless
        /// of, whether a title font exists to build the texts.
        /// </summary>
        public void ShowEndingMessage(bool reached_start_again)
        {
            m_WonGame = reached_start_again;
            Game1.Instance.CurrentGameState = Game1.GameState.FINISHED;
            Game1.UpdateScoreDataForCurrentLevel();
            Game1.SaveGame();

            if (Game1.Instance.TitleFont != null)
            {
                SpriteFont font = Game1.Instance.TitleFont;
                Vector2 dimensions = Game1.GetWindowDimensions();

                // Top-aligned at the horizontal centre, 96 pixels above mid-height: on a 1280×720
                // window that is (640,264).
                CSpriteText score_message = new CSpriteText(font, ChooseEndGameMessage(), new Vector2(dimensions.X / 2.0f, (int)dimensions.Y / 2 - 96));
                score_message.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                score_message.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                score_message.Scale = 1.0f;
                score_message.MaxWidth = dimensions.X * 0.95f;
                score_message.Color = m_WonGame ? Color.Black : Color.White;
                score_message.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.2f);

                m_MessageText = score_message;

                // Each text is placed from the previous one's position and measured height, so
                // they must be created in this order: the score text goes 32 pixels below the
                // message.
                CSpriteText collectables_score_message = new CSpriteText(font, Game1.Instance.CollectablesCounter.GetScoreText(), new Vector2(dimensions.X / 2.0f, (int)(m_MessageText.Position.Y) + m_MessageText.StringDimensions.Y + 32));
                collectables_score_message.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                collectables_score_message.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                collectables_score_message.Scale = 0.8f;
                collectables_score_message.MaxWidth = dimensions.X * 0.95f;
                collectables_score_message.Color = m_WonGame ? Color.Black : Color.White;
                collectables_score_message.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.2f);
                m_ScoreText = collectables_score_message;

                // 16 pixels below the score text.
                CSpriteText age_text = new CSpriteText(font, Game1.Instance.PlayerAge.GetTextForAge(Game1.Instance.PlayerAge.PlayerAge), new Vector2(dimensions.X / 2.0f, (int)(m_ScoreText.Position.Y) + m_ScoreText.StringDimensions.Y + 16));
                age_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.TOP;
                age_text.HorizontalAlignment = CSpriteText.HorizontalAlignmentType.CENTRAL;
                age_text.Scale = 0.8f;
                age_text.MaxWidth = dimensions.X * 0.95f;
                age_text.Color = m_WonGame ? Color.Black : Color.White;
                age_text.StartFading(120, 255, CFadeAnimController.FadeType.FADE_TO_AND_STOP, 0.2f);

                m_AgeText = age_text;

                // Bottom-aligned at 90% of the height and bouncing between alpha 128 and 255,
                // unlike the other texts, which stop once they are opaque.
                CSpriteText instruction_text = new CSpriteText(font, GUIConstants.END_GAME_RESTART_MESSAGE, new Vector2(dimensions.X / 2.0f, dimensions.Y * 0.9f));
                instruction_text.VerticalAlignment = CSpriteText.VerticalAlignmentType.BOTTOM;
                instruction_text.Scale = 0.8f;
                instruction_text.MaxWidth = dimensions.X * 0.8f;
                instruction_text.Color = m_WonGame ? Color.Black : Color.White;
                instruction_text.StartFading(128, 255, CFadeAnimController.FadeType.BOUNCE, 0.5f);

                m_InstructionText = instruction_text;

                Rectangle screen_rectangle = new Rectangle(0, 0, (int)dimensions.X, (int)dimensions.Y);

                byte low = 40;
                byte high = 255;
                float duration = 0.6f;
                // The debug texture is stretched over the whole window to act as the backdrop,
                // with alpha bounds of 40 and 255 over 0.6 seconds.
                m_FadeOutSprite = new CSpriteFadeOut(Vector2.Zero, Game1.GetDebugTexture(), screen_rectangle, low, high, duration, m_WonGame ? Color.White : Color.Black);

                // Called before the menu cue is started, so that call does not touch the cue; all
                // active sounds are removed when the screen closes.
                CSoundManager.Instance.TogglePauseOnActiveSounds(true);

                m_TimeBeenDisplayedFor = 0.0;

                // Guards against a second cue if ShowEndingMessage runs again before the screen
                // closes.
                if (m_MusicHandle == CSoundManager.INVALID_SOUND_HANDLE)
                {
                    m_MusicHandle = CSoundManager.PlayCueStatic("Menu", false);
                    CSoundManager.FadeInMusic(0.5f);
                }
            }
        }
    }
}
