/*
 * Declares shared types: a byte enumeration of check data kinds, a struct pairing one outer
 * polyline ObjectId with inner polyline ids, and a byte enumeration of numbered topology rules.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    /// <summary>
    /// Explicit values 0 to 3 keep each member's stored byte fixed even if members are reordered.
    /// </summary>
    public enum CheckDataTypes : byte
    {
        VisiObjektai = 0,
        TopoPilnasTurinys = 1,
        TopoBazinisTurinys = 2,
        TopoBazinisTurinysAuksciai = 3,

    } //enum CheckDataTypes : byte


    /// <summary>
    /// Copying this struct copies the reference to InnerPolylines, so the copies share one
    /// collection; a default instance leaves it null.
    /// </summary>
    public struct PolylinesPolygon
    {
        public ObjectId OuterPolyline;
        public ObjectIdCollection InnerPolylines;
    } //struct PolylinesPolygon


    /// <summary>
    /// Values run without gaps from 0 to 27, so any byte in that range casts to a named rule.
    /// </summary>
    public enum TopologyRules : byte
    {
        PointMustBeOnLine = 0,
        PolylinesMustNoOverlap = 1,
        PolylinesMustNoIntersect = 2,
        PolylinesCannotHaveFreeEnds = 3,
        HathesMustHaveBoundaryPolylines = 4,
        HathesMustBeSingleLoop = 5,
        HathesMustBeGeometricallyCorrect = 6,
        HatchesMustNoOverlap = 7,
        ObjectMustAssociate = 8,
        WorkingAreaMustBeFilled = 9,
        PolylineCannotSelfIntersect = 10,
        PolylinesMustBeHatchBoundary = 11,
        PointMustBeSingle = 12,
        PolylinesMustOverlap = 13,
        PointMustBeOnPoint = 14,
        PointMustBeInWorkingSpace = 15,
        PolylineMustBeInWorkingSpace = 16,
        HatchMustBeInWorkingSpace = 17,
        WorkingSpaceMustBeSingleLoop = 18,
        PolylinesMustBeJoined = 19,
        PolylineMustBreakAtPoint = 20,
        PointMustBeOnHatch = 21,
        PolylineMustSplitSameLayerHatch = 22,
        PointCannotBeOnLine = 23,
        BoundaryMustHaveAtLeastOnePointInside = 24,
        PointMustBeInBoundary = 25,
        BoundaryMustBeGeometricallyCorrect = 26,
        PolylineMustBeOnHatch = 27
    }//enum TopologyRules
} //namespace SkaiTopas
