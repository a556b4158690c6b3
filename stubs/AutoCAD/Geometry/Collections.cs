// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): written for the SkaiTopas plug-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class Point2dCollection : Collection<Point2d>, IDisposable
    {
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] values) : base(new List<Point2d>(values)) { }
        /// <summary>
        /// Dispose does nothing in this stub; AutoCAD's geometry collections wrap native arrays and
        /// release them when disposed.
        /// </summary>
        public void Dispose() { }
    }

    public partial class Point3dCollection : Collection<Point3d>, IDisposable
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] values) : base(new List<Point3d>(values)) { }
        public void Dispose() { }
    }

    public partial class DoubleCollection : Collection<double>, IDisposable
    {
        public DoubleCollection() { }
        public DoubleCollection(double[] values) : base(new List<double>(values)) { }
        public void Dispose() { }
    }

    public partial class KnotCollection : Collection<double>, IDisposable
    {
        public KnotCollection() { }
        internal KnotCollection(double[] values) : base(new List<double>(values)) { }
        public void Dispose() { }
    }

    public partial class Curve2dCollection : Collection<Curve2d>, IDisposable
    {
        public Curve2dCollection() { }
        public Curve2dCollection(Curve2d[] values) : base(new List<Curve2d>(values)) { }
        public void Dispose() { }
    }
}
