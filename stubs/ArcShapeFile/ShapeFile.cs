// Stand-in for the ArcShapeFile library: written for the SkaiTopas plug-in; the file work is done by NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;

namespace ArcShapeFile
{
    /// <summary>
    /// Keeps one record at a time: WriteShape appends the vertices (split into parts by NewPart)
    /// and the field values, and MoveNext loads the next read record into Vertices, Parts and
    /// Fields. Open with a shape type deletes any old shp, shx, dbf, prj and cpg files. Fields must
    /// be added before the first WriteShape or WriteFieldDefs, which locks them and creates the
    /// files; Close does the same for a file that has no records. The projection text reaches the
    /// writer only if WriteProjection runs before that. Null-type files get their headers and
    /// records written by hand, and polygon rings are sorted into shells and holes by containment
    /// depth.
    /// </summary>
    public enum eShapeType
    {
        shpNull = 0,
        shpPoint = 1,
        shpPolyLine = 3,
        shpPolygon = 5,
        shpPointZ = 11,
        shpPolyLineZ = 13,
        shpPolygonZ = 15
    }

    public enum eFieldType
    {
        shpText,
        shpLong,
        shpDouble,
        shpDate,
        shpLogical
    }

    public enum eGeocentricDatums
    {
        LKS_1994_Lithuania_TM
    }

    public class Vertex
    {
        public double X_Cord { get; set; }
        public double Y_Cord { get; set; }
    }

    public class Part
    {
        public int Begins { get; set; }
        public int Ends { get; set; }
        public bool IsHole { get; set; }
        public double? CentroidX { get; set; }
        public double? CentroidY { get; set; }
    }

    public class VertexCollection
    {
        internal readonly List<Vertex> Items = new List<Vertex>();
        internal readonly List<int> PartStarts = new List<int> { 0 };

        public Vertex this[int index] => Items[index];

        public void Add(double x, double y)
        {
            Items.Add(new Vertex { X_Cord = x, Y_Cord = y });
        }

        public void NewPart()
        {
            if (Items.Count > PartStarts[PartStarts.Count - 1]) PartStarts.Add(Items.Count);
        }

        internal void Clear()
        {
            Items.Clear();
            PartStarts.Clear();
            PartStarts.Add(0);
        }

        internal IEnumerable<Coordinate[]> GetParts()
        {
            for (int p = 0; p < PartStarts.Count; p++)
            {
                int end = p + 1 < PartStarts.Count ? PartStarts[p + 1] : Items.Count;
                yield return Items.Skip(PartStarts[p]).Take(end - PartStarts[p]).Select(v => new Coordinate(v.X_Cord, v.Y_Cord)).ToArray();
            }
        }
    }

    public class Field
    {
        internal int Size;
        public string Name { get; internal set; }
        public eFieldType Type { get; internal set; }
        public object Value { get; set; }
    }

    public class FieldCollection
    {
        internal readonly List<Field> Items = new List<Field>();
        internal bool Locked;

        public int Count => Items.Count;
        public Field this[int index] => Items[index];
        public Field this[string name] => Items.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

        public void Add(string name, eFieldType type, short size = 0)
        {
            if (Locked) throw new InvalidOperationException("Field definitions are already written.");
            if (this[name] != null) throw new ArgumentException("Field " + name + " already exists.");
            Items.Add(new Field { Name = name, Type = type, Size = size });
        }
    }

