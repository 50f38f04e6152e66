// Stand-in for the Revit 2022 host API: the structural type of a family instance. Written for this project; not the host's code.
namespace Autodesk.Revit.DB.Structure;

public enum StructuralType { NonStructural = 0, Beam = 1, Brace = 2, Column = 3, Footing = 4, UnknownFraming = 5 }
