using System;

using SOLVEBEX.ComponentClasses;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SOLVEBEX
{
	/// <summary>
	/// Text drawn with a font, optionally word-wrapped to MaxWidth, outlined, faded through a fade
	/// controller and lerped between two positions over a fixed time.
	/// </summary>
	public class CSpriteText
	{
		// Constructors
        public CSpriteText(SpriteFont font, string original_text, Vector2 position)
		{
			m_Font = font;
			Position = position;
            InitialMovementPosition = position;
            TargetPosition = position;
			Text = original_text;
		}


		// Enums
		public enum HorizontalAlignmentType
		{
            CENTRAL,        // Aligns such that the origin is in the middle of the string
			LEFT_ALIGN,     // Aligns such that the string starts at the base position
			RIGHT_ALIGN     // Aligns such that the string ends at the base position
		};

		public enum VerticalAlignmentType
		{
            CENTRAL,        // Aligns such that the origin is in the middle of the string
			TOP,	        // Aligns such that the top of the string is at the base position
			BOTTOM	        // Aligns such that the bottom of the string is at the base position
		}

		// Fields
		protected SpriteFont m_Font;
		protected string m_TextOriginal = "";
		protected string m_TextWrapped = "";
		protected bool m_Outlined;
		protected Color m_Color = Color.White;
		protected Color m_OutlineColor = Color.Black;
		protected Vector2 m_Position = Vector2.Zero;                // This is the actual positon the text is being drawn at.
        protected Vector2 m_TargetPosition = Vector2.Zero;          // This is the position text will be lerping to
        protected Vector2 m_InitialMovementPosition = Vector2.Zero; // This is initial position text started lerping from
		protected Vector2 m_StringDimensions = Vector2.Zero;
		protected float m_Scale = 1.0f;
		protected float m_Rotation;
		protected float m_LayerDepth;
        /// <summary>
        /// Seconds a StartMovingToPosition move takes when no other time is given.
        /// </summary>
        protected float m_PositionChangeTime = 5.0f;

        /// <summary>
        /// Negative means "not yet stamped"; nothing in this class reads or sets it past this line.
        /// </summary>
        private double m_TimeStartedFading = -1;
        /// <summary>
        /// Negative means the move start time is taken from the next Update, so a move begun
        /// between frames starts timing then.
        /// </summary>
        private double m_TimeStartedMoving = -1;

        /// <summary>
        /// Zero or below turns wrapping off; Text is then stored exactly as given.
        /// </summary>
        protected float m_MaxWidth = -1;

        protected CFadeAnimController m_FadeAnimController = new CFadeAnimController();

		protected HorizontalAlignmentType m_HorizontalAlignment;
        protected VerticalAlignmentType   m_VerticalAlignment;

        // Properties
        public SpriteFont Font		{ get { return m_Font; } set { m_Font = value; } }

		// Text for this object
        public string	Text
		{
			get { return m_TextWrapped; }
			set
			{
				// The unwrapped text is kept so Scale and MaxWidth changes can wrap it again from
				// scratch.
				m_TextOriginal = value;

				// Without a font nothing can be measured, so the text is kept unwrapped until Text
				// is set again.
				if (m_MaxWidth > 0 && Font != null)
				{
					m_TextWrapped = ParseText(m_TextOriginal);
				}
				else
				{
					m_TextWrapped = value;
				}

				// Dimensions follow the wrapped text, so alignment uses the real number of lines.
				UpdateStringDimensions();
			}
		}

		// Should this object be outlined, to help distingush it from a background
		public bool Outlined		{ get { return m_Outlined; } set { m_Outlined = value; } }

		// Color To Draw With
		public Color Color			{ get { float alpha = CurAlpha / 255.0f; return m_Color * alpha; } set { m_Color = value; } }
		/// <summary>
		/// The setter halves the stored alpha and the getter multiplies by another 0.5, so a fully
		/// opaque outline colour at full fade alpha draws at about a quarter opacity, e.g. 255
		/// becomes 127 stored, then roughly 64.
		/// </summary>
		public Color OutlineColor	{ get { float alpha = CurAlpha / 255.0f; return m_OutlineColor * (0.5f * alpha); } set { m_OutlineColor = value; m_OutlineColor.A /= 2; } }

		// Position of this object
		public Vector2 Position                 { get { return m_Position; } set { m_Position = value; } }
        public Vector2 TargetPosition           { get { return m_TargetPosition; } set { m_TargetPosition = value; } }
        public Vector2 InitialMovementPosition  { get { return m_InitialMovementPosition; } set { m_InitialMovementPosition = value; } }

        // How long it takes to move between positions
        public float PositionChangeTotalTime    { get { return m_PositionChangeTime; } set { m_PositionChangeTime = value; } }

		// Dimensions of this string
		public Vector2 StringDimensions {get { return m_StringDimensions; } set { m_StringDimensions = value; }}

		// Rotation of this string
		public float Rotation{get{ return m_Rotation; } set{m_Rotation = value;}}

		/// <summary>
		/// Origin in unscaled font units, since DrawString applies Scale after the origin;
		/// LEFT_ALIGN and TOP fall through and leave zero.
		/// </summary>
		public Vector2 TextOrigin
		{
			get
			{
				Vector2 new_origin = Vector2.Zero;

				// StringDimensions already includes Scale, so it is divided back out here; a Scale
				// of zero would give infinities.
				Vector2 temp_string_dimensions = StringDimensions / Scale;

				switch(m_HorizontalAlignment)
				{
				case HorizontalAlignmentType.CENTRAL:
				{
					new_origin.X = temp_string_dimensions.X * 0.5f;
					break;
				}

				case HorizontalAlignmentType.RIGHT_ALIGN:
				{
					new_origin.X = temp_string_dimensions.X;
					break;
				}
				}

				switch(m_VerticalAlignment)
				{
				case VerticalAlignmentType.CENTRAL:
				{
					new_origin.Y = temp_string_dimensions.Y * 0.5f;
					break;
				}

				case VerticalAlignmentType.BOTTOM:
				{
					new_origin.Y = temp_string_dimensions.Y;
					break;
				}
				}

				return new_origin;
			}
		}

		// How big is this string
		public float Scale{get{ return m_Scale; } set{m_Scale = value;Text = m_TextOriginal;UpdateStringDimensions();}}

        /// <summary>
        /// A byte is always within 0 to 255, so the range test never rejects anything.
        /// </summary>
        public byte FromAlpha { get { return m_FadeAnimController.FromAlpha; } set { if (value >= 0 && value <= 255) { m_FadeAnimController.FromAlpha = value; } } }
        public byte ToAlpha { get { return m_FadeAnimController.ToAlpha; } set { if (value >= 0 && value <= 255) { m_FadeAnimController.ToAlpha = value; } } }
        public byte CurAlpha { get { return m_FadeAnimController.CurAlpha; } set { m_FadeAnimController.CurAlpha = value; } }
        
        // How long it takes to change from FromAlpha to ToAlpha
        public float AlphaChangeTime { get { return m_FadeAnimController.AlphaChangeTime; } set { m_FadeAnimController.AlphaChangeTime = value; } }
		
		// LayerDepth, for sorting drawing
		public float LayerDepth { get { return m_LayerDepth; } set { m_LayerDepth = value; } }
		
		// The maximum allowed width
		public float MaxWidth { get { return m_MaxWidth; } set { m_MaxWidth = value; Text = m_TextOriginal; } }

		// How should the string be aligned
		public HorizontalAlignmentType HorizontalAlignment	{get{return m_HorizontalAlignment;} set{m_HorizontalAlignment = value;}}
		/// <summary>
		/// Changing alignment only affects the origin at draw time and needs no re-measure.
		/// </summary>
		public VerticalAlignmentType VerticalAlignment		{get{return m_VerticalAlignment;} set{m_VerticalAlignment = value;}}
		

		// Functions
        public void Update(GameTime game_time)
        {
            m_FadeAnimController.HandleFading(game_time);

            // Fading runs before movement each frame; the two are independent.
            HandleMovement(game_time);
        }

        public void StartFading(byte initial_value, byte target_value, CFadeAnimController.FadeType fade_type, float ratio_change_per_second = 0.1f)
        {
            m_FadeAnimController.StartFading(initial_value, target_value, fade_type, ratio_change_per_second);
        }

        /// <summary>
        /// Moves linearly from InitialMovementPosition to TargetPosition over
        /// PositionChangeTotalTime seconds, then stops once the position equals the target.
        /// </summary>
        private void HandleMovement(GameTime game_time)
        {
            // The first Update after a move request stamps the start time, so elapsed time begins
            // at zero.
            if (m_TimeStartedMoving < 0)
            {
                m_TimeStartedMoving = game_time.TotalGameTime.TotalSeconds;
            }

            // We're trying to move the text somewhere, find out how far we've got
            if (TargetPosition != Position)
            {
                double time_diff = game_time.TotalGameTime.TotalSeconds - m_TimeStartedMoving;
                // Clamping keeps the lerp factor within 0 to 1, so the text lands exactly on the
                // target and never overshoots; e.g. 2.5 s into a 5 s move puts it halfway.
                time_diff = MathHelper.Clamp((float)time_diff, 0, PositionChangeTotalTime);

                // Do the lerp; a move that takes no time lands at once
                Position = PositionChangeTotalTime > 0 ? Vector2.Lerp(InitialMovementPosition, TargetPosition, (float)time_diff / PositionChangeTotalTime) : TargetPosition;
            }
        }

        public void StartMovingToPosition(Vector2 target_pos, float time_to_take)
        {
            TargetPosition = target_pos;
            m_PositionChangeTime = time_to_take;
            // The move starts from wherever the text is now, even mid-way through an earlier move.
            InitialMovementPosition = Position;
            m_TimeStartedMoving = -1;
        }

		/// <summary>
		/// Greedy word wrap: a word that would push the current line past MaxWidth starts a new
		/// line; a single word wider than the limit still sits alone on its own line.
		/// </summary>
		string ParseText(string text_to_parse)
		{
			if (m_MaxWidth > 0 && Font != null)
			{
				string line = string.Empty;
                string returnString = string.Empty;

                // Only spaces split words; existing newlines stay inside a word and are measured
                // with it.
                string[] wordArray = text_to_parse.Split(' ');

                // The limit is turned into unscaled font units because MeasureString ignores
                // Scale; e.g. MaxWidth 200 at Scale 2 allows 100 units.
                float padding = m_MaxWidth / Scale;

				foreach (string word in wordArray)
				{
					// A word too wide for an empty line stays on it, with no empty line before it.
					if (line.Length > 0 && Font.MeasureString(line + word).X > (padding))
					{
						returnString = returnString + line + '\n';
						line = string.Empty;
					}

					// Every word keeps a trailing space, so the last line ends with one.
					line = line + word + ' ';
				}

				return returnString + line;
			}
			else
			{
				return text_to_parse;
			}
		}

		void UpdateStringDimensions()
		{
			if (Font != null)
			{
				// Update string dimensisons
				m_StringDimensions = Font.MeasureString(Text) * m_Scale;
			}
		}

		public void Draw(SpriteBatch sprite_batch)
		{
			if (Font != null)
			{
				Vector2 origin = TextOrigin;

				// Draw the outline first, then the fill on top
				if (m_Outlined)
				{
					// Four copies offset diagonally by one scaled pixel form the outline; they
					// must be drawn before the fill so the fill covers their centre.
					sprite_batch.DrawString(Font, Text, Position + new Vector2(1.0f*Scale,1.0f*Scale),
											OutlineColor, m_Rotation, origin, Scale, SpriteEffects.None, LayerDepth);

					sprite_batch.DrawString(Font, Text, Position + new Vector2(-1.0f*Scale,-1.0f*Scale),
											OutlineColor, m_Rotation, origin, Scale, SpriteEffects.None, LayerDepth);
					sprite_batch.DrawString(Font, Text, Position + new Vector2(-1.0f*Scale,1.0f*Scale),
											OutlineColor, m_Rotation, origin, Scale, SpriteEffects.None, LayerDepth);

					sprite_batch.DrawString(Font, Text, Position + new Vector2(1.0f*Scale,-1.0f*Scale),
											OutlineColor, m_Rotation, origin, Scale, SpriteEffects.None, LayerDepth);
				}
					
				sprite_batch.DrawString(Font, Text, Position, Color, m_Rotation, origin, Scale, SpriteEffects.None, LayerDepth);
			}
		}
	}
}
