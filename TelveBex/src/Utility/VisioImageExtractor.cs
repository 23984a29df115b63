using System;
using System.Drawing;
using System.Resources;
using stdole;
using System.Windows.Forms;

namespace TelveBex.Utility
{
    public struct structLocationAndSize
    {
        public double dWidth;
        public double dHeight;
        public double dXCenter;
        public double dYCenter;
        /// <summary>
        /// Returns the coordinates of the bottom left and top rigth corners of the frame
        /// defined by this structure
        /// </summary>
        /// <returns></returns>
        public structCoordinates GetCoordinates()
        {
            structCoordinates xRet;
            // This assumes Y grows upward, so the bottom edge has the smaller Y. Example: centre
            // (5,5) with size 4x2 gives (3,4) to (7,6).
            xRet.dBottomLeftX = dXCenter - dWidth / 2.0;
            xRet.dBottomLeftY = dYCenter - dHeight / 2.0;
            xRet.dTopRightX = dXCenter + dWidth / 2.0;
            xRet.dTopRightY = dYCenter + dHeight / 2.0;
            return xRet;
        }
    }//public struct structLocationAndSize

    public struct structCoordinates
    {
        public double dBottomLeftX;
        public double dBottomLeftY;
        public double dTopRightX;
        public double dTopRightY;

        /// <summary>
        /// Returns the location (center position) and the size of the frame
        /// defined by this structure
        /// </summary>
        /// <returns></returns>
        public structLocationAndSize GetLocationAndSize()
        {
            structLocationAndSize xRet = new structLocationAndSize();
            // A top-right corner left of or below the bottom-left corner yields a negative width
            // or height, and that value is carried into the centre without checking.
            xRet.dWidth = dTopRightX - dBottomLeftX;
            xRet.dHeight = dTopRightY - dBottomLeftY;
            xRet.dXCenter = dBottomLeftX + xRet.dWidth / 2.0;
            xRet.dYCenter = dBottomLeftY + xRet.dHeight / 2.0;
            return xRet;
        }
    }//public struct structCoordinates

    public class VisioImageExtractor
    {
        protected VisioImageExtractor()
        {

        }//protected VisioImageExtractor()


        /// <summary>
        /// Returns a .NET GDI image from an OLE picture. The image is scaled down, keeping its
        /// proportions, when it is larger than the preferred size; otherwise its own size is used.
        /// Returns null if the picture could not be converted.
        /// </summary>
        /// <param name="picture"></param>
        /// <param name="preferredWidth"></param>
        /// <param name="preferredHeight"></param>
        public static System.Drawing.Image GetImage(stdole.IPictureDisp picture, int preferredWidth, int preferredHeight)
        {
            stdole.StdPicture xPicture;

            try
            {
                // Any IPictureDisp that is not a StdPicture falls through and the method returns
                // null.
                xPicture = picture as StdPicture;
                if (xPicture != null)
                {
                    // First get the image converted from the picture
                    Image xPictureImage = VisioImageExtractor.VisioImageConverter.IPictureToImage(xPicture);
                    if (xPictureImage != null)
                    {
                        // See if the calling code specified a desired width and height
                        // and the image is larger than that size
                        if (preferredWidth > 0 && preferredHeight > 0 &&
                            (xPictureImage.Width > preferredWidth || xPictureImage.Height > preferredHeight))
                        {
                            // Both deltas are positive only when each side overflows. The side
                            // that needs the smaller scale factor becomes the fixed side, and the other
                            // side is derived from the aspect ratio. Example: 800x400 into 200x200
                            // gives factors 0.25 and 0.5, so the height becomes 200*400/800 = 100.
                            int iDeltaWidth = xPictureImage.Width - preferredWidth;
                            int iDeltaHeight = xPictureImage.Height - preferredHeight;

                            // Find the side with the smallest scale factor
                            if ((double)preferredWidth * xPictureImage.Height <= (double)preferredHeight * xPictureImage.Width)
                            {
                                // Base the height on the delta width ratio
                                preferredHeight = Convert.ToInt32(((double)preferredWidth *
                                    (double)xPictureImage.Height) / xPictureImage.Width);
                            }
                            else
                            {
                                // Base the width on the delta height ratio
                                preferredWidth = Convert.ToInt32(((double)preferredHeight *
                                    (double)xPictureImage.Width) / xPictureImage.Height);
                            }
                        }
                        else
                        {
                            // Nothing specified or the image already fits, use internal picture size
                            preferredWidth = xPictureImage.Width;
                            preferredHeight = xPictureImage.Height;
                        }

                        // Always scale down otherwise you get blurry images.
                        return xPictureImage.GetThumbnailImage(preferredWidth, preferredHeight,
                            new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
                    }
                }
            }
            catch (VelteviaException BException)
            {
                BException.TraceError();
                return null;
            }
            catch (Exception e)
            {
                // Any other failure is wrapped so that it is traced the same way, and callers
                // always see null rather than an exception.
                VelteviaException BException = new VelteviaException(e);
                BException.TraceError();
                return null;
            }
            return null;
        }


        /// <summary>
        /// Returning false tells GDI+ never to abort the thumbnail. The delegate is required even
        /// though it is never meant to cancel.
        /// </summary>
        protected static bool ThumbnailCallback()
        {
            return false;
        }





        /// <summary>
        /// A class for converting images from/to IPictureDisp/Image
        /// </summary>
        private sealed class VisioImageConverter : AxHost
        {
            /// <summary>
            /// AxHost is subclassed only to reach its protected static picture conversion helpers.
            /// The null CLSID means no control is ever hosted, and the private constructor keeps
            /// the class from being created.
            /// </summary>
            private VisioImageConverter() : base(null) { }

            public static stdole.IPictureDisp ImageToIPicture(System.Drawing.Image image)
            {
                return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
            }

            public static System.Drawing.Image IPictureToImage(stdole.StdPicture picture)
            {
                return System.Runtime.InteropServices.Marshal.IsComObject(picture) ? AxHost.GetPictureFromIPicture(picture) : picture.Image;
            }
        }//private sealed class VisioImageConverter : AxHost


    }//public class VisioImageExtractor
}
