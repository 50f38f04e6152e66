/*
 * Pairs a schedule field with a sort order and keeps the field's name, read once when the object
 * is built.
 */
using Autodesk.Revit.DB;

namespace Quavevia.Revit.DB
{
    public class FieldSortGrouping
    {
        public string Name { get; }
        public ScheduleSortOrder SortOrder { get; }
        public ScheduleField Field { get; }
        public FieldSortGrouping(ScheduleField field, ScheduleSortOrder sortorder)
        {
            Field = field;
            SortOrder = sortorder;
            Name = field.GetName();

        }
    }
}
