// Stand-in for the Revit 2022 host API: the extensible-storage entities an element carries. Written for this
// project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB;

public partial class Element
{
    readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

    // An invalid entity when the element holds none of this schema.
    public Entity GetEntity(Schema schema) => entities.TryGetValue(schema.GUID, out var e) ? e.Clone() : new Entity();
    public void SetEntity(Entity entity)
    {
        if (!entity.IsValid()) throw new ArgumentException("The entity is not valid.");
        SetStored(entity.Schema.GUID, entity.Clone());
    }
    public bool DeleteEntity(Schema schema)
    {
        if (!entities.ContainsKey(schema.GUID)) return false;
        SetStored(schema.GUID, null);
        return true;
    }
    public IList<Guid> GetEntitySchemaGuids() => entities.Keys.ToList();

    void SetStored(Guid guid, Entity e) => Change(() => entities.TryGetValue(guid, out var x) ? x : null,
        v => { if (v == null) entities.Remove(guid); else entities[guid] = v; }, e);
}
