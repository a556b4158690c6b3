/*
 * Declares two int-backed enumerations, read modes and shape part kinds, each starting its members
 * at -1.
 */
namespace ArcShapeFile
{
    public enum eReadMode : int
    {
        FullRead = -1,
        HeaderOnly = 0,
        FastRead = 1
    }

    public enum ePartType : int
    {
        none = -1,
        shpTriangleStrip = 0,
        shpTriangleFan = 1,
        shpOuterRing = 2,
        shpInnerRing = 3,
        shpFirstRing = 4,
        shpRing = 5
    }
}
