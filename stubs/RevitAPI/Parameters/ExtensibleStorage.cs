// Stand-in for the Revit 2022 host API: extensible storage (schemas kept process-wide like the host's, entities
// stored on elements, DataStorage elements). Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.Revit.DB.ExtensibleStorage;

public partial class SchemaBuilder
{
    readonly Guid guid;
    string name;
    readonly List<FieldBuilder> fields = new List<FieldBuilder>();
    public SchemaBuilder(Guid guid) { this.guid = guid; }
    /// <summary>
    /// This stub accepts any name, unlike Revit, which throws unless the schema name is a plain
    /// identifier of letters, digits and underscores.
    /// </summary>
    public SchemaBuilder SetSchemaName(string schemaName) { name = schemaName; return this; }
    /// <summary>
    /// This stub accepts any field type, unlike Revit, which allows only a fixed set of value types
    /// such as int, double, bool, string, Guid, ElementId, XYZ and Entity, and checks the field
    /// name as it checks schema names.
    /// </summary>
    public FieldBuilder AddSimpleField(string fieldName, Type fieldType) => Add(new Field(fieldName, FieldKind.Simple, null, fieldType));
    public FieldBuilder AddArrayField(string fieldName, Type fieldType) => Add(new Field(fieldName, FieldKind.Array, null, fieldType));
    public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType) => Add(new Field(fieldName, FieldKind.Map, keyType, valueType));
    FieldBuilder Add(Field f)
    {
        if (fields.Any(x => x.Field.FieldName == f.FieldName)) throw new ArgumentException("A field with this name already exists in the schema.");
        var b = new FieldBuilder(f);
        fields.Add(b);
        return b;
    }
    public Schema Finish()
    {
        if (string.IsNullOrEmpty(name)) throw new InvalidOperationException("The schema name has not been set.");
        if (Schema.Lookup(guid) != null) throw new InvalidOperationException("A schema with this GUID already exists.");
        var schema = new Schema(guid, name, fields.Select(b => b.Field).ToList());
        Schema.all[guid] = schema;
        return schema;
    }
}

public partial class FieldBuilder
{
    internal FieldBuilder(Field f) { Field = f; }
    internal Field Field { get; }
}

internal enum FieldKind { Simple, Array, Map }

public partial class Field
{
    internal Field(string name, FieldKind kind, Type key, Type value) { FieldName = name; Kind = kind; KeyType = key; ValueType = value; }
    internal FieldKind Kind { get; }
    internal Type KeyType { get; }
    internal Type ValueType { get; }
    public string FieldName { get; }
    public Schema Schema { get; internal set; }
    // The C# type of the field's value: the element type, IList<element> or IDictionary<key, value>.
    internal Type ClrType => Kind switch
    {
        FieldKind.Array => typeof(IList<>).MakeGenericType(ValueType),
        FieldKind.Map => typeof(IDictionary<,>).MakeGenericType(KeyType, ValueType),
        _ => ValueType,
    };
    internal object Empty() => Kind switch
    {
        FieldKind.Array => Activator.CreateInstance(typeof(List<>).MakeGenericType(ValueType)),
        FieldKind.Map => Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(KeyType, ValueType)),
        _ => ValueType == typeof(string) ? "" : ValueType == typeof(ElementId) ? ElementId.InvalidElementId : ValueType.IsValueType ? Activator.CreateInstance(ValueType) : null,
    };
    // Arrays and maps are copied in and out so that an entity never shares them with its caller.
    internal object Copy(object v) => v == null || Kind == FieldKind.Simple ? v : Kind == FieldKind.Array
        ? typeof(Field).GetMethod(nameof(CopyList), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(ValueType).Invoke(null, new[] { v })
        : typeof(Field).GetMethod(nameof(CopyMap), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(KeyType, ValueType).Invoke(null, new[] { v });
    static object CopyList<V>(object v) => new List<V>((IEnumerable<V>)v);
    static object CopyMap<K, V>(object v) => new Dictionary<K, V>((IDictionary<K, V>)v);
}

public partial class Schema
{
    internal static readonly Dictionary<Guid, Schema> all = new Dictionary<Guid, Schema>();
    readonly List<Field> fields;
    internal Schema(Guid guid, string name, List<Field> fields)
    {
        GUID = guid; SchemaName = name; this.fields = fields;
        foreach (var f in fields) f.Schema = this;
    }
    public Guid GUID { get; }
    public string SchemaName { get; }
    public static Schema Lookup(Guid guid) => all.TryGetValue(guid, out var s) ? s : null;
    public Field GetField(string fieldName) => fields.FirstOrDefault(f => f.FieldName == fieldName);
    public IList<Field> ListFields() => fields.ToList();
}

public partial class Entity
{
    internal readonly Dictionary<Field, object> values = new Dictionary<Field, object>();
    public Entity() { }
    public Entity(Schema schema) { Schema = schema; }
    public Entity(Guid guid) : this(Schema.Lookup(guid) ?? throw new ArgumentException("No schema with this GUID.")) { }
    public Schema Schema { get; }
    public bool IsValid() => Schema != null;

    public T Get<T>(string fieldName) => Get<T>(FieldOf(fieldName));
    public T Get<T>(Field field)
    {
        Check(field, typeof(T));
        return (T)field.Copy(values.TryGetValue(field, out var v) ? v : field.Empty());
    }
    public void Set<T>(string fieldName, T value) => Set(FieldOf(fieldName), value);
    public void Set<T>(Field field, T value)
    {
        Check(field, typeof(T));
        values[field] = field.Copy(value);
    }

    internal Entity Clone()
    {
        var e = new Entity(Schema);
        foreach (var kv in values) e.values[kv.Key] = kv.Key.Copy(kv.Value);
        return e;
    }
    Field FieldOf(string name) => Schema?.GetField(name) ?? throw new ArgumentException("The schema has no field named " + name + ".");
    void Check(Field field, Type t)
    {
        if (!IsValid()) throw new InvalidOperationException("The entity is not valid.");
        if (field == null || field.Schema != Schema) throw new ArgumentException("The field does not belong to the entity's schema.");
        if (t != field.ClrType) throw new InvalidOperationException("The field holds " + field.ClrType.Name + ", not " + t.Name + ".");
    }
}

public partial class DataStorage : Element
{
    public static DataStorage Create(Document document) => document.AddElement(new DataStorage());
}
