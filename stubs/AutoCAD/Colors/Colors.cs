// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Colors): written for the SkaiTopas plug-in.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod : byte { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, ByPen = 196, Foreground = 197, LayerOff = 198, LayerFrozen = 199, None = 200 }

    public enum TransparencyMethod { ByLayer = 0, ByBlock = 1, ByAlpha = 2, ErrorValue = 3 }

    public sealed partial class Color : IEquatable<Color>
    {
        ColorMethod _method = ColorMethod.ByLayer;
        short _index = 256;
        byte _r, _g, _b;

        Color() { }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            var c = new Color { _method = colorMethod, _index = colorIndex };
            if (colorMethod == ColorMethod.ByLayer) c._index = 256;
            else if (colorMethod == ColorMethod.ByBlock) c._index = 0;
            else if (colorMethod == ColorMethod.ByAci && colorIndex == 256) c._method = ColorMethod.ByLayer;
            else if (colorMethod == ColorMethod.ByAci && colorIndex == 0) c._method = ColorMethod.ByBlock;
            return c;
        }

        public static Color FromRgb(byte red, byte green, byte blue) => new Color { _method = ColorMethod.ByColor, _index = -1, _r = red, _g = green, _b = blue };

        public ColorMethod ColorMethod => _method;
        public short ColorIndex => _method == ColorMethod.ByColor ? NearestIndex() : _index;
        public bool IsByLayer => _method == ColorMethod.ByLayer;
        public bool IsByBlock => _method == ColorMethod.ByBlock;
        public bool IsByAci => _method == ColorMethod.ByAci;
        public bool IsByColor => _method == ColorMethod.ByColor;
        public byte Red => Rgb().r;
        public byte Green => Rgb().g;
        public byte Blue => Rgb().b;
        public System.Drawing.Color ColorValue { get { var (r, g, b) = Rgb(); return System.Drawing.Color.FromArgb(r, g, b); } }
        public string ColorNameForDisplay => _method == ColorMethod.ByLayer ? "ByLayer" : _method == ColorMethod.ByBlock ? "ByBlock" : _method == ColorMethod.ByColor ? $"{_r},{_g},{_b}" : _index.ToString();

        (byte r, byte g, byte b) Rgb()
        {
            if (_method == ColorMethod.ByColor) return (_r, _g, _b);
            return AciRgb(_index);
        }

        static readonly (byte, byte, byte)[] basic = { (0, 0, 0), (255, 0, 0), (255, 255, 0), (0, 255, 0), (0, 255, 255), (0, 0, 255), (255, 0, 255), (255, 255, 255), (128, 128, 128), (192, 192, 192) };

        // AutoCAD's colour index: 1-9 fixed, 10-249 hue wheel (24 hues x 10 shades), 250-255 greys.
        static (byte, byte, byte) AciRgb(short i)
        {
            if (i >= 0 && i <= 9) return basic[i];
            if (i >= 250 && i <= 255) { byte v = (byte)(51 + (i - 250) * 40.8); return (v, v, v); }
            if (i < 10 || i > 249) return (255, 255, 255);
            int hue = (i - 10) / 10 * 15, shade = (i - 10) % 10;
            double value = new[] { 1.0, 1.0, 0.8, 0.8, 0.6, 0.6, 0.5, 0.5, 0.3, 0.3 }[shade];
            double sat = shade % 2 == 0 ? 1.0 : 0.5;
            double h = hue / 60.0, c = value * sat, x = c * (1 - Math.Abs(h % 2 - 1)), m = value - c;
            double r = 0, g = 0, b = 0;
            if (h < 1) { r = c; g = x; } else if (h < 2) { r = x; g = c; } else if (h < 3) { g = c; b = x; }
            else if (h < 4) { g = x; b = c; } else if (h < 5) { r = x; b = c; } else { r = c; b = x; }
            return ((byte)Math.Round((r + m) * 255), (byte)Math.Round((g + m) * 255), (byte)Math.Round((b + m) * 255));
        }

        short NearestIndex()
        {
            short best = 7; double bestD = double.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                var (r, g, b) = AciRgb(i);
                double d = Math.Pow(r - _r, 2) + Math.Pow(g - _g, 2) + Math.Pow(b - _b, 2);
                if (d < bestD) { bestD = d; best = i; }
            }
            return best;
        }

        public bool Equals(Color other) => other is not null && other._method == _method && other._index == _index && other._r == _r && other._g == _g && other._b == _b;
        public override bool Equals(object obj) => Equals(obj as Color);
        public override int GetHashCode() => ((int)_method << 24) ^ _index ^ (_r << 16) ^ (_g << 8) ^ _b;
        public static bool operator ==(Color a, Color b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override string ToString() => ColorNameForDisplay;
    }

    public partial struct Transparency : IEquatable<Transparency>
    {
        TransparencyMethod _method;
        byte _alpha;

        public Transparency(byte alpha) { _method = TransparencyMethod.ByAlpha; _alpha = alpha; }
        public Transparency(TransparencyMethod method) { _method = method; _alpha = 255; }

        public TransparencyMethod TransparencyMethod => _method;
        public byte Alpha => _alpha;
        public bool IsByAlpha => _method == TransparencyMethod.ByAlpha;
        public bool IsByLayer => _method == TransparencyMethod.ByLayer;
        public bool IsByBlock => _method == TransparencyMethod.ByBlock;
        public bool IsClear => IsByAlpha && _alpha == 0;
        public bool IsSolid => IsByAlpha && _alpha == 255;
        public bool Equals(Transparency other) => other._method == _method && (_method != TransparencyMethod.ByAlpha || other._alpha == _alpha);
        public override bool Equals(object obj) => obj is Transparency t && Equals(t);
        public override int GetHashCode() => ((int)_method << 8) | _alpha;
        public static bool operator ==(Transparency a, Transparency b) => a.Equals(b);
        public static bool operator !=(Transparency a, Transparency b) => !a.Equals(b);
    }
}
