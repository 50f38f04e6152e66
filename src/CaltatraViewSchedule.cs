/*
 * Reads Revit schedule views into row models and works out which elements sit behind each schedule
 * row. It also builds schedules whose column headings live in the header section. GetRows and
 * GetRowsBy return McRow lists carrying text, colours, sizes and styles, and GetMergedCells probes
 * the cell positions from GetRows. GetRowsElements groups and orders elements through the private
 * parameter lookups, or hands off to GetRowsElements3 and GetRowsElements2, which delete body rows
 * inside rolled-back transactions. CreateHeaderSchedule runs InitColumns before CreateHeaders, so
 * the header is sized before the heading row is written.
 */
#region Namespaces
using Autodesk.Revit.DB;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Text;
using System.Drawing;
using Autodesk.Revit.DB.ExtensibleStorage;
#endregion // Namespaces

namespace Quavevia.Revit.DB
{
    public static class CaltatraViewSchedule
    {
        /// <summary>
        /// Builds one McRow per element that CaltatraElement.NestedElements returns, with one
        /// string per visible field in field order. Row order follows that element list, not the
        /// schedule's sorting. The styling pass then reads the Body section at whatever RowId and
        /// ColumnId each cell carries.
        /// </summary>
        public static List<McRow> GetRows(this ViewSchedule viewSchedule)
        {
            List<Element> nes = CaltatraElement.NestedElements(viewSchedule);
            // Hidden fields are dropped, so the string count per row matches the visible columns.
            // The Where filter is deferred and runs again on each enumeration below.
            var lst_field = CaltatraSchedule.GetFields(viewSchedule).Where(x => !x.IsHidden);
            var count_column = lst_field.Count();
            var lst_mcra = new List<McRow>();
            foreach (var ne in nes)
            {
                var lst_str = new List<string>();
                foreach (var fi in lst_field)
                {
                    var name = fi.GetName();
                    // The null-conditional and the coalesce give an empty string when the element
                    // has no parameter of that name, so every row keeps the full column count.
                    lst_str.Add(ne.LookupParameterTypeOrInst(name)?.GetAsValueString("") ?? "");
                }
                var mcr = new McRow(lst_str);
                lst_mcra.Add(mcr);
            }
            var lst_cel = new List<McCell>();
            var tableData = viewSchedule.GetTableData();
            // table section of the table data
            var tsd = tableData.GetSectionData(SectionType.Body);
            lst_mcra.ForEach(x =>
            {
                x.Cells.ForEach(y =>
                {
                    // Each property sits in its own try block. A cell position outside the
                    // section, or any other failure, leaves only that property unset, and the
                    // remaining properties and cells are still filled.
                    try
                    {
                        TableCellStyle cellStyle =
                            tsd.GetTableCellStyle(y.RowId, y.ColumnId);
                        Autodesk.Revit.DB.Color fll = cellStyle.BackgroundColor;
                        // Packs the colour as an OLE value, with red in the low byte, green in the
                        // middle and blue in the high byte. Red 255, green 128, blue 0 gives 255 +
                        // 128*256 = 33023, which ColorTranslator.FromOle turns back into RGB(255,
                        // 128, 0).
                        var xab = fll.Red + fll.Green * Math.Pow(2, 8) + fll.Blue * Math.Pow(2, 16);
                        y.BackGroundColor = ColorTranslator.FromOle((int)xab);
                    }
                    catch { }
                    // Width comes from the cell's column and height from its row, so all cells in
                    // one column share a width.
                    try
                    {
                        y.Width = tsd.GetColumnWidth(y.ColumnId);
                    }
                    catch { }
                    try
                    {
                        y.Height = tsd.GetRowHeight(y.RowId);

                    }
                    catch { }
                    try
                    {
                        // The whole TableCellStyle is stored as well, so fonts, borders and
                        // alignment stay reachable beyond the derived background colour.
                        y.TableCellStyle = tsd.GetTableCellStyle(y.RowId, y.ColumnId);

                    }
                    catch { }
                });
            });
            return lst_mcra;
        }
        /// <summary>
        /// Queries the Header section for a merged region at every cell position produced by
        /// GetRows and keeps only regions that span more than one cell. Positions that throw, such
        /// as ones outside the header's rows or columns, yield null and are filtered out.
        /// </summary>
        public static List<TableMergedCell> GetMergedCells(this ViewSchedule viewSchedule)
        {
            var lst_mcra = GetRows(viewSchedule);
            var tableData = viewSchedule.GetTableData();
            // table section of the table data
            var tsdh = tableData.GetSectionData(SectionType.Header);
            // Every cell inside one merged region returns that same region. Results are therefore
            // grouped by a 1-based "top,left;bottom,right" key, keeping the first of each: a
            // region over row 0, columns 0 to 3 is reached from four cells and appears once, under
            // "1,1;1,4".
            var result = lst_mcra.SelectMany(x => x.Cells.Select(y =>
            {
                try
                {
                    var merged_cell = tsdh.GetMergedCell(y.RowId, y.ColumnId);
                    // A region whose top equals its bottom and whose left equals its right covers
                    // a single cell and is discarded.
                    if (merged_cell.Top != merged_cell.Bottom || merged_cell.Left != merged_cell.Right)
                        return merged_cell;
                    else
                        return null;
                }
                catch { }
                return null;
            })
            ).Where(x => x != null).GroupBy(x => $"{x.Top + 1},{x.Left + 1};{x.Bottom + 1},{x.Right + 1}").Select(x => x.First()).ToList();

            return result;
        }
        /// <summary>
        /// Reads every row and column of the chosen section straight from the table, so the result
        /// mirrors the displayed grid, including title and heading rows when the Header section is
        /// requested. Each McCell gets its text plus an explicit RowId and ColumnId, which the
        /// styling pass then uses. An empty section gives an empty list.
        /// </summary>
        public static List<McRow> GetRowsBy(this ViewSchedule schedule, SectionType type)
        {
            var tableData = schedule.GetTableData();
            // table section of the table data
            var tsd = tableData.GetSectionData(type);
            var lst_mcra = new List<McRow>();
            // Rows are the outer loop and columns the inner one, so lst_mcra[i].Cells[j] is the
            // cell at row i, column j.
            for (int i = 0; i < tsd.NumberOfRows; i++)
            {
                var lst_mccl = new List<McCell>();
                for (int j = 0; j < tsd.NumberOfColumns; j++)
                {
                    var value = tsd.GetCellText(i, j);
                    var mccl = new McCell(value) { RowId = i, ColumnId = j };
                    lst_mccl.Add(mccl);
                }
                var mcra = new McRow(lst_mccl);
                mcra.Cells = lst_mccl;
                lst_mcra.Add(mcra);
            }

            // Same styling pass as in GetRows, but against the requested section instead of always
            // the Body.
            lst_mcra.ForEach(x =>
            {
                x.Cells.ForEach(y =>
                {
                    try
                    {
                        TableCellStyle cellStyle =
                            tsd.GetTableCellStyle(y.RowId, y.ColumnId);
                        Autodesk.Revit.DB.Color fll = cellStyle.BackgroundColor;
                        var xab = fll.Red + fll.Green * Math.Pow(2, 8) + fll.Blue * Math.Pow(2, 16);
                        y.BackGroundColor = ColorTranslator.FromOle((int)xab);
                    }
                    catch { }
                    try
                    {
                        y.Width = tsd.GetColumnWidth(y.ColumnId);
                    }
                    catch { }
                    try
                    {
                        y.Height = tsd.GetRowHeight(y.RowId);

                    }
                    catch { }
                    try
                    {
                        y.TableCellStyle = tsd.GetTableCellStyle(y.RowId, y.ColumnId);

                    }
                    catch { }
                });
            });

            return lst_mcra;
        }

