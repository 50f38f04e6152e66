// Stand-in for the Revit 2022 host API: schedules as in-memory tables. The body rows come live from the document's
// elements of the schedule's category (key schedules: the key elements the schedule owns), with the fields' values
// from Parameter.AsValueString, sorted and grouped by the sort/group fields. Written for this project; not the
// host's code. Plain stand-in: formula and percentage fields show empty text; schedule filters are not kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB;

public enum ScheduleFieldType { Instance = 0, ElementType = 1, Count = 2, ViewBased = 3, Room = 4, FromRoom = 5, ToRoom = 6, ProjectInfo = 7, Material = 8, Formula = 15, Percentage = 16 }
public enum ScheduleSortOrder { Ascending = 0, Descending = 1 }
public enum ScheduleHorizontalAlignment { Left = 0, Center = 1, Right = 2 }

public partial class ScheduleFieldId : IEquatable<ScheduleFieldId>
{
    public ScheduleFieldId(int id) { IntegerValue = id; }
    public int IntegerValue { get; }
    public static ScheduleFieldId InvalidScheduleFieldId { get; } = new ScheduleFieldId(-1);
    public bool Equals(ScheduleFieldId other) => other is not null && other.IntegerValue == IntegerValue;
    public override bool Equals(object obj) => Equals(obj as ScheduleFieldId);
    public override int GetHashCode() => IntegerValue;
    public override string ToString() => IntegerValue.ToString();
}

public partial class SchedulableField : IEquatable<SchedulableField>
{
    public SchedulableField() : this(ScheduleFieldType.Instance, ElementId.InvalidElementId) { }
    public SchedulableField(ScheduleFieldType fieldType) : this(fieldType, ElementId.InvalidElementId) { }
    public SchedulableField(ScheduleFieldType fieldType, ElementId parameterId) { FieldType = fieldType; ParameterId = parameterId; }
    public ScheduleFieldType FieldType { get; set; }
    public ElementId ParameterId { get; set; }
    public string GetName(Document doc) => FieldType switch
    {
        ScheduleFieldType.Count => "Count",
        ScheduleFieldType.Formula => "Formula",
        ScheduleFieldType.Percentage => "Percentage",
        _ => ParameterId.IntegerValue < -1 ? LabelUtils.GetLabelFor((BuiltInParameter)ParameterId.IntegerValue) : (doc.GetElement(ParameterId) as ParameterElement)?.Name ?? "",
    };
    public bool Equals(SchedulableField other) => other is not null && other.FieldType == FieldType && other.ParameterId == ParameterId;
    public override bool Equals(object obj) => Equals(obj as SchedulableField);
    public override int GetHashCode() => (int)FieldType * 397 ^ ParameterId.IntegerValue;
}

public partial class ScheduleSortGroupField
{
    public ScheduleSortGroupField() : this(ScheduleFieldId.InvalidScheduleFieldId) { }
    public ScheduleSortGroupField(ScheduleFieldId fieldId) : this(fieldId, ScheduleSortOrder.Ascending) { }
    public ScheduleSortGroupField(ScheduleFieldId fieldId, ScheduleSortOrder sortOrder) { FieldId = fieldId; SortOrder = sortOrder; }
    public ScheduleFieldId FieldId { get; set; }
    public ScheduleSortOrder SortOrder { get; set; }
    public bool ShowHeader { get; set; }
    public bool ShowFooter { get; set; }
    public bool ShowBlankLine { get; set; }
    internal ScheduleSortGroupField Copy() => new ScheduleSortGroupField(FieldId, SortOrder) { ShowHeader = ShowHeader, ShowFooter = ShowFooter, ShowBlankLine = ShowBlankLine };
}

public partial class ScheduleField
{
    readonly ViewSchedule schedule;
    readonly SchedulableField source;
    string heading;
    bool hidden;
    double width = 1.0 / 12;
    ScheduleHorizontalAlignment alignment;
    TableCellStyle style = new TableCellStyle();

