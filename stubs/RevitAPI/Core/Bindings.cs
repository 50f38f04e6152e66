// Stand-in for the Revit 2022 host API: project parameter bindings. Binding an external (shared) definition makes a
// SharedParameterElement; elements of the bound categories (instances or types) then carry the parameter.
// Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public abstract partial class Binding { }

public abstract partial class ElementBinding : Binding
{
    protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
    public CategorySet Categories { get; set; }
}

public partial class InstanceBinding : ElementBinding
{
    public InstanceBinding() : base(null) { }
    public InstanceBinding(CategorySet categories) : base(categories) { }
}

public partial class TypeBinding : ElementBinding
{
    public TypeBinding() : base(null) { }
    public TypeBinding(CategorySet categories) : base(categories) { }
}

public partial class ParameterElement : Element
{
    internal InternalDefinition definition;
    public InternalDefinition GetDefinition() => definition;
}

public partial class SharedParameterElement : ParameterElement
{
    public Guid GuidValue { get; internal set; }
    public ExternalDefinition GetExternalDefinition() => null;
    public static SharedParameterElement Lookup(Document doc, Guid guid) => doc.AllElements.OfType<SharedParameterElement>().FirstOrDefault(s => s.GuidValue == guid);
    public static SharedParameterElement Create(Document doc, ExternalDefinition def)
    {
        var e = doc.AddElement(new SharedParameterElement { GuidValue = def.GUID });
        e.Name = def.Name;
        e.definition = new InternalDefinition(def.Name, def.GetDataType()) { Id = e.Id, ParameterGroup = def.ParameterGroup };
        return e;
    }
}

public partial class DefinitionBindingMap : IEnumerable<Binding>
{
    readonly Document doc;
    internal readonly List<(InternalDefinition Key, ElementBinding Binding, Guid? Guid)> entries = new List<(InternalDefinition, ElementBinding, Guid?)>();
    internal DefinitionBindingMap(Document d) { doc = d; }

    public int Size => entries.Count;
    public bool IsEmpty => entries.Count == 0;
    public bool Contains(Definition key) => Find(key) >= 0;
    public Binding get_Item(Definition key) { int i = Find(key); return i < 0 ? null : entries[i].Binding; }

    public bool Insert(Definition key, Binding item) => Insert(key, item, BuiltInParameterGroup.PG_DATA);
    public bool Insert(Definition key, Binding item, BuiltInParameterGroup group)
    {
        if (Contains(key) || item is not ElementBinding binding) return false;
        InternalDefinition def; Guid? guid = null;
        if (key is ExternalDefinition ext)
        {
            var spe = SharedParameterElement.Lookup(doc, ext.GUID) ?? SharedParameterElement.Create(doc, ext);
            def = spe.definition; guid = ext.GUID;
        }
        else def = (InternalDefinition)key;
        def.ParameterGroup = group;
        Set(() => entries.Add((def, binding, guid)));
        return true;
    }
    public bool ReInsert(Definition key, Binding item) => ReInsert(key, item, BuiltInParameterGroup.PG_DATA);
    public bool ReInsert(Definition key, Binding item, BuiltInParameterGroup group)
    {
        int i = Find(key);
        if (i < 0 || item is not ElementBinding binding) return false;
        var e = entries[i];
        e.Key.ParameterGroup = group;
        Set(() => entries[i] = (e.Key, binding, e.Guid));
        return true;
    }
    public bool Remove(Definition key)
    {
        int i = Find(key);
        if (i < 0) return false;
        Set(() => entries.RemoveAt(i));
        return true;
    }
    public void Clear() => Set(() => entries.Clear());

    void Set(Action change)
    {
        var before = entries.ToList();
        change();
        doc.Undo(() => { entries.Clear(); entries.AddRange(before); });
    }
    int Find(Definition key) => entries.FindIndex(e => e.Key == key || e.Key.Name == key?.Name && (key is not ExternalDefinition x || e.Guid == x.GUID));

    public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(entries.Select(e => (e.Key, (Binding)e.Binding)).ToList());
    public DefinitionBindingMapIterator ReverseIterator() { var l = entries.Select(e => (e.Key, (Binding)e.Binding)).ToList(); l.Reverse(); return new DefinitionBindingMapIterator(l); }
    public IEnumerator<Binding> GetEnumerator() => entries.Select(e => (Binding)e.Binding).GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    // The bound parameters that an element of this document carries.
    internal IEnumerable<(InternalDefinition Key, Guid? Guid)> BoundTo(Element e) =>
        e.Category == null ? Enumerable.Empty<(InternalDefinition, Guid?)>() :
        entries.Where(x => (x.Binding is TypeBinding) == (e is ElementType) && x.Binding.Categories.Contains(e.Category)).Select(x => (x.Key, x.Guid));
}

public partial class BindingMap : DefinitionBindingMap
{
    internal BindingMap(Document d) : base(d) { }
}

public partial class DefinitionBindingMapIterator
{
    readonly List<(InternalDefinition Key, Binding Binding)> items;
    int index = -1;
    internal DefinitionBindingMapIterator(List<(InternalDefinition, Binding)> items) { this.items = items; }
    public bool MoveNext() => ++index < items.Count;
    public void Reset() => index = -1;
    public Definition Key => items[index].Key;
    public object Current => items[index].Binding;
}

public partial class Element
{
    readonly Dictionary<InternalDefinition, Parameter> bound = new Dictionary<InternalDefinition, Parameter>();
    bool refreshing;

    // Own parameters followed by the project parameters bound to this element's category.
    internal IEnumerable<Parameter> AllParameters
    {
        get
        {
            if (!refreshing)
            {
                refreshing = true;
                try { RefreshComputed(); } finally { refreshing = false; }
            }
            if (Document == null) return parameters;
            var keys = Document.ParameterBindings.BoundTo(this).ToList();
            foreach (var (key, guid) in keys)
                if (!bound.ContainsKey(key))
                    bound[key] = new Parameter(this, key, Specs.Storage(key.GetDataType()), false, guid);
            return parameters.Concat(keys.Select(k => bound[k.Key]));
        }
    }
}
