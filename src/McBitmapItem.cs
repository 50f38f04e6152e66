/*
 * Holds one toolbar image at 32 and 16 pixels, each in a normal and a B form. McImage returns
 * Bitmap32B when the Revit UI theme is dark and Bitmap32 otherwise. The constructors either take
 * all four bitmaps, make the 16 pixel pair by scaling the 32 pixel pair, or reuse one bitmap in
 * every slot.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Quavevia.Revit.DB;
using NLog.LayoutRenderers;

namespace Quavevia.Revit.DB
{
    public class McBitmapItem
    {
        #region Members
        /// <summary>
        /// The fields are readonly and set only by the constructors, so an item never changes its
        /// images after it is built.
        /// </summary>
        readonly Bitmap b32;
        readonly Bitmap b16;
        readonly Bitmap b32b;
        readonly Bitmap b16b;
        #endregion
        #region Properties
        public Bitmap Bitmap16 {get{ return this.b16; } } 
        public Bitmap Bitmap32 {get{ return this.b32; } } 
        public Bitmap Bitmap16B {get{ return this.b16b; } } 
        public Bitmap Bitmap32B {get{ return this.b32b; } } 
        public Bitmap Bitmap {get{ return this.b32; } }
        /// <summary>
        /// The 16 pixel image as an item of its own, squared to 16 by 16.
        /// </summary>
        public McBitmapItem GetSmallSquareMcBitmap()
        {
            return new McBitmapItem(new Bitmap(this.b16, 16, 16));
        }
        #endregion
        #region Combine
        #region McBitmapItem(Bitmap bitmap32, Bitmap bitmap16, Bitmap bitmap32b, Bitmap bitmap16b)
        public McBitmapItem(Bitmap bitmap32, Bitmap bitmap16, Bitmap bitmap32b, Bitmap bitmap16b)
        {
            this.b32 = bitmap32;
            this.b16 = bitmap16;
            this.b32b = bitmap32b;
            this.b16b = bitmap16b;
        }
        #endregion
        #region McBitmapItem(Bitmap bitmap32, Bitmap bitmap32b)
        public McBitmapItem(Bitmap bitmap32, Bitmap bitmap32b)
        {
            // new Bitmap(source, 16, 16) makes scaled copies, so the 16 pixel images are separate
            // objects from the 32 pixel ones passed in.
            Bitmap bitmap16c = new Bitmap(bitmap32, 16, 16), bitmap16d = new Bitmap(bitmap32b, 16, 16);
            this.b32 = bitmap32;
            this.b16 = bitmap16c;
            this.b32b = bitmap32b;
            this.b16b = bitmap16d;
        }
        #endregion
        #region McBitmapItem(Bitmap bitmap32, Bitmap bitmap32b, bool UseTheme)
        /// <summary>
        /// Converts bitmap32 to grayscale in place before scaling, so the caller's bitmap is
        /// changed and its 16 pixel copy is gray too, while bitmap32b keeps its colours.
        /// </summary>
        public McBitmapItem(Bitmap bitmap32, Bitmap bitmap32b, bool UseTheme)
        {
            BitmapExt.ToGrayScale(bitmap32);
            Bitmap bitmap16c = new Bitmap(bitmap32, 16, 16), bitmap16d = new Bitmap(bitmap32b, 16, 16);
            this.b32 = bitmap32;
            this.b16 = bitmap16c;
            this.b32b = bitmap32b;
            this.b16b = bitmap16d;
        }
        #endregion
        #region McBitmapItem(Bitmap bitmap)
        /// <summary>
        /// All four properties return this one instance without resizing, so Bitmap16 is as large
        /// as the source.
        /// </summary>
        public McBitmapItem(Bitmap bitmap)
        {
            this.b32 = bitmap;
            this.b16 = bitmap;
            this.b32b = bitmap;
            this.b16b = bitmap;
        }
        #endregion
        #endregion
    }
}