        /// <summary>
        /// Pairs each sort/group entry of the schedule definition with its ScheduleField, matched
        /// on integer field id, keeping the definition's order and sort direction. The Select is
        /// deferred, so the definition is read only when the result is enumerated; GetRowsElements
        /// materialises it with ToList.
        /// </summary>
        public static IEnumerable<FieldSortGrouping> GetSortGrouping(this ViewSchedule vs)
        {
            var lst_field = CaltatraSchedule.GetFields(vs);
            var result = vs.Definition.GetSortGroupFields().Select(x =>
            {
                // First throws InvalidOperationException when no field matches, so every
                // sort/group field must appear in GetFields' list.
                var fld = lst_field.First(y => y.FieldId.IntegerValue == x.FieldId.IntegerValue);
                return new FieldSortGrouping(fld, x.SortOrder);
            }
            );
            return result;
        }

        /// <summary>
        /// Produces one element's sort key for a parameter. Integers and doubles come back raw.
        /// Every other storage type goes through the display string and ValueToInt, so numeric
        /// prefixes compare by size as text. The key's type follows the StorageType passed in,
        /// which GetRowsElements computes once from the first element.
        /// </summary>
        private static object GetParameterBy(Element el, ElementId parId, StorageType st)
        {
            if (st == Autodesk.Revit.DB.StorageType.Integer)
                return GetParameterAsInteger(el, parId);
            else if (st == Autodesk.Revit.DB.StorageType.Double)
                return GetParameterAsDouble(el, parId);
            else
                return ValueToInt(GetParameter(el, parId));
        }

