// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): written for the SkaiTopas plug-in.
namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Tolerance
    {
        private double _equalVector, _equalPoint;
        private static Tolerance _global = new Tolerance(1e-12, 1e-10);

        public Tolerance(double equalVector, double equalPoint)
        {
            _equalVector = equalVector;
            _equalPoint = equalPoint;
        }

        public double EqualVector => _equalVector;
        public double EqualPoint => _equalPoint;
        public static Tolerance Global { get => _global; set => _global = value; }
    }
}
