/*
 * Turns image files, GDI+ icons and images, and bitmaps into WPF bitmap objects. The
 * NewBitmapImage overloads decode the image to a square of pixels by pixels. The in-memory
 * overloads first serialize the source into a MemoryStream, which becomes the BitmapImage's
 * stream.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Quavevia.Revit.DB
{
    public static class McImage
    {
        public static BitmapImage NewBitmapImage(string imageName, int pixels)
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            // new Uri needs an absolute path or URI; a relative name throws UriFormatException.
            img.UriSource = new Uri(imageName);
            // Setting both decode sizes makes the result square, so a non-square source is
            // stretched.
            img.DecodePixelHeight = pixels;
            img.DecodePixelWidth = pixels;
            img.EndInit();
            return img;
        }

        public static BitmapImage NewBitmapImage(System.Drawing.Icon img, int pixels)
        {
            MemoryStream ms = new MemoryStream();
            img.Save(ms);
            ms.Position = 0;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = ms;
            bi.DecodePixelHeight = pixels;
            bi.DecodePixelWidth = pixels;
            bi.EndInit();
            return bi;
        }

        public static BitmapImage NewBitmapImage(System.Drawing.Image img, int pixels)
        {
            MemoryStream ms = new MemoryStream();
            // Saving as PNG keeps transparency through the stream.
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = ms;
            bi.DecodePixelHeight = pixels;
            bi.DecodePixelWidth = pixels;
            bi.EndInit();
            return bi;
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        internal static System.Windows.Media.Imaging.BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bmp)
        {
            // Copies the image through a GDI bitmap handle of bmp, over the whole image with no
            // resizing.
            IntPtr hBitmap = bmp.GetHbitmap();
            try
            {
                System.Windows.Media.Imaging.BitmapSource returnSource =
                    System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                      IntPtr.Zero,
                      System.Windows.Int32Rect.Empty,
                      System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                return returnSource;
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
    }
}
