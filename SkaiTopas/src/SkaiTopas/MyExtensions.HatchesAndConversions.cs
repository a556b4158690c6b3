/*
 * Extension methods that connect AutoCAD hatches, polylines and multilines with Clipper2 integer
 * geometry, plus small string, number and coordinate helpers. Drawing coordinates are scaled to
 * 64-bit integers by a multiplier (100,000,000 in the hatch operations). They are then passed
 * through Clipper inflate, simplify and boolean steps, and turned back into closed, straight-edged
 * HatchLoops. ToPaths64 on a hatch orients loops so outer boundaries are positive and holes
 * negative, which lets the NonZero unions and differences in Join and Split keep holes as holes.
 * Join rewrites a hatch in place, while Split returns new hatches that are not added to any
 * database. The remaining methods parse and format numbers and strings, and convert LKS94 planar
 * coordinates to WGS84 latitude and longitude.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Clipper2Lib;

namespace SkaiTopas
{
    //########################################################################################################

    public static partial class MyExtensions
    {
        /// <summary>
        /// Merges the area of H with every hatch in HatchIdColl and, on success, replaces H's loops
        /// in place; returns true only when H was changed. Each shape is grown by 0.0005 drawing
        /// units before the union and shrunk by the same amount afterwards, so hatches separated by
        /// gaps narrower than about 0.001 units fuse into one area. When the result has more than
        /// one separate polygon, H is left untouched unless EnableMultiPolygon is true.
        /// </summary>
        public static bool Join(this Hatch H,
                                ObjectIdCollection HatchIdColl,
                                Transaction acTrans,
                                bool EnableMultiPolygon)
        {
            bool changed = false;
            bool multiPolygon = false;
            // One drawing unit becomes 100,000,000 integer units, so inflation is 50,000 and the
            // simplify tolerance 10,000 integer units; coordinates must stay below about 9.2e10 in
            // magnitude to fit a long after scaling.
            int DoubleToLongMultiplier = 100000000;
            double inflation = 0.0005 * DoubleToLongMultiplier;
            double sequenceCloseness = 0.0001 * DoubleToLongMultiplier;
            int miterLimit = 10;

            // H's paths come from ToPaths64 with holes oriented negative, so a positive offset
            // grows the filled area: outer edges move out and holes shrink.
            Paths64 InputPaths = Clipper.InflatePaths(H.ToPaths64(DoubleToLongMultiplier), inflation, JoinType.Miter, EndType.Polygon, miterLimit);
            // SimplifyPaths drops vertices lying within about 0.0001 units of their neighbours'
            // line, thinning the extra points the offset adds.
            InputPaths = Clipper.SimplifyPaths(InputPaths, sequenceCloseness);
            Paths64 HatchAreasCollection = new Paths64();
            foreach (ObjectId objID in HatchIdColl)
            {
                // Each other hatch is opened read-only through the caller's transaction and offset
                // the same way; all their paths are pooled into one list before the single union.
                Paths64 HatchPaths = Clipper.InflatePaths(((Hatch)acTrans.GetObject(objID, OpenMode.ForRead)).ToPaths64(DoubleToLongMultiplier), inflation, JoinType.Miter, EndType.Polygon, miterLimit);
                HatchAreasCollection.AddRange(HatchPaths);
            }
            HatchAreasCollection = Clipper.SimplifyPaths(HatchAreasCollection, sequenceCloseness);
            // NonZero union of H's grown area with the pooled areas; overlapping outlines from
            // different hatches collapse into one region here.
            Paths64 UnionResult = Clipper.Union(InputPaths, HatchAreasCollection, FillRule.NonZero);
            if (UnionResult.Count > 0)
            {
                // Shrinking by the same amount brings outer edges back near their original place,
                // while gaps that were bridged during the union stay filled; miter joins with
                // limit 10 keep sharp corners from being rounded.
                Paths64 DeInflatedResult = Clipper.InflatePaths(UnionResult, -inflation, JoinType.Miter, EndType.Polygon, miterLimit);
                DeInflatedResult = Clipper.SimplifyPaths(DeInflatedResult, sequenceCloseness);
                PolyTree64 ClipperPolyTree = new PolyTree64();
                // A second union into a PolyTree64 rebuilds the outer/hole nesting that
                // ToHatchLoops reads, and ToHatchLoops sets multiPolygon, which decides below
                // whether H may be replaced.
                Clipper.BooleanOp(ClipType.Union, DeInflatedResult, null, ClipperPolyTree, FillRule.NonZero);
                HashSet<HatchLoop> HatchLoopCollection = ClipperPolyTree.ToHatchLoops(out multiPolygon, DoubleToLongMultiplier);
                if (HatchLoopCollection.Count > 0)
                {
                    // Replacement happens for a single polygon, or for several only when the
                    // caller allowed it; otherwise H keeps its old loops and false is returned.
                    if (!multiPolygon || (multiPolygon & EnableMultiPolygon))
                    {
                        // H may arrive open for read; write access is needed before loops are
                        // removed.
                        if (!H.IsWriteEnabled) { H.UpgradeOpen(); }
                        int n = H.NumberOfLoops;
                        // The new loops are built from coordinates, not from boundary objects, so
                        // associativity is switched off before the boundary is rewritten.
                        H.Associative = false;
                        // n is captured first because NumberOfLoops shrinks while the loop runs;
                        // removing index 0 n times clears every original loop, since the rest
                        // shift down after each removal.
                        for (int i = 0; i < n; i++)
                        {
                            H.RemoveLoopAt(0);
                        }
                        foreach (HatchLoop loop in HatchLoopCollection)
                        {
                            H.AppendLoop(loop);
                        }
                        // Recomputes the hatch fill for the new boundary.
                        H.EvaluateHatch(true);
                        changed = true;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Splits H's loops into groups keyed 0, 1, 2 and so on in creation order, each group being
        /// one perimeter loop followed by the loops placed inside it. Every loop is rebuilt as a
        /// closed polyline loop, flagged External when it opens a group and Outermost otherwise.
        /// Grouping depends on the order of loops in H, because a loop can only join the most
        /// recently created group.
        /// </summary>
        public static Dictionary<int, HashSet<HatchLoop>> GetSingleHatchLoopGroups(this Hatch H)
        {
            Dictionary<int, HashSet<HatchLoop>> LoopGroups = new Dictionary<int, HashSet<HatchLoop>>();
            int DoubleToLongMultiplier = 100000000;
            int NumberOfLoops = H.NumberOfLoops;
            Path64 OuterBoundary = new Path64();
            // searchPerimiterKey true means the next External loop opens a new group;
            // OuterBoundary holds that group's first loop for the containment test.
            bool searchPerimiterKey = true;
            // Loops with neither External nor Outermost alternate on this flag: the first opens a
            // group, the next joins it, the third opens another, and so on.
            bool default_If_Problem = true;
            for (int i = 0; i < NumberOfLoops; i++)
            {
                HatchLoop hatchLoop = H.GetLoopAt(i);
                Path64 path = hatchLoop.ToPath64(DoubleToLongMultiplier);
                bool perimiter = hatchLoop.LoopType.HasFlag(HatchLoopTypes.External);
                bool nonSolid = hatchLoop.LoopType.HasFlag(HatchLoopTypes.Outermost);
                bool loopGrouped = false;

                // The while runs at most twice: the first pass either starts a group or, for an
                // External loop outside the current boundary, sets searchPerimiterKey and repeats,
                // and the second pass then starts a new group with that loop.
                while (perimiter)
                {
                    if (searchPerimiterKey)
                    {
                        HashSet<HatchLoop> hatchLoopCollection = new HashSet<HatchLoop>();
                        HatchLoop perimiterLoop = path.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        hatchLoopCollection.Add(perimiterLoop);
                        // The key equals the current group count, so keys stay dense from 0 and
                        // Count - 1 always addresses the newest group.
                        LoopGroups.Add(LoopGroups.Keys.Count, hatchLoopCollection);
                        OuterBoundary = path;
                        searchPerimiterKey = false;
                        loopGrouped = true;
                        break;
                    }
                    // here follow solid loop
                    else
                    {
                        // An External loop inside the current perimeter is treated as an inner
                        // loop of that group rather than a new perimeter.
                        if (path.IsInPolygon(OuterBoundary))
                        {
                            HatchLoop solidtLoop = path.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                            LoopGroups[LoopGroups.Keys.Count - 1].Add(solidtLoop);
                            loopGrouped = true;
                            break;
                        }
                        else
                        {
                            searchPerimiterKey = true;
                        }
                    }
                }
                if (loopGrouped)
                {
                    continue;
                }
                // An Outermost loop joins the newest group and makes the next External loop start
                // a new group instead of being tested against OuterBoundary.
                if (nonSolid)
                {
                    searchPerimiterKey = true;
                    HatchLoop solidtLoop = path.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                    LoopGroups[LoopGroups.Keys.Count - 1].Add(solidtLoop);
                }
                else
                {
                    if (default_If_Problem)
                    {
                        HashSet<HatchLoop> hatchLoopCollection = new HashSet<HatchLoop>();
                        HatchLoop perimiterLoop = path.ToHatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        hatchLoopCollection.Add(perimiterLoop);
                        LoopGroups.Add(LoopGroups.Count, hatchLoopCollection);
                        default_If_Problem = false;
                    }
                    else
                    {
                        HatchLoop solidtLoop = path.ToHatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline, DoubleToLongMultiplier);
                        LoopGroups[LoopGroups.Keys.Count - 1].Add(solidtLoop);
                        default_If_Problem = true;
                    }

                }

            }
            return LoopGroups;
        }

        /// <summary>
        /// Cuts H along poly and returns the pieces as new hatches, or an empty list when H stays
        /// in one piece, unless that single piece has a hole holding a nested island, which is then
        /// separated. The hatch is shrunk by 0.0005 units and the polyline widened into a band
        /// 0.001 units wide. The band is subtracted and each piece is grown back by 0.0005, so
        /// neighbouring pieces end up roughly meeting along the polyline. H is not modified, the
        /// new hatches get no pattern and acTrans is not used.
        /// </summary>
        public static List<Hatch> Split(this Hatch H, Polyline poly, Transaction acTrans)
        {
            List<Hatch> hatchList = new List<Hatch>();
            bool closed = poly.Closed;
            int DoubleToLongMultiplier = 100000000;
            double simplifyEpsilon = 0.0001 * DoubleToLongMultiplier;
            double inflation = 0.0005 * DoubleToLongMultiplier;
            int miterLimit = 10;
            Paths64 InputPaths = Clipper.InflatePaths(H.ToPaths64(DoubleToLongMultiplier), -inflation, JoinType.Miter, EndType.Polygon, miterLimit);
            // Copying the vertices and bulges lets RemoveBulges(0.001) run on the copy, so the
            // caller's polyline stays unchanged.
            Polyline TempPoly = new Polyline();
            for (int i = 0; i < poly.NumberOfVertices; i++)
            {
                TempPoly.AddVertexAt(i, poly.GetPoint2dAt(i), poly.GetBulgeAt(i), 0, 0);
            }
            TempPoly.Closed = closed;
            TempPoly.RemoveBulges(0.001);
            Paths64 PolylinePaths = new Paths64();
            PolylinePaths.Add(TempPoly.ToPath64(DoubleToLongMultiplier));
            // EndType.Square offsets the path as an open line, giving a band of half-width 0.0005
            // units (50,000 scaled) with squared ends; for a closed polyline the repeated first
            // point carries the band all the way round.
            Paths64 CutterPaths = Clipper.InflatePaths(PolylinePaths, inflation, JoinType.Miter, EndType.Square, miterLimit);
            PolyTree64 ClippedTree = new PolyTree64();
            // Subtracting the band splits the shrunk hatch wherever the polyline crosses it; the
            // tree's top-level children are the separate outer polygons, each with its holes
            // nested beneath.
            Clipper.BooleanOp(ClipType.Difference, InputPaths, CutterPaths, ClippedTree, FillRule.NonZero);

            // Several top-level polygons: each becomes its own hatch together with its own holes.
            if (ClippedTree.Count > 1)
            {
                foreach (PolyPath64 polyPath in ClippedTree)
                {
                    // Growing each piece by 0.0005 undoes the initial shrink, so outer edges
                    // return near their original place and cut edges move back toward the
                    // polyline.
                    polyPath.Inflate(inflation, JoinType.Miter, EndType.Polygon, miterLimit);
                    polyPath.Simplify(simplifyEpsilon);
                    HashSet<HatchLoop> singleArea = polyPath.ToHatchLoops(out int polygonCount, DoubleToLongMultiplier);
                    Hatch clippedHatch = new Hatch();
                    foreach (HatchLoop loop in singleArea)
                    {
                        clippedHatch.AppendLoop(loop);
                    }
                    clippedHatch.Associative = false;
                    hatchList.Add(clippedHatch);
                }
            }
            else if (ClippedTree.Count == 1)
            {
                // With one piece left, hatches are produced only when
                // ContainsHoleWithNestedPolygon is true; the nested areas are separated into their
                // own path sets and each becomes a hatch, otherwise the list stays empty.
                if (ClippedTree.ContainsHoleWithNestedPolygon())
                {
                    PolyPath64 singlePolyPath = (PolyPath64)ClippedTree[0];
                    singlePolyPath.Inflate(inflation, JoinType.Miter, EndType.Polygon, miterLimit);
                    singlePolyPath.Simplify(simplifyEpsilon);
                    List<Paths64> SeparatedPaths = singlePolyPath.ToSinglePaths64List();
                    foreach (Paths64 singlePaths in SeparatedPaths)
                    {
                        PolyTree64 Dtemp = new PolyTree64();
                        // Each separated set is unioned into a fresh tree so ToHatchLoops sees
                        // proper outer/hole nesting.
                        Clipper.BooleanOp(ClipType.Union, singlePaths, null, Dtemp, FillRule.NonZero);
                        HashSet<HatchLoop> singleArea = Dtemp.ToHatchLoops(out bool multiPolygon, DoubleToLongMultiplier);
                        Hatch clippedHatch = new Hatch();
                        foreach (HatchLoop loop in singleArea)
                        {
                            clippedHatch.AppendLoop(loop);
                        }
                        clippedHatch.Associative = false;
                        hatchList.Add(clippedHatch);
                    }

                }

            }
            return hatchList;
        }

        /// <summary>
        /// Draws a solid hatch over the rectangle given by cell's extents, on layer 0 with the
        /// given colour index and transparency, appended to CurrSpace inside acTrans.
        /// </summary>
        public static void CreateSolidHatching(this Cell cell,
                                               Transaction acTrans,
                                               BlockTableRecord CurrSpace,
                                               int colorIndex,
                                               Transparency transparency)
        {

            Point3dCollection p3s = cell.GetExtents();
            // The outline visits the extent points in the order 0, 1, 3, 2 and repeats point 0 as
            // its closing vertex; every bulge is 0, so all edges are straight.
            HatchLoop hloop0 = new HatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline);
            hloop0.Polyline.Add(new BulgeVertex(p3s[0].ToPoint2d(), 0.0));
            hloop0.Polyline.Add(new BulgeVertex(p3s[1].ToPoint2d(), 0.0));
            hloop0.Polyline.Add(new BulgeVertex(p3s[3].ToPoint2d(), 0.0));
            hloop0.Polyline.Add(new BulgeVertex(p3s[2].ToPoint2d(), 0.0));
            hloop0.Polyline.Add(new BulgeVertex(p3s[0].ToPoint2d(), 0.0));

            Hatch hatch = new Hatch();
            // The hatch is appended to the space and registered with the transaction before its
            // loop and pattern are set.
            CurrSpace.AppendEntity(hatch);
            acTrans.AddNewlyCreatedDBObject(hatch, true);

            hatch.AppendLoop(hloop0);
            // Layer 0 and the Continuous linetype exist in every AutoCAD drawing.
            hatch.Layer = "0";
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.Transparency = transparency;
            hatch.LineWeight = LineWeight.ByLayer;
            hatch.ColorIndex = colorIndex;
            hatch.Linetype = "Continuous";
            hatch.Associative = false;
            hatch.HatchStyle = HatchStyle.Normal;
        }



        /// <summary>
        /// Joins the strings with '|' and writes an empty entry as the quote pair „“ so it stays
        /// visible: {"a", "", "b"} gives a|„“|b, and an empty list gives an empty string.
        /// </summary>
        public static string GetString(this List<string> ListString)
        {
            string v = "";
            for (int i = 0; i < ListString.Count; i++)
            {
                string s = ListString[i];
                if (s.Length == 0)
                {
                    s = "„" + s + "“";
                }
                if (i == 0)
                {
                    v = s;
                }
                else
                {
                    v = v + "|" + s;
                }
            }
            return v;
        }

        /// <summary>
        /// Returns the first number in txt formatted with afterDecimal fixed decimals. Commas
        /// become dots and everything before the first digit is dropped, a sign included.
        /// Characters are then cut from the end until the rest parses. Example: "ab 12,5 m" becomes
        /// "12.5 m", is trimmed to "12.5" and returned as "12.50". If no prefix parses, trimming
        /// runs down to an empty string, which is returned.
        /// </summary>
        public static string NumberAsStringFormString(this string txt, int afterDecimal = 2)
        {
            string txt1 = txt.Replace(',', '.');
            // Using txt's length is valid because Replace swaps one character for one, so txt and
            // txt1 have equal lengths.
            int n = txt.Length;

            for (int i = 0; i <= n - 1; i++)
            {
                if (int.TryParse(txt1.Substring(i, 1), NumberStyles.None, CultureInfo.InvariantCulture, out int j))
                {
                    txt1 = txt1.Substring(i, n - i);
                    break;
                }
            }
            n = txt1.Length;
            // The first pass tries the whole string; each later pass drops one more trailing
            // character, because txt1 is reassigned each time.
            for (int k = 0; k <= n; k++)
            {
                txt1 = txt1.Substring(0, n - k);
                // Only a leading sign and a decimal point are allowed, with no whitespace, group
                // separators or exponent, so trailing units and spaces must be cut away before
                // parsing succeeds.
                if (double.TryParse(txt1, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double number))
                {
                    txt1 = number.AsString(afterDecimal);
                    break;
                }
            }
            return txt1;
        }

        /// <summary>
        /// Parses after turning commas into dots, so "3,5" and "3.5" both give 3.5; succeded
        /// reports the outcome, and the result is 0 on failure. Group separators, exponents and
        /// surrounding whitespace are rejected.
        /// </summary>
        public static double ToMyDouble(this string txt, out bool succeded)
        {
            txt = txt.Replace(',', '.');
            double returnValue;
            succeded = double.TryParse(txt, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// NumberStyles.None accepts digits only, so "-5", "+5" and " 5" fail; on failure succeded
        /// is false and 0 is returned.
        /// </summary>
        public static int ToMyInteger(this string txt, out bool succeded)
        {
            int returnValue;
            succeded = int.TryParse(txt, NumberStyles.None, CultureInfo.InvariantCulture, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
        /// </summary>
        public static double Fix(this double value)
        {
            return Math.Truncate(value);
        }

        /// <summary>
        /// Fixed-point text in invariant culture, so the separator is always a dot: 3.14159 with 2
        /// digits gives "3.14".
        /// </summary>
        public static string AsString(this double value, int digitsAfterDecimal = 2)
        {
            return value.ToString($"F{digitsAfterDecimal.ToString()}", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when ToMyDouble accepts the text, so a decimal comma also counts as numeric.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            bool Numeric = false;
            value.ToMyDouble(out Numeric);
            return Numeric;
        }

        /// <summary>
        /// Cuts str into consecutive pieces of chunkSize characters, with the last one shorter when
        /// the length does not divide evenly; chunkSize is reduced only on that final pass. For
        /// example, "abcdefg" with 3 gives abc, def and g.
        /// </summary>
        public static List<string> SplitByChunkSize(this string str, int chunkSize)
        {
            List<string> list = new List<string>();
            int stringLength = str.Length;
            for (int i = 0; i < stringLength; i += chunkSize)
            {
                if (i + chunkSize > stringLength) chunkSize = stringLength - i;
                list.Add(str.Substring(i, chunkSize));
            }
            return list;
        }

        /// <summary>
        /// Multiplies by pi/180, so 180 degrees gives pi.
        /// </summary>
        public static double ConvertDegreesToRadians(this double degrees)
        {
            return (Math.PI / 180) * degrees;
        }

        public static double ConvertRadiansToDegrees(this double radians)
        {
            return (180 / Math.PI) * radians;
        }

        /// <summary>
        /// Converts an LKS94 point, with xy[0] as easting and xy[1] as northing in metres, to WGS84
        /// latitude in [0] and longitude in [1], both in degrees. It is an inverse transverse
        /// Mercator on the WGS84 ellipsoid, with central meridian 24°, false easting 500000, no
        /// false northing and scale factor 0.9998, evaluated with series in the third flattening n.
        /// </summary>
        public static double[] ConvertLKS94ToWGS84(this double[] xy)
        {
            double[] lk = new double[2];
            double pi = Math.PI;
            double x = xy[0];
            double y = xy[1];
            int m0 = 1; /* Centrālā meridiāna koordinātu sistēmas moduļa vērtība: 1 */
            double k0 = 0.9998; /* skaitlis, kas parāda kā mainās garuma gar meridiānu mērogs: 0,9998 */
            double wgs84_a = 6378137;
            double wgs84_f = 1 / 298.257223563;
            double wgs84_b = wgs84_a * (1 - wgs84_f);
            // e2 is the first eccentricity squared and ep2 the second; n is the third flattening
            // that drives the series below.
            double wgs84_e2 = (System.Math.Pow(wgs84_a, 2) - Math.Pow(wgs84_b, 2)) / (wgs84_a * wgs84_a);
            double wgs84_e1 = System.Math.Sqrt(wgs84_e2);
            double wgs84_ep2 = (Math.Pow(wgs84_a, 2) - Math.Pow(wgs84_b, 2)) / (wgs84_b * wgs84_b);
            double wgs84_ep1 = System.Math.Sqrt(wgs84_ep2);
            double wgs84_n = (wgs84_a - wgs84_b) / (wgs84_a + wgs84_b);
            // Mean meridian radius times pi/180, that is, meridian arc length per degree of
            // latitude.
            double wgs84_C = wgs84_a * (1 - wgs84_n) * (1 - wgs84_n * wgs84_n) * (1 + 9 * wgs84_n * wgs84_n / 4 + 225 * System.Math.Pow(wgs84_n, 4) / 64) * (pi / 180);
            double lks94_norm_y = (y - 0) * m0;
            double lks94_norm_x = (x - 500000) * m0;
            // Northing divided by k0 and by the radius C·180/pi gives the rectifying latitude in
            // radians.
            double wgs84_phi_next_value = (lks94_norm_y / (k0)) * pi / (180 * wgs84_C);
            // The series in n turns the rectifying latitude into the footpoint latitude, the
            // latitude on the central meridian with the same northing; every later term is
            // evaluated there.
            double wgs84_phi_lat = wgs84_phi_next_value + (3 * wgs84_n / 2 - 27 * (System.Math.Pow(wgs84_n, 3)) / 32) * (System.Math.Sin(2 * wgs84_phi_next_value)) + (21 * wgs84_n * wgs84_n / 16 - 55 * System.Math.Pow(wgs84_n, 4) / 32) * System.Math.Sin(4 * wgs84_phi_next_value) + (151 * (System.Math.Pow(wgs84_n, 3)) / 96) * System.Math.Sin(6 * wgs84_phi_next_value) + (1097 * (System.Math.Pow(wgs84_n, 4)) / 512) * System.Math.Sin(8 * wgs84_phi_next_value);
            // Meridian radius of curvature.
            double wgs84_M_2 = wgs84_a * (1 - wgs84_e2) / System.Math.Pow(1 - wgs84_e2 * System.Math.Sin(wgs84_phi_lat) * System.Math.Sin(wgs84_phi_lat), 1.5);
            // Prime vertical radius of curvature at the footpoint latitude; its ratio to the
            // meridian radius is wgs84_divider_3.
            double wgs84_N_2 = wgs84_a / (System.Math.Sqrt(1 - wgs84_e2 * System.Math.Sin(wgs84_phi_lat) * System.Math.Sin(wgs84_phi_lat)));
            double wgs84_divider_3 = (wgs84_N_2 / wgs84_M_2);
            double wgs84_tansPhi = System.Math.Tan(wgs84_phi_lat);
            // x is reused from here on: it now holds the distance from the central meridian
            // divided by k0·N, not the raw easting.
            x = lks94_norm_x / (k0 * wgs84_N_2);
            // Latitude corrections use even powers of x and are applied with alternating signs to
            // the footpoint latitude.
            double latPart3 = (wgs84_tansPhi / (k0 * wgs84_M_2)) * (lks94_norm_x * x / (2)); // Radians
            double latPart4 = (wgs84_tansPhi / (k0 * wgs84_M_2)) * (lks94_norm_x * (Math.Pow(x, 3)) / (24)) * (-4 * wgs84_divider_3 * wgs84_divider_3 + 9 * wgs84_divider_3 * (1 - wgs84_tansPhi * wgs84_tansPhi) + 12 * wgs84_tansPhi * wgs84_tansPhi);
            double latPart5 = (wgs84_tansPhi / (k0 * wgs84_M_2)) * (lks94_norm_x * (Math.Pow(x, 5)) / (720)) * (8 * (Math.Pow(wgs84_divider_3, 4)) * (11 - 24 * wgs84_tansPhi * wgs84_tansPhi) - 12 * (Math.Pow(wgs84_divider_3, 3)) * (21 - 71 * wgs84_tansPhi * wgs84_tansPhi) + 15 * wgs84_divider_3 * wgs84_divider_3 * (15 - 98 * wgs84_tansPhi * wgs84_tansPhi + 15 * Math.Pow(wgs84_tansPhi, 4)) + 180 * wgs84_divider_3 * (5 * wgs84_tansPhi * wgs84_tansPhi - 3 * Math.Pow(wgs84_tansPhi, 4)) + 360 * Math.Pow(wgs84_tansPhi, 4));
            double latPart6 = (wgs84_tansPhi / (k0 * wgs84_M_2)) * (lks94_norm_x * (Math.Pow(x, 7)) / (40320)) * (1385 + 3633 * wgs84_tansPhi * wgs84_tansPhi + 4095 * Math.Pow(wgs84_tansPhi, 4) + 1575 * Math.Pow(wgs84_tansPhi, 6));
            // On the central meridian (easting 500000) x is 0, every correction vanishes and the
            // latitude equals the footpoint latitude.
            double latpart = wgs84_phi_lat - latPart3 + latPart4 - latPart5 + latPart6;
            double latpartDegrees = latpart.ConvertRadiansToDegrees();

            // The longitude series uses odd powers of x, each divided by the cosine of the
            // footpoint latitude, giving the offset from the central meridian in radians.
            double divider1 = 1 / (Math.Cos(wgs84_phi_lat));
            double lonpart1 = x * divider1;
            double divider2 = Math.Pow(x, 3) / (6) * divider1;
            double lonpart2 = divider2 * (wgs84_divider_3 + 2 * wgs84_tansPhi * wgs84_tansPhi);
            double divider3 = Math.Pow(x, 5) / (120) * divider1;
            double lonpart3 = divider3 * (-4 * Math.Pow(wgs84_divider_3, 3) * (1 - 6 * wgs84_tansPhi * wgs84_tansPhi) + wgs84_divider_3 * wgs84_divider_3 * (9 - 68 * wgs84_tansPhi * wgs84_tansPhi) + 72 * wgs84_divider_3 * wgs84_tansPhi * wgs84_tansPhi + 24 * Math.Pow(wgs84_tansPhi, 4));
            double divider4 = Math.Pow(x, 7) / (5040) * divider1;
            double lonpart4 = divider4 * (61 + 662 * wgs84_tansPhi * wgs84_tansPhi + 1320 * Math.Pow(wgs84_tansPhi, 4) + 720 * Math.Pow(wgs84_tansPhi, 6));
            double lonPart = lonpart1 - lonpart2 + lonpart3 - lonpart4;
            // The offset is added to the 24° central meridian, so easting 500000 yields longitude
            // 24°.
            double lonpartDegrees = ConvertRadiansToDegrees(ConvertDegreesToRadians(24) + lonPart);

            lk[0] = latpartDegrees; // Osis X
            lk[1] = lonpartDegrees; // Osis Y

            return lk;
        }

        /// <summary>
        /// Normalises the fraction of a dot-decimal string to at least minFractionDigits digits by
        /// removing surplus trailing zeros or padding. With the default 2, "1.2300" gives "1.23",
        /// "1.5" gives "1.50" and "7" gives "7.00". Only '.' counts as the separator, and text
        /// containing an exponent is returned unchanged.
        /// </summary>
        public static string TrimTrailingZeros(this string numericString, int minFractionDigits = 2)
        {
            string decChar = ".";
            if ((numericString.IndexOf('E') >= 0) || (numericString.IndexOf('e') >= 0))
            {
                return numericString;
            }

            int decPos = numericString.IndexOf(decChar, System.StringComparison.Ordinal);
            if (decPos < 0)
            {
                if (minFractionDigits == 0)
                {
                    return numericString;
                }
                else
                {
                    return $"{numericString}{decChar}{new string('0', minFractionDigits)}";
                }
            }

            int nbrFractDigits = numericString.Length - (decPos + decChar.Length);
            if (nbrFractDigits <= minFractionDigits)
            {
                if (nbrFractDigits == minFractionDigits)
                {
                    return numericString;
                }
                else
                {
                    StringBuilder sb = new StringBuilder(numericString);
                    sb.Append(new string('0', minFractionDigits - nbrFractDigits));
                    return sb.ToString();
                }
            }

            int lastPos = numericString.Length - 1;
            int fractDigitCount = nbrFractDigits;
            // Walks back over trailing zeros, stopping at the separator or once only
            // minFractionDigits fraction digits would remain.
            while ((lastPos >= (decPos + decChar.Length)) && (numericString[lastPos] == '0') && ((fractDigitCount - 1) >= minFractionDigits))
            {
                lastPos--;
                fractDigitCount--;
            }

            string trimmed = numericString.Substring(0, lastPos + 1);
            if (trimmed.EndsWith(decChar, System.StringComparison.Ordinal))
            {
                trimmed = $"{trimmed}{new string('0', minFractionDigits)}";
            }

            return trimmed;
        }
        /// <summary>
        /// Scales drawing coordinates to Clipper integers: with multiplier 100,000,000, (1.5, 0.25)
        /// becomes (150000000, 25000000).
        /// </summary>
        public static Clipper2Lib.Point64 ToPoint64(this Point2d p2d, int DoubleToLongMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            return new Clipper2Lib.Point64(p2d.X * DoubleToLongMultiplier, p2d.Y * DoubleToLongMultiplier);
        }
        /// <summary>
        /// Inverse of ToPoint64: divides by the multiplier in floating point, so values round-trip
        /// to within 1/multiplier.
        /// </summary>
        public static Point2d ToPoint2d(this Clipper2Lib.Point64 point64, int DoubleToLongMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            return new Point2d(((double)point64.X / (double)DoubleToLongMultiplier), ((double)point64.Y / (double)DoubleToLongMultiplier));
        }
        public static Point3d ToPoint3d(this Clipper2Lib.Point64 point64, int DoubleToLongMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            return new Point3d(((double)point64.X / (double)DoubleToLongMultiplier), ((double)point64.Y / (double)DoubleToLongMultiplier), 0);
        }
        /// <summary>
        /// Z is dropped; only X and Y are scaled.
        /// </summary>
        public static Clipper2Lib.Point64 ToPoint64(this Point3d p3d, int DoubleToLongMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            return new Clipper2Lib.Point64(p3d.X * DoubleToLongMultiplier, p3d.Y * DoubleToLongMultiplier);
        }

        /// <summary>
        /// Uses vertex positions only, so bulges are ignored and arc segments become their chords;
        /// a closed polyline gets its first point repeated at the end.
        /// </summary>
        public static Clipper2Lib.Path64 ToPath64(this Polyline pline, int DoubleToLongMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            Clipper2Lib.Path64 ListPoints64 = new Clipper2Lib.Path64();

            for (int i = 0; i <= pline.NumberOfVertices - 1; i++)
            {
                Clipper2Lib.Point64 p64 = pline.GetPoint2dAt(i).ToPoint64(DoubleToLongMultiplier);
                ListPoints64.Add(p64);
            }
            if (pline.Closed && ListPoints64[0] != ListPoints64[ListPoints64.Count - 1])
            { ListPoints64.Add(ListPoints64[0]); }
            return ListPoints64;
        }

        /// <summary>
        /// Uses the default multiplier and drops each vertex's Z; a closed multiline gets its first
        /// point repeated.
        /// </summary>
        public static Clipper2Lib.Path64 ToPath64(this Mline mline)
        {

            Clipper2Lib.Path64 ListPoints64 = new Clipper2Lib.Path64();

            for (int i = 0; i <= mline.NumberOfVertices - 1; i++)
            {
                Clipper2Lib.Point64 p64 = mline.VertexAt(i).ToPoint64();
                ListPoints64.Add(p64);
            }
            if (mline.IsClosed && ListPoints64[0] != ListPoints64[ListPoints64.Count - 1])
            { ListPoints64.Add(ListPoints64[0]); }
            return ListPoints64;
        }

        /// <summary>
        /// Converts H's loops to paths oriented for NonZero filling: outer boundaries positive by
        /// Clipper.IsPositive, holes negative, and a single loop is simply made positive. With
        /// several loops, orientation depends on flags and order. The first External loop is an
        /// outer boundary, later External loops inside it become holes, and an External loop
        /// outside it starts a new outer boundary on the while's second pass.
        /// </summary>
        public static Clipper2Lib.Paths64 ToPaths64(this Hatch H, int DoubleToLongMultiplier = Constants.DefaulDoubleToLongMultiplier, bool linearTopology = false)
        {
            Clipper2Lib.Paths64 ListPoints64Arrays = new Clipper2Lib.Paths64();

            int cntLoops = H.NumberOfLoops;
            if (cntLoops == 1)
            {
                Clipper2Lib.Path64 ListPoints64 = H.GetLoopAt(0).ToPath64(DoubleToLongMultiplier, linearTopology);
                if (!Clipper.IsPositive(ListPoints64))
                {
                    ListPoints64.Reverse();
                }
                ListPoints64Arrays.Add(ListPoints64);
            }
            else
            {
                Clipper2Lib.Path64 OuterBoundary64 = new Clipper2Lib.Path64();
                bool clipperIsPositive;
                bool nonSolidLoopKey = true;
                bool defBoundLoopKey = true;
                for (int i = 0; i < cntLoops; i++)
                {
                    HatchLoop hatchLoop = H.GetLoopAt(i);
                    Clipper2Lib.Path64 ListPoints64 = hatchLoop.ToPath64(DoubleToLongMultiplier, linearTopology);
                    clipperIsPositive = Clipper.IsPositive(ListPoints64);
                    bool borderLoop = hatchLoop.LoopType.HasFlag(HatchLoopTypes.External);
                    bool nonSolidLoop = hatchLoop.LoopType.HasFlag(HatchLoopTypes.Outermost);
                    bool notClosedLoop = hatchLoop.LoopType.HasFlag(HatchLoopTypes.NotClosed);
                    bool loopOriented = false;

                    while (borderLoop)
                    {
                        if (defBoundLoopKey)
                        {
                            if (!clipperIsPositive)
                            {
                                ListPoints64.Reverse();
                            }
                            OuterBoundary64 = ListPoints64; // pēc loga, definē kontūras yā iekšpusi 
                            defBoundLoopKey = false;
                            loopOriented = true;
                            break;
                        }
                        else
                        {
                            if (ListPoints64.IsInPolygon(OuterBoundary64))
                            {
                                if (clipperIsPositive)
                                {
                                    ListPoints64.Reverse();
                                }
                                loopOriented = true;
                                break;
                            }
                            else
                            {
                                defBoundLoopKey = true;
                            }
                        }
                    }
                    if (loopOriented)
                    {
                        ListPoints64Arrays.Add(ListPoints64);
                        continue;
                    }
                    // Outermost loops reset the boundary search; one also marked NotClosed is made
                    // positive, otherwise it is made negative.
                    if (nonSolidLoop)
                    {
                        defBoundLoopKey = true;
                        if (notClosedLoop)
                        {
                            if (!clipperIsPositive)
                            {
                                ListPoints64.Reverse();
                            }
                        }
                        else
                        {
                            if (clipperIsPositive)
                            {
                                ListPoints64.Reverse();
                            }
                        }
                    }
                    else
                    {
                        // Loops with neither flag alternate: positive, then negative, then
                        // positive again.
                        if (nonSolidLoopKey)
                        {
                            if (!clipperIsPositive)
                            {
                                ListPoints64.Reverse();
                            }
                            nonSolidLoopKey = false;
                        }
                        else
                        {
                            if (clipperIsPositive)
                            {
                                ListPoints64.Reverse();
                            }
                            nonSolidLoopKey = true;
                        }
                    }
                    ListPoints64Arrays.Add(ListPoints64);
                }
            }
            return ListPoints64Arrays;
        }

        /// <summary>
        /// Points come from ToPoints2d(0.001) and are scaled to integers; the first point is
        /// repeated at the end only when linearTopology is set.
        /// </summary>
        public static Clipper2Lib.Path64 ToPath64(this HatchLoop hl, int DoubleToLongMultiplier = Constants.DefaulDoubleToLongMultiplier, bool linearTopology = false)
        {
            Clipper2Lib.Path64 ListPoints64 = new Clipper2Lib.Path64();
            foreach (Point2d pp in hl.ToPoints2d(0.001))
            {
                ListPoints64.Add(pp.ToPoint64(DoubleToLongMultiplier));
            }
            if (linearTopology && ListPoints64[0] != ListPoints64[ListPoints64.Count - 1])
            { ListPoints64.Add(ListPoints64[0]); }
            return ListPoints64;
        }

        /// <summary>
        /// Builds paths from the outer polyline and its inner polylines, opened read-only in
        /// acTrans, with the outer made positive, inners negative and the default multiplier used.
        /// The result is empty when OuterPolyline is not a valid id.
        /// </summary>
        public static Clipper2Lib.Paths64 ToPaths64(this PolylinesPolygon PolPolyg, Transaction acTrans)
        {
            Clipper2Lib.Paths64 ListPoints64Arrays = new Clipper2Lib.Paths64();
            if (PolPolyg.OuterPolyline.IsValid)
            {
                Clipper2Lib.Path64 OuterContourClipper = ((Polyline)acTrans.GetObject(PolPolyg.OuterPolyline, OpenMode.ForRead)).ToPath64();
                if (!Clipper.IsPositive(OuterContourClipper))
                {
                    OuterContourClipper.Reverse();
                }
                ListPoints64Arrays.Add(OuterContourClipper);
                foreach (ObjectId InnerPolylineID in PolPolyg.InnerPolylines)
                {
                    Clipper2Lib.Path64 InnerContourClipper = ((Polyline)acTrans.GetObject(InnerPolylineID, OpenMode.ForRead)).ToPath64();
                    if (Clipper.IsPositive(InnerContourClipper))
                    {
                        InnerContourClipper.Reverse();
                    }
                    ListPoints64Arrays.Add(InnerContourClipper);
                }

            }
            return ListPoints64Arrays;
        }

        /// <summary>
        /// Turns a scaled integer path back into a closed, straight-edged HatchLoop of the given
        /// type, with every point becoming a vertex of bulge 0. When the path does not end on its
        /// first point, that point is appended: A, B, C gives A, B, C, A, while A, B, C, A stays as
        /// it is.
        /// </summary>
        public static HatchLoop ToHatchLoop(this Clipper2Lib.Path64 SinglePolygonContour,
                                            HatchLoopTypes HatchLoopType = (HatchLoopTypes.Polyline),
                                            int DblToLngMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            HatchLoop hl = new HatchLoop(HatchLoopType);
            int n = SinglePolygonContour.Count - 1;
            bool keyclosed = SinglePolygonContour[0] == SinglePolygonContour[n];
            for (int i = 0; i < n; i++)
            {
                hl.Polyline.Add(new BulgeVertex(SinglePolygonContour[i].ToPoint2d(DblToLngMultiplier), 0.0));
            }
            hl.Polyline.Add(new BulgeVertex(SinglePolygonContour[n].ToPoint2d(DblToLngMultiplier), 0.0));
            if (!keyclosed)
            {
                hl.Polyline.Add(new BulgeVertex(SinglePolygonContour[0].ToPoint2d(DblToLngMultiplier), 0.0));
            }
            return hl;
        }

    }

}
