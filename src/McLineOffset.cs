/*
 * Holds a base line and a width. On EditWidth it offsets the base line and two further lines,
 * joins the offsets into a closed CurveLoop and triangulates that loop. The constructor only
 * stores the line and the width. CurveLoop and Triangles stay null until EditWidth runs, and Line1
 * and Line2 must be set before EditWidth because it offsets all three lines.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Quavevia.Revit.DB
{
    public class McLineOffset
    {
        /// <summary>
        /// The base line is readonly; only the width, the two extra lines and the derived outline
        /// can change.
        /// </summary>
        private readonly Line _line;
        private Line _line1;
        private Line _line2;
        private double _width;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public McLineOffset(Autodesk.Revit.DB.Line pline, double w)
        {
this._line = pline;
this._width = w;
        }
        private Autodesk.Revit.DB.CurveLoop _curveLoop;

        private System.Collections.Generic.List<Autodesk.Revit.DB.CurveLoop> _triangles;
        public Autodesk.Revit.DB.CurveLoop CurveLoop
        {
[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
return this._curveLoop;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
this._curveLoop = value;
            }
        }
        public List<Autodesk.Revit.DB.CurveLoop> Triangles
        {            
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
return this._triangles;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
this._triangles = value;
            }
        }
        public Autodesk.Revit.DB.Line Line
        {
[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
return this._line;
            }
        }
        public Autodesk.Revit.DB.Line Line1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
return this._line1;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
this._line1 = value;
            }
        }
        public Autodesk.Revit.DB.Line Line2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
return this._line2;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
this._line2 = value;
            }
        }
        /// <summary>
        /// The private setter means the width changes only through the constructor or EditWidth.
        /// </summary>
        public double Width
        {
[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
return this._width;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
this._width = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EditWidth(double width)
        {
// Each line is offset by the signed width in the plane whose normal is BasisZ. A null Line1 or
// Line2 makes CreateOffset throw NullReferenceException.
this.Width = width; var stampV = new[] { Line, Line1, Line2 }.Select(line => line.CreateOffset(width, XYZ.BasisZ)).ToList();
// Only when Sign() returns 1 is the width passed unchanged. Otherwise it is negated, so a width of
// -2 offsets by -2 but builds the loop with 2, and a width of 0 passes 0. Width itself keeps the
// signed value.
if (width.Sign() == 1)
this.CurveLoop = stampV.CreateCurveLoop(this.Width);

else
this.CurveLoop = stampV.CreateCurveLoop(this.Width * -1);
// Triangles are recomputed from the new loop so the two stay consistent.
this.Triangles = this.CurveLoop.Triangulate().ToList();
        }
    }
}
