// Stand-in for the Revit 2022 host API: dynamic model updaters (registry kept process-wide like the host's,
// triggers of element filter and change type) run by Transaction.Commit inside the committing transaction.
// Written for this project; not the host's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB;

public partial interface IUpdater
{
    void Execute(UpdaterData data);
    UpdaterId GetUpdaterId();
    ChangePriority GetChangePriority();
    string GetUpdaterName();
    string GetAdditionalInformation();
}

public enum ChangePriority
{
    GridsLevelsReferencePlanes = 0, Massing, FloorsRoofsStructuralWalls, Structure, InteriorWalls, DoorsOpeningsWindows, FreeStandingComponents,
    RoomsSpacesZones, MEPAccessoriesFittingsSegmentsWires, MEPFixtures, MEPSystems, MEPCalculations, Rebar, Connections, Annotations, DetailComponents, Views,
}

public partial class AddInId
{
    readonly Guid guid;
    public AddInId(Guid val) { guid = val; }
    public Guid GetGUID() => guid;
    public override bool Equals(object obj) => obj is AddInId a && a.guid == guid;
    public override int GetHashCode() => guid.GetHashCode();
}

public partial class UpdaterId
{
    public UpdaterId(AddInId addInId, Guid updaterGuid) { AddInId = addInId; UpdaterGuid = updaterGuid; }
    AddInId AddInId { get; }
    Guid UpdaterGuid { get; }
    public AddInId GetAddInId() => AddInId;
    public Guid GetGUID() => UpdaterGuid;
    public override bool Equals(object obj) => obj is UpdaterId u && u.UpdaterGuid == UpdaterGuid && Equals(u.AddInId, AddInId);
    public override int GetHashCode() => UpdaterGuid.GetHashCode();
}

public partial class ChangeType
{
    internal ChangeType(bool addition, bool modification) { Addition = addition; Modification = modification; }
    internal bool Addition { get; }
    internal bool Modification { get; }
}

public partial class Element
{
    public static ChangeType GetChangeTypeAny() => new ChangeType(true, true);
    public static ChangeType GetChangeTypeElementAddition() => new ChangeType(true, false);
}

public partial class UpdaterData
{
    readonly Document doc;
    readonly ICollection<ElementId> addedIds, modifiedIds;
    internal UpdaterData(Document d, ICollection<ElementId> a, ICollection<ElementId> m) { doc = d; addedIds = a; modifiedIds = m; }
    public Document GetDocument() => doc;
    public ICollection<ElementId> GetAddedElementIds() => addedIds.ToList();
    public ICollection<ElementId> GetModifiedElementIds() => modifiedIds.ToList();
}

public static partial class UpdaterRegistry
{
    internal class Registration
    {
        public IUpdater Updater;
        public Document Document; // null: every document
        public readonly List<(Document Doc, ElementFilter Filter, ChangeType Change)> Triggers = new List<(Document, ElementFilter, ChangeType)>();
    }
    internal static readonly List<Registration> registered = new List<Registration>();

    static Registration Find(UpdaterId id) => registered.FirstOrDefault(r => r.Updater.GetUpdaterId().Equals(id));
    static Registration Get(UpdaterId id) => Find(id) ?? throw new ArgumentException("The updater is not registered.");

    public static bool IsUpdaterRegistered(UpdaterId id) => Find(id) != null;
    public static bool IsUpdaterRegistered(UpdaterId id, Document document) => Find(id) is Registration r && (r.Document == null || r.Document == document);
    public static void RegisterUpdater(IUpdater updater) => RegisterUpdater(updater, null);
    public static void RegisterUpdater(IUpdater updater, Document document)
    {
        // A null updater fails here with a NullReferenceException, whereas Revit throws
        // ArgumentNullException for a null argument.
        if (IsUpdaterRegistered(updater.GetUpdaterId())) throw new ArgumentException("An updater with this id is already registered.");
        registered.Add(new Registration { Updater = updater, Document = document });
    }
    public static void UnregisterUpdater(UpdaterId id) => registered.Remove(Get(id));
    /// <summary>
    /// A null filter is stored here and then matches every element when the updaters run; Revit
    /// rejects a null filter with ArgumentNullException.
    /// </summary>
    public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) => Get(id).Triggers.Add((null, filter, change));
    public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) => Get(id).Triggers.Add((document, filter, change));
    public static void RemoveAllTriggers(UpdaterId id) => Get(id).Triggers.Clear();
}

public partial class Transaction
{
    // Each updater (in priority order) is shown the added/modified elements that pass one of its triggers. Changes an
    // updater makes are seen by the others (another round) but never by itself; each id is shown to an updater once.
    partial void RunUpdaters(Document document)
    {
        var seen = new Dictionary<UpdaterRegistry.Registration, HashSet<ElementId>>();
        for (bool ran = true; ran;)
        {
            ran = false;
            foreach (var reg in UpdaterRegistry.registered.Where(r => r.Document == null || r.Document == document)
                                                          .OrderBy(r => r.Updater.GetChangePriority()).ToList())
            {
                if (!seen.TryGetValue(reg, out var shown)) seen[reg] = shown = new HashSet<ElementId>();
                var triggers = reg.Triggers.Where(t => t.Doc == null || t.Doc == document).ToList();
                bool Fires(ElementId id, bool addition) => document.GetElement(id) is Element e && triggers.Any(t =>
                    (addition ? t.Change.Addition : t.Change.Modification) && (t.Filter == null || t.Filter.PassesFilter(e)));
                var added = document.added.Where(id => !shown.Contains(id) && Fires(id, true)).ToList();
                var modified = document.modified.Where(id => !shown.Contains(id) && Fires(id, false)).ToList();
                shown.UnionWith(added.Concat(modified));
                if (added.Count == 0 && modified.Count == 0) continue;
                var before = new HashSet<ElementId>(document.added.Concat(document.modified));
                reg.Updater.Execute(new UpdaterData(document, added, modified));
                shown.UnionWith(document.added.Concat(document.modified).Where(id => !before.Contains(id)));
                ran = true;
            }
        }
    }
}
