/*
 * Shows Revit task dialogs and creates or edits DirectShape elements. The dialog helpers build a
 * TaskDialog, set only the text fields that are not empty, show it, and return the name of the
 * pressed result. The DirectShape extensions replace a shape's geometry or paint all its faces
 * with one material. The creation helpers build geometry in one of three ways: a tessellated
 * pyramid, a B-rep cylinder, or solids imported from an SAT file. Each then adds the element
 * inside a transaction it opens and commits itself. Properties only holds string keys.
 */
using Autodesk.Revit.DB;
using Quavevia.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Quavevia.Revit.DB
{
    public static class CaltatraWindow
    {
        /// <summary>
        /// Calls Base with no main instruction and an error icon, so msg becomes the main content
        /// and expandedText the collapsible detail. The default Ok button applies, and the returned
        /// result is discarded.
        /// </summary>
        public static void ErrorMsg(string msg, string expandedText)
        {
            Base("\u1160", "", msg, expandedText, Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconError);
        }

        /// <summary>
        /// Despite the name, no link is added. The dialog uses its default buttons, and the
        /// TaskDialogResult enum name is returned as text.
        /// </summary>
        public static string UrlLink(string title, string MainInstruction, string MainContent, string ExpandedContent, string FooterText)
        {
            Autodesk.Revit.UI.TaskDialog mainDialog = new Autodesk.Revit.UI.TaskDialog(title);
            mainDialog.Title = title;
            // Turning off the automatic prefix makes the title show exactly as given.
            mainDialog.TitleAutoPrefix = false;
            // An empty string leaves the field unset, so that part of the dialog is not shown.
            if (MainInstruction != "")
            {
                mainDialog.MainInstruction = MainInstruction;
            }
            if (ExpandedContent != "")
            {
                mainDialog.ExpandedContent = ExpandedContent;
            }
            if (MainContent != "")
            {
                mainDialog.MainContent = MainContent;
            }
            if (FooterText != "")
            {
                mainDialog.FooterText = FooterText;
            }
            return mainDialog.Show().ToString();
        }

        /// <summary>
        /// Builds and shows a dialog and returns the pressed button's enum name, for example "Ok"
        /// with the default buttons. The icon and butts arguments are nullable: passing null skips
        /// the assignment, so the TaskDialog keeps its own default rather than the parameter
        /// default.
        /// </summary>
        public static string Base(string strTitle, string MainInstruction, string MainContent, string ExpandedContent,
      Autodesk.Revit.UI.TaskDialogIcon? icon = Autodesk.Revit.UI.TaskDialogIcon.TaskDialogIconInformation,
      Autodesk.Revit.UI.TaskDialogCommonButtons? butts = Autodesk.Revit.UI.TaskDialogCommonButtons.Ok,
      string ui_footer = "")
        {
            Autodesk.Revit.UI.TaskDialog mainDialog = new Autodesk.Revit.UI.TaskDialog(strTitle);
            mainDialog.Title = strTitle;
            mainDialog.TitleAutoPrefix = false;

            if (MainInstruction != "") { mainDialog.MainInstruction = MainInstruction; }
            if (ExpandedContent != "") { mainDialog.ExpandedContent = ExpandedContent; }
            if (MainContent != "") { mainDialog.MainContent = MainContent; }
            // Each assignment is wrapped in an empty catch, so a value the dialog rejects leaves
            // that property at its default instead of aborting the dialog.
            try { if (butts != null) { mainDialog.CommonButtons = butts.Value; } }
            catch { }
            try { if (icon != null) { mainDialog.MainIcon = icon.Value; } }
            catch { }
            if (ui_footer != "") { mainDialog.FooterText = ui_footer; }

            return mainDialog.Show().ToString();
        }


    }

    public static class CaltatraDirectShape
    {


        /// <summary>
        /// Replaces whatever geometry the shape had with this one solid. SetShape changes the
        /// document, so a transaction must be open.
        /// </summary>
        public static void EditShapeGeometry(this DirectShape ds, Solid solid)
        {
            IList<GeometryObject> gs = new List<GeometryObject>();
            gs.Add(solid);
            ds.SetShape(gs);
        }

        /// <summary>
        /// Paints every face returned by GetFaces with the same material. An invalid id makes the
        /// whole call a no-op.
        /// </summary>
        public static void SetMaterialPaint(this DirectShape ds, ElementId material)
        {
            if (material != ElementId.InvalidElementId)
            {
                var faces = ds.GetFaces();
                foreach (var face in faces)
                {
                    // The as-cast yields null when the id's element is not a Material.
                    ds.SetMaterialPaint(face, material.ToElement() as Material);
                }

            }
        }

        public static void EditShapeGeometry(this DirectShape ds, List<Solid> solids)
        {

            // Solids whose IsValid() returns false are dropped before the shape is replaced. For
            // example, three solids with one invalid leave a shape of two; if none are valid, an
            // empty list is passed to SetShape.
            IList<GeometryObject> gs = solids.Where(x => x.IsValid()).Select(x => (GeometryObject)x).Where(x => x != null).ToList();
            ds.SetShape(gs);
        }

        internal static DirectShape CreateElement(Document doc, ElementId bic_id)
        {
            return DirectShape.CreateElement(doc, bic_id);
        }

        internal static DirectShape CreateElementInstance(Document doc, ElementId typeId, ElementId bic_id, string name, Transform tr)
        {
            return DirectShape.CreateElementInstance(doc, typeId, bic_id, name, tr);
        }

        /// <summary>
        /// Builds a square pyramid: a 4 by 4 base at z = 0 with its apex at (2, 2, 5) above the
        /// base centre. The result is one quad and four triangles, all carrying materialId, and is
        /// added as a Generic Model DirectShape.
        /// </summary>
        public static void CreateTessellatedShape(Document doc, ElementId materialId)
        {
            var pts = new List<XYZ>(4);
            TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
            // Passing true declares the face set as a closed solid boundary, which the five faces
            // together form.
            builder.OpenConnectedFaceSet(true);
            double ptSpacing = 4.0;
            double height = 5.0;

            XYZ pt0 = XYZ.Zero;
            XYZ pt1 = new XYZ(ptSpacing, 0, 0);
            XYZ pt2 = new XYZ(ptSpacing, ptSpacing, 0);
            XYZ pt3 = new XYZ(0, ptSpacing, 0);
            XYZ pt4 = new XYZ(ptSpacing / 2, ptSpacing / 2, height);

            // Bottom
            pts.Add(pt0); pts.Add(pt1); pts.Add(pt2); pts.Add(pt3);
            // The one pts list is cleared and refilled before each face, so each TessellatedFace
            // receives only its own vertices.
            builder.AddFace(new TessellatedFace(pts, materialId));

            // Side1           
            pts.Clear(); pts.Add(pt0); pts.Add(pt4); pts.Add(pt1);
            builder.AddFace(new TessellatedFace(pts, materialId));
            pts.Clear(); pts.Add(pt1); pts.Add(pt4); pts.Add(pt2);
            builder.AddFace(new TessellatedFace(pts, materialId));

            // Side2            
            pts.Clear(); pts.Add(pt2); pts.Add(pt4); pts.Add(pt3);
            builder.AddFace(new TessellatedFace(pts, materialId));
            pts.Clear(); pts.Add(pt3); pts.Add(pt4); pts.Add(pt0);
            builder.AddFace(new TessellatedFace(pts, materialId));
            builder.CloseConnectedFaceSet();

            // AnyGeometry with a Mesh fallback means the builder returns a mesh rather than
            // failing if the faces cannot be made into a solid.
            builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
            builder.Build();
            TessellatedShapeBuilderResult result = builder.GetBuildResult();

            using (var tran = new Transaction(doc, "Create tessellated direct shape"))
            {
                tran.Start();
                DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                ds.ApplicationId = "Application id";
                ds.ApplicationDataId = "Geometry object id";
                ds.SetShape(result.GetGeometricalObjects());
                tran.Commit();
            }
        }

        /// <summary>
        /// Builds a closed cylinder of radius 50 and height 100 whose axis is vertical through (50,
        /// -100). Its side is split into two half-cylinder faces that meet along vertical lines at
        /// x = 0 and x = 100.
        /// </summary>
        private static void CreateDirectShapeFromCylinder(Document doc)
        {

            BRepBuilder brepBuilder = new BRepBuilder(BRepType.Solid);
            // The frame's origin is (50, -100, 0) and its third axis is +Z, so the surface's axis
            // is vertical through that point.
            CylindricalSurface curvedSurface = CylindricalSurface.Create(new Frame(new XYZ(50, -100, 0), new XYZ(0, 1, 0), new XYZ(-1, 0, 0), new XYZ(0, 0, 1)), 50);
            Plane planeZ1 = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), new XYZ(0, 0, 100));
            Plane planeZ0 = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), new XYZ(0, 0, 0));

            BRepBuilderGeometryId cFace1 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(curvedSurface, null), false);
            BRepBuilderGeometryId cFace2 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(curvedSurface, null), false);
            BRepBuilderGeometryId planeFaceZ1 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(planeZ1, null), false);
            // The bottom plane's normal is +Z, so this face is flagged as reversed to make its
            // outward side point down. The top face at z = 100 keeps +Z.
            BRepBuilderGeometryId planeFaceZ0 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(planeZ0, null), true);

            // Construct edge geometries that will be reused in more than one BRepBuilder loop
            BRepBuilderEdgeGeometry edgeA = BRepBuilderEdgeGeometry.Create(Arc.Create(new XYZ(0, -100, 0), new XYZ(100, -100, 0), new XYZ(50, -50, 0)));
            BRepBuilderEdgeGeometry edgeB = BRepBuilderEdgeGeometry.Create(Arc.Create(new XYZ(100, -100, 0), new XYZ(0, -100, 0), new XYZ(50, -150, 0)));
            BRepBuilderEdgeGeometry edgeC = BRepBuilderEdgeGeometry.Create(Arc.Create(new XYZ(0, -100, 100), new XYZ(100, -100, 100), new XYZ(50, -50, 100)));
            BRepBuilderEdgeGeometry edgeD = BRepBuilderEdgeGeometry.Create(Arc.Create(new XYZ(0, -100, 100), new XYZ(100, -100, 100), new XYZ(50, -150, 100)));
            BRepBuilderEdgeGeometry edgeE = BRepBuilderEdgeGeometry.Create(new XYZ(100, -100, 0), new XYZ(100, -100, 100));
            BRepBuilderEdgeGeometry edgeF = BRepBuilderEdgeGeometry.Create(new XYZ(0, -100, 0), new XYZ(0, -100, 100));

            BRepBuilderGeometryId aId = brepBuilder.AddEdge(edgeA);
            BRepBuilderGeometryId cId = brepBuilder.AddEdge(edgeC);
            BRepBuilderGeometryId eId = brepBuilder.AddEdge(edgeE);
            BRepBuilderGeometryId fId = brepBuilder.AddEdge(edgeF);
            BRepBuilderGeometryId bId = brepBuilder.AddEdge(edgeB);
            BRepBuilderGeometryId dId = brepBuilder.AddEdge(edgeD);

            BRepBuilderGeometryId l1Id = brepBuilder.AddLoop(planeFaceZ1);
            BRepBuilderGeometryId l0Id = brepBuilder.AddLoop(planeFaceZ0);
            BRepBuilderGeometryId lc1Id = brepBuilder.AddLoop(cFace1);
            BRepBuilderGeometryId lc2Id = brepBuilder.AddLoop(cFace2);

            // Every edge is used by exactly two co-edges with opposite reversal flags; for example
            // A is true in lc1 and false in l0. This is what makes the loops close into a manifold
            // solid.
            brepBuilder.AddCoEdge(lc1Id, fId, false);
            brepBuilder.AddCoEdge(lc1Id, cId, false);
            brepBuilder.AddCoEdge(lc1Id, eId, true);
            brepBuilder.AddCoEdge(lc1Id, aId, true);
            brepBuilder.FinishLoop(lc1Id);
            brepBuilder.FinishFace(cFace1);

            brepBuilder.AddCoEdge(lc2Id, fId, true);
            brepBuilder.AddCoEdge(lc2Id, bId, true);
            brepBuilder.AddCoEdge(lc2Id, eId, false);
            brepBuilder.AddCoEdge(lc2Id, dId, true);
            brepBuilder.FinishLoop(lc2Id);
            brepBuilder.FinishFace(cFace2);

            brepBuilder.AddCoEdge(l1Id, dId, false);
            brepBuilder.AddCoEdge(l1Id, cId, true);
            brepBuilder.FinishLoop(l1Id);
            brepBuilder.FinishFace(planeFaceZ1);

            brepBuilder.AddCoEdge(l0Id, aId, false);
            brepBuilder.AddCoEdge(l0Id, bId, false);
            brepBuilder.FinishLoop(l0Id);
            brepBuilder.FinishFace(planeFaceZ0);
            // Finish must run after every face is finished, before the builder is handed to
            // SetShape.
            brepBuilder.Finish();

            using (Transaction t = new Transaction(doc, "Create a DirectShape"))
            {
                t.Start();
                DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel)).SetShape(brepBuilder);
                t.Commit();
            }
        }

        /// <summary>
        /// If the user cancels the file dialog, nothing happens.
        /// </summary>
        public static void ReadSATFile(Autodesk.Revit.DB.Document revitDoc)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "SAT Files (.sat)|*.sat";
            if (DialogResult.OK == openFileDialog.ShowDialog())
            {

                ShapeImporter shapeImporter = new ShapeImporter();
                shapeImporter.InputFormat = ShapeImporterSourceFormat.SAT;
                // ShapeImporter converts the chosen SAT file into geometry objects for revitDoc.
                IList<GeometryObject> gObjects = shapeImporter.Convert(revitDoc, openFileDialog.FileName);
                // When the conversion yields no objects, no transaction is opened and no element
                // is created.
                if (gObjects.Count != 0)
                {
                    using (Transaction trans = new Transaction(revitDoc, "Create a DirectShape"))
                    {
                        trans.Start();
                        // The imported geometry is placed in the Walls category rather than
                        // Generic Model.
                        DirectShape.CreateElement(revitDoc, new ElementId(BuiltInCategory.OST_Walls)).SetShape(gObjects);
                        trans.Commit();
                    }
                }
            }
        }


        /// <summary>
        /// String keys for shape properties. For DirectionThickness, DirectionOffset and
        /// OffsetCurveLoop the constant name differs from its value, so anything matching keys must
        /// use the value, such as "Normal".
        /// </summary>
        public static class Properties
        {
            public const string Volume = "Volume";

            public const string Area = "Area";

            public const string Perimeter = "Perimeter";

            public const string Thickness = "Thickness";

            public const string Family = "Family";

            public const string Type = "Type";

            public const string Model = "Model";

            public const string Material = "Material";

            public const string DirectionThickness = "Normal";

            public const string DirectionOffset = "NormalOffset";

            public const string OffsetCurveLoop = "OffsetLoop";

            public const string OffsetStart = "OffsetStart";

            public const string OffsetEnd = "OffsetEnd";


        }
    }
}
