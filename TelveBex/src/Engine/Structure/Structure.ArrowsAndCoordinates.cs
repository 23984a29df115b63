using System;
using Microsoft.Office.Interop.Visio;
using TelveBex.Utility;
using TelveBex.Engine.Context;
namespace TelveBex.Engine.Structure
{
    public partial class Structure
    {
        //Map of index from arrow code to the number of degrees rotation required to align with the MassInterchange disconnected arrow. The return value will normally be 0, 5, or 10, or -5 or -10.
        private Int32 getLineArrowDirectionValue(Int32 arrowType)
        {
            // Falls through as 0 for any arrow code outside 0 to 45, so unknown or negative codes
            // get no rotation, the same as "No Arrow".
            Int32 correction = 0;

            // Horizontal From Left to Right
            switch (arrowType)
            {

                // No Arrow
                case 0:
                    correction = 0;
                    break;

                // Arrow from Right
                case 1:
                    correction = 10;
                    break;

                // Arrow at Left
                case 2:
                    correction = 10;
                    break;
                // Arrow at Left and Right
                case 3:
                    correction = 10;
                    break;

                // Ellipse Right
                case 4:
                    correction = 10;
                    break;

                // Ellipse At Left
                case 5:
                    correction = 10;
                    break;

                // Ellipse At Left + Right
                case 6:
                    correction = 10;
                    break;

                // Box Right
                case 7:
                    correction = 10;
                    break;

                // Box left
                case 8:
                    correction = 10;
                    break;

                // Box on both
                case 9:
                    correction = -10;
                    break;

                // Diamond Right
                case 10:
                    correction = -10;
                    break;

                // Diamond Left
                case 11:
                    correction = -10;
                    break;

                // Diamond Both
                case 12:
                    correction = 10;
                    break;

                // Symbol (X) Right
                case 13:
                    correction = 10;
                    break;

                // Symbol (X) Left
                case 14:
                    correction = 10;
                    break;

                // Symbol (X) Both
                case 15:
                    correction = 10;
                    break;

                // Only for conditional lines    
                // Dot Right
                case 16:
                    correction = 10;
                    break;

                // Dot Left
                case 17:
                    correction = 10;
                    break;

                // Dot Both
                case 18:
                    correction = 10;
                    break;

                // Parallel Bar Right
                case 19:
                    correction = 10;
                    break;

                // Parallel Bar Left
                case 20:
                    correction = -10;
                    break;

                // Parallel Bar Both
                case 21:
                    correction = -10;
                    break;

                // Added new arrow type with index 22, parallel bar both + Arrow Left 05 Oct 05
                // Parallel Bar Both
                case 22:
                    // A half step of -5 rather than -10; cases 34 and 38 use the same half step.
                    correction = -05;
                    break;


                // Diagonal From Left to Right Towards Lower Right
                // All the numbers from 23 to 33 are changed to negative because I am now checking if the shapesheet angle is in the 180 to 360 half of the compass instead of the 0 to 180 half of the compass
                // Arrow at Right
                case 23:
                    // Codes 23 to 38 are negative throughout except the half steps, so a caller
                    // adding this value expects the angle measured in the 180 to 360 half.
                    correction = -10;
                    break;

                // Arrow at Lower Left
                case 24:
                    correction = -10;
                    break;

                // Arrow at both
                case 25:
                    correction = -10;
                    break;

                // Ellipse Right
                case 26:
                    correction = -10;
                    break;

                // Ellipse Left
                case 27:
                    correction = -10;
                    break;

                // Ellipse Both
                case 28:
                    correction = -10;
                    break;

                // Box Right
                case 29:
                    correction = -10;
                    break;

                // Box Left
                case 30:
                    correction = -10;
                    break;

                // Box Both
                case 31:
                    correction = -10;
                    break;

                // Diamond
                case 32:
                    correction = -10;
                    break;

                // X is the same degree as arrow
                // X Right + Arrow Left
                case 33:
                    correction = -10;
                    break;

                // X Both
                case 34:
                    correction = -05;
                    break;

                // Vertical From top top Bottom
                // Arrow Bottom
                case 35:
                    correction = -10;
                    break;

                // Arro both
                case 36:
                    correction = -10;
                    break;

                // Circle Bottom
                case 37:
                    correction = -10;
                    break;

                // Circle Both
                case 38:
                    correction = -05;



                    break;

                // Diagonal from Left to Right Towards Upper Right
                // Negative Degree Values

                // Arrow Right
                case 39:
                    // In this last group signs are mixed: 39, 40 and 43 to 45 add 10 while 41 and
                    // 42 subtract 10, so the sign cannot be inferred from the group.
                    correction = 10;
                    break;

                // Arrow Upper Left
                case 40:
                    correction = 10;
                    break;

                // Arrow both
                case 41:
                    correction = -10;
                    break;

                // Circle Right
                case 42:
                    correction = -10;
                    break;

                // Circle left
                case 43:
                    correction = 10;
                    break;

                // Circle both
                case 44:
                    correction = 10;
                    break;

                // Diamond
                case 45:
                    correction = 10;
                    break;

            }
            // Always one of 0, 10, -10 or -5; callers can rely on the magnitude never exceeding
            // 10.
            return correction;
        }
        #region PROPS
        public bool CreateValidationConnectionReport
        {
            get { return _CreateValidationConnectionReport; }
            set { _CreateValidationConnectionReport = value; }
        }

