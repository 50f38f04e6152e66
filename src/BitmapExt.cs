/*
 * Edits bitmap pixels in place: the locked pixel buffer is copied into a byte array, changed with
 * Parallel.For, and copied back before unlocking. ToGrayScale applies luma weights to 24 and 32
 * bit images, and ChangeColour swaps one exact RGB colour for another.
 */
using System.Collections.Concurrent;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Windows;

namespace Quavevia.Revit.DB
{
    public static class BitmapExt
    {
        #region Convert Grayscale
        #region ToGrayScale(Bitmap Bmp)
        public static void ToGrayScale(Bitmap Bmp)
        {
            //https://stackoverflow.com/questions/1765896/how-to-convert-an-image-to-grayscale
            var rct = new Rectangle(0, 0, Bmp.Width, Bmp.Height);
            // Locks in the bitmap's own format, so the byte layout depends on that format. Only 24
            // and 32 bits per pixel are changed; other formats are copied back unchanged.
            var bd = Bmp.LockBits(rct, ImageLockMode.ReadWrite, Bmp.PixelFormat);
            var pt = bd.Scan0;
            int cb = bd.Stride * bd.Height;
            byte[] rbv = new byte[cb];
            System.Runtime.InteropServices.Marshal.Copy(pt, rbv, 0, cb);
            int ps = Bitmap.GetPixelFormatSize(bd.PixelFormat);
            if (ps == 32 || ps == 24)
            {
                int step = ps / 8;
                // Rows are walked by the stride, so the padding at the end of a row is never read as a pixel.
                Parallel.For(0, bd.Height * bd.Width, (p) =>
                {
                    int i = (p / bd.Width) * bd.Stride + (p % bd.Width) * step;
                    // Bytes run blue, green, red, weighted 0.299 R + 0.587 G + 0.114 B. Example: R
                    // 200, G 100, B 50 gives 59.8 + 58.7 + 5.7 = 124.2, cast down to 124. Alpha in
                    // 32 bit data is left as it is.
                    byte gray = (byte)(0.299 * rbv[i + 2] + 0.587 * rbv[i + 1] + 0.114 * rbv[i]);
                    rbv[i] = gray;
                    rbv[i + 1] = gray;
                    rbv[i + 2] = gray;
                });
            }
            // The copy back must happen before UnlockBits; without it the edits stay only in the
            // array.
            System.Runtime.InteropServices.Marshal.Copy(rbv, 0, pt, cb);
            Bmp.UnlockBits(bd);
        }
        #endregion
        #endregion
        #region Bitmap Source
        #region ChangeColour(this Bitmap bmp, byte inColourR, byte inColourG, byte inColourB, byte outColourR, byte outColourG, byte outColourB)
        /// <summary>
        /// Locks as 32 bit ARGB whatever the stored format, so bytesPerPixel is 4 and the layout is
        /// B, G, R, A. Alpha is neither compared nor changed. Example: in (0, 0, 0) and out (255,
        /// 255, 255) turn every black pixel white, semi-transparent ones included.
        /// </summary>
        public static void ChangeColour(this Bitmap bmp, byte inColourR, byte inColourG, byte inColourB, byte outColourR, byte outColourG,byte outColourB)
        {
            var bitmapData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var bytesPerPixel = System.Drawing.Bitmap.GetPixelFormatSize(bitmapData.PixelFormat) / 8;
            var heightInPixels = bitmapData.Height;
            var widthInPixels = bitmapData.Width;
            var stride = bitmapData.Stride;
            var bytes = new byte[stride * heightInPixels];
            System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, bytes, 0, bytes.Length);
            // Rows are split across threads, and each row writes only its own bytes, so no locking
            // is needed.
            Parallel.For(0, heightInPixels, y =>
            {
                for (int x = 0; x < widthInPixels; x++)
                {
                    // Indexing by stride skips any padding at the end of a row, so padding is
                    // never read as a pixel.
                    var i = y * stride + x * bytesPerPixel;
                    if (bytes[i + 2] == inColourR && bytes[i + 1] == inColourG && bytes[i] == inColourB)
                    {
                        bytes[i] = outColourB;
                        bytes[i + 1] = outColourG;
                        bytes[i + 2] = outColourR;
                    }
                }
            });
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, bitmapData.Scan0, bytes.Length);
            bmp.UnlockBits(bitmapData);
        }
        #endregion
        #endregion
    }
}
