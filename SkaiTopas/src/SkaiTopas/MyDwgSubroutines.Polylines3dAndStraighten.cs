/*
 * Builds new drawing geometry in the active AutoCAD document from picked lightweight polylines,
 * and hatches the overlap of two Clipper2 path sets. PolylineTo3Dpolyline turns each picked
 * polyline into a 3D polyline. It takes elevations from POINT objects matched to its vertices in
 * plan and interpolates heights between those matches. PolylineStraightenOut adds one best-fit
 * straight segment for a single picked polyline. Each command reads and writes inside one
 * transaction, creates its target layer through MyExtensions.SetLayer and appends new entities to
 * the space returned by MyExtensions.GetCurrentSpace. danguLietuiHatch returns the hatched overlap
 * area, or zero when nothing is hatched.
 */
using System.Collections.Generic;
using System.Linq;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;



namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {


        /// <summary>
        /// For each picked polyline, vertices that GetIntersectionBy2D matches to drawing points
        /// take those points' positions, and the Z of vertices between two matches is interpolated.
        /// Open polylines are converted only when both end vertices are matched; closed ones need
        /// just one match. Polylines that fail this are skipped silently and show up only as the
        /// gap between the selected and created counts in the final message.
        /// </summary>
        public void PolylineTo3Dpolyline()
        {
            Document dokumentas = Application.DocumentManager.MdiActiveDocument;
            Database brezinys = dokumentas.Database;
            Editor redaktorius = dokumentas.Editor;
            const string poli3D_sluoksnis = "_ST_Poli3D";

            //Parenkamos LWPOLYLINE objektai.
            SelectionFilter selectionFilter_LWPOLYLINE = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE") });
            PromptSelectionOptions selectionOptions1 = new PromptSelectionOptions
            {
                MessageForAdding = "\nParink polilinijas: ",
                MessageForRemoval = "\nPašalink polilinijas: "
            };
            // The filter lets only LWPOLYLINE entities through, so the Polyline cast below holds
            // for every selected id; a cancelled or empty pick falls through to the "nothing
            // selected" message at the end.
            PromptSelectionResult pickedLWPOLYS = redaktorius.GetSelection(selectionOptions1, selectionFilter_LWPOLYLINE);
            if (pickedLWPOLYS.Status == PromptStatus.OK)
            {
                //Ištraukiami visi taškų objektai iš brėžinio į 3D pointų kolekciją.
                SelectionFilter selectionFilter_POINT = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "POINT") });
                // SelectAll looks at the drawing rather than the user's pick, so any POINT can
                // supply an elevation; with none found, the command stops with a message before
                // any transaction opens.
                PromptSelectionResult allpoints = redaktorius.SelectAll(selectionFilter_POINT);
                if (allpoints.Status == PromptStatus.OK)
                {
                    // The selected count is reported against the created count, which grows only
                    // when a polyline passes the end-match rule below.
                    int parinktuLWPOLYLINE_Skaicius = pickedLWPOLYS.Value.Count;
                    int inicializuotasLWPOLYLINE_Skaicius = 0;

                    // The layer is made inside this transaction before any new 3D polyline is
                    // assigned to it, since an entity's Layer cannot be set to a name missing from
                    // the layer table.
                    using (var transakcija = brezinys.TransactionManager.StartTransaction())
                    {
                        //ŠITAS SLUOKSNIS BĖR KONSTRUKCINĘ GEOMETRIJĄ!
                        MyExtensions.SetLayer(brezinys, transakcija, poli3D_sluoksnis, 7, "Continuous", -3, "", false, false);

                        // Only the positions are kept: each point is opened read-only and its full
                        // X, Y and Z become a candidate elevation source.
                        Point3dCollection points3DCollection = new Point3dCollection();
                        foreach (SelectedObject point in allpoints.Value)
                        {
                            DBPoint dbPoint = (DBPoint)transakcija.GetObject(point.ObjectId, OpenMode.ForRead);
                            points3DCollection.Add(dbPoint.Position);
                        }

                        // The current space is opened for write once and reused for every 3D
                        // polyline created in the loop.
                        BlockTableRecord currentSpace = MyExtensions.GetCurrentSpace(brezinys, transakcija, OpenMode.ForWrite);

                        foreach (SelectedObject LWPOLY in pickedLWPOLYS.Value)
                        {
                            Polyline parinktaPolilinija = (Polyline)transakcija.GetObject(LWPOLY.ObjectId, OpenMode.ForRead);

                            //v6. Nauja poilinijų taškų konversija į 3d pointus.
                            const double deltaZ = 0.02;
                            // All later work uses this collection, built by the
                            // ToPoint3dCollection extension with deltaZ 0.02 and a true flag, not
                            // the polyline's own vertices.
                            var polilinijosPointCollection = parinktaPolilinija.ToPoint3dCollection(deltaZ, true);
                            // The result is keyed by index in polilinijosPointCollection with the
                            // matched Point3d as value, and 0.05 is the tolerance handed to the
                            // matcher; an index with no key keeps its original point.
                            var intersections = polilinijosPointCollection.GetIntersectionBy2D(points3DCollection, 0.05);

                            // For a closed polyline whose index 0 has no match, the collection is
                            // passed to Rotate with the first entry's key, and matching is rerun
                            // so the keys refer to the rotated order.
                            if (parinktaPolilinija.Closed && intersections.Count >= 1 && !intersections.ContainsKey(0))
                            {
                                KeyValuePair<int, Point3d> firstIntersection = intersections.First();
                                int shiftFirstPoinToIndex = firstIntersection.Key;
                                polilinijosPointCollection = polilinijosPointCollection.Rotate(shiftFirstPoinToIndex);
                                intersections = polilinijosPointCollection.GetIntersectionBy2D(points3DCollection, 0.05);
                            }

                            //v9 Transformuojama mačqtinėlėse parinktoje polilinijoje jei ji susikirto su points intersections.Count >= 1
                            if (intersections.Count >= 1)
                            {
                                //v12 Transformuoja poliliniją tik jei jos gale yra susikirtimas arba polilinija yra uždara.
                                if ((!parinktaPolilinija.Closed && intersections.ContainsKey(0) && intersections.ContainsKey(polilinijosPointCollection.Count - 1)) || parinktaPolilinija.Closed)
                                {
                                    // Each matched index i takes its matched point, and the inner
                                    // search finds the next matched index x and fills the vertices
                                    // strictly between them. The outer loop later reaches x and
                                    // repeats from there, so each pair of neighbouring matches is
                                    // handled once.
                                    for (int i = 0; i < polilinijosPointCollection.Count; i++)
                                    {
                                        if (intersections.ContainsKey(i))
                                        {
                                            polilinijosPointCollection[i] = intersections[i];

                                            // When i is the last or second-to-last index, no
                                            // vertex can lie between i and a later match, so the
                                            // forward search is skipped; the outer loop still
                                            // assigns a match at the final index.
                                            if (i + 1 < polilinijosPointCollection.Count - 1)
                                            {
                                                for (int x = i + 1; x < polilinijosPointCollection.Count; x++)
                                                {
                                                    if (intersections.ContainsKey(x))
                                                    {
                                                        polilinijosPointCollection[x] = intersections[x];

                                                        //Jei atstumas tarp dviejų susikirtimo taškų mažesnis nei 1, break!
                                                        if (x - i <= 1)
                                                        {
                                                            // Adjacent matches leave no vertex to interpolate,
                                                            // and only the first later match matters, so the
                                                            // search stops.
                                                            break;
                                                        }

                                                        //v18 Aukčiai tarp dviejų susikirtimo taškų apskaičiuojami pagal atstumą horizontalioje plokštumoje skirtą nuo viso atstumo horizontalioje plokštumoje.

                                                        double aukstis_i = polilinijosPointCollection[i].Z;
                                                        double aukstis_x = polilinijosPointCollection[x].Z;
                                                        double aukčiųSkirtumas = aukstis_i - aukstis_x;

                                                        // GetDistance2d supplies the denominator for the
                                                        // range i to x, while the loop below sums plan
                                                        // segment lengths from i up to each y.
                                                        double tarp_i_ir_x_Atstumas2d = MyExtensions.GetDistance2d(polilinijosPointCollection, i, x);

                                                        double atstumas2d = 0;
                                                        // Each vertex y gets Z = Z_i − (Z_i − Z_x) × (plan
                                                        // length from i to y ÷ tarp_i_ir_x_Atstumas2d).
                                                        // Example: Z_i 10, Z_x 7, three plan segments of
                                                        // length 1 and a denominator of 3 give y=i+1 a Z of
                                                        // 10 − 3×1/3 = 9 and y=i+2 a Z of 8. Only Z is
                                                        // rewritten, so the plan lengths summed on later
                                                        // passes stay the same.
                                                        for (int y = i + 1; y < x; y++)
                                                        {
                                                            atstumas2d += polilinijosPointCollection[y].ToPoint2d().GetDistanceTo(polilinijosPointCollection[y - 1].ToPoint2d());

                                                            double atstumo2_pakoregavimas = atstumas2d / tarp_i_ir_x_Atstumas2d;
                                                            double tarp_i_ir_x_AukscioPasislinkimas = aukčiųSkirtumas * atstumo2_pakoregavimas;
                                                            double naujas_y_aukstis = aukstis_i - tarp_i_ir_x_AukscioPasislinkimas;

                                                            polilinijosPointCollection[y] = new Point3d(polilinijosPointCollection[y].X, polilinijosPointCollection[y].Y, naujas_y_aukstis);
                                                        }

                                                        // Once the first later match is used, the search
                                                        // ends; vertices after x wait for the outer loop to
                                                        // reach x.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // A closed polyline loses the collection's last entry here,
                                    // and its closing segment comes from setting Closed on the new
                                    // 3D polyline.
                                    if (parinktaPolilinija.Closed)
                                    {
                                        polilinijosPointCollection.RemoveAt(polilinijosPointCollection.Count - 1);
                                    }
                                    inicializuotasLWPOLYLINE_Skaicius++;

                                    // Vertices are appended while the 3D polyline is still outside
                                    // the database; it joins the current space only after all
                                    // vertices and properties are set.
                                    Polyline3d poli3D = new Polyline3d();
                                    foreach (Point3d vertex in polilinijosPointCollection)
                                    {
                                        PolylineVertex3d dbViršune = new PolylineVertex3d(vertex);
                                        poli3D.AppendVertex(dbViršune);
                                        dbViršune.Dispose();
                                    }
                                    poli3D.Closed = parinktaPolilinija.Closed;

                                    poli3D.SetDatabaseDefaults();
                                    poli3D.Layer = poli3D_sluoksnis;
                                    // Colour index 256 is ByLayer, like the line weight, linetype
                                    // and transparency here, so the look comes from the layer made
                                    // at the start.
                                    poli3D.ColorIndex = 256;
                                    poli3D.LineWeight = LineWeight.ByLayer;
                                    poli3D.Linetype = "ByLayer";
                                    poli3D.LinetypeScale = 1;
                                    poli3D.Transparency = new Autodesk.AutoCAD.Colors.Transparency(Autodesk.AutoCAD.Colors.TransparencyMethod.ByLayer);

                                    currentSpace.AppendEntity(poli3D);
                                    transakcija.AddNewlyCreatedDBObject(poli3D, true);

                                }
                            }
                        }
                        // One commit covers the layer and all new 3D polylines; disposing the
                        // transaction without it would discard them.
                        transakcija.Commit();
                    }
                    redaktorius.WriteMessage("\nParinkta polilinijų – " + parinktuLWPOLYLINE_Skaicius.ToString() + " vnt." + " Sukurta 3D polilinijų – " + inicializuotasLWPOLYLINE_Skaicius.ToString() + " vnt." + " ");
                    return;
                }
                else
                {
                    // Reached only when the drawing has no POINT objects; the picked polylines are
                    // left as they are.
                    redaktorius.WriteMessage("\nBrežinyje nėra TAŠKŲ (POINT)! Naudok komandą „STK3_TASKAI3D“! ");
                    return;
                }
            }
            // Reached when the polyline selection is cancelled or returns nothing.
            redaktorius.WriteMessage("\nNieko neparinkta! ");
        }

        /// <summary>
        /// Fits one straight segment to a single picked polyline in plan. Its direction is the mean
        /// segment direction, its length is at most the polyline's length, and it is then shifted
        /// by the average offset of all vertices from a trial line. The result is a new two-vertex
        /// polyline on its own layer, and the picked polyline is left unchanged.
        /// </summary>
        public void PolylineStraightenOut()
        {
            Document dokumentas = Application.DocumentManager.MdiActiveDocument;
            Database brezinys = dokumentas.Database;
            Editor redaktorius = dokumentas.Editor;
            const string naujosLinijos_sluoksnis = "_ST_IstiesintaLauzte";

            //Parenkamos LWPOLYLINE objektai.
            SelectionFilter selectionFilter_LWPOLYLINE = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE") });
            PromptSelectionOptions selectionOptions1 = new PromptSelectionOptions
            {
                MessageForAdding = "\nParink poliliniją: ",
                MessageForRemoval = "\nPašalink poliliniją: ",
                SingleOnly = true
            };
            // SingleOnly ends the prompt after one pick, and only Value[0] is read below.
            PromptSelectionResult pickedLWPOLYS = redaktorius.GetSelection(selectionOptions1, selectionFilter_LWPOLYLINE);
            if (pickedLWPOLYS.Status == PromptStatus.OK)
            {
                using (var transakcija = brezinys.TransactionManager.StartTransaction())
                {
                    Polyline parinktaPolilinija = (Polyline)transakcija.GetObject(pickedLWPOLYS.Value[0].ObjectId, OpenMode.ForRead);
                    // The check below needs at least two segments, meaning three vertices.
                    int segmentCount = parinktaPolilinija.NumberOfVertices - 1;

                    // With a single segment, the transaction commits with no new entity and no
                    // message.
                    if (segmentCount > 1)
                    {
                        Vector2d kampuVektoriuSuma = new Vector2d();
                        // Length is the curve length, arcs included, so it is at least the
                        // straight distance from vertex 0 to the last vertex. The projection of
                        // the last vertex below therefore never clamps at the far end.
                        double polilinijosIlgis = parinktaPolilinija.Length;

                        Point2d startPoint = parinktaPolilinija.GetPoint2dAt(0);

                        // Each segment adds a unit vector turned by its DKXY value, so segment
                        // length carries no weight. Angles such as 350° and 10° sum to a vector at
                        // 0°, where averaging the numbers would give 180°.
                        for (int i = 0; i < segmentCount; i++)
                        {
                            Point2d atkarposPradzia = parinktaPolilinija.GetPoint2dAt(i);
                            Point2d atkarposGalas = parinktaPolilinija.GetPoint2dAt(i + 1);
                            kampuVektoriuSuma = kampuVektoriuSuma.Add(new Vector2d(1, 0).RotateBy(Functions.DKXY(atkarposPradzia.X, atkarposPradzia.Y, atkarposGalas.X, atkarposGalas.Y)));
                        }

                        // The mean direction of the per-segment values from DKXY, taken from the
                        // sum of their unit vectors, is used as the direction of the straight line.
                        double vidutinisPolitinijosKampas = kampuVektoriuSuma.Angle;
                        // The trial vector has the polyline's full length along the mean direction
                        // and is anchored at vertex 0.
                        Vector2d krypties_Vektorius = new Vector2d(polilinijosIlgis, 0).RotateBy(vidutinisPolitinijosKampas);
                        LineSegment2d naujaTiesioAtkarpa = new LineSegment2d(startPoint, krypties_Vektorius);

                        // The end is the foot of the last vertex on the trial segment;
                        // GetClosestPointTo clamps to the segment, so a last vertex lying behind
                        // the start yields the start point itself.
                        Point2d endPoint = naujaTiesioAtkarpa.GetClosestPointTo(parinktaPolilinija.GetPoint2dAt(segmentCount)).Point;

                        naujaTiesioAtkarpa = new LineSegment2d(startPoint, endPoint);
                        Vector2d nuokrypimas_nuo_tiesios___Kumuliacija = new Vector2d();

                        // Inclusive loop over all vertices, segmentCount + 1 in total, which
                        // matches the divisor below.
                        for (int i = 0; i <= segmentCount; i++)
                        {
                            //Surasiu taska ties perpendikuliariu buv parinkto taško tiedoj pusėj.
                            //Paimu stumą nuo šito taško iki tiedei.
                            //Stumą kumuliuoju ir per visą ciklą padalinu iš vertices skaičiaus! 
                            //Pastumiu tiesią per šitą atstumą! Tik pirmas kartas paskaičiuojam tada visus skirtumus kumuliuojam ir per visą ciklą dalinam iš viso vertices skaičiaus.

                            //Rasti galą ties perpendikuliariu prie tiesios atkarpos atkarpos.
                            Point2d closestToLinePoint = naujaTiesioAtkarpa.GetClosestPointTo(parinktaPolilinija.GetPoint2dAt(i)).Point;
                            // Vertex 0 adds no offset because it is the segment's start, and
                            // because of clamping, a vertex beyond either end adds an offset that
                            // is not perpendicular to the segment.
                            Vector2d atstumas_nuo_parinkto_tasko_iki_tiesios = closestToLinePoint.GetVectorTo(parinktaPolilinija.GetPoint2dAt(i));
                            //Sukaupiam atstumus nuo parinko taško iki tiesios atkarpos, kad sustumti tiesia.
                            //Suskaičiuoju vidurkį: pridedu kumuliaciją prie starto ir gale taškų (visiškai tuos taškus pastumiu).
                            nuokrypimas_nuo_tiesios___Kumuliacija = nuokrypimas_nuo_tiesios___Kumuliacija.Add(atstumas_nuo_parinkto_tasko_iki_tiesios);
                        }

                        // Example: three vertices with offsets (0,0), (0,3) and (0,0) average to
                        // (0,1), so the segment moves one unit toward the bent-out vertex.
                        nuokrypimas_nuo_tiesios___Kumuliacija = nuokrypimas_nuo_tiesios___Kumuliacija.DivideBy(segmentCount + 1);

                        // Both ends move by the same vector, so direction and length are kept.
                        naujaTiesioAtkarpa = new LineSegment2d(naujaTiesioAtkarpa.StartPoint.Add(nuokrypimas_nuo_tiesios___Kumuliacija), naujaTiesioAtkarpa.EndPoint.Add(nuokrypimas_nuo_tiesios___Kumuliacija));

                        // The layer is created before the new polyline is assigned to it.
                        MyExtensions.SetLayer(brezinys, transakcija, naujosLinijos_sluoksnis, 1, "Continuous", -3, "", false, false);
                        BlockTableRecord currentSpace = MyExtensions.GetCurrentSpace(brezinys, transakcija, OpenMode.ForWrite);

                        //Sukurti atkarpą ir apjungti ją į visos brėžinio objektus.
                        Polyline naujaTiesioAtkarpa_LWPoly = new Polyline();
                        // Both vertices go in at index 0 with zero bulge and width, so after the
                        // second call the end point is vertex 0 and the start point is vertex 1.
                        naujaTiesioAtkarpa_LWPoly.AddVertexAt(0, naujaTiesioAtkarpa.StartPoint, 0, 0, 0);
                        naujaTiesioAtkarpa_LWPoly.AddVertexAt(0, naujaTiesioAtkarpa.EndPoint, 0, 0, 0);

                        naujaTiesioAtkarpa_LWPoly.SetDatabaseDefaults();
                        naujaTiesioAtkarpa_LWPoly.Layer = naujosLinijos_sluoksnis;
                        naujaTiesioAtkarpa_LWPoly.ColorIndex = 256;
                        naujaTiesioAtkarpa_LWPoly.LineWeight = LineWeight.ByLayer;
                        naujaTiesioAtkarpa_LWPoly.Linetype = "ByLayer";
                        naujaTiesioAtkarpa_LWPoly.LinetypeScale = 1;
                        naujaTiesioAtkarpa_LWPoly.Transparency = new Autodesk.AutoCAD.Colors.Transparency(Autodesk.AutoCAD.Colors.TransparencyMethod.ByLayer);

                        currentSpace.AppendEntity(naujaTiesioAtkarpa_LWPoly);
                        transakcija.AddNewlyCreatedDBObject(naujaTiesioAtkarpa_LWPoly, true);
                    }
                    // The commit also runs when the polyline was too short, and then nothing is
                    // written.
                    transakcija.Commit();
                }
            }
        }


















        /// <summary>
        /// Intersects teritorija with danga in Clipper2 under the NonZero fill rule. When the
        /// overlap is not empty, it draws the overlap as a solid hatch on the named layer and
        /// returns the overlap area divided by areaDivider. An empty overlap or a null hatch from
        /// ToDBHatch returns 0, because the area is read only after a hatch exists.
        /// </summary>
        private double danguLietuiHatch(Database acCurDb,
        Transaction acTrans,
        BlockTableRecord BTR,
        Clipper2Lib.Paths64 teritorija,
        Clipper2Lib.Paths64 danga,
        string sluoksnioPavadinimas,
        short sluoksnioSpalvosIndeksas,
        double areaDivider)
        {
            double neigiamosDangosPlotas = 0;
            Clipper2Lib.PolyTree64 dangos_InnerAreasTree64 = new Clipper2Lib.PolyTree64();
            Clipper2Lib.Clipper.BooleanOp(Clipper2Lib.ClipType.Intersection, teritorija, danga, dangos_InnerAreasTree64, Clipper2Lib.FillRule.NonZero);

            // Count is the number of top-level polygons in the tree; when it is zero, no layer is
            // created and 0 is returned.
            if (dangos_InnerAreasTree64.Count > 0)
            {
                MyExtensions.SetLayer(acCurDb, acTrans, sluoksnioPavadinimas, sluoksnioSpalvosIndeksas, "Continuous", -3, "", false, false);
                // The hatch is built from the integer Clipper tree with the shared
                // DefaulDoubleToLongMultiplier constant, and the transaction and BTR are passed
                // along.
                Hatch atlietuDangosŠtrichuotePlociaipaviršiai = dangos_InnerAreasTree64.ToDBHatch(acTrans, BTR, Constants.DefaulDoubleToLongMultiplier);
                if (atlietuDangosŠtrichuotePlociaipaviršiai != null)
                {
                    atlietuDangosŠtrichuotePlociaipaviršiai.Layer = sluoksnioPavadinimas;
                    atlietuDangosŠtrichuotePlociaipaviršiai.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                    // Unlike the other properties set here, transparency is a fixed value rather
                    // than ByLayer.
                    atlietuDangosŠtrichuotePlociaipaviršiai.Transparency = new Autodesk.AutoCAD.Colors.Transparency(51);
                    atlietuDangosŠtrichuotePlociaipaviršiai.LineWeight = LineWeight.ByLayer;
                    atlietuDangosŠtrichuotePlociaipaviršiai.ColorIndex = 256;
                    atlietuDangosŠtrichuotePlociaipaviršiai.Linetype = "Continuous";
                    atlietuDangosŠtrichuotePlociaipaviršiai.Associative = false;
                    atlietuDangosŠtrichuotePlociaipaviršiai.HatchStyle = HatchStyle.Normal;
                    // Area() comes from the same tree the hatch was made from, and Clipper2 sums
                    // its polygons with holes counting negative, so the result is the net hatched
                    // area.
                    neigiamosDangosPlotas = dangos_InnerAreasTree64.Area() / areaDivider;
                }
            }
            return neigiamosDangosPlotas;
        }
    }
}