        public Reporting.HTML.HtmlValidationConnectionReport ValidationConnectionReport
        {
            get { return _ValidationConnectionReport; }

            set { _ValidationConnectionReport = value; }
        }
        #endregion

        /// <summary>
        /// Holds a drawing rectangle, a sheet size and a screen rectangle so drawing units can be
        /// scaled to pixels. As a struct it is copied on assignment, so changes made to a copy do
        /// not reach the original.
        /// </summary>
        public struct CoordConversionData
        {
            #region VARS
            private double mDrawingLeft;
            private double mDrawingTop;
            private double mDrawingWidth;
            private double mDrawingHeight;

            private double mSheetWidth;
            private double mSheetHeight;

            private int mScreenLeft;
            private int mScreenTop;
            private int mScreenWidth;
            private int mScreenHeight;
            #endregion

            /// <summary>
            /// A default struct has all fields zero, which makes PixelsPerUnitX and PixelsPerUnitY
            /// divide by zero; call this first so widths and heights start at 1 and the ratios
            /// start at 1.
            /// </summary>
            public void Initialize()
            {

                mDrawingLeft = 0;
                mDrawingTop = 0;
                mDrawingWidth = 1;
                mDrawingHeight = 1;

                // Default sheet size 8.5 by 11 is used until a caller sets the real page size.
                mSheetWidth = 8.5;
                mSheetHeight = 11;

                mScreenLeft = 0;
                mScreenTop = 0;
                mScreenWidth = 1;
                mScreenHeight = 1;
            }

            #region PROPS
            public double PixelsPerUnitX
            {
                // Int divided by double gives a double, so no integer truncation: ScreenWidth 800
                // over DrawingWidth 8.5 gives about 94.1 pixels per unit. A DrawingWidth of 0
                // yields infinity rather than an exception.
                get { return (ScreenWidth / DrawingWidth); }
            }

            public double PixelsPerUnitY
            {
                // Same rule as the X ratio; ScreenHeight 1100 over DrawingHeight 11 gives 100.
                get { return (ScreenHeight / DrawingHeight); }
            }

            public double DrawingLeft
            {
                get { return mDrawingLeft; }
                set { mDrawingLeft = value; }
            }

            public double DrawingTop
            {
                get { return mDrawingTop; }
                set { mDrawingTop = value; }
            }

            public double DrawingWidth
            {
                get { return mDrawingWidth; }
                set { mDrawingWidth = value; }
            }

            public double DrawingHeight
            {
                get { return mDrawingHeight; }
                set { mDrawingHeight = value; }
            }

            public int ScreenLeft
            {
                get { return mScreenLeft; }
                set { mScreenLeft = value; }
            }

            public int ScreenTop
            {
                get { return mScreenTop; }
                set { mScreenTop = value; }
            }

            public int ScreenWidth
            {
                get { return mScreenWidth; }
                set { mScreenWidth = value; }
            }

            public int ScreenHeight
            {
                get { return mScreenHeight; }
                set { mScreenHeight = value; }
            }

            public Double SheetWidth
            {
                get { return mSheetWidth; }
                set { mSheetWidth = value; }
            }

            public Double SheetHeight
            {
                get { return mSheetHeight; }
                set { mSheetHeight = value; }
            }
            #endregion

        }
    }
}