        /// <summary>
        /// Returns the parameter's display string, looking on the element first and on its type
        /// element when the instance has no value. Ids below -1 are read as BuiltInParameter
        /// values, and positive ids as parameter elements resolved through get_ParSharedOrElement.
        /// Ids of -1 and 0 match neither branch and give an empty string, as does a parameter found
        /// on neither the instance nor the type.
        /// </summary>
        private static string GetParameter(Element el, ElementId parId)
        {
            if (parId.IntegerValue < -1)
            {
                // Built-in parameters carry negative ids, so the integer casts directly to the
                // enum member.
                var bipar = (BuiltInParameter)parId.IntegerValue;
                var par = el.get_Parameter(bipar);
                if (par != null && par.HasValue)
                {
                    var val = par.GetAsValueString("");
                    return val;
                }
                else
                {
                    // The type fallback covers type parameters shown in an instance schedule.
                    // Elements without a type skip it and end with an empty string.
                    var tid = el.GetTypeId();
                    if (tid != ElementId.InvalidElementId)
                    {
                        var ee = el.GetTypeElement();
                        par = ee.get_Parameter(bipar);
                        if (par != null && par.HasValue)
                        {
                            var val = par.GetAsValueString("");
                            return val;
                        }                        
                    }
                }

            }
            else if (parId.IntegerValue > 0)
            {
                var par = get_ParSharedOrElement(el, parId);
                if (par != null && par.HasValue)
                {
                    var val = par.GetAsValueString("");
                    return val;
                }
                else
                {
                    var tid = el.GetTypeId();
                    if (tid != ElementId.InvalidElementId)
                    {
                        var ee = el.GetTypeElement();
                        par = get_ParSharedOrElement(ee, parId);
                        if (par != null && par.HasValue)
                        {
                            var val = par.GetAsValueString("");
                            return val;
                        }          
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Resolves a positive parameter id to the matching Parameter on el. Shared parameters are
        /// matched by GUID; other parameter elements are matched by name through LookupParameter,
        /// which returns the first match when names repeat. Any other element, or none, gives null.
        /// The shared test must come first, because SharedParameterElement derives from
        /// ParameterElement and would otherwise take the name path.
        /// </summary>
        private static Parameter get_ParSharedOrElement(Element el, ElementId parId)
        {
            Parameter par = null;
            if (el.Document.GetElement(parId) is SharedParameterElement)
            {
                par = el.get_Parameter(((SharedParameterElement)el.Document.GetElement(parId)).GuidValue);
            }
            else if (el.Document.GetElement(parId) is ParameterElement)
            {
                var pe = el.Document.GetElement(parId) as ParameterElement;
                par = el.LookupParameter(pe.Name);
            }

            return par;
        }
        /// <summary>
        /// Same instance-then-type lookup as GetParameter, but it returns the element that an
        /// ElementId parameter points to, through ToElement. Any exception along the way ends in
        /// null.
        /// </summary>
        private static Element GetParameterAsElementId(Element el, ElementId parId)
        {
            try
            {
                if (parId.IntegerValue < -1)
                {
                    var bipar = (BuiltInParameter)parId.IntegerValue;
                    var par = el.get_Parameter(bipar);
                    if (par != null && par.HasValue)
                    {
                        return par.AsElementId().ToElement();
                    }
                    else
                    {
                        var tid = el.GetTypeId();
                        if (tid != ElementId.InvalidElementId)
                        {
                            var ee = el.GetTypeElement();
                            par = ee.get_Parameter(bipar);
                            if (par != null && par.HasValue)
                            {
                                return par.AsElementId().ToElement();
                            }                            
                        }
                    }

                }
                else if (parId.IntegerValue > 0)
                {
                    var par = get_ParSharedOrElement(el, parId);
                    if (par != null && par.HasValue)
                    {
                        return par.AsElementId().ToElement();
                    }
                    else
                    {
                        var tid = el.GetTypeId();
                        if (tid != ElementId.InvalidElementId)
                        {
                            var ee = el.GetTypeElement();
                            par = get_ParSharedOrElement(ee, parId);
                            if (par != null && par.HasValue)
                            {
                                return par.AsElementId().ToElement();                                
                            }                         
                        }
                    }
                }
                
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Integer version of the instance-then-type lookup. When neither the instance nor its type
        /// has a value, or the id is -1 or 0, it returns -100000000, so every element still gets an
        /// integer key.
        /// </summary>
        private static int GetParameterAsInteger(Element el, ElementId parId)
        {
            if (parId.IntegerValue < -1)
            {
                var bipar = (BuiltInParameter)parId.IntegerValue;
                var par = el.get_Parameter(bipar);
                if ( par != null && par.HasValue)
                {
                    return par.AsInteger();
                }
                else
                {
                    var tid = el.GetTypeId();
                    if (tid != ElementId.InvalidElementId)
                    {
                        var ee = el.GetTypeElement();
                        par = ee.get_Parameter(bipar);
                        if (par != null && par.HasValue)
                        {
                            return par.AsInteger();
                        }                        
                    }
                }

            }
            else if (parId.IntegerValue > 0)
            {
                var par = get_ParSharedOrElement(el, parId);
                if (par != null && par.HasValue)
                {
                    return par.AsInteger();
                }
                else
                {
                    var tid = el.GetTypeId();
                    if (tid != ElementId.InvalidElementId)
                    {
                        var ee = el.GetTypeElement();
                        par = get_ParSharedOrElement(ee, parId);
                        if (par != null && par.HasValue)
                        {
                            return par.AsInteger();
                        }      
                    }
                }
            }
            return -100000000;
        }
        /// <summary>
        /// Double version of the same lookup, with the same -100000000 fallback. AsDouble yields
        /// Revit's internal units, so lengths compare in feet whatever the display units are.
        /// </summary>
        private static double GetParameterAsDouble(Element el, ElementId parId)
        {
            if (parId.IntegerValue < -1)
            {
                var bipar = (BuiltInParameter)parId.IntegerValue;
                var par = el.get_Parameter(bipar);
                if (par != null && par.HasValue)
                {
                    return par.AsDouble();
                }
                else
                {
                    var tid = el.GetTypeId();
                    if (tid != ElementId.InvalidElementId)
                    {
                        var ee = el.GetTypeElement();
                        par = ee.get_Parameter(bipar);
                        if (par != null && par.HasValue)
                        {
                            return par.AsDouble();
                        }                        
                    }
                }
            }
            else if (parId.IntegerValue > 0)
            {
                var par = get_ParSharedOrElement(el, parId);
                if (par != null && par.HasValue)
                {
                    return par.AsDouble();
                }
                else
                {
                    var tid = el.GetTypeId();
                    if (tid != ElementId.InvalidElementId)
                    {
                        var ee = el.GetTypeElement();
                        par = get_ParSharedOrElement(ee, parId);
                        if (par != null && par.HasValue)
                        {
                            return par.AsDouble();
                        }                       
                    }
                }
            }
            return -100000000;
        }


        /// <summary>
        /// Finds the storage type that decides how GetParameterBy reads a sort field. Built-in ids
        /// are looked up with get_Parameter and positive ids by the parameter element's name, each
        /// on the instance and then on the type. Here shared parameters are found by name, unlike
        /// the GUID match in get_ParSharedOrElement. Ids of -1 or 0, and positive ids that are
        /// neither parameter kind, default to String.
        /// </summary>
        private static StorageType StorageType(Element el, ElementId parId)
        {
            if (parId.IntegerValue < -1)
            {
                var bipar = (BuiltInParameter)parId.IntegerValue;
                var par = el.get_Parameter(bipar) ?? el.GetTypeElement()?.get_Parameter(bipar);
                return par.StorageType;
            }
            else if (parId.IntegerValue > 0)
            {
                if (el.Document.GetElement(parId) is SharedParameterElement)
                {
                    var name = ((SharedParameterElement)el.Document.GetElement(parId)).Name;
                    return (el.LookupParameter(name) ?? el.GetTypeElement()?.LookupParameter(name)).StorageType;
                }
                else if (el.Document.GetElement(parId) is ParameterElement)
                {
                    var name = ((ParameterElement)el.Document.GetElement(parId)).Name;
                    return (el.LookupParameter(name) ?? el.GetTypeElement()?.LookupParameter(name)).StorageType;
                }               
            }
            return Autodesk.Revit.DB.StorageType.String;
        }
        /// <summary>
        /// Collects the display string of each sort field, in list order. It takes the instance
        /// value when that has one, and otherwise the type parameter's string whether or not that
        /// parameter has a value. A field found on neither adds nothing, so the lists can differ in
        /// length. GetRowsElements joins these strings into the key that merges elements into one
        /// row.
        /// </summary>
        public static List<string> ValueGroupSort(this Element el, List<FieldSortGrouping> lst_gpsrt)
        {
            var lst_str = new List<string>();
            foreach (var gpsrt in lst_gpsrt)
            {
                bool f = true;
                if (el.LookupParameter(gpsrt.Name) != null && el.LookupParameter(gpsrt.Name).HasValue)
                {
                    lst_str.Add(el.LookupParameter(gpsrt.Name).GetAsValueString(""));
                    f = false;
                }
                if (f && el.GetTypeId() != ElementId.InvalidElementId && el.GetTypeElement().LookupParameter(gpsrt.Name) != null)
                {
                    lst_str.Add(el.GetTypeElement().LookupParameter(gpsrt.Name).GetAsValueString(""));
                }
            }
            return lst_str;
        }
        /// <summary>
        /// Left-pads the leading run of digits to ten characters and keeps the rest unchanged, so
        /// string comparison orders numeric prefixes by size. "12abc" becomes "0000000012abc" and
        /// sorts before "0000000100", which comes from "100". "A5" becomes "0000000000A5", an empty
        /// string becomes "0000000000", and prefixes already ten digits or longer are left as they
        /// are.
        /// </summary>
        private static string ValueToInt(string value)
        {

            List<char> lst_chr = new List<char>();
            int i = 0; string busy = "";

            foreach (char shh in value)
            {
                if (char.IsDigit(shh))
                {
                    i++;
                    lst_chr.Add(shh);
                }
                else
                {
                    // Stops at the first non-digit, so only the prefix is padded; later digits
                    // stay in the remainder that Substring(i) appends.
                    break;
                }
            }
            busy = string.Join("", lst_chr.Select(x => x.ToString()));

            return busy.PadLeft(10, '0') + value.Substring(i);
        }

        /// <summary>
        /// Returns the schedule's elements grouped per row and in row order, rebuilt from the
        /// definition instead of being read from the table. With no elements it returns an empty
        /// list. A visible formula field sends the work to GetRowsElements3. Otherwise elements are
        /// grouped (one per group when itemized, or by joined sort values when not) and the groups
        /// are ordered by each remaining sort field in turn.
        /// </summary>
        public static List<List<Element>> GetRowsElements(this ViewSchedule vs)
        {
            var nes = CaltatraElement.NestedElements(vs);
            if (nes.Count == 0)
                return new List<List<Element>>();
            var lst_field = CaltatraSchedule.GetFields(vs).Where(x => !x.IsHidden).ToList();
            // Name of the first visible column. If it is also a sort field, it is removed from the
            // sort list below, so it neither splits groups nor orders them.
            var field_first = lst_field.FirstOrDefault().GetName();
            IOrderedEnumerable<List<Element>> grp_nes = null;
            var lst_sort = vs.GetSortGrouping().ToList();
            // Formula fields have no parameter for the lookups below to read, so such schedules
            // use the row-removal approach of GetRowsElements3.
            if (lst_field.Where(x => x.FieldType == ScheduleFieldType.Formula).Count() > 0)
            { return vs.GetRowsElements3(); }
            var vsfields = vs.Definition.IsItemized;
            var iFildName = lst_sort.Select(x => x.Name).ToList().IndexOf(field_first);
            // Example: with sort fields Mark and Level, and Mark as the first visible column, only
            // Level is left to group and order the rows.
            if (iFildName > -1 & lst_sort.Count > 0)
                lst_sort.RemoveAt(iFildName);

            var grp_nesx1 = new List<List<Element>>();
            // Non-itemized schedules merge elements with equal sort values into one row; itemized
            // ones keep each element alone, keyed by its UniqueId.
            if (vsfields == false)
            { grp_nesx1 = nes.GroupBy(x => CaltatraMath.JoinList(x.ValueGroupSort(lst_sort))).Select(x => x.ToList()).ToList(); }
            else { grp_nesx1 = nes.GroupBy(x => x.UniqueId).Select(x => x.ToList()).ToList(); }

            // Storage types are taken from the first element only and reused for every group, and
            // each group is compared by the key of its first element. The eight branches cover
            // every ascending/descending combination of the first three fields.
            if (lst_sort.Count() >= 3)
            {
                var fsg1 = lst_sort[0]; var fsg2 = lst_sort[1]; var fsg3 = lst_sort[2];
                var stt1 = StorageType(nes.First(), lst_sort[0].Field.ParameterId);
                var stt2 = StorageType(nes.First(), lst_sort[1].Field.ParameterId);
                var stt3 = StorageType(nes.First(), lst_sort[2].Field.ParameterId);
                if (fsg1.SortOrder == ScheduleSortOrder.Ascending & fsg2.SortOrder == ScheduleSortOrder.Ascending & fsg3.SortOrder == ScheduleSortOrder.Ascending)
                {
                    grp_nes = grp_nesx1.OrderBy(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                        .ThenBy(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer())
                        .ThenBy(x => GetParameterBy(x.First(), fsg3.Field.ParameterId, stt3), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Ascending & fsg2.SortOrder == ScheduleSortOrder.Ascending & fsg3.SortOrder == ScheduleSortOrder.Descending)
                {
                    grp_nes = grp_nesx1.OrderBy(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenBy(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg3.Field.ParameterId, stt3), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Ascending & fsg2.SortOrder == ScheduleSortOrder.Descending & fsg3.SortOrder == ScheduleSortOrder.Descending)
                {
                    grp_nes = grp_nesx1.OrderBy(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg3.Field.ParameterId, stt3), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Ascending & fsg2.SortOrder == ScheduleSortOrder.Descending & fsg3.SortOrder == ScheduleSortOrder.Ascending)
                {
                    grp_nes = grp_nesx1.OrderBy(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer())
                       .ThenBy(x => GetParameterBy(x.First(), fsg3.Field.ParameterId, stt3), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Descending & fsg2.SortOrder == ScheduleSortOrder.Ascending & fsg3.SortOrder == ScheduleSortOrder.Ascending)
                {
                    grp_nes = grp_nesx1.OrderByDescending(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenBy(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer())
                       .ThenBy(x => GetParameterBy(x.First(), fsg3.Field.ParameterId, stt3), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Descending & fsg2.SortOrder == ScheduleSortOrder.Descending & fsg3.SortOrder == ScheduleSortOrder.Descending)
                {
                    grp_nes = grp_nesx1.OrderByDescending(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg3.Field.ParameterId, stt3), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Descending & fsg2.SortOrder == ScheduleSortOrder.Ascending & fsg3.SortOrder == ScheduleSortOrder.Descending)
                {
                    grp_nes = grp_nesx1.OrderByDescending(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenBy(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg3.Field.ParameterId, stt3), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Descending & fsg2.SortOrder == ScheduleSortOrder.Descending & fsg3.SortOrder == ScheduleSortOrder.Ascending)
                {
                    grp_nes = grp_nesx1.OrderByDescending(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer())
                       .ThenBy(x => GetParameterBy(x.First(), fsg3.Field.ParameterId, stt3), new IParameterValueComparer());
                }
                // Skip(3) continues the chain past the third field. Each ThenBy or
                // ThenByDescending here only breaks ties left by the earlier keys.
                foreach (var fsg in lst_sort.Skip(3))
                {
                    var stt = StorageType(nes.First(), fsg.Field.ParameterId);
                    if (fsg.SortOrder == ScheduleSortOrder.Ascending)
                        grp_nes = grp_nes.ThenBy(x => GetParameterBy(x.First(), fsg.Field.ParameterId, stt), new IParameterValueComparer());
                    else
                        grp_nes = grp_nes.ThenByDescending(x => GetParameterBy(x.First(), fsg.Field.ParameterId, stt), new IParameterValueComparer());
                }
            }
            else if (lst_sort.Count() == 2)
            {
                // With exactly two sort fields, the four branches cover each pair of directions.
                var fsg1 = lst_sort[0]; var fsg2 = lst_sort[1];
                var stt1 = StorageType(nes.First(), lst_sort[0].Field.ParameterId);
                var stt2 = StorageType(nes.First(), lst_sort[1].Field.ParameterId);
                if (fsg1.SortOrder == ScheduleSortOrder.Ascending & fsg2.SortOrder == ScheduleSortOrder.Ascending)
                {
                    grp_nes = grp_nesx1.OrderBy(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                        .ThenBy(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Ascending & fsg2.SortOrder == ScheduleSortOrder.Descending)
                {
                    grp_nes = grp_nesx1.OrderBy(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Descending & fsg2.SortOrder == ScheduleSortOrder.Ascending)
                {
                    grp_nes = grp_nesx1.OrderByDescending(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenBy(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Descending & fsg2.SortOrder == ScheduleSortOrder.Descending)
                {
                    grp_nes = grp_nesx1.OrderByDescending(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer())
                       .ThenByDescending(x => GetParameterBy(x.First(), fsg2.Field.ParameterId, stt2), new IParameterValueComparer());
                }
            }
            else if (lst_sort.Count == 1)
            {
                // A single sort field uses OrderBy or OrderByDescending alone.
                var fsg1 = lst_sort[0];
                var stt1 = StorageType(nes.First(), lst_sort[0].Field.ParameterId);
                if (fsg1.SortOrder == ScheduleSortOrder.Ascending)
                {
                    grp_nes = grp_nesx1.OrderBy(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer());
                }
                else if (fsg1.SortOrder == ScheduleSortOrder.Descending)
                {
                    grp_nes = grp_nesx1.OrderByDescending(x => GetParameterBy(x.First(), fsg1.Field.ParameterId, stt1), new IParameterValueComparer());
                }
            }
            else
                if (vsfields == true) { return nes.GroupBy(x => x.UniqueId).Select(x => x.ToList()).ToList(); }
            else
                return new List<List<Element>> { nes };
                
            // Reached only with at least one sort field. Without any, itemized schedules return
            // one element per row in collector order, and the others return a single row holding
            // every element.
            return grp_nes.Select(x => x.ToList()).ToList();
        }
        /// <summary>
        /// Finds each row's elements by deleting body rows one after another inside a transaction
        /// that is rolled back at the end, and comparing the ids the view collector sees before and
        /// after each deletion. Key schedules skip this and give one row per element. If any
        /// element, or any element nested in one, belongs to a group, GetRowsElements2 is used
        /// instead. Its own Transaction.Start cannot succeed while another transaction is open in
        /// the document.
        /// </summary>
        static List<List<Element>> GetRowsElements3(this ViewSchedule vs)
        {
            var nes = CaltatraElement.NestedElements(vs);
            if (vs.Definition.IsKeySchedule)
            {
                return nes.Select(x => new List<Element> { x }).ToList();
            }
            var ness = nes.FirstOrDefault(x => x.GroupId != ElementId.InvalidElementId);
            if (ness != null)
            { return GetRowsElements2(vs); }
            else
            {
                var ness1 = nes.SelectMany(x => CaltatraElement.NestedElements(x)).FirstOrDefault(x => x.GroupId != ElementId.InvalidElementId);
                if (ness1 != null)
                { return GetRowsElements2(vs); }
            }
            var sb = new StringBuilder();

            Document doc = vs.Document;
            TableSectionData tsd = vs.GetTableData().GetSectionData(SectionType.Body);
            // Ids visible in the schedule before any row is removed. After each removal that
            // changes the count, this is replaced by the new set, so each difference holds only
            // the latest row's elements.
            var data = new FilteredElementCollector(doc, vs.Id).ToElementIds().ToList().Select(x => x.IntegerValue).ToList();
            var data_int1 = new List<List<int>>();
            using (Transaction ObjTrans = new Transaction(doc, "dummy"))
            {
                ObjTrans.Start();

                int totalRows = tsd.NumberOfRows;
                // rowIndex stays put after a successful removal, because the next row moves up
                // into that index; it advances only when a row cannot be removed. Example: if
                // removing index 0 throws, an empty entry is recorded and rowIndex becomes 1;
                // removing index 1 then drops row A, and the next removal at index 1 drops row B,
                // which has moved up.
                int rowIndex = 0;
                for (int i1 = 0; i1 < totalRows; i1++)
                {
                    try
                    {
                        List<int> data1 = new List<int>();
                        List<int> date2 = null;
                        // Committing the SubTransaction applies the deletion inside the outer
                        // transaction, so the collector below sees the schedule without that row.
                        using (SubTransaction subT = new SubTransaction(doc))
                        {
                            subT.Start();
                            tsd.RemoveRow(rowIndex);
                            subT.Commit();
                        }

                        date2 = new FilteredElementCollector(doc, vs.Id).ToElementIds().ToList().Select(x => x.IntegerValue).ToList();

                        // An empty view means this removal took the last elements, so the ids left
                        // from the previous step form the final row and the loop ends.
                        if (date2.Count == 0)
                        {
                            data_int1.Add(data);
                            break;
                        }
                        // When the count is unchanged, the removed row held no elements of its own
                        // and nothing is recorded for it.
                        if (data.Count != date2.Count)
                        {
                            foreach (var dt1 in data)
                                if (date2.Select(x => x).Contains(dt1) == false) { data1.Add(dt1); }
                            data_int1.Add(data1);
                            data = date2;
                        }
                    }
                    catch
                    {  
                        // A row that cannot be removed still gets an empty entry.
                        data_int1.Add(new List<int>());
                        rowIndex = rowIndex + 1;

                    }
                }
                // Rolling back undoes every row deletion and leaves the schedule and model as they
                // were.
                ObjTrans.RollBack();
            }
            // If nothing was recorded, all visible ids form one row.
            if (data_int1.Count == 0)
            {
                data_int1.Add(data.Select(x => x).ToList());
            }

            var result = new List<List<Element>>();
            foreach (var da in data_int1)
            {
                // Ids are turned back into elements after the rollback, when every row's elements
                // exist in the document again.
                result.Add(da.Select(x => new ElementId(x).ToElement(doc)).ToList());
            }
            return result;
        }

        /// <summary>
        /// Per-row variant. For every body row it opens a fresh transaction, deletes that one row,
        /// lists the ids still visible and rolls back, so indexes never shift and each result entry
        /// lines up with its body row index. A row whose deletion throws, including a failed
        /// Transaction.Start while another transaction is open, gets an empty list.
        /// </summary>
        public static List<List<Element>> GetRowsElements2(ViewSchedule vs)
        {
            if (vs.Definition.IsKeySchedule)
            {
                return CaltatraElement.NestedElements(vs).Select(x => new List<Element> { x }).ToList();
            }            
            var sb = new StringBuilder();

            Document doc = vs.Document;
            TableSectionData tsd = vs.GetTableData().GetSectionData(SectionType.Body);
            // The baseline ids are taken once; since each deletion is rolled back, the same
            // baseline fits every row.
            var data = new FilteredElementCollector(doc, vs.Id).ToElementIds().ToList();
            var data_int1 = new List<List<Element>>();
            for (int i1 =0; i1 < tsd.NumberOfRows; i1++)
            {
                try
                {
                    var data1 = new List<Element>();
                    List<ElementId> date2 = null;
                    using (Transaction ObjTrans = new Transaction(doc, "dummy"))
                    {
                        ObjTrans.Start();
                        using (SubTransaction subT = new SubTransaction(doc))
                        {
                            subT.Start();
                            tsd.RemoveRow(i1);
                            subT.Commit();
                        }

                        date2 = new FilteredElementCollector(doc, vs.Id).ToElementIds().ToList();
                        ObjTrans.RollBack();

                    }


                    // The row's elements are the baseline ids missing after the deletion, compared
                    // by integer id. Example: baseline {10, 11, 12} and remaining {10, 12} give a
                    // row holding element 11.
                    foreach (var dt1 in data)
                        if (date2.Select(x => x.IntegerValue).Contains(dt1.IntegerValue) == false) { data1.Add(doc.GetElement(dt1)); }
                    data_int1.Add(data1);
                }
                catch
                { 
                    data_int1.Add(new List<Element>());                    
                }                
            }         

            return data_int1;
        }
        /// <summary>
        /// Appends row_count empty rows to the end of a key schedule's body. Each InsertRow at
        /// LastRowNumber + 1 lands below the current last row, so three calls on a body whose last
        /// row is 4 add rows 5, 6 and 7. With IsUseTransaction false the caller must already have a
        /// transaction open. Zero or negative counts insert nothing.
        /// </summary>
        internal static void SetRows(ViewSchedule KeySchedule, int row_count, bool IsUseTransaction)
        {
            Document doc = KeySchedule.Document;
            Transaction transaction = null;
            if (IsUseTransaction)
            {
                transaction = new Transaction(doc, "Insert rows");
                transaction.Start();
            }
            TableSectionData sectionData
               = KeySchedule.GetTableData().GetSectionData(SectionType.Body);
            for (int i = 0; i < row_count; i++)
            {
                sectionData.InsertRow(sectionData.LastRowNumber + 1);
            }
            if (IsUseTransaction)
            {
                transaction.Commit();
            }
        }
        /// <summary>
        /// Collects the non-type elements the schedule view shows that have a KEYNOTE_PARAM
        /// parameter and whose owner view is the schedule itself. This leaves out model elements
        /// that only appear in it. A null schedule gives an empty list.
        /// </summary>
        internal static List<Element> ScheduleKeyElements(this ViewSchedule schedule)
        {
            List<Element> result = new List<Element>();
            if (schedule == null)
            {
                return result;
            }
            // Search elements
            FilteredElementCollector collector
              = new FilteredElementCollector(schedule.Document, schedule.Id);
            foreach (Element e in collector.WhereElementIsNotElementType().ToElements())
            {
                if (e.get_Parameter(BuiltInParameter.KEYNOTE_PARAM) != null
                    && e.OwnerViewId == schedule.Id)
                {
                    result.Add(e);
                }
            }

            return result;
        }
        /// <summary>
        /// Defines one text parameter per column on the Generic Model category, named McSd_Column_1
        /// through McSd_Column_{columns}; counting starts at 1, so columns = 3 gives _1, _2 and _3.
        /// Each is marked Visible false and HideWhenNoValue true, and all are created in one
        /// McParameter.Create call. CreateHeaderSchedule later matches such parameters to shared
        /// parameters by Name.
        /// </summary>
        internal static List<McParameter> CreateColumnsParameters(int columns, bool IsUseTransaction)
        {
            var result1 = new List<McParameter>();
            for (int i = 1; i <= columns; i++)
            {
                var mcp = new McParameter($"McSd_Column_{i}", BuiltInCategory.OST_GenericModel, ParameterType.Text, true, BuiltInParameterGroup.INVALID, false);
                mcp.Visible = false; mcp.HideWhenNoValue = true;
                result1.Add(mcp);
            }
            McParameter.Create(result1, IsUseTransaction);

            return result1;
        }

        /// <summary>
        /// Creates a schedule in the active document with InvalidElementId as its category, so it
        /// has no single category. It gets a unique name and one centred instance field per entry
        /// of lst_pars, with the width at the same index of lst_width; then the header section
        /// becomes the heading row. lst_width needs an entry for each parameter, and each Name must
        /// match a shared parameter from CaltatraParameter.GetParametersShared.
        /// </summary>
        internal static ViewSchedule CreateHeaderSchedule(string name, List<McParameter> lst_pars, List<double> lst_width)
        {
            NLogU.Set($"K.001");
            ViewSchedule vs = ViewSchedule.CreateSchedule(McDocument.ActiveDocument, ElementId.InvalidElementId);
            NLogU.Set($"K.002");
            int i = 1;
            var nme = McString.RevitSymbolsValid(name);
            name = nme;
            // Setting Name throws while the name is taken or rejected, so suffixes are tried in
            // turn: if "Doors" exists, the loop tries "Doors(1)", then "Doors(2)", until one is
            // accepted. The suffix always attaches to the sanitised base, never to an earlier
            // attempt.
            while (true)
            {
                try
                {
                    vs.Name = name;
                    break;
                }
                catch { }
                name = nme + "(" + i.ToString() + ")";
                i++;
            }
            NLogU.Set($"K.003");

            vs.Definition.ShowHeaders = false;
            vs.Definition.ShowTitle = true;
            NLogU.Set($"K.004");

            int cntr = 0;
            var lst_shpr = CaltatraParameter.GetParametersShared(McDocument.ActiveDocument);
            NLogU.Set($"K.005");

            foreach (var par in lst_pars)
            {
                var par_sha1 = lst_shpr.FirstOrDefault(x => x.Name.Equals(par.Name));
                // Fields are added as Instance fields of the shared parameter's element id, and
                // cntr keeps lst_width aligned with lst_pars.
                var schFld_old = new SchedulableField(ScheduleFieldType.Instance, par_sha1.Id);
                var schFld = vs.Definition.AddField(schFld_old);
                schFld.GridColumnWidth = lst_width[cntr];
                schFld.HorizontalAlignment = ScheduleHorizontalAlignment.Center;
                cntr++;
            }


            TableSectionData ts_hd = vs.GetTableData()
              .GetSectionData(SectionType.Header);
            ts_hd.SetCellText(0, 0, "");
            NLogU.Set($"K.008");
            InitColumns(vs, lst_width);
            NLogU.Set($"K.009");


            // Picks the first text type whose TEXT_SIZE lies within ToFt(0.1) of ToFt(2.5),
            // comparing in feet. If none matches, the schedule keeps its default header and title
            // text types.
            TextNoteType tt1 = McDocument.GetElementTypesBy(McDocument.ActiveDocument, typeof(TextNoteType))
                .FirstOrDefault(x => x.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble().IsEquals(CaltatraConverter.ToFt(2.5), CaltatraConverter.ToFt(0.1))) as TextNoteType;
            NLogU.Set($"K.010");
            if (tt1 != null)
            {
                vs.HeaderTextTypeId = tt1.Id;
                vs.TitleTextTypeId = tt1.Id;
            }
            NLogU.Set($"K.011");

            CreateHeaders(vs);

            // CreateHeaders appended the heading row below the existing header rows. Removing row
            // 0 drops the original first row and leaves the headings on top.
            ts_hd.RemoveRow(0);

            return vs;

        }
        /// <summary>
        /// Writes each visible field's ColumnHeading and width into a new last row of the Header
        /// section and hides Revit's own heading row, so the header section supplies the headings.
        /// The header is first given one column per visible field. When it started with exactly one
        /// row, that row is merged across all columns.
        /// </summary>
        internal static void CreateHeaders(ViewSchedule vsx)
        {
            List<ScheduleField> lst_fields
        = CaltatraSchedule.GetFields(vsx).Where(x => !x.IsHidden).ToList();
            var count = lst_fields.Count;
            TableSectionData ts_hd = vsx.GetTableData()
            .GetSectionData(SectionType.Header);

            double d = CaltatraConverter.ToFt(15d);
            var geiHSize = CaltatraConverter.ToFt(8d);
            // The row count before insertion decides below whether surplus columns are stripped
            // and whether row 0 is merged.
            int i55 = ts_hd.NumberOfRows;
            ts_hd.InsertRow(ts_hd.NumberOfRows);
            ts_hd.SetRowHeight(ts_hd.NumberOfRows - 1, d);
            int icol = ts_hd.NumberOfColumns;
            int db;
            if (i55 < 2)
            {
                // With fewer than two rows, columns are removed from the right down to index 1
                // wherever Revit allows, leaving column 0 in place. The loop below then inserts
                // columns until there is one per field.
                for (int j = icol; j > 0; j--)
                {
                    if (ts_hd.CanRemoveColumn(j))
                    {
                        ts_hd.RemoveColumn(j);
                    }
                }
            }
            icol = ts_hd.NumberOfColumns;
            // Example: one remaining column and four fields inserts columns at indexes 1, 2 and 3.
            for (int j = icol; j < count; j++)
            {
                ts_hd.InsertColumn(j);
            }

            if (i55 == 1)
            {

                // Spans row 0 from column 0 to the last column; a failure to merge is ignored.
                TableMergedCell tbl_mrg = new TableMergedCell(0, 0, 0, ts_hd.NumberOfColumns - 1);
                try
                {
                    ts_hd.MergeCells(tbl_mrg);

                }
                catch { }
            }

            // Walking the reversed list while db counts down still puts field k into column k:
            // fields A, B, C are visited as C, B, A with db at 2, 1, 0.
            lst_fields.Reverse();
            db = lst_fields.Count - 1;

            foreach (ScheduleField sf in lst_fields)
            {
                // The per-field try stops one failed cell from halting the rest. db is decremented
                // outside it, so later fields still land in their own columns.
                try
                {
                    // Set column header value
                    var lsf = (sf).ColumnHeading;

                    ts_hd.SetCellText(ts_hd.NumberOfRows - 1, db, lsf);
                    ts_hd.SetColumnWidth(db, (sf).GridColumnWidth);
                }
                catch { }
                db--;

            }
            // Revit's heading row is turned off because the inserted header row now carries the
            // column headings; the title stays visible.
            vsx.Definition.ShowHeaders = false;
            vsx.Definition.ShowTitle = true;
        }
        /// <summary>
        /// Sizes the Header section's columns. When the visible fields, lst_width and the header
        /// columns all have the same count, each header column takes its field's GridColumnWidth,
        /// and lst_width serves only as a counter. Otherwise the header is given exactly
        /// lst_width.Count columns, appended or removed at the end, and widths are set from
        /// lst_width by index.
        /// </summary>
        internal static void InitColumns(ViewSchedule vs, List<double> lst_width)
        {
            NLogU.Set($"K.101");

            var lst_fld = CaltatraSchedule.GetFields(vs).Where(x => !x.IsHidden).ToList();
            var count = lst_width.Count;
            var ts_hd = vs.GetTableData().GetSectionData(SectionType.Header);

            NLogU.Set($"K.102");
            if (lst_fld.Count == lst_width.Count & lst_fld.Count == ts_hd.NumberOfColumns)
            {
                NLogU.Set($"K.103");
                int ic = 0;
                foreach (var wt in lst_width)
                {
                    ts_hd.SetColumnWidth(ic, lst_fld[ic].GridColumnWidth);
                    ic++;
                }
                NLogU.Set($"K.104");

                return;
            }


            NLogU.Set($"K.105");
            // Example: two header columns and four widths insert two columns at the end; five
            // columns and four widths remove the last one.
            if (ts_hd.NumberOfColumns < count)
            {
                var icount = count - ts_hd.NumberOfColumns;
                for (int j = 0; j < icount; j++)
                {
                    ts_hd.InsertColumn(ts_hd.NumberOfColumns);
                }
            }

            else if (ts_hd.NumberOfColumns > count)
            {
                var icount = ts_hd.NumberOfColumns - count;
                for (int j = 0; j < icount; j++)
                {
                    ts_hd.RemoveColumn(ts_hd.NumberOfColumns - 1);
                }
            }
            NLogU.Set($"K.106");

            var ic1 = 0;
            // After resizing, indexes 0 to count-1 all exist, so each width goes to the column
            // with the same index.
            foreach (var wt in lst_width)
            {
                ts_hd.SetColumnWidth(ic1, wt);
                ic1++;
            }
            NLogU.Set($"K.107");
        }
    }
}
