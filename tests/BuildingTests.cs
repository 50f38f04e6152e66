using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Xunit;

namespace Quavevia.Revit.DB.Tests;

public class BuildingTests
{
    static CurveLoop Rect(double x0, double y0, double x1, double y1) => CurveLoop.Create(new List<Curve> {
        Line.CreateBound(new XYZ(x0, y0, 0), new XYZ(x1, y0, 0)), Line.CreateBound(new XYZ(x1, y0, 0), new XYZ(x1, y1, 0)),
        Line.CreateBound(new XYZ(x1, y1, 0), new XYZ(x0, y1, 0)), Line.CreateBound(new XYZ(x0, y1, 0), new XYZ(x0, y0, 0)) });

    static T First<T>(Document doc) where T : Element => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().First();

    // A 10 x 20 ft box of walls split by a wall at y = 10, a room on each side and a door in the middle wall.
    static (Level level, Wall middle, Room a, Room b, FamilyInstance door) TwoRooms(Document doc)
    {
        var file = Path.Combine(Path.GetTempPath(), "Door 900.rfa");
        File.WriteAllText(file, "Category: OST_Doors\nBox: 3 0.5 7\n");
        return Host.Run(doc, () =>
        {
            var level = Level.Create(doc, 0);
            foreach (Curve c in Rect(0, 0, 10, 20)) Wall.Create(doc, c, level.Id, false);
            var middle = Wall.Create(doc, Line.CreateBound(new XYZ(0, 10, 0), new XYZ(10, 10, 0)), level.Id, false);
            var a = doc.Create.NewRoom(level, new UV(5, 5));
            var b = doc.Create.NewRoom(level, new UV(5, 15));
            doc.LoadFamily(file, out Family family);
            var symbol = (FamilySymbol)doc.GetElement(family.GetFamilySymbolIds().First());
            var door = doc.Create.NewFamilyInstance(new XYZ(5, 10, 0), symbol, middle, level, StructuralType.NonStructural);
            return (level, middle, a, b, door);
        });
    }

    // J24: a door in the wall between two rooms leads from one into the other; each room is bounded by four walls.
    [Fact]
    public void DoorLiesBetweenTwoRooms()
    {
        var doc = Host.NewDocument();
        var (_, middle, a, b, door) = TwoRooms(doc);
        Assert.Equal(new[] { a.Id.IntegerValue.ToString(), b.Id.IntegerValue.ToString() }, door.GetSpatialElements().Select(x => x.Id).OrderBy(x => x));
        Assert.Equal(4, a.GetBoundaryWalls().Count());
        Assert.Contains(b.GetBoundaryWalls(), x => x.Element.Id == middle.Id);
        Assert.Equal(100, CaltatraCurveLoop.Area(a.BaseCurveLoop(null)), 6);
        Assert.True(b.IsInside(new List<XYZ> { new XYZ(5, 5, 1), new XYZ(5, 15, 1) }));
        Assert.False(a.IsInside(new XYZ(5, 15, 1)));
    }
}