    public class ShapeFile : IDisposable
    {
        private const string Lks94Wkt = "PROJCS[\"LKS_1994_Lithuania_TM\",GEOGCS[\"GCS_LKS_1994\",DATUM[\"D_Lithuania_1994\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",24.0],PARAMETER[\"Scale_Factor\",0.9998],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";

        private static readonly GeometryFactory Factory = new GeometryFactory();
        private string path;
        private string projection;
        private ShapefileWriter writer;
        private ShapefileReader reader;
        private DbfWriter nullDbf;
        private FileStream nullShp, nullShx;
        private int nullCount;
        private readonly Dictionary<Field, DbfField> dbfFields = new Dictionary<Field, DbfField>();

        public FieldCollection Fields { get; private set; } = new FieldCollection();
        public VertexCollection Vertices { get; private set; } = new VertexCollection();
        public List<Part> Parts { get; } = new List<Part>();
        public eShapeType ShapeType { get; private set; }
        public int RecordCount { get; private set; }
        public double xMin { get; private set; }
        public double xMax { get; private set; }
        public double yMin { get; private set; }
        public double yMax { get; private set; }

        /// <summary>Starts a new shapefile of the given type; the files are created by WriteFieldDefs.</summary>
        public void Open(string shapeFileName, eShapeType shapeType)
        {
            Close();
            path = Path.ChangeExtension(shapeFileName, ".shp");
            ShapeType = shapeType;
            foreach (string ext in new[] { ".shp", ".shx", ".dbf", ".prj", ".cpg" })
            {
                if (File.Exists(Path.ChangeExtension(path, ext))) File.Delete(Path.ChangeExtension(path, ext));
            }
        }

        /// <summary>Opens an existing shapefile for reading and loads its first record.</summary>
        public void Open(string shapeFileName, bool readOnly)
        {
            Close();
            path = Path.ChangeExtension(shapeFileName, ".shp");
            reader = Shapefile.OpenRead(path, new ShapefileReaderOptions { GeometryBuilderMode = GeometryBuilderMode.IgnoreInvalidShapes });
            ShapeType = FromEsri(reader.ShapeType);
            RecordCount = reader.RecordCount;
            foreach (DbfField f in reader.Fields)
            {
                Field fld = new Field { Name = f.Name, Type = FromDbf(f), Size = f.Length };
                Fields.Items.Add(fld);
                dbfFields[fld] = f;
            }
            Fields.Locked = true;
            MoveNext();
        }

        public void WriteCodePageFile()
        {
            File.WriteAllText(Path.ChangeExtension(path, ".cpg"), "UTF-8", new UTF8Encoding(false));
        }

        public void WriteProjection(eGeocentricDatums datum)
        {
            projection = Lks94Wkt;
            File.WriteAllText(Path.ChangeExtension(path, ".prj"), projection, new UTF8Encoding(false));
        }

        /// <summary>Creates the shp, shx and dbf files with the fields added so far.</summary>
        public void WriteFieldDefs()
        {
            if (writer != null || nullDbf != null) return;
            List<DbfField> defs = new List<DbfField>();
            foreach (Field f in Fields.Items)
            {
                string dbfName = f.Name.Length > 10 ? f.Name.Substring(0, 10) : f.Name;
                DbfField d;
                switch (f.Type)
                {
                    case eFieldType.shpLong: d = defs.AddNumericInt32Field(dbfName); break;
                    case eFieldType.shpDouble: d = defs.AddNumericDoubleField(dbfName); break;
                    case eFieldType.shpDate: d = defs.AddDateField(dbfName); break;
                    case eFieldType.shpLogical: d = defs.AddLogicalField(dbfName); break;
                    default: d = defs.AddCharacterField(dbfName, f.Size > 0 ? Math.Min((int)f.Size, 254) : 254); break;
                }
                dbfFields[f] = d;
            }
            Fields.Locked = true;
            if (ShapeType == eShapeType.shpNull)
            {
                // NetTopologySuite writes no null-type shapefile, so its headers and null records are written here.
                nullDbf = new DbfWriter(Path.ChangeExtension(path, ".dbf"), defs, Encoding.UTF8);
                nullShp = File.Create(path);
                nullShx = File.Create(Path.ChangeExtension(path, ".shx"));
                nullShp.SetLength(100);
                nullShx.SetLength(100);
                nullShp.Position = nullShx.Position = 100;
                return;
            }
            ShapefileWriterOptions options = new ShapefileWriterOptions(ToEsri(ShapeType), defs.ToArray())
            {
                Encoding = Encoding.UTF8,
                Projection = projection
            };
            writer = Shapefile.OpenWrite(path, options);
        }

        /// <summary>Appends the current vertices and field values as a record, then clears the vertices.</summary>
        public void WriteShape()
        {
            WriteFieldDefs();
            foreach (Field f in Fields.Items)
            {
                DbfField d = dbfFields[f];
                d.Value = ToDbfValue(f);
            }
            if (nullDbf != null)
            {
                WriteBigEndian(nullShx, (int)(nullShp.Position / 2), 2);
                WriteBigEndian(nullShp, ++nullCount, 2);
                nullShp.Write(new byte[4], 0, 4);
                nullDbf.Write();
            }
            else
            {
                Geometry g = BuildGeometry();
                if (g == null)
                {
                    // An empty geometry is written as a null shape record.
                    switch (ShapeType)
                    {
                        case eShapeType.shpPoint: case eShapeType.shpPointZ: g = Point.Empty; break;
                        case eShapeType.shpPolyLine: case eShapeType.shpPolyLineZ: g = MultiLineString.Empty; break;
                        default: g = MultiPolygon.Empty; break;
                    }
                }
                writer.Geometry = g;
                writer.Write();
            }
            Vertices.Clear();
        }

        /// <summary>Loads the next record's geometry and field values.</summary>
        public void MoveNext()
        {
            Vertices.Clear();
            Parts.Clear();
            xMin = xMax = yMin = yMax = 0;
            if (reader == null || !reader.Read(out bool deleted))
            {
                foreach (Field f in Fields.Items) f.Value = null;
                return;
            }
            foreach (Field f in Fields.Items) f.Value = dbfFields[f].Value;
            Geometry g = reader.Geometry;
            if (g == null || g.IsEmpty) return;
            Envelope env = g.EnvelopeInternal;
            xMin = env.MinX; xMax = env.MaxX; yMin = env.MinY; yMax = env.MaxY;
            for (int i = 0; i < g.NumGeometries; i++)
            {
                Geometry part = g.GetGeometryN(i);
                if (part is Polygon poly)
                {
                    Point c = Factory.CreatePolygon(poly.Shell.Coordinates).Centroid;
                    AddPart(Orient(poly.Shell.Coordinates, true), false, c.IsEmpty ? (double?)null : c.X, c.IsEmpty ? (double?)null : c.Y);
                    foreach (LinearRing hole in poly.Holes) AddPart(Orient(hole.Coordinates, false), true, null, null);
                }
                else
                {
                    AddPart(part.Coordinates, false, null, null);
                }
            }
        }

        public void Dispose()
        {
            Close();
        }

        private void Close()
        {
            if (reader == null && path != null) WriteFieldDefs();
            writer?.Dispose();
            writer = null;
            if (nullDbf != null)
            {
                foreach (FileStream fs in new[] { nullShp, nullShx })
                {
                    int words = (int)(fs.Length / 2);
                    fs.Position = 0;
                    WriteBigEndian(fs, 9994, 0, 0, 0, 0, 0, words);
                    fs.Write(BitConverter.GetBytes(1000), 0, 4);
                    fs.Write(new byte[68], 0, 68);
                    fs.Dispose();
                }
                nullDbf.Dispose();
                nullDbf = null;
                nullCount = 0;
            }
            reader?.Dispose();
            reader = null;
            path = null;
            projection = null;
            dbfFields.Clear();
            Fields = new FieldCollection();
            Vertices = new VertexCollection();
            Parts.Clear();
            RecordCount = 0;
        }

        private static void WriteBigEndian(Stream s, params int[] values)
        {
            foreach (int v in values)
            {
                s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
            }
        }

        private void AddPart(Coordinate[] coords, bool isHole, double? cx, double? cy)
        {
            int begins = Vertices.Items.Count;
            foreach (Coordinate c in coords) Vertices.Add(c.X, c.Y);
            Parts.Add(new Part { Begins = begins, Ends = Vertices.Items.Count - 1, IsHole = isHole, CentroidX = cx, CentroidY = cy });
        }

        private Geometry BuildGeometry()
        {
            List<Coordinate[]> parts = Vertices.GetParts().Where(p => p.Length > 0).ToList();
            if (parts.Count == 0) return null;
            switch (ShapeType)
            {
                case eShapeType.shpPoint:
                case eShapeType.shpPointZ:
                    return Factory.CreatePoint(parts[0][0]);
                case eShapeType.shpPolyLine:
                case eShapeType.shpPolyLineZ:
                    LineString[] lines = parts.Where(p => p.Length > 1).Select(p => Factory.CreateLineString(p)).ToArray();
                    if (lines.Length == 0) return null;
                    return lines.Length == 1 ? (Geometry)lines[0] : Factory.CreateMultiLineString(lines);
                case eShapeType.shpPolygon:
                case eShapeType.shpPolygonZ:
                    return BuildPolygons(parts);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Rings are nested by containment: a ring inside an even number of others is a shell (written clockwise),
        /// inside an odd number a hole of the ring that holds it (written counter-clockwise).
        /// </summary>
        private static Geometry BuildPolygons(List<Coordinate[]> parts)
        {
            List<Coordinate[]> rings = new List<Coordinate[]>();
            foreach (Coordinate[] p in parts)
            {
                List<Coordinate> ring = p.ToList();
                if (!ring[0].Equals2D(ring[ring.Count - 1])) ring.Add(ring[0].Copy());
                if (ring.Count >= 4 && NetTopologySuite.Algorithm.Area.OfRingSigned(ring.ToArray()) != 0) rings.Add(ring.ToArray());
            }
            Polygon[] areas = rings.Select(r => Factory.CreatePolygon(r)).ToArray();
            int[] parent = Enumerable.Repeat(-1, rings.Count).ToArray();
            int[] depth = new int[rings.Count];
            int[] order = Enumerable.Range(0, rings.Count).OrderByDescending(i => areas[i].Area).ToArray();
            for (int k = 0; k < order.Length; k++)
            {
                int i = order[k];
                for (int m = k - 1; m >= 0 && parent[i] < 0; m--)
                {
                    if (areas[order[m]].Covers(areas[i])) parent[i] = order[m];
                }
                depth[i] = parent[i] < 0 ? 0 : depth[parent[i]] + 1;
            }
            List<LinearRing> shells = new List<LinearRing>();
            List<List<LinearRing>> shellHoles = new List<List<LinearRing>>();
            Dictionary<int, int> shellOf = new Dictionary<int, int>();
            for (int i = 0; i < rings.Count; i++)
            {
                if (depth[i] % 2 != 0) continue;
                shellOf[i] = shells.Count;
                shells.Add(Factory.CreateLinearRing(Orient(rings[i], true)));
                shellHoles.Add(new List<LinearRing>());
            }
            for (int i = 0; i < rings.Count; i++)
            {
                if (depth[i] % 2 != 0) shellHoles[shellOf[parent[i]]].Add(Factory.CreateLinearRing(Orient(rings[i], false)));
            }
            if (shells.Count == 0) return null;
            Polygon[] polys = shells.Select((s, i) => Factory.CreatePolygon(s, shellHoles[i].ToArray())).ToArray();
            Geometry result = polys.Length == 1 ? (Geometry)polys[0] : Factory.CreateMultiPolygon(polys);
            if (!result.IsValid)
            {
                Geometry fixedGeom = result.Buffer(0);
                if (!fixedGeom.IsEmpty) result = OrientAll(fixedGeom);
            }
            return result;
        }

        private static Geometry OrientAll(Geometry g)
        {
            Polygon[] polys = Enumerable.Range(0, g.NumGeometries).Select(i => g.GetGeometryN(i)).OfType<Polygon>()
                .Select(p => Factory.CreatePolygon(Factory.CreateLinearRing(Orient(p.Shell.Coordinates, true)),
                    p.Holes.Select(h => Factory.CreateLinearRing(Orient(h.Coordinates, false))).ToArray())).ToArray();
            return polys.Length == 1 ? (Geometry)polys[0] : Factory.CreateMultiPolygon(polys);
        }

        private static Coordinate[] Orient(Coordinate[] ring, bool clockwise)
        {
            if (ring.Length < 4 || Orientation.IsCCW(ring) != clockwise) return ring;
            return Enumerable.Reverse(ring).ToArray();
        }

        private static object ToDbfValue(Field f)
        {
            object v = f.Value;
            if (v == null || v is DBNull || (v is string s0 && s0.Length == 0 && f.Type != eFieldType.shpText)) return null;
            switch (f.Type)
            {
                case eFieldType.shpLong: return Convert.ToInt32(v);
                case eFieldType.shpDouble: return Convert.ToDouble(v);
                case eFieldType.shpDate: return Convert.ToDateTime(v);
                case eFieldType.shpLogical: return Convert.ToBoolean(v);
                default: return Convert.ToString(v);
            }
        }

        private static eFieldType FromDbf(DbfField f)
        {
            switch (f.FieldType)
            {
                case DbfType.Numeric: return f.NumericScale > 0 ? eFieldType.shpDouble : eFieldType.shpLong;
                case DbfType.Float: return eFieldType.shpDouble;
                case DbfType.Date: return eFieldType.shpDate;
                case DbfType.Logical: return eFieldType.shpLogical;
                default: return eFieldType.shpText;
            }
        }

        private static eShapeType FromEsri(ShapeType t)
        {
            switch (t)
            {
                case NetTopologySuite.IO.Esri.ShapeType.Point:
                case NetTopologySuite.IO.Esri.ShapeType.PointM: return eShapeType.shpPoint;
                case NetTopologySuite.IO.Esri.ShapeType.PolyLine:
                case NetTopologySuite.IO.Esri.ShapeType.PolyLineM: return eShapeType.shpPolyLine;
                case NetTopologySuite.IO.Esri.ShapeType.Polygon:
                case NetTopologySuite.IO.Esri.ShapeType.PolygonM: return eShapeType.shpPolygon;
                case NetTopologySuite.IO.Esri.ShapeType.PointZM: return eShapeType.shpPointZ;
                case NetTopologySuite.IO.Esri.ShapeType.PolyLineZM: return eShapeType.shpPolyLineZ;
                case NetTopologySuite.IO.Esri.ShapeType.PolygonZM: return eShapeType.shpPolygonZ;
                default: return eShapeType.shpNull;
            }
        }

        private static ShapeType ToEsri(eShapeType t)
        {
            switch (t)
            {
                case eShapeType.shpPoint: return NetTopologySuite.IO.Esri.ShapeType.Point;
                case eShapeType.shpPolyLine: return NetTopologySuite.IO.Esri.ShapeType.PolyLine;
                case eShapeType.shpPolygon: return NetTopologySuite.IO.Esri.ShapeType.Polygon;
                case eShapeType.shpPointZ: return NetTopologySuite.IO.Esri.ShapeType.PointZM;
                case eShapeType.shpPolyLineZ: return NetTopologySuite.IO.Esri.ShapeType.PolyLineZM;
                case eShapeType.shpPolygonZ: return NetTopologySuite.IO.Esri.ShapeType.PolygonZM;
                default: return NetTopologySuite.IO.Esri.ShapeType.NullShape;
            }
        }
    }
}
