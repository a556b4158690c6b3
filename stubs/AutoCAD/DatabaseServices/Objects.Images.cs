// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Raster images: the image definitions (ACAD_IMAGE_DICT) with the pixel size read from the file, and the placed images.
using System;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class RasterImageDef : DBObject
    {
        internal string _sourceFileName = "";
        internal double _width, _height;   // pixels

        public RasterImageDef() { }

        public static ObjectId GetImageDictionary(Database database)
        {
            var nod = (DBDictionary)database.NamedObjectsDictionaryId.Resolve();
            return nod.Contains("ACAD_IMAGE_DICT") ? nod.GetAt("ACAD_IMAGE_DICT") : ObjectId.Null;
        }

        public static ObjectId CreateImageDictionary(Database database)
        {
            ObjectId id = GetImageDictionary(database);
            return id.IsNull ? ((DBDictionary)database.NamedObjectsDictionaryId.Resolve()).SetAt("ACAD_IMAGE_DICT", new DBDictionary()) : id;
        }

        public string SourceFileName { get => _sourceFileName; set { Touch(); _sourceFileName = value ?? ""; } }
        public Vector2d Size => new Vector2d(_width, _height);

        // Reads the pixel size from the file's header (PNG, JPEG, TIFF, BMP, GIF).
        public void Load()
        {
            // Only the pixel size is taken from the file here, and only the five formats PixelSize
            // tests are understood; any other format ends in the eInvalidImage error. AutoCAD's
            // Load reads the image data itself into memory and handles many more raster formats.
            if (!File.Exists(_sourceFileName)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.FileNotFound, "eFileNotFound: " + _sourceFileName);
            byte[] b = File.ReadAllBytes(_sourceFileName);
            (int w, int h) = PixelSize(b);
            if (w <= 0 || h <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "eInvalidImage: " + _sourceFileName);
            Touch();
            _width = w; _height = h;
        }

        static int Be(byte[] b, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = v << 8 | b[i + k]; return v; }
        static int Le(byte[] b, int i, int n) { int v = 0; for (int k = n - 1; k >= 0; k--) v = v << 8 | b[i + k]; return v; }

        static (int, int) PixelSize(byte[] b)
        {
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') return (Be(b, 16, 4), Be(b, 20, 4));
            if (b.Length > 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F') return (Le(b, 6, 2), Le(b, 8, 2));
            if (b.Length > 26 && b[0] == 'B' && b[1] == 'M') return (Le(b, 18, 4), Math.Abs(Le(b, 22, 4)));
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                for (int i = 2; i + 9 < b.Length;)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    int marker = b[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || marker >= 0xD0 && marker <= 0xD7 || marker == 0xFF) { i++; continue; }
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) return (Be(b, i + 7, 2), Be(b, i + 5, 2));
                    i += 2 + Be(b, i + 2, 2);
                }
                return (0, 0);
            }
            if (b.Length > 8 && (b[0] == 'I' && b[1] == 'I' || b[0] == 'M' && b[1] == 'M'))
            {
                Func<int, int, int> rd = b[0] == 'I' ? (Func<int, int, int>)((i, n) => Le(b, i, n)) : (i, n) => Be(b, i, n);
                int ifd = rd(4, 4), count = rd(ifd, 2), w = 0, h = 0;
                for (int e = 0; e < count; e++)
                {
                    int p = ifd + 2 + e * 12, tag = rd(p, 2), type = rd(p + 2, 2);
                    int value = type == 3 ? rd(p + 8, 2) : rd(p + 8, 4);
                    if (tag == 256) w = value; else if (tag == 257) h = value;
                }
                return (w, h);
            }
            return (0, 0);
        }
    }

    // A placed image: its lower left corner and the vectors along its bottom and left edges (whole image).
    public partial class RasterImage : Entity
    {
        internal ObjectId _imageDef;
        internal Point3d _origin;
        internal Vector3d _u = Vector3d.XAxis, _v = Vector3d.YAxis;
        internal bool _show = true;

        public RasterImage() { }

        /// <summary>
        /// The body is empty in this stub, so nothing links placed images to their definitions. In
        /// AutoCAD this call turns on the reactors between a raster image and its image definition.
        /// </summary>
        public static void EnableReactors(bool enable) { }

        public CoordinateSystem3d Orientation
        {
            get => new CoordinateSystem3d(_origin, _u, _v);
            set { Touch(); _origin = value.Origin; _u = value.Xaxis; _v = value.Yaxis; }
        }
        public ObjectId ImageDefId { get => _imageDef; set { Touch(); _imageDef = value; } }
        public bool ShowImage { get => _show; set { Touch(); _show = value; } }
        public void AssociateRasterDef(RasterImageDef imageDef) { Touch(); _imageDef = imageDef.ObjectId; }

        public override Extents3d GeometricExtents
        {
            get
            {
                var e = new Extents3d(_origin, _origin);
                e.AddPoint(_origin + _u); e.AddPoint(_origin + _v); e.AddPoint(_origin + _u + _v);
                return e;
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            _origin = _origin.TransformBy(transform);
            _u = _u.TransformBy(transform);
            _v = _v.TransformBy(transform);
        }
    }
}
