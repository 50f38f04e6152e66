/*
 * Picks toolbar images by the Revit UI theme and converts GDI+ images and icons into WPF
 * BitmapImage objects for ribbon buttons. The SetTheme methods read LoadApplication._UITHEME,
 * take the B image when it is Dark, and pass it to NewBitmapImage. NewBitmapImage encodes the
 * image as PNG in memory and decodes it with OnLoad caching, so the stream can be closed right
 * away. Converting a bitmap runs through McData._STALHREAD, and the caller waits for it to finish.
 */
using System.Drawing;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Quavevia.Revit.DB;
using Revitools;
using NLog.LayoutRenderers;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Quavevia.Revit.DB
{
    public static class McImage
    {
        #region GetByTheme(this McBitmapItem mcicon)
        public static System.Drawing.Bitmap GetByTheme(this McBitmapItem mcicon)
        {
            // Only the 32 pixel images are returned, and every theme other than Dark gets the
            // normal one.
            return LoadApplication._UITHEME == UITheme.Dark? mcicon.Bitmap32B: mcicon.Bitmap32;
        }
        #endregion
        #region SetTheme(this McIconItem mcicon,PushButton pb)
        public static void SetTheme(this McIconItem mcicon,PushButton pb)
        {
            // Image and LargeImage both get the same 32 pixel image.
            pb.LargeImage = pb.Image = LoadApplication._UITHEME == UITheme.Dark? 
                McImage.NewBitmapImage(mcicon.Icon32B,32):
                McImage.NewBitmapImage(mcicon.Icon32, 32);
        }
        #endregion
        #region SetTheme(this McBitmapItem mcicon,PushButton pb)
        /// <summary>
        /// A failure while converting or assigning the image is logged through McDebug.Log and
        /// swallowed, so the button keeps whatever images it had before.
        /// </summary>
        public static void SetTheme(this McBitmapItem mcicon, PushButton pb)
        {
            try
            {

                var b = LoadApplication._UITHEME == UITheme.Dark ?
                    mcicon.Bitmap32B :
                    mcicon.Bitmap32;
                pb.LargeImage = pb.Image = McImage.NewBitmapImage(b, 32);
            }
            catch (Exception e)
            {
                McDebug.Log(e);
            }
        }
        #endregion

        /// <summary>
        /// Grays the caller's bitmap in place and returns a new Bitmap copied from the gray result.
        /// </summary>
        private static Bitmap iToGrayScale(object a)
        {
            var bitmap = a as System.Drawing.Bitmap;
            BitmapExt.ToGrayScale(bitmap);
            return new Bitmap(bitmap);
        }
        /// <summary>
        /// Expects an object array holding an image and a boxed int pixel size. It returns its
        /// result by replacing slot 0 with the BitmapImage. A pixel value that is not an int leaves
        /// the decode size unset, so the image keeps its own size.
        /// </summary>
        private static void CreateBitmapImage(object a)
        {
            var b = (object[])a;
            var image = b[0] as System.Drawing.Image;
            var pixels = b[1] as int?;
            var uri = new BitmapImage();
            using (var memory = new MemoryStream())
            {
                image.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                // The stream must be rewound after saving, or decoding would start at its end and
                // find no data.
                memory.Position = 0;
                uri.BeginInit();
                uri.StreamSource = memory;
                // OnLoad makes EndInit read the whole stream, which is why the using block can
                // dispose the stream straight afterwards.
                uri.CacheOption = BitmapCacheOption.OnLoad;
                if (pixels != null)
                {
                    // Setting both decode dimensions forces a square; for example 32 gives 32 by
                    // 32 whatever the source's aspect ratio.
                    uri.DecodePixelHeight = uri.DecodePixelWidth = pixels.Value;
                }
                uri.EndInit();
            }
            b[0] = uri;
        }
        #region Newbitmap
        #region Newbitmap(string imageName,int pixels)
        /// <summary>
        /// imageName is resolved against McData.__ASSEMBLYDIRECTORY, and a missing file gives null,
        /// which callers must handle.
        /// </summary>
        public static BitmapImage NewBitmapImage(string imageName,int pixels)
        {
            var file = Path.Combine(McData.__ASSEMBLYDIRECTORY.FullName, imageName);
            if (!File.Exists(file)) return null;
            var uri = new BitmapImage();
            using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                uri.BeginInit();
                uri.StreamSource = fileStream;
                uri.CacheOption = BitmapCacheOption.OnLoad;
                uri.DecodePixelHeight = uri.DecodePixelWidth = pixels;
                uri.EndInit();
            }
            return uri;
        }
        #endregion
        #region NewBitmapImage(Icon img,int pixels)
        public static BitmapImage NewBitmapImage(System.Drawing.Icon img,int pixels)
        {
            var uri = new BitmapImage();
            using (var memory = new MemoryStream())
            {
                // ToBitmap takes the icon's current image, decoded at the size asked for.
                img.ToBitmap().Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;
                uri.BeginInit();
                uri.StreamSource = memory;
                uri.CacheOption = BitmapCacheOption.OnLoad;
                uri.DecodePixelHeight = uri.DecodePixelWidth = pixels;
                uri.EndInit();
            }
            return uri;
        }
        #endregion
        #region NewBitmapImage(System.Drawing.Image img,int pixels)
        public static BitmapImage NewBitmapImage(System.Drawing.Image img,int pixels)
        {
            //https://stackoverflow.com/questions/22499407/how-to-display-a-bitmap-in-a-wpf-image
            var a = new object[] { img, pixels };
            // The array carries the image in and the BitmapImage back out. Wait blocks the caller
            // until CreateBitmapImage has run, and if slot 0 was not replaced the as-cast returns
            // null.
            var t = McData._STALHREAD.Run(CreateBitmapImage, a);
            t.Wait();
            return a[0] as BitmapImage;
        }
        #endregion
        #region ConvertBitmapToBitmapSource(System.Drawing.Bitmap bmp)
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static System.Windows.Media.Imaging.BitmapSource ConvertBitmapToBitmapSource(this System.Drawing.Bitmap bmp)
        {
            //https://stackoverflow.com/questions/22499407/how-to-display-a-bitmap-in-a-wpf-image
            IntPtr hBitmap = bmp.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(bmp.Width, bmp.Height));
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
        #endregion
        #endregion
    }
}
