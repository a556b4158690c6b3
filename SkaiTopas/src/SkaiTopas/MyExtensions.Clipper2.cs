/*
 * Converts Clipper2 integer polygon trees into AutoCAD hatch boundaries and polylines. The
 * PolyPath64 overload walks one node and its descendants depth first. It turns each polygon into a
 * polyline hatch loop, marked Outermost for holes and External otherwise, and counts the External
 * ones. The PolyTree64 overload runs it over each top-level node and sums those counts. ToDBHatch
 * puts the resulting loops into a new Hatch in the given space, and ToPolyline converts one path
 * back to drawing coordinates with the same multiplier.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Clipper2Lib;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        // Clipper2 ρητές LOOPS από POLYTREE

        public static HashSet<HatchLoop> ToHatchLoops(this PolyPath64 polyPath64, out int ExternalLoopCount, int DblToLngMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            // επιστρέφει total HatchLoops

            HashSet<HatchLoop> HatchLoops64 = new HashSet<HatchLoop>();
            ExternalLoopCount = 0;
            Path64 path64 = polyPath64.Polygon;

            // A path of two or fewer points encloses no area, so it adds no loop and its children
            // are not visited either.
            if (path64.Count > 2)
            {
                // Holes become Outermost loops, while outer rings and islands become External
                // loops; only External loops are counted.
                if (polyPath64.IsHole)
                {
                    HatchLoops64.Add(path64.ToHatchLoop(HatchLoopTypes.Outermost |
                                                      HatchLoopTypes.Polyline, DblToLngMultiplier));
                }
                else
                {
                    HatchLoops64.Add(path64.ToHatchLoop(HatchLoopTypes.External |
                                                      HatchLoopTypes.Polyline, DblToLngMultiplier));
                    ExternalLoopCount += 1;
                }

                // Children lie inside this polygon (holes in an outer ring, islands in a hole), so
                // their loops and External counts are merged into this node's result.
                foreach (PolyPath64 Child64 in polyPath64)
                {
                    int childExternal;
                    HashSet<HatchLoop> ChildLoops = ToHatchLoops(Child64, out childExternal, DblToLngMultiplier);
                    foreach (HatchLoop childLoop in ChildLoops)
                        HatchLoops64.Add(childLoop);

                    ExternalLoopCount += childExternal;
                }
            }

            return HatchLoops64;
        }

        public static HashSet<HatchLoop> ToHatchLoops(this PolyTree64 polyTree64, out bool IsMultiPolygon, int DblToLngMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            // έξοδος HashSet from HatchLoop

            HashSet<HatchLoop> HatchLoops64 = new HashSet<HatchLoop>();
            IsMultiPolygon = false;
            int TotalExternalLoops = 0;

            foreach (PolyPath64 Child in polyTree64)
            {
                int childExternalLoops;
                HashSet<HatchLoop> NextHatchLoops64 = Child.ToHatchLoops(out childExternalLoops, DblToLngMultiplier);
                TotalExternalLoops += childExternalLoops;
                foreach (HatchLoop item in NextHatchLoops64)
                    HatchLoops64.Add(item);
            }

            // Any External loop beyond the first means more than one filled region. An outer ring
            // whose hole holds an island gives a count of 2 and sets IsMultiPolygon, and so do two
            // separate outer rings.
            if (TotalExternalLoops > 1)
            {
                // Multipolygon

                IsMultiPolygon = true;
            }

            return HatchLoops64;
        }

        public static Hatch ToDBHatch(this PolyTree64 polyTree64, Transaction acTrans, BlockTableRecord CurSpace, int DblToLngMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            Hatch hatch = null;

            bool IsMultiPolygon;
            HashSet<HatchLoop> HatchLoops64 = polyTree64.ToHatchLoops(out IsMultiPolygon, DblToLngMultiplier);

            // With no loops no Hatch is created and null is returned, so callers must check for
            // null. The hatch joins the space and transaction before its loops are appended, and
            // its pattern, layer and style are left to the caller.
            if (HatchLoops64.Count > 0)
            {
                hatch = new Hatch();
                CurSpace.AppendEntity(hatch);
                acTrans.AddNewlyCreatedDBObject(hatch, true);

                foreach (HatchLoop hatchLoop in HatchLoops64)
                {
                    hatch.AppendLoop(hatchLoop);
                }
            }

            return hatch;
        }

        public static Polyline ToPolyline(this Path64 path64, int DblToLngMultiplier = Constants.DefaulDoubleToLongMultiplier)
        {
            // Each vertex is converted back from integer units with the multiplier and gets zero
            // bulge and widths, so all segments are straight. The polyline is left open and is not
            // added to any database.
            Polyline polyline = new Polyline();
            for (int pntCnt = 0; pntCnt < path64.Count; pntCnt++)
            {
                polyline.AddVertexAt(pntCnt, ToPoint2d(path64[pntCnt], DblToLngMultiplier), 0, 0, 0);
            }
            return polyline;
        }        


    }

}
