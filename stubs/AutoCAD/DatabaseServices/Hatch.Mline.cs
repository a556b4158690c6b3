// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// A multiline is a vertex chain drawn as one line per element of its style, each offset (times Scale) to the
// left of the direction of travel, mitred at the vertices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum MlineJustification { Top = 0, Zero = 1, Bottom = 2 }

    public partial class Mline : Entity
    {
        internal ObjectId _style;
        internal double _scale = 1;
        internal MlineJustification _justification = MlineJustification.Top;
        internal Vector3d _normal = Vector3d.ZAxis;
        internal List<Point3d> _vertices = new List<Point3d>();
        internal bool _closed;

        public Mline() { }

        public ObjectId Style { get => _style; set { Touch(); _style = value; } }
        public double Scale { get => _scale; set { Touch(); _scale = value; } }
        public MlineJustification Justification { get => _justification; set { Touch(); _justification = value; } }
        public Vector3d Normal
        {
            get => _normal;
            set { if (value.IsZeroLength()) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput); Touch(); _normal = value.GetNormal(); }
        }
        public bool IsClosed { get => _closed; set { Touch(); _closed = value; } }
        public int NumberOfVertices => _vertices.Count;

        public void AppendSegment(Point3d newVertex) { Touch(); _vertices.Add(newVertex); }

        public Point3d VertexAt(int index)
        {
            if (index < 0 || index >= _vertices.Count) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
            return _vertices[index];
        }

        // The style's elements; without a style the drawing's current one, else the standard pair at ±0.5.
        List<MlineStyleElement> Elements()
        {
            var style = (_style.IsNull ? (_db ?? HostApplicationServices.WorkingDatabase)?.CmlstyleID.Resolve() : _style.Resolve()) as MlineStyle;
            if (style != null && style._elements.Count > 0) return style._elements;
            var byLayer = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            return new List<MlineStyleElement> { new MlineStyleElement(0.5, byLayer, ObjectId.Null), new MlineStyleElement(-0.5, byLayer, ObjectId.Null) };
        }

        // One point chain per element.
        List<(MlineStyleElement element, List<Point3d> points)> Chains()
        {
            var result = new List<(MlineStyleElement, List<Point3d>)>();
            var pts = new List<Point3d>();
            foreach (Point3d p in _vertices) if (pts.Count == 0 || !p.IsEqualTo(pts[pts.Count - 1])) pts.Add(p);
            bool closed = _closed && pts.Count > 2;
            if (closed && pts[0].IsEqualTo(pts[pts.Count - 1])) pts.RemoveAt(pts.Count - 1);
            if (pts.Count < 2) return result;
            List<MlineStyleElement> elements = Elements();
            double shift = _justification == MlineJustification.Top ? -elements.Max(e => e._offset)
                : _justification == MlineJustification.Bottom ? -elements.Min(e => e._offset) : 0;
            int n = pts.Count;
            Vector3d Left(int i) => _normal.CrossProduct(pts[i].GetVectorTo(pts[(i + 1) % n])).GetNormal();
            foreach (MlineStyleElement e in elements)
            {
                double d = (e._offset + shift) * _scale;
                var chain = new List<Point3d>();
                for (int i = 0; i < n; i++)
                {
                    bool hasPrev = closed || i > 0, hasNext = closed || i < n - 1;
                    Vector3d a = hasPrev ? Left((i + n - 1) % n) : Left(i), b = hasNext ? Left(i) : a;
                    Vector3d m = (a + b).GetNormal();
                    double cos = m.DotProduct(a);
                    chain.Add(pts[i] + (m.IsZeroLength() || cos < 1e-6 ? a * d : m * (d / cos)));
                }
                if (closed) chain.Add(chain[0]);
                result.Add((e, chain));
            }
            return result;
        }

        public override Extents3d GeometricExtents
        {
            get
            {
                var pts = Chains().SelectMany(c => c.points).ToList();
                if (pts.Count == 0) return base.GeometricExtents;
                var ext = new Extents3d(pts[0], pts[0]);
                foreach (Point3d p in pts) ext.AddPoint(p);
                return ext;
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            _scale *= (transform * _normal.GetPerpendicularVector()).Length;
            for (int i = 0; i < _vertices.Count; i++) _vertices[i] = transform * _vertices[i];
            _normal = (transform * _normal).GetNormal();
        }

        // One line per element and segment, in the element's colour and linetype unless those are ByLayer.
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var (element, points) in Chains())
            {
                string linetype = (element._linetypeId.Resolve() as SymbolTableRecord)?.Name;
                for (int i = 0; i + 1 < points.Count; i++)
                {
                    var line = new Line(points[i], points[i + 1]);
                    line.SetPropertiesFrom(this);
                    if (!element._color.IsByLayer) line.Color = element._color;
                    if (linetype != null && !linetype.Equals("ByLayer", StringComparison.OrdinalIgnoreCase)) line.Linetype = linetype;
                    entitySet.Add(line);
                }
            }
        }
    }

    public partial class MlineStyleElement
    {
        internal double _offset;
        internal Color _color;
        internal ObjectId _linetypeId;
        MlineStyleElement() { }
        public MlineStyleElement(double offset, Color color, ObjectId linetypeId) { _offset = offset; _color = color; _linetypeId = linetypeId; }
        public double Offset { get => _offset; set => _offset = value; }
        public Color Color { get => _color; set => _color = value; }
        public ObjectId LinetypeId { get => _linetypeId; set => _linetypeId = value; }
    }

    // The elements of a style, kept in order of decreasing offset.
    public partial class MlineStyleElementCollection : IEnumerable<MlineStyleElement>
    {
        readonly MlineStyle _style;
        internal MlineStyleElementCollection(MlineStyle style) { _style = style; }
        public int Count => _style._elements.Count;
        public MlineStyleElement this[int index] => _style._elements[index];
        public int Add(MlineStyleElement newElement, bool checkIfReferenced)
        {
            _style.Touch();
            int i = _style._elements.FindIndex(e => e._offset < newElement._offset);
            if (i < 0) i = _style._elements.Count;
            _style._elements.Insert(i, newElement);
            return i;
        }
        public IEnumerator<MlineStyleElement> GetEnumerator() => _style._elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class MlineStyle : DBObject
    {
        internal string _name = "";
        internal List<MlineStyleElement> _elements = new List<MlineStyleElement>();

        public MlineStyle() { }
        public string Name { get => _name; set { Touch(); _name = value; } }
        public MlineStyleElementCollection Elements => new MlineStyleElementCollection(this);

        // The "Standard" style of a new drawing (two ByLayer lines at ±0.5), made current.
        internal static void AddStandardMlineStyle(Database db)
        {
            if (!(db.MLStyleDictionaryId.Resolve() is DBDictionary dict) || dict.Contains("Standard")) return;
            var style = new MlineStyle { _name = "Standard" };
            ObjectId byLayer = db.FindRecord(db.LinetypeTableId, "ByLayer");
            var color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
            style._elements.Add(new MlineStyleElement(0.5, color, byLayer));
            style._elements.Add(new MlineStyleElement(-0.5, color, byLayer));
            db.CmlstyleID = dict.SetAt("Standard", style);
        }
    }

    public sealed partial class Database
    {
        partial void OnDefaultMlineStyle() => MlineStyle.AddStandardMlineStyle(this);
    }
}