    internal ScheduleField(ViewSchedule schedule, SchedulableField source, ScheduleFieldId id)
    {
        this.schedule = schedule; this.source = source; FieldId = id;
        heading = GetName();
    }
    public ScheduleFieldId FieldId { get; }
    public ScheduleFieldType FieldType => source.FieldType;
    public ElementId ParameterId => source.ParameterId;
    public int FieldIndex => schedule.Definition.fields.IndexOf(this);
    public bool HasSchedulableField => FieldType is not (ScheduleFieldType.Formula or ScheduleFieldType.Percentage);
    public bool IsCalculatedField => !HasSchedulableField;
    public string GetName() => source.GetName(schedule.Document);
    public SchedulableField GetSchedulableField() => new SchedulableField(source.FieldType, source.ParameterId);
    public string ColumnHeading { get => heading; set => schedule.Change(() => heading, v => heading = v, value); }
    public bool IsHidden { get => hidden; set => schedule.Change(() => hidden, v => hidden = v, value); }
    public double GridColumnWidth { get => width; set => schedule.Change(() => width, v => width = v, value); }
    public ScheduleHorizontalAlignment HorizontalAlignment { get => alignment; set => schedule.Change(() => alignment, v => alignment = v, value); }
    public TableCellStyle GetStyle() => style.Copy();
    /// <summary>
    /// A null style fails here with a NullReferenceException from Copy, whereas Revit throws
    /// ArgumentNullException.
    /// </summary>
    public void SetStyle(TableCellStyle value) => schedule.Change(() => style, v => style = v, value.Copy());

    // The text this field shows for an element (or a group of elements on one row).
    internal string ValueFor(IList<Element> group)
    {
        switch (FieldType)
        {
            case ScheduleFieldType.Count: return group.Count.ToString(CultureInfo.InvariantCulture);
            case ScheduleFieldType.Formula: case ScheduleFieldType.Percentage: return "";
        }
        var values = group.Select(e => ParameterOf(e)?.AsValueString() ?? "").Distinct().ToList();
        return values.Count == 1 ? values[0] : "";
    }
    internal Parameter ParameterOf(Element e)
    {
        if (FieldType == ScheduleFieldType.ElementType) e = e.Document.GetElement(e.GetTypeId());
        if (e == null) return null;
        return e.GetOrderedParameters().FirstOrDefault(p => p.Id == ParameterId)
            ?? (e.Document.GetElement(ParameterId) is SharedParameterElement s ? e.get_Parameter(s.GuidValue) : null);
    }
}

public partial class ScheduleDefinition
{
    readonly ViewSchedule schedule;
    internal List<ScheduleField> fields = new List<ScheduleField>();
    List<ScheduleSortGroupField> sortGroup = new List<ScheduleSortGroupField>();
    int nextFieldId;
    bool showTitle = true, showHeaders = true, itemized = true, grandTotal;

    internal ScheduleDefinition(ViewSchedule schedule, ElementId categoryId, bool key) { this.schedule = schedule; CategoryId = categoryId; IsKeySchedule = key; }
    public ElementId CategoryId { get; }
    public bool IsKeySchedule { get; }
    public ElementId AreaSchemeId { get; internal set; } = ElementId.InvalidElementId;
    public bool ShowTitle { get => showTitle; set => schedule.Change(() => showTitle, v => showTitle = v, value); }
    public bool ShowHeaders { get => showHeaders; set => schedule.Change(() => showHeaders, v => showHeaders = v, value); }
    public bool IsItemized { get => itemized; set => schedule.Change(() => itemized, v => itemized = v, value); }
    public bool ShowGrandTotal { get => grandTotal; set => schedule.Change(() => grandTotal, v => grandTotal = v, value); }

    public int GetFieldCount() => fields.Count;
    public ScheduleField GetField(int index) => index >= 0 && index < fields.Count ? fields[index] : throw new ArgumentException("The field index is out of range.");
    public ScheduleField GetField(ScheduleFieldId fieldId) => fields.FirstOrDefault(f => f.FieldId.Equals(fieldId)) ?? throw new ArgumentException("The field does not exist in the schedule.");
    public ScheduleFieldId GetFieldId(int index) => GetField(index).FieldId;
    public IList<ScheduleFieldId> GetFieldOrder() => fields.Select(f => f.FieldId).ToList();

