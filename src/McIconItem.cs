/*
 * Holds one toolbar icon at 32 and 16 pixels, each in a normal and a B form; McImage.SetTheme uses
 * the B form under the dark UI theme. The 16 pixel icons are either passed in or made from the 32
 * pixel ones.
 */
using System.Drawing;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Quavevia.Revit.DB;
using NLog.LayoutRenderers;

namespace Quavevia.Revit.DB
{
    public class McIconItem
    {
        #region Members
        readonly Icon i32;
        readonly Icon i16;
        readonly Icon i32b;
        readonly Icon i16b;
        #endregion
        #region Properties
        public Icon Icon16 {get{ return this.i16; } } 
        public Icon Icon32 {get{ return this.i32; } } 
        public Icon Icon16B {get{ return this.i16b; } } 
        public Icon Icon32B {get{ return this.i32b; } } 
        #endregion
        #region Combine
        #region McIconItem(Icon icon32, Icon icon16, Icon icon32b, Icon icon16b)
        public McIconItem(Icon icon32,Icon icon16, Icon icon32b, Icon icon16b)
        {
            this.i32 = icon32;
            this.i16 = icon16;
            this.i32b = icon32b;
            this.i16b = icon16b;
        }
        #endregion
        #region McIconItem(Icon icon32, Icon icon32b)
        public McIconItem(Icon icon32,Icon icon32b)
        {
            this.i32 = icon32;
            // new Icon(icon, Size) looks for a 16 by 16 image inside the source icon, so a
            // multi-size icon supplies its own small image.
            this.i16 = new Icon(icon32, new System.Drawing.Size(16, 16));
            this.i32b = icon32b;
            this.i16b = new Icon(icon32b, new System.Drawing.Size(16, 16));
        }
        #endregion
        #region McIconItem(Icon icon)
        /// <summary>
        /// One icon serves both themes, but the two 16 pixel icons are separate objects made from
        /// it.
        /// </summary>
        public McIconItem(Icon icon)
        {
            this.i32 = icon;
            this.i16 = new Icon(icon, new System.Drawing.Size(16, 16));
            this.i32b = icon;
            this.i16b = new Icon(icon, new System.Drawing.Size(16, 16));
        }
        #endregion
        #endregion
    }
}
