/*
 * A view filter together with the link it is applied to (null for the active model), and a view
 * filter as it is applied to a view: its colour, transparency and line colouring, and whether it is
 * enabled and visible there.
 */
using Autodesk.Revit.DB;
using Color = System.Drawing.Color;

namespace Quavevia.Revit.DB
{
    public class McParameterFilterElement
    {
        public ParameterFilterElement Filter { get; }
        public RevitLinkInstance LinkElement { get; }

        public McParameterFilterElement(ParameterFilterElement filter, RevitLinkInstance rlink)
        {
            Filter = filter;
            LinkElement = rlink;
        }
    }

    public class McParameterFilterGraphic
    {
        public ParameterFilterElement Filter { get; }
        public View View { get; }
        public Color Color { get; }
        public int Transparency { get; }
        public bool IsLinesColorByFill { get; }
        public bool IsEnabled => View.GetIsFilterEnabled(Filter.Id);
        public bool IsVisible => View.GetFilterVisibility(Filter.Id);

        public McParameterFilterGraphic(ParameterFilterElement filter, View view, Color color, int transparency, bool isLinesColorByFill)
        {
            Filter = filter;
            View = view;
            Color = color;
            Transparency = transparency;
            IsLinesColorByFill = isLinesColorByFill;
        }

        // The graphic of a filter applied to a view, read from its overrides.
        internal static McParameterFilterGraphic Get(ParameterFilterElement filter, View view)
        {
            OverrideGraphicSettings ogs = view.GetFilterOverrides(filter.Id);
            Autodesk.Revit.DB.Color c = ogs.SurfaceForegroundPatternColor, l = ogs.ProjectionLineColor;
            return new McParameterFilterGraphic(filter, view, Color.FromArgb(c.Red, c.Green, c.Blue), ogs.Transparency, l.IsValid && l.Red == c.Red && l.Green == c.Green && l.Blue == c.Blue);
        }
    }
}