    public ScheduleField AddField(ScheduleFieldType fieldType) => InsertField(new SchedulableField(fieldType), fields.Count);
    public ScheduleField AddField(ScheduleFieldType fieldType, ElementId parameterId) => InsertField(new SchedulableField(fieldType, parameterId), fields.Count);
    public ScheduleField AddField(SchedulableField schedulableField) => InsertField(schedulableField, fields.Count);
    public ScheduleField InsertField(ScheduleFieldType fieldType, ElementId parameterId, int index) => InsertField(new SchedulableField(fieldType, parameterId), index);
    public ScheduleField InsertField(SchedulableField schedulableField, int index)
    {
        if (index < 0 || index > fields.Count) throw new ArgumentException("The field index is out of range.");
        if (schedulableField.FieldType is not (ScheduleFieldType.Count or ScheduleFieldType.Formula or ScheduleFieldType.Percentage) && !GetSchedulableFields().Contains(schedulableField))
            throw new ArgumentException("The field is not a valid schedulable field for this schedule.");
        var field = new ScheduleField(schedule, new SchedulableField(schedulableField.FieldType, schedulableField.ParameterId), new ScheduleFieldId(nextFieldId));
        schedule.Change(() => nextFieldId, v => nextFieldId = v, nextFieldId + 1);
        var copy = fields.ToList();
        copy.Insert(index, field);
        schedule.Change(() => fields, v => fields = v, copy);
        return field;
    }
    public void RemoveField(int index) => RemoveField(GetFieldId(index));
    public void RemoveField(ScheduleFieldId fieldId)
    {
        var field = GetField(fieldId);
        schedule.Change(() => fields, v => fields = v, fields.Where(f => f != field).ToList());
        schedule.Change(() => sortGroup, v => sortGroup = v, sortGroup.Where(s => !s.FieldId.Equals(fieldId)).ToList());
    }

    // The parameters of the schedule's elements and their types, and the project parameters bound to its category.
    public IList<SchedulableField> GetSchedulableFields()
    {
        // In this stub the list depends on which elements the document holds. With no element of
        // the category, it is only Count plus the project parameters bound to the category. Revit
        // offers the category's fields whether or not any such element exists.
        var result = new List<SchedulableField> { new SchedulableField(ScheduleFieldType.Count) };
        var elements = schedule.ScheduledElements(true).ToList();
        void Add(ScheduleFieldType t, IEnumerable<Parameter> ps)
        {
            foreach (var p in ps)
            {
                var id = p.Id.IntegerValue != -1 ? p.Id : SharedParameterElement.Lookup(schedule.Document, p.GUID)?.Id;
                if (id != null && id.IntegerValue != -1 && !result.Contains(new SchedulableField(t, id))) result.Add(new SchedulableField(t, id));
            }
        }
        Add(ScheduleFieldType.Instance, elements.SelectMany(e => e.GetOrderedParameters()));
        Add(ScheduleFieldType.ElementType, elements.Select(e => e.Document.GetElement(e.GetTypeId())).Where(t => t != null).Distinct().SelectMany(t => t.GetOrderedParameters()));
        var bindings = schedule.Document.ParameterBindings;
        foreach (var (key, binding, _) in bindings.entries)
            if (CategoryId == ElementId.InvalidElementId ? binding.Categories.Any(c => c.CategoryType == CategoryType.Model) : binding.Categories.Any(c => c.Id == CategoryId))
            {
                var f = new SchedulableField(binding is TypeBinding ? ScheduleFieldType.ElementType : ScheduleFieldType.Instance, key.Id);
                if (!result.Contains(f)) result.Add(f);
            }
        return result;
    }

    public int GetSortGroupFieldCount() => sortGroup.Count;
    public ScheduleSortGroupField GetSortGroupField(int index) => index >= 0 && index < sortGroup.Count ? sortGroup[index].Copy() : throw new ArgumentException("The index is out of range.");
    public IList<ScheduleSortGroupField> GetSortGroupFields() => sortGroup.Select(s => s.Copy()).ToList();
    public void AddSortGroupField(ScheduleSortGroupField field) => InsertSortGroupField(field, sortGroup.Count);
    public void InsertSortGroupField(ScheduleSortGroupField field, int index)
    {
        GetField(field.FieldId);
        var copy = sortGroup.ToList();
        copy.Insert(index, field.Copy());
        schedule.Change(() => sortGroup, v => sortGroup = v, copy);
    }
    public void SetSortGroupField(int index, ScheduleSortGroupField field)
    {
        GetSortGroupField(index);
        var copy = sortGroup.ToList();
        copy[index] = field.Copy();
        schedule.Change(() => sortGroup, v => sortGroup = v, copy);
    }
    public void RemoveSortGroupField(int index)
    {
        GetSortGroupField(index);
        var copy = sortGroup.ToList();
        copy.RemoveAt(index);
        schedule.Change(() => sortGroup, v => sortGroup = v, copy);
    }
    public void ClearSortGroupFields() => schedule.Change(() => sortGroup, v => sortGroup = v, new List<ScheduleSortGroupField>());
}

