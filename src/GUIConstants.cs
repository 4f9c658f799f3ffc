/*
 * Fixed on-screen text for the front end, pause screen, instructions, display options, score
 * display and end-of-life summaries, plus a message time and a maximum age. The summaries come in
 * ten arrays, one for each grade (great, good, OK, bad, terrible) with a won and a lost ending.
 * Each array holds four entries, so code that picks from them needs a grade, an ending and an
 * index from 0 to 3.
 */
using System.Linq;

namespace SOLVEBEX
{
    /// <summary>
    /// There is no access modifier, so the class is internal to its assembly. Every member is const
    /// or static, so no instance is needed.
    /// </summary>
    class GUIConstants
    {
        /// <summary>
        /// Opens with the same words as ON_DEATH_TEXT, which finishes the sentence.
        /// </summary>
        public const string FRONT_END_TITLE = "When I was a child, I thought you left a trail through the world...";
        public const string FRONT_END_START_MESSAGE = "Press Space or Start to begin";
        public const string FRONT_END_GRAPHICS_OPTIONS_MESSAGE = "Press O or the Y button to change your display options";
		/// <summary>
		/// The front end opens instructions with Esc, while the pause screen uses Space. The pad's
		/// Back button is named in both.
		/// </summary>
		public const string FRONT_END_SHOW_HOW_TO_PLAY = "Press Esc or Back button for instructions.";
		public const string PAUSE_SHOW_HOW_TO_PLAY = "Press Space or Back button for instructions.";

		public const string PAUSE_QUIT_INSTRUCTIONS = "Press Q to quit the game.";
        public const string PAUSED_TITLE = "Paused";

        /// <summary>
        /// Names the same keys as FRONT_END_START_MESSAGE.
        /// </summary>
        public const string END_GAME_RESTART_MESSAGE = "Press Space or Start to begin once more";

        /// <summary>
        /// One message for damage and one for regaining strength, matching the two effects of
        /// memories described in HOW_TO_PLAY.
        /// </summary>
        public const string MEMORY_DAMAGE_TEXT =
            "Sometimes it is hard to revisit the past.";

        public const string MEMORY_LIFE_TEXT =
            "Our past can give us the strength to go on.";

        public const string ON_DEATH_TEXT =
            "When I was a child, I thought you left a trail through the world that you collected when you died";

        public const string HOW_TO_PLAY_TITLE = "How To Play";

        /// <summary>
        /// One long string. The " \n \n" pair splits it into two paragraphs and leaves spaces
        /// around the breaks. It has no other line breaks, so it has to be fitted to the screen by
        /// the code that draws it.
        /// </summary>
        public const string HOW_TO_PLAY =
            "Trail is about making your way through life, encountering the world's challenges as you go. As you play, you leave behind memories. Every memory you leave increases your score, but be warned interacting with them again can be painful! \n \nEventually, as with all things in life, you will die.  Once you die, you start to slowly fade, but gathering up your memories can both restore your strength and increase your score. If you can return to your first memory, then your life is complete.";

        public const string CONTROLS_TITLE = "Controls";

        /// <summary>
        /// Joined at compile time into one constant of three lines, one per control, each written
        /// as key or pad input, a dash, then the action.
        /// </summary>
        public const string CONTROLS_TEXT = "Arrow Keys/Control pad Left Stick - Movement\n" +
                                            "Shift/Control pad X button - Run\n" +
                                            "Space/Control pad A button - Jump/Wall Jump";

		public const string ESCAPE_INSTRUCTION = "Press Esc or the Back button to go back.";

		public const string DISPLAY_OPTIONS_TITLE = "Display Options";
		
		/// <summary>
		/// Labels for the display option rows, each ending in a colon.
		/// </summary>
		public const string SCREEN_SIZE_TITLE="Screen Size:";
		public const string FULLSCREEN_TITLE_TEXT="Display Full Screen:";

		/// <summary>
		/// Four instruction lines, joined at compile time into one constant.
		/// </summary>
		public const string INSTRUCTIONS =
					"Scroll Left & Right with keys or pad to change options\n" +
					"Scroll up & down to change selection\n" +
					"Enter or the A button to accept\n" +
					"Esc or B button to return to the main menu";

		
		public const string BEST_SCORE_TITLE = "Best Score For This Life";
		public const string BEST_SCORE_SCORE_SUBTITLE = "Score: ";
		public const string BEST_SCORE_AGE_SUBTITLE = "Age: ";

        /// <summary>
        /// Pieces for building score and age text. For example, AGE + "42" + YEARS + AND + "6" +
        /// MONTHS gives "Age: 42 years and 6 months".
        /// </summary>
        public const string SCORE = "Score: ";
        public const string AGE = "Age: ";

