// Stand-in for the Revit 2022 host API: group origins and placing another copy of a group. Written for this project; not the host's code.
// Plain stand-in: a placed group copies members that are walls or family instances, each moved with the group.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public partial class Group
    {
        // A new group's origin: the centre of its members' extents, at their bottom.
        internal static XYZ Origin(Document doc, IEnumerable<ElementId> ids)
        {
            var boxes = ids.Select(id => doc.GetElement(id).get_BoundingBox(null)).Where(b => b != null).ToList();
            if (boxes.Count == 0) return XYZ.Zero;
            return new XYZ((boxes.Min(b => b.Min.X) + boxes.Max(b => b.Max.X)) / 2, (boxes.Min(b => b.Min.Y) + boxes.Max(b => b.Max.Y)) / 2, boxes.Min(b => b.Min.Z));
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        public Group PlaceGroup(XYZ location, GroupType groupType)
        {
            var source = Doc.AllElements.OfType<Group>().First(g => g.GetTypeId() == groupType.Id);
            var move = location - ((LocationPoint)source.Location).Point;
            var ids = source.GetMemberIds().Select(id => Copy(Doc.GetElement(id), move).Id).ToList();
            var g = Doc.AddElement(new Group { members = ids }, BuiltInCategory.OST_IOSModelGroups);
            g.SetTypeId(groupType.Id);
            g.Name = groupType.Name;
            g.Place(new LocationPoint(location));
            foreach (var id in ids) Doc.GetElement(id).GroupId = g.Id;
            return g;
        }
        Element Copy(Element e, XYZ move) => e switch
        {
            Wall w => Wall.Create(Doc, w.BaseLine.CreateTransformed(Transform.CreateTranslation(move)), w.GetTypeId(), w.LevelId, w.Height,
                w.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble(), w.Flipped, w.get_Parameter(BuiltInParameter.WALL_STRUCTURAL_SIGNIFICANT).AsInteger() == 1),
            FamilyInstance f => NewFamilyInstance(((LocationPoint)f.Location).Point + move, f.Symbol, f.Host, Doc.GetElement(f.LevelId) as Level, f.StructuralType),
            _ => throw new NotSupportedException("The stand-in copies only walls and family instances into a placed group."),
        };
    }
}
