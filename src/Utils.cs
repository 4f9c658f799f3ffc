/*
 * Static helpers for reading one-tag-per-line XML-like text, drawing debug lines and boxes with
 * the debug texture, testing segment intersections, turning angles into vectors and printing
 * exceptions to the console. The typed parsers build on GetTypeAndStringValue, and the box helpers
 * build on DrawLine.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using SOLVEBEX.GUI;
using SOLVEBEX.ComponentClasses;
using SOLVEBEX.EntityTypes;

namespace SOLVEBEX
{
    class Utils
    {
        /// <summary>
        /// Returns the first non-empty tab-separated piece: "\t\t&lt;Name&gt;" gives
        /// "&lt;Name&gt;", text after a further tab is dropped, and an empty or all-tab line gives
        /// "".
        /// </summary>
        public static string StripLeadingTabs(string input_string)
        {            
            string[] split_string = input_string.Split(new[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
            
            if (split_string.Length > 0)
            {
                return split_string[0];
            }

            return "";
        }

        /// <summary>
        /// "\t&lt;Speed&gt;12&lt;/Speed&gt;" splits into Speed, 12 and /Speed, giving type "Speed"
        /// and value "12". "&lt;Level&gt;" gives type "Level" with an empty value, and a line
        /// starting "&lt;/" returns false.
        /// </summary>
        public static bool GetTypeAndStringValue(string input_string, out string type, out string value)
        {
            type = "";
            value = "";

            string[] split_string = input_string.Split(new[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (split_string.Length > 0 && !split_string[0].StartsWith("</"))
            {
                string[] split_string_again = split_string[0].Split(new[] { '<', '>' }, StringSplitOptions.RemoveEmptyEntries);
                type = split_string_again[0];

                if (split_string_again.Length == 3)
                {
                    value = split_string_again[1];
                }

                return true;
            }

            return false;
        }

        public static bool GetTypeAndIntValue(string input_string, out string type, out int value)
        {
            string val;
            if (Utils.GetTypeAndStringValue(input_string, out type, out val))
            {
                // Convert.ToInt32 throws FormatException on the empty value that an opening-only
                // tag produces.
                value = Convert.ToInt32(val);
                return true;
            }
            value = 0;
            return false;
        }

        public static bool GetTypeAndFloatValue(string input_string, out string type, out float value)
        {
            string val;
            if (Utils.GetTypeAndStringValue(input_string, out type, out val))
            {
                // Convert.ToSingle parses with the current culture's decimal separator and also
                // throws on an empty value.
                value = Convert.ToSingle(val);
                return true;
            }
            value = 0.0f;
            return false;
        }

        /// <summary>
        /// Stretches a one-pixel-wide strip of the debug texture by the segment length and rotates
        /// it by the atan2 angle. The origin's y of linewidth/2 (integer division, so 3 gives 1)
        /// centres the thickness. From (0,0) to (30,40), the strip is 50 long at about 0.927
        /// radians.
        /// </summary>
        public static void DrawLine(SpriteBatch sprite_batch, float x1, float y1, float x2, float y2, Color c, int linewidth, float depth = 0.0f)
        {
            Vector2 edge = new Vector2(x2 - x1, y2 - y1);
            float angle = (float)Math.Atan2(y2 - y1, x2 - x1);

            sprite_batch.Draw(Game1.GetDebugTexture(),
                new Vector2(x1, y1),
                new Rectangle(1, 1, 1, linewidth),
                c, angle,
                new Vector2(0.0f, linewidth / 2),
                new Vector2(edge.Length(), 1),
                SpriteEffects.None, depth);
        }

        public static void DrawLine(SpriteBatch sprite_batch, Vector2 startpos, Vector2 endpos, Color c, int linewidth, float depth = 0.0f)
        {
            Utils.DrawLine(sprite_batch, startpos.X, startpos.Y, endpos.X, endpos.Y, c, linewidth, depth);
        }

        public static void DrawBox(SpriteBatch sprite_batch, float x, float y, float width, float height, Color colour, int linewidth, float depth = 0.0f)
        {
            // The edges are drawn clockwise from the top-left corner.
            Utils.DrawLine(sprite_batch, x, y, x + width, y, colour, linewidth, depth);
            Utils.DrawLine(sprite_batch, x + width, y, x + width, y + height, colour, linewidth, depth);
            Utils.DrawLine(sprite_batch, x + width, y + height, x, y + height, colour, linewidth, depth);
            Utils.DrawLine(sprite_batch, x, y + height, x, y, colour, linewidth, depth);
        }

        public static void DrawBox(SpriteBatch sprite_batch, Rectangle rectangle, Color colour, int linewidth, float depth = 0.0f)
        {
            Utils.DrawLine(sprite_batch, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top, colour, linewidth, depth);
            Utils.DrawLine(sprite_batch, rectangle.Right, rectangle.Top, rectangle.Right, rectangle.Bottom, colour, linewidth, depth);
            Utils.DrawLine(sprite_batch, rectangle.Right, rectangle.Bottom, rectangle.Left, rectangle.Bottom, colour, linewidth, depth);
            Utils.DrawLine(sprite_batch, rectangle.Left, rectangle.Bottom, rectangle.Left, rectangle.Top, colour, linewidth, depth);
        }

        public static void DrawBoxFilled(SpriteBatch sprite_batch, Rectangle rectangle, Color colour)
        {
            // Stretches the whole debug texture over the rectangle, tinted by the colour.
            sprite_batch.Draw(Game1.GetDebugTexture(), rectangle, colour);
        }

        /*!
         @brief Check if two lines crosses.
         @return If they cross return true else return false.
         */
        public static bool LineIntersection(ref Vector2 a1, ref Vector2 a2, ref Vector2 b1, ref Vector2 b2, ref Vector2 intersection_point)
        {
            // r is the crossing's fraction along segment a and s its fraction along b, and both
            // must lie in 0..1. For a from (0,0) to (2,2) and b from (0,2) to (2,0): denominator
            // -8, both numerators -4, r=s=0.5, point (1,1). Collinear overlaps return false.
            double denominator = ((b2.Y - b1.Y) * (a2.X - a1.X) - (b2.X - b1.X) * (a2.Y - a1.Y));
            double numerator1 = ((b2.X - b1.X) * (a1.Y - b1.Y) - (b2.Y - b1.Y) * (a1.X - b1.X));
            double numerator2 = ((a2.X - a1.X) * (a1.Y - b1.Y) - (a2.Y - a1.Y) * (a1.X - b1.X));
            // Detect parallel or coincident lines.
            if (denominator == 0) return false;
            double r = numerator1 / denominator;
            double s = numerator2 / denominator;

            if ((r >= 0 && r <= 1) && (s >= 0 && s <= 1))
            {
                intersection_point.X = a1.X + ((float)r * (a2.X - a1.X));
                intersection_point.Y = a1.Y + ((float)r * (a2.Y - a1.Y));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Tests the segment against the four edges only, so a segment lying wholly inside the
        /// rectangle returns false.
        /// </summary>
        public static bool DoesLineBetweenPointsIntersectWithRectangle(ref Vector2 point1, ref Vector2 point2, ref Rectangle rect)
        {
            Vector2 top_left = new Vector2(rect.Left, rect.Top);
            Vector2 top_right = new Vector2(rect.Right, rect.Top);
            Vector2 bottom_left = new Vector2(rect.Left, rect.Bottom);
            Vector2 bottom_right = new Vector2(rect.Right, rect.Bottom);

            Vector2 intersection_placeholder = Vector2.Zero;
            if (Utils.LineIntersection(ref top_left, ref top_right, ref point1, ref point2, ref intersection_placeholder)
                || Utils.LineIntersection(ref top_left, ref bottom_left, ref point1, ref point2, ref intersection_placeholder)
                || Utils.LineIntersection(ref top_right, ref bottom_right, ref point1, ref point2, ref intersection_placeholder)
                || Utils.LineIntersection(ref bottom_left, ref bottom_right, ref point1, ref point2, ref intersection_placeholder)
                )
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Gives a unit vector. With screen y pointing down, increasing angles turn clockwise.
		/// </summary>
		public static Vector2 ConvertRadiansToVector(float radians)
		{
            float x = (float)Math.Cos(radians);
            float y = (float)Math.Sin(radians);
            return new Vector2(x, y);
		}

        public static void WriteExceptionInfo(Exception ex)
        {
            if (ex != null)
            {
                Console.WriteLine("Message: {0}", ex.Message);
                Console.WriteLine("Exception Type: {0}", ex.GetType().FullName);
                Console.WriteLine("Source: {0}", ex.Source);
                Console.WriteLine("StrackTrace: {0}", ex.StackTrace);
                Console.WriteLine("TargetSite: {0}", ex.TargetSite);
            }
        }

        /// <summary>
        /// Prints the outer exception, then every exception in the inner chain, with a header only
        /// before the first inner one.
        /// </summary>
        public static void DumpException(Exception ex)
        {
            Console.WriteLine("--------- Outer Exception Data ---------");
            Utils.WriteExceptionInfo(ex);

            ex = ex.InnerException;
            if (ex != null)
            {
                Console.WriteLine("--------- Inner Exception Data ---------");
                Utils.WriteExceptionInfo(ex);

                ex = ex.InnerException;
                while (ex != null)
                {
                    Utils.WriteExceptionInfo(ex);
                    ex = ex.InnerException;
                }
            }
        }
    }
}
