// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Texts: DBText, attribute definitions and references, MText. Text size is estimated (no fonts here).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9, BaseLeft = 10, BaseCenter = 11, BaseRight = 12,
        BaseAlign = 13, BottomAlign = 14, MiddleAlign = 15, TopAlign = 16, BaseFit = 17, BottomFit = 18,
        MiddleFit = 19, TopFit = 20, BaseMid = 21, BottomMid = 22, MiddleMid = 23, TopMid = 24
    }
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }
    public enum AnnotativeStates { NotApplicable = 0, True = 1, False = 2 }

    // Plane math shared by the objects of this part.
    internal static class Ecs
    {
        // AutoCAD's arbitrary axis algorithm: the X and Y axes of the plane with the given normal.
        internal static void Axes(Vector3d normal, out Vector3d x, out Vector3d y)
        {
            Vector3d n = normal.GetNormal();
            x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(n) : Vector3d.ZAxis.CrossProduct(n);
            x = x.GetNormal();
            y = n.CrossProduct(x).GetNormal();
        }

        internal static Vector3d Direction(Vector3d normal, double rotation)
        {
            Axes(normal, out Vector3d x, out Vector3d y);
            return x * Math.Cos(rotation) + y * Math.Sin(rotation);
        }

        // Angle of a direction in the plane of the normal, 0 to 2π.
        internal static double Angle(Vector3d normal, Vector3d dir)
        {
            Axes(normal, out Vector3d x, out Vector3d y);
            double a = Math.Atan2(dir.DotProduct(y), dir.DotProduct(x));
            return a < 0 ? a + 2 * Math.PI : a;
        }

        internal static Extents3d Box(Point3d origin, Vector3d xdir, Vector3d ydir, double x0, double x1, double y0, double y1)
        {
            var e = new Extents3d(origin + xdir * x0 + ydir * y0, origin + xdir * x0 + ydir * y0);
            e.AddPoint(origin + xdir * x1 + ydir * y0);
            e.AddPoint(origin + xdir * x1 + ydir * y1);
            e.AddPoint(origin + xdir * x0 + ydir * y1);
            return e;
        }

        // Estimated advance of a text line: 0.7 of the text height per character, times the width factor.
        internal static double TextWidth(string text, double height, double widthFactor)
            => Regex.Replace(text ?? "", "%%[dpcDPC]|%%[0-9]{3}", "°").Length * 0.7 * height * widthFactor;
    }

    public partial class DBText : Entity
    {
        internal string _text = "";
        internal Point3d _position, _alignment;
        internal double _height = 0.2, _widthFactor = 1, _rotation, _oblique;
        internal ObjectId _textStyle;
        internal TextHorizontalMode _hmode = TextHorizontalMode.TextLeft;
        internal TextVerticalMode _vmode = TextVerticalMode.TextBase;
        internal Vector3d _normal = Vector3d.ZAxis;
        internal AnnotativeStates _annotative = AnnotativeStates.NotApplicable;

        public DBText() { }

        public string TextString { get => _text; set { Touch(); _text = value ?? ""; } }
        public double Height { get => _height; set { Touch(); _height = value; } }
        public double WidthFactor { get => _widthFactor; set { Touch(); _widthFactor = value; } }
        public double Rotation { get => _rotation; set { Touch(); _rotation = value; } }
        public double Oblique { get => _oblique; set { Touch(); _oblique = value; } }
        public Vector3d Normal { get => _normal; set { Touch(); _normal = value.GetNormal(); } }
        public AnnotativeStates Annotative { get => _annotative; set { Touch(); _annotative = value; } }

        public ObjectId TextStyleId
        {
            get => _textStyle.IsNull ? (_db ?? HostApplicationServices.WorkingDatabase)?.Textstyle ?? ObjectId.Null : _textStyle;
            set { Touch(); _textStyle = value; }
        }
        public string TextStyleName => TextStyleId.IsNull ? "" : ((SymbolTableRecord)TextStyleId.Resolve()).Name;

        // Left-baseline text is placed by Position; any other justification (except aligned and fit)
        // by AlignmentPoint, Position following from it and from the text's size.
        bool Justified => (_hmode != TextHorizontalMode.TextLeft || _vmode != TextVerticalMode.TextBase)
            && _hmode != TextHorizontalMode.TextAlign && _hmode != TextHorizontalMode.TextFit;

        internal Vector3d XDir => Ecs.Direction(_normal, _rotation);
        internal Vector3d YDir => _normal.CrossProduct(XDir).GetNormal();
        internal double Width => Ecs.TextWidth(_text, _height, _widthFactor);

        // Where the alignment point lies from the left end of the baseline, in text units.
        Vector3d AnchorOffset()
        {
            double fx = _hmode == TextHorizontalMode.TextCenter || _hmode == TextHorizontalMode.TextMid ? 0.5 : _hmode == TextHorizontalMode.TextRight ? 1 : 0;
            double fy = _hmode == TextHorizontalMode.TextMid ? _height / 2
                : _vmode == TextVerticalMode.TextTop ? _height : _vmode == TextVerticalMode.TextVerticalMid ? _height / 2
                : _vmode == TextVerticalMode.TextBottom ? -_height / 3 : 0;
            return XDir * (fx * Width) + YDir * fy;
        }

        public Point3d Position
        {
            get => Justified ? _alignment - AnchorOffset() : _position;
            set
            {
                Touch();
                if (Justified) _alignment += value - Position;
                _position = value;
            }
        }

        public Point3d AlignmentPoint { get => _alignment; set { Touch(); _alignment = value; } }

        public TextHorizontalMode HorizontalMode { get => _hmode; set => SetModes(value, _vmode); }
        public TextVerticalMode VerticalMode { get => _vmode; set => SetModes(_hmode, value); }

        // A left-baseline text that gets another justification keeps its place: the alignment point
        // becomes the old position.
        void SetModes(TextHorizontalMode h, TextVerticalMode v)
        {
            Touch();
            Point3d pos = Position;
            bool was = Justified;
            _hmode = h; _vmode = v;
            if (!was && Justified) _alignment = pos;
            if (!Justified) _position = pos;
        }

        public AttachmentPoint Justify
        {
            get
            {
                int h = (int)_hmode;
                if (h <= 2)
                    return (AttachmentPoint)(_vmode == TextVerticalMode.TextBase ? 10 + h : _vmode == TextVerticalMode.TextTop ? 1 + h
                        : _vmode == TextVerticalMode.TextVerticalMid ? 4 + h : 7 + h);
                int hi = _hmode == TextHorizontalMode.TextAlign ? 0 : _hmode == TextHorizontalMode.TextFit ? 1 : 2;
                int vi = _vmode == TextVerticalMode.TextBase ? 0 : _vmode == TextVerticalMode.TextBottom ? 1 : _vmode == TextVerticalMode.TextVerticalMid ? 2 : 3;
                return (AttachmentPoint)(13 + hi * 4 + vi);
            }
            set
            {
                int i = (int)value;
                if (i < 1 || i > 24) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                var vs = new[] { TextVerticalMode.TextBase, TextVerticalMode.TextBottom, TextVerticalMode.TextVerticalMid, TextVerticalMode.TextTop };
                if (i <= 9) SetModes((TextHorizontalMode)((i - 1) % 3), new[] { TextVerticalMode.TextTop, TextVerticalMode.TextVerticalMid, TextVerticalMode.TextBottom }[(i - 1) / 3]);
                else if (i <= 12) SetModes((TextHorizontalMode)(i - 10), TextVerticalMode.TextBase);
                else SetModes(new[] { TextHorizontalMode.TextAlign, TextHorizontalMode.TextFit, TextHorizontalMode.TextMid }[(i - 13) / 4], vs[(i - 13) % 4]);
            }
        }

        public override Extents3d GeometricExtents
        {
            get
            {
                if (_text.Length == 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NullExtents);
                Point3d p = Position;
                double w = Width;
                if (_hmode == TextHorizontalMode.TextAlign || _hmode == TextHorizontalMode.TextFit) w = Math.Max(w, p.DistanceTo(_alignment));
                // The box spans only from the baseline to the text height and ignores Oblique,
                // unlike AutoCAD, whose font-based extents include slant and descenders.
                return Ecs.Box(p, XDir, YDir, 0, w, 0, _height);
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            Vector3d x = XDir.TransformBy(transform), y = YDir.TransformBy(transform);
            Vector3d n = x.CrossProduct(y);
            if (n.IsZeroLength()) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.DegenerateGeometry);
            _position = _position.TransformBy(transform);
            _alignment = _alignment.TransformBy(transform);
            _normal = n.GetNormal();
            _rotation = Ecs.Angle(_normal, x);
            _widthFactor *= x.Length / y.Length;
            _height *= y.Length;
        }
    }

    public partial class AttributeDefinition : DBText
    {
        internal string _tag = "", _prompt = "";
        internal bool _invisible, _constant, _preset, _verifiable, _lockPosition, _isMText;

        public AttributeDefinition() { }
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style)
        {
            _position = position; _text = text ?? ""; _tag = tag ?? ""; _prompt = prompt ?? ""; _textStyle = style;
        }

        public string Tag { get => _tag; set { Touch(); _tag = value; } }
        public string Prompt { get => _prompt; set { Touch(); _prompt = value; } }
        public bool Invisible { get => _invisible; set { Touch(); _invisible = value; } }
        public bool Constant { get => _constant; set { Touch(); _constant = value; } }
        public bool Preset { get => _preset; set { Touch(); _preset = value; } }
        public bool Verifiable { get => _verifiable; set { Touch(); _verifiable = value; } }
        public bool LockPositionInBlock { get => _lockPosition; set { Touch(); _lockPosition = value; } }
        public bool IsMTextAttributeDefinition => _isMText;
    }

    public partial class AttributeReference : DBText
    {
        internal string _tag = "";
        internal bool _invisible, _lockPosition, _isMText;

        public AttributeReference() { }
        public AttributeReference(Point3d position, string text, string tag, ObjectId style)
        {
            _position = position; _text = text ?? ""; _tag = tag ?? ""; _textStyle = style;
        }

        public string Tag { get => _tag; set { Touch(); _tag = value; } }
        public bool Invisible { get => _invisible; set { Touch(); _invisible = value; } }
        public bool LockPositionInBlock { get => _lockPosition; set { Touch(); _lockPosition = value; } }
        public bool IsMTextAttribute => _isMText;

        // Takes the definition's text, look and place, carried into the reference by the block transform.
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            Touch();
            AttributeDefinition d = attributeDefinition;
            _text = d._text; _position = d._position; _alignment = d._alignment; _height = d._height;
            _widthFactor = d._widthFactor; _rotation = d._rotation; _oblique = d._oblique;
            _textStyle = d._textStyle; _hmode = d._hmode; _vmode = d._vmode; _normal = d._normal; _annotative = d._annotative;
            _tag = d._tag; _invisible = d._invisible; _lockPosition = d._lockPosition; _isMText = d._isMText;
            _layer = d._layer; _color = d._color; _linetype = d._linetype; _linetypeScale = d._linetypeScale;
            _lineWeight = d._lineWeight; _transparency = d._transparency; _visible = d._visible;
            TransformBy(blockTransform);
        }

        public void SetAttributeFromBlock(Matrix3d blockTransform) => TransformBy(blockTransform);
    }

    public partial class MText : Entity
    {
        internal string _contents = "";
        internal Point3d _location;
        internal double _textHeight = 0.2, _width, _rotation, _lineSpacingFactor = 1;
        internal AttachmentPoint _attachment = AttachmentPoint.TopLeft;
        internal ObjectId _textStyle;
        internal Vector3d _normal = Vector3d.ZAxis;

        public MText() { }

        public string Contents { get => _contents; set { Touch(); _contents = value ?? ""; } }
        public Point3d Location { get => _location; set { Touch(); _location = value; } }
        public double TextHeight { get => _textHeight; set { Touch(); _textHeight = value; } }
        public double Width { get => _width; set { Touch(); _width = value; } }
        public double Rotation { get => _rotation; set { Touch(); _rotation = value; } }
        public AttachmentPoint Attachment { get => _attachment; set { Touch(); _attachment = value; } }
        public Vector3d Normal { get => _normal; set { Touch(); _normal = value.GetNormal(); } }
        public Vector3d Direction => Ecs.Direction(_normal, _rotation);
        public ObjectId TextStyleId
        {
            get => _textStyle.IsNull ? (_db ?? HostApplicationServices.WorkingDatabase)?.Textstyle ?? ObjectId.Null : _textStyle;
            set { Touch(); _textStyle = value; }
        }

        // The contents without format codes: \P breaks lines, stacks a^b show as a/b.
        public string Text
        {
            get
            {
                string s = _contents.Replace("\\\\", "\u0001").Replace("\\{", "\u0002").Replace("\\}", "\u0003");
                s = Regex.Replace(s, @"\\P", "\n");
                s = Regex.Replace(s, @"\\~", " ");
                s = Regex.Replace(s, @"\\S([^;]*?)[\^#/]([^;]*);", "$1/$2");
                s = Regex.Replace(s, @"\\[fFHhCcTtQqWwAap][^;]*;", "");
                s = Regex.Replace(s, @"\\[LlOoKkNX]", "");
                s = s.Replace("{", "").Replace("}", "");
                return s.Replace("\u0001", "\\").Replace("\u0002", "{").Replace("\u0003", "}");
            }
        }

        public override Extents3d GeometricExtents
        {
            get
            {
                // Lines break only at \P and are never wrapped at Width, unlike AutoCAD, where a
                // nonzero Width wraps each paragraph to that column.
                string[] lines = Text.Split('\n');
                double w = lines.Max(l => Ecs.TextWidth(l, _textHeight, 1));
                if (w == 0) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NullExtents);
                double h = _textHeight * (1 + (lines.Length - 1) * 5.0 / 3 * _lineSpacingFactor);
                int a = (int)_attachment;
                double fx = a >= 1 && a <= 9 ? (a - 1) % 3 * 0.5 : 0, fy = a >= 1 && a <= 9 ? (a - 1) / 3 * 0.5 : 0;
                Vector3d x = Direction, y = _normal.CrossProduct(x).GetNormal();
                return Ecs.Box(_location, x, y, -fx * w, (1 - fx) * w, (fy - 1) * h, fy * h);
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            Vector3d x = Direction.TransformBy(transform), y = _normal.CrossProduct(Direction).TransformBy(transform);
            Vector3d n = x.CrossProduct(y);
            if (n.IsZeroLength()) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.DegenerateGeometry);
            _location = _location.TransformBy(transform);
            _normal = n.GetNormal();
            _rotation = Ecs.Angle(_normal, x);
            _textHeight *= y.Length;
            _width *= x.Length;
        }
    }
}