        public const string YEARS = " years";
        public const string AND = " and ";
        public const string MONTHS = " months";

        /// <summary>
        /// In every summary array the wording runs from the shortest life in entry 0 to the longest
        /// in entry 3.
        /// </summary>
        public static string[] GREAT_SCORES_WON = 
            {"Living life to the full you achieved much in a relatively brief period.  You will be missed, but your life should be celebrated.",
             "Your life was short but filled to the brim with achievement, leaving behind an amazing legacy of success despite being cut down in your prime",
             "Your life was long, packed with amazing experiences and touched the lives of many others.  You should have no regrets.",
             "Rivalling Methuselah, you saw everything there was to see, went everywhere there was to go and came away with some incredible memories."
             };

        public static string[] GOOD_SCORES_WON = 
            {"Taken from us much too soon, you achieved much and will be sorely missed as we grieve for the passing of one who is much too young.",
             "Cruelly cut down in your prime, we are left wondering what you still could have accomplished, sad for the missed opportunities that time may have brought.",
             "You lived a full life with successful navigation of a troubled world, would that all of us could say the same.",
             "Living to a ripe old age, you achieved much with few regrets now you go to your well-deserved rest."
             };

        public static string[] OK_SCORES_WON = 
            {"For such a young age, you had a successful life, with time being the limit on your achievements.",
             "Dying on the cusp of success, your life was a reasonably impressive one with nothing to be ashamed of.",
             "As you grew older, your average life began to weigh on you, but there is no shame in failing to truly excel while succeeding at your goals.",
             "With all the time in the world, you managed to live a quite impressive life, surviving to old age without truly achieving much.",
             };

        public static string[] BAD_SCORES_WON = 
            {"Yours was a life short in both time and impact, memories of you are fleeting and rare.",
             "You passed on having lived almost half your natural life. The cycle goes on, but your life and successes are left floating in the wind.",
             "By your age, you should have realised the value of your memories and held on to more.",
             "Having lived so long, yet achieved little that anyone can recall, your life will most likely be forgotten.",
             };

        public static string[] TERRIBLE_SCORES_WON = 
            {"You lived fast, died young and focussed solely on the goal letting all other objectives fall to the wayside.",
             "You have little to show for your time, fragmented memories here and there but you never made enough of an impact to leaving a lasting impression.",
             "While having lived well and survived for a respectable lifespan, you forgot about the experiences and memories that made life worth it.",
             "A lifetime of achievements and memories fade away.  There is no one left to remember you.",
             };

        /// <summary>
        /// The lost arrays match the won ones grade for grade, each with four entries in the same
        /// short-to-long order.
        /// </summary>
        public static string[] GREAT_SCORES_LOST =
            {"Despite a tragically short lifespan, you clung on to everything you achieved in it despite falling just short.",
             "You did your best to retain your success, but sadly fell short at the end.",
             "Having seen many things and experienced much, your life was almost a full and successful one.",
             "Almost reaching your centenary, achieving a lot and retaining almost all of it is to be respected, despite your failure at the end.",
             };

        public static string[] GOOD_SCORES_LOST = 
            {"Taken at a young age, your memory is mourned by the few that remember you.",
             "Lived fast and died young, your deeds are not totally forgotten but neither are they remember and celebrated as they should.",
             "In your time, you saw most of the world and made a lasting connection with those you met.  To fail at the end was not what they expected of you.",
             "The great distance travelled in both directions is impressive, but wasn't enough to achieve final peace.",
             };

        public static string[] OK_SCORES_LOST = 
            {"Taken before you could have any real effect on the world around you.",
             "Sadly in your life you achieved little and have been mostly forgotten.",
             "An average life with average goals and average achievements.  Nothing outstanding, nothing terrible, it's such a pity it had to end like this.",
             "With a life longer than most it is almost impressive you managed to live such an unassuming one.",
             };

        public static string[] BAD_SCORES_LOST = 
            {"The youth you've squandered would have been greatly appreciated by others.",
             "There's so much more for you to see and so much more for you to do.  You squandered your opportunities.",
             "You've lived long, and lived well, but once that was life was over, didn't try hard enough.",
             "Having seen almost all there is to see, once it was over you failed to continue to do your best. What a shame...",
            };

        public static string[] TERRIBLE_SCORES_LOST = 
            {"Died young with little to show for it.",
             "Having just started to make the most of life, your loss of it resulted in little effort and failure.",
             "A long life means nothing if there is no one to remember you.",
             "To have come so far and failed is a great pity.",
             };

		// 5 seconds
		public const float DEFAULT_MESSAGE_TIME = 5.0f;
        /// <summary>
        /// A float, not an int. The longest-life summaries speak of reaching about a hundred.
        /// </summary>
        public const float MAX_AGE = 100.0f;
    }
}
