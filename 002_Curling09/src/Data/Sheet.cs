/*
 * Holds a curling sheet's measurements in metres and enforces some minimums in the setters.
 * Length, the foot-line distances and the line thicknesses store the absolute value of what is
 * assigned. Width and the two tee-line distances throw ArgumentOutOfRangeException at or below
 * their limits. A new instance starts with every field at zero, including the ones those setters
 * would reject, so callers must assign them before relying on them.
 */
using System;

using Microsoft.Xna.Framework;

namespace Curling09.Data
{
    public class Sheet
    {
        public class SheetDimensions
        {
            /// <summary>
            /// Foot lengths in metres: 0.3048 times 1, 4, 8 and 12.
            /// </summary>
            public const float OneFoot = 0.3048f;
            public const float FourFoot = 1.2192f;
            public const float EightFoot = 2.4384f;
            public const float TwelveFoot = 3.6576f;

            private float length;
            private float width;
            private float halfWidth;
            private float footLineToBackLine;
            private float footLineToHack;
            private float backLineToTeeLine;
            private float teeLineToHogLine;
            private float hogLineThickness;
            private float otherLineThickness;

            public float Length
            {
                get { return length; }
                // Negative values are flipped rather than rejected, so -45 is stored as 45.
                set { length = Math.Abs(value); }
            }

            public float Width
            {
                get { return width; }
                set 
                {
                    // The limit is the 12-foot ring, 3.6576 m; a value equal to it, and any
                    // negative value, throws.
                    if (value <= TwelveFoot)
                        throw new ArgumentOutOfRangeException("Width", "Sheet width must be greater than the width of the 12-foot ring");
                    width = value;
                    // Cached here because HalfWidth has no setter and only changes when Width is
                    // set; a width of 4.75 gives 2.375.
                    halfWidth = value / 2.0f;
                }
            }

            public float HalfWidth
            {
                get { return halfWidth; }
            }

            public float FootLineToBackLine
            {
                get { return footLineToBackLine; }
                set { footLineToBackLine = Math.Abs(value); }
            }

            public float FootLineToHack
            {
                get { return footLineToHack; }
                set { footLineToHack = Math.Abs(value); }
            }

            public float BackLineToTeeLine
            {
                get { return backLineToTeeLine; }
                set 
                {
                    // 1.8288 is 6 × 0.3048, so exactly 6 feet throws. Unlike the Math.Abs setters,
                    // this one rejects negative values too.
                    if (value <= 1.8288f)
                        throw new ArgumentOutOfRangeException("BackLineToTeeLine", "There must be at least 6 feet between the back line and the tee line");
                    backLineToTeeLine = value; 
                }
            }

            public float TeeLineToHogLine
            {
                get { return teeLineToHogLine; }
                set
                { 
                    if (value <= 1.8288f)
                        throw new ArgumentOutOfRangeException("TeeLineToHogLine", "There must be at least 6 feet between the tee line and the hog line");
                    teeLineToHogLine = value; 
                }
            }

            /// <summary>
            /// Hog lines should be 4 inches thick according to the USCA standards
            /// </summary>
            public float HogLineThickness
            {
                get { return hogLineThickness; }
                set { hogLineThickness = Math.Abs(value); }
            }

            /// <summary>
            /// All other lines should be 2 inches thick according to the USCA standards
            /// </summary>
            public float OtherLineThickness
            {
                get { return otherLineThickness; }
                set { otherLineThickness = Math.Abs(value); }
            }
        }

        /// <summary>
        /// The private setter keeps one SheetDimensions per sheet; callers change values through
        /// that instance's properties.
        /// </summary>
        public SheetDimensions Dimensions { get; private set; }
        
        public Sheet()
        {
            Dimensions = new SheetDimensions();
        }
    }
}
