/*
 * Reads the fields of a Revit schedule definition by walking its indices from zero to
 * GetFieldCount. It either collects every field in order or returns the first field that matches a
 * display name or a built-in parameter. The lookups return null instead of throwing when no field
 * matches.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Quavevia.Revit.DB
{
    public static class CaltatraSchedule
    {
        /// <summary>
        /// Get all shecule fields from ViewSchedule
        /// </summary>
        /// <param name="viewSchedule"></param>
        /// <returns></returns>
        public static List<ScheduleField> GetFields(this ViewSchedule viewSchedule)
        {
            var schedulefields = new List<ScheduleField>();
            // Fields are added in definition order, so list index i matches the field index used
            // by the schedule definition.
            for (int i = 0; i < viewSchedule.Definition.GetFieldCount(); i++)
            {
                schedulefields.Add(viewSchedule.Definition.GetField(i));
            }
            return schedulefields;
        }
        /// <summary>
        /// Get scheduleField By name
        /// </summary>
        /// <param name="viewSchedule"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ScheduleField GetFieldBy(this ViewSchedule viewSchedule, string name)
        {
            for (int i = 0; i < viewSchedule.Definition.GetFieldCount(); i++)
            {
                var item = viewSchedule.Definition.GetField(i);
                // Exact, case-sensitive comparison of the field's display name; when names repeat,
                // the earliest matching field wins.
                if (item.GetName() == name)
                    return item;
            }
            return null;
        }
        /// <summary>
        /// Get scheduleField By BuiltInParameter
        /// </summary>
        /// <param name="viewSchedule"></param>
        /// <param name="bip"></param>
        /// <returns></returns>
        public static ScheduleField GetFieldBy(this ViewSchedule viewSchedule, BuiltInParameter bip)
        {
            for (int i = 0; i < viewSchedule.Definition.GetFieldCount(); i++)
            {
                var item = viewSchedule.Definition.GetField(i);
                // Both the label of the built-in parameter and its element id must match, so a
                // field that only shares the label text is skipped.
                if (item.GetName() == LabelUtils.GetLabelFor(bip) && item.ParameterId.IntegerValue == new ElementId(bip).IntegerValue)
                    return item;
            }
            return null;
        }
    }
}