public partial class ViewSchedule : View
{
    ElementId headerTextType = ElementId.InvalidElementId, titleTextType = ElementId.InvalidElementId, bodyTextType = ElementId.InvalidElementId;

    public ScheduleDefinition Definition { get; private set; }
    public ElementId HeaderTextTypeId { get => headerTextType; set => Change(() => headerTextType, v => headerTextType = v, value); }
    public ElementId TitleTextTypeId { get => titleTextType; set => Change(() => titleTextType, v => titleTextType = v, value); }
    public ElementId BodyTextTypeId { get => bodyTextType; set => Change(() => bodyTextType, v => bodyTextType = v, value); }
    public string KeyScheduleParameterName
    {
        get => get_Parameter(BuiltInParameter.KEY_SCHEDULE)?.AsString() ?? "";
        set => (get_Parameter(BuiltInParameter.KEY_SCHEDULE) ?? throw new InvalidOperationException("The schedule is not a key schedule.")).Set(value);
    }
    public TableData GetTableData() => new TableData(this);

    public static ViewSchedule CreateSchedule(Document doc, ElementId categoryId) => CreateSchedule(doc, categoryId, ElementId.InvalidElementId);
    public static ViewSchedule CreateSchedule(Document doc, ElementId categoryId, ElementId areaSchemeId)
    {
        var vs = Make(doc, categoryId, false);
        vs.Definition.AreaSchemeId = areaSchemeId;
        vs.NameUnique(categoryId == ElementId.InvalidElementId ? "Multi-Category Schedule" : Category.GetCategory(doc, categoryId).Name + " Schedule");
        return vs;
    }
    public static ViewSchedule CreateKeySchedule(Document doc, ElementId categoryId)
    {
        var category = Category.GetCategory(doc, categoryId) ?? throw new ArgumentException("A key schedule needs a category.");
        var vs = Make(doc, categoryId, true);
        vs.AddParameter(BuiltInParameter.KEY_SCHEDULE, StorageType.String, category.Name + " Style");
        vs.NameUnique(category.Name + " Style Schedule");
        return vs;
    }
    static ViewSchedule Make(Document doc, ElementId categoryId, bool key)
    {
        if (categoryId != ElementId.InvalidElementId && Category.GetCategory(doc, categoryId) == null) throw new ArgumentException("The category does not exist.");
        var vs = new ViewSchedule();
        vs.Definition = new ScheduleDefinition(vs, categoryId, key);
        vs.header.Add(new HeaderRow { Title = true });
        return Make(doc, vs, ViewType.Schedule, BuiltInCategory.OST_Schedules);
    }

    // The elements the schedule lists: model elements of its category (any model category for a multi-category
    // schedule), or for a key schedule the key elements it owns.
    internal IEnumerable<Element> ScheduledElements(bool forFields = false)
    {
        var cat = Definition.CategoryId;
        if (Definition.IsKeySchedule && !forFields) return Document.AllElements.Where(e => e.OwnerViewId == Id).OrderBy(e => e.Id);
        return Document.AllElements.Where(e => !(e is ElementType) && !(e is View) && !(e is Family) && !(e is ProjectInfo) && e.OwnerViewId == ElementId.InvalidElementId && e.Category != null
            && (cat == ElementId.InvalidElementId ? e.Category.CategoryType == CategoryType.Model && e.Category.AllowsBoundParameters : e.Category.Id == cat)).OrderBy(e => e.Id);
    }
    internal override IEnumerable<Element> ElementsInView() => ScheduledElements();

    internal List<ScheduleField> Columns => Definition.fields.Where(f => !f.IsHidden).ToList();

    internal sealed class BodyRow
    {
        internal string[] Cells;
        internal List<Element> Elements;
        internal bool IsHeading;
    }

    // The body as shown: the column headings (if shown), then the rows of the sorted elements with group headers,
    // footers and blank lines as the sort/group fields ask, then the grand total (if shown).
    internal List<BodyRow> BodyRows()
    {
        var cols = Columns;
        var rows = new List<BodyRow>();
        if (Definition.ShowHeaders) rows.Add(new BodyRow { Cells = cols.Select(c => c.ColumnHeading).ToArray(), IsHeading = true });
        var sorts = Definition.GetSortGroupFields().Select(s => (Sort: s, Field: Definition.fields.FirstOrDefault(f => f.FieldId.Equals(s.FieldId)))).Where(s => s.Field != null).ToList();
        var elements = ScheduledElements().ToList();
        IOrderedEnumerable<Element> ordered = elements.OrderBy(e => 0);
        foreach (var (sort, field) in sorts)
            ordered = sort.SortOrder == ScheduleSortOrder.Ascending ? ordered.ThenBy(e => SortKey(field, e), KeyComparer.Instance) : ordered.ThenByDescending(e => SortKey(field, e), KeyComparer.Instance);
        var all = ordered.ThenBy(e => e.Id.IntegerValue).ToList();
        string[] Text(string first) => cols.Select((c, i) => i == 0 ? first : "").ToArray();
        void Emit(List<Element> els, int level)
        {
            if (level == sorts.Count)
            {
                if (Definition.IsItemized) rows.AddRange(els.Select(e => new BodyRow { Cells = cols.Select(c => c.ValueFor(new[] { e })).ToArray(), Elements = new List<Element> { e } }));
                else if (els.Count > 0) rows.Add(new BodyRow { Cells = cols.Select(c => c.ValueFor(els)).ToArray(), Elements = els });
                return;
            }
            var (sort, field) = sorts[level];
            for (int i = 0; i < els.Count;)
            {
                var key = field.ValueFor(new[] { els[i] });
                var group = els.Skip(i).TakeWhile(e => field.ValueFor(new[] { e }) == key).ToList();
                i += group.Count;
                if (sort.ShowHeader) rows.Add(new BodyRow { Cells = Text(key) });
                Emit(group, level + 1);
                if (sort.ShowFooter) rows.Add(new BodyRow { Cells = Text(key + ": " + group.Count) });
                if (sort.ShowBlankLine) rows.Add(new BodyRow { Cells = Text("") });
            }
        }
        Emit(all, 0);
        if (Definition.ShowGrandTotal) rows.Add(new BodyRow { Cells = Text("Grand total: " + all.Count) });
        return rows;
    }
    static object SortKey(ScheduleField field, Element e)
    {
        var p = field.FieldType == ScheduleFieldType.Count ? null : field.ParameterOf(e);
        return p?.StorageType switch { StorageType.Double => p.AsDouble(), StorageType.Integer => (double)p.AsInteger(), null => "", _ => p.AsValueString() ?? "" };
    }
    sealed class KeyComparer : IComparer<object>
    {
        internal static readonly KeyComparer Instance = new KeyComparer();
        public int Compare(object a, object b) => a is double x && b is double y ? x.CompareTo(y)
            : string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.CurrentCultureIgnoreCase);
    }

    // A new key (row) of a key schedule: an element the schedule owns, named with the next free number.
    internal Element AddKey()
    {
        var taken = new HashSet<string>(ScheduledElements().Select(e => e.Name));
        int n = 1;
        while (taken.Contains(n.ToString(CultureInfo.InvariantCulture))) n++;
        var key = Document.AddElement(new KeyElement { OwnerViewId = Id }, Category.GetCategory(Document, Definition.CategoryId).BuiltInCategory);
        key.Name = n.ToString(CultureInfo.InvariantCulture);
        key.AddParameter(BuiltInParameter.KEYNOTE_PARAM, StorageType.String);
        return key;
    }
    internal sealed class KeyElement : Element
    {
        internal override bool DependsOn(Element host) => host.Id == OwnerViewId;
    }
}
