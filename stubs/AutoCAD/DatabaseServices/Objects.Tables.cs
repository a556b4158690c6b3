// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Tables (ACAD_TABLE) with cells, merged ranges and table styles. The table grows down and right from Position.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum CellAlignment { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }
    [Flags] public enum RowType { Unknown = 0, DataRow = 1, TitleRow = 2, HeaderRow = 4 }
    public enum CellMargins { Top = 1, Left = 2, Bottom = 4, Right = 8, HorizontalSpacing = 16, VerticalSpacing = 32 }
    public enum DataType { Unknown = 0, Long = 1, Double = 2, CharString = 4, CharPtr = 4, Date = 8, Point = 16, Point3d = 32, ObjectId = 64, Buffer = 128, ResultBuffer = 256, General = 512 }
    public enum UnitType { Unitless = 0, Distance = 1, Angle = 2, Area = 4, Volume = 8, Currency = 16, Percentage = 32 }

    public partial class Table : BlockReference
    {
        internal ObjectId _style;
        internal List<double> _rowHeights = new List<double> { 1 };
        internal List<double> _columnWidths = new List<double> { 1 };
        internal List<List<TableCell>> _cells = new List<List<TableCell>> { new List<TableCell> { new TableCell() } };
        internal List<int[]> _merged = new List<int[]>();   // top, left, bottom, right

        public Table() { }

        public ObjectId TableStyle { get => _style; set { Touch(); _style = value; } }
        public CellRange Cells => new CellRange(this, 0, 0, _rowHeights.Count - 1, _columnWidths.Count - 1);
        public RowsCollection Rows => new RowsCollection(this);
        public ColumnsCollection Columns => new ColumnsCollection(this);

        public void InsertRows(int row, double height, int rows)
        {
            if (row < 0 || row > _rowHeights.Count || rows < 1) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
            Touch();
            for (int i = 0; i < rows; i++)
            {
                _rowHeights.Insert(row, height);
                _cells.Insert(row, _columnWidths.Select(_ => new TableCell()).ToList());
            }
            foreach (int[] m in _merged) { if (m[0] >= row) m[0] += rows; if (m[2] >= row) m[2] += rows; }
        }

        public void InsertColumns(int column, double width, int columns)
        {
            if (column < 0 || column > _columnWidths.Count || columns < 1) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
            Touch();
            for (int i = 0; i < columns; i++)
            {
                _columnWidths.Insert(column, width);
                foreach (List<TableCell> r in _cells) r.Insert(column, new TableCell());
            }
            foreach (int[] m in _merged) { if (m[1] >= column) m[1] += columns; if (m[3] >= column) m[3] += columns; }
        }

        public void MergeCells(CellRange range)
        {
            if (_merged.Any(m => m[0] <= range._bottom && range._top <= m[2] && m[1] <= range._right && range._left <= m[3]))
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            Touch();
            _merged.Add(new[] { range._top, range._left, range._bottom, range._right });
        }

        internal TableStyle Style => _style.Resolve() as TableStyle;

        // Row 0 is the title, row 1 the header, the rest are data rows.
        internal TableStyle.RowStyle RowStyleOf(int row)
            => (Style ?? DatabaseServices.TableStyle.Default).Of(row == 0 ? RowType.TitleRow : row == 1 ? RowType.HeaderRow : RowType.DataRow);

        internal double TextHeightOf(int row, int column)
            => _cells[row][column]._textHeight > 0 ? _cells[row][column]._textHeight : RowStyleOf(row)._textHeight;

        internal int[] MergeOf(int row, int column)
            => _merged.FirstOrDefault(m => m[0] <= row && row <= m[2] && m[1] <= column && column <= m[3]);

        // A row is at least as high as its texts (lines at 5/3 of the text height, one line if empty) with the style's margins.
        internal double RowHeight(int row)
        {
            double h = _rowHeights[row];
            TableStyle.RowStyle s = RowStyleOf(row);
            for (int c = 0; c < _columnWidths.Count; c++)
            {
                int[] m = MergeOf(row, c);
                if (m != null && m[0] != m[2]) continue;
                int lines = _cells[row][c]._text.Split(new[] { "\\P" }, StringSplitOptions.None).Length;
                double th = TextHeightOf(row, c);
                h = Math.Max(h, th * (1 + (lines - 1) * 5.0 / 3) + s._top + s._bottom);
            }
            return h;
        }

        internal Point3d Corner(double x, double y)
        {
            Vector3d xd = Ecs.Direction(_normal, _rotation), yd = _normal.CrossProduct(xd).GetNormal();
            return _position + xd * x + yd * y;
        }

        internal Point3dCollection Extents(int top, int left, int bottom, int right)
        {
            double x0 = _columnWidths.Take(left).Sum(), x1 = x0 + _columnWidths.Skip(left).Take(right - left + 1).Sum();
            double y0 = -Enumerable.Range(0, top).Sum(r => RowHeight(r)), y1 = y0 - Enumerable.Range(top, bottom - top + 1).Sum(r => RowHeight(r));
            return new Point3dCollection(new[] { Corner(x0, y0), Corner(x1, y0), Corner(x0, y1), Corner(x1, y1) });
        }

        public override Extents3d GeometricExtents
        {
            get
            {
                Point3dCollection p = Extents(0, 0, _rowHeights.Count - 1, _columnWidths.Count - 1);
                var e = new Extents3d(p[0], p[0]);
                for (int i = 1; i < 4; i++) e.AddPoint(p[i]);
                return e;
            }
        }

        // Moves, turns and scales the grid; the scale goes into the column widths and row heights.
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            double sx = Math.Abs(_scale.X), sy = Math.Abs(_scale.Y);
            for (int i = 0; i < _columnWidths.Count; i++) _columnWidths[i] *= sx;
            for (int i = 0; i < _rowHeights.Count; i++) _rowHeights[i] *= sy;
            foreach (TableCell c in _cells.SelectMany(r => r)) c._textHeight *= sy;
            _scale = new Scale3d(1, 1, 1);
        }

        /// <summary>
        /// Exploding a table always throws NotApplicable in this stub. AutoCAD's Table explodes
        /// into lines and text entities.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet) => throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
    }

    internal sealed class TableCell
    {
        internal string _text = "";
        internal double _textHeight;      // 0: the style's
        internal int _alignment;          // 0: the style's
    }

    public sealed partial class RowsCollection
    {
        readonly Table _table;
        internal RowsCollection(Table table) { _table = table; }
        public int Count => _table._rowHeights.Count;
        public Row this[int index] => index >= 0 && index < Count ? new Row(_table, index) : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
    }

    public sealed partial class ColumnsCollection
    {
        readonly Table _table;
        internal ColumnsCollection(Table table) { _table = table; }
        public int Count => _table._columnWidths.Count;
        public Column this[int index] => index >= 0 && index < Count ? new Column(_table, index) : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
    }

    public sealed partial class Row
    {
        readonly Table _table; readonly int _index;
        internal Row(Table table, int index) { _table = table; _index = index; }
        public double Height { get => _table.RowHeight(_index); set { _table.Touch(); _table._rowHeights[_index] = value; } }
    }

    public sealed partial class Column
    {
        readonly Table _table; readonly int _index;
        internal Column(Table table, int index) { _table = table; _index = index; }
        public double Width { get => _table._columnWidths[_index]; set { _table.Touch(); _table._columnWidths[_index] = value; } }
    }

    public partial class CellRange
    {
        internal readonly Table _table;
        internal readonly int _top, _left, _bottom, _right;

        internal CellRange(Table table, int top, int left, int bottom, int right)
        {
            if (top < 0 || left < 0 || bottom < top || right < left || bottom >= table._rowHeights.Count || right >= table._columnWidths.Count)
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
            _table = table; _top = top; _left = left; _bottom = bottom; _right = right;
        }

        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
            => new CellRange(table, topRow, leftColumn, bottomRow, rightColumn);

        public int TopRow => _top;
        public int LeftColumn => _left;
        public int BottomRow => _bottom;
        public int RightColumn => _right;
        public Cell this[int row, int column] => new Cell(_table, row, column);
    }

    public sealed partial class Cell : CellRange
    {
        internal Cell(Table table, int row, int column) : base(table, row, column, row, column) { }

        TableCell Data => _table._cells[_top][_left];

        public string TextString { get => Data._text; set { _table.Touch(); Data._text = value ?? ""; } }

        public double? TextHeight { get => _table.TextHeightOf(_top, _left); set { _table.Touch(); Data._textHeight = value ?? 0; } }

        public CellAlignment? Alignment
        {
            get => Data._alignment != 0 ? (CellAlignment)Data._alignment : _table.RowStyleOf(_top)._alignment;
            set { _table.Touch(); Data._alignment = (int)(value ?? 0); }
        }

        // The cell's corners (of its merged range, if merged): top left, top right, bottom left, bottom right.
        public Point3dCollection GetExtents()
        {
            int[] m = _table.MergeOf(_top, _left) ?? new[] { _top, _left, _top, _left };
            return _table.Extents(m[0], m[1], m[2], m[3]);
        }
    }

    public partial class TableStyle : DBObject
    {
        internal sealed class RowStyle
        {
            internal double _textHeight = 0.18, _top = 0.06, _left = 0.06, _bottom = 0.06, _right = 0.06;
            internal ObjectId _textStyle;
            internal CellAlignment _alignment = CellAlignment.MiddleCenter;
            internal DataType _dataType = DataType.CharString;
            internal UnitType _unitType = UnitType.Unitless;
        }

        internal string _name = "";
        internal RowStyle _data = new RowStyle { _alignment = CellAlignment.TopCenter }, _title = new RowStyle(), _header = new RowStyle();

        public TableStyle() { }

        internal static readonly TableStyle Default = new TableStyle();

        internal RowStyle Of(RowType type) => type == RowType.TitleRow ? _title : type == RowType.HeaderRow ? _header : _data;

        IEnumerable<RowStyle> Rows(int rowTypes)
        {
            if ((rowTypes & (int)RowType.DataRow) != 0) yield return _data;
            if ((rowTypes & (int)RowType.TitleRow) != 0) yield return _title;
            if ((rowTypes & (int)RowType.HeaderRow) != 0) yield return _header;
        }

        public string Name
        {
            get => _name.Length > 0 ? _name : (_owner.Resolve() as DBDictionary)?.NameAt(ObjectId) ?? "";
            set { Touch(); _name = value ?? ""; }
        }

        public void SetTextHeight(double height, int rowTypes) { Touch(); foreach (RowStyle r in Rows(rowTypes)) r._textHeight = height; }
        public void SetTextStyle(ObjectId id, int rowTypes) { Touch(); foreach (RowStyle r in Rows(rowTypes)) r._textStyle = id; }
        public void SetAlignment(CellAlignment alignment, int rowTypes) { Touch(); foreach (RowStyle r in Rows(rowTypes)) r._alignment = alignment; }
        public void SetDataType(DataType nDataType, UnitType nUnitType, RowType rowType)
        {
            Touch();
            foreach (RowStyle r in Rows((int)rowType)) { r._dataType = nDataType; r._unitType = nUnitType; }
        }

        // Cell styles "_TITLE", "_HEADER" and "_DATA" are the three row styles.
        public void SetMargin(CellMargins nMargin, double fMargin, string cellStyle)
        {
            // Only the three built-in row cell style names are accepted here; any other name
            // throws InvalidInput. AutoCAD's table styles can also hold custom cell styles by
            // name.
            RowStyle r = string.Equals(cellStyle, "_TITLE", StringComparison.OrdinalIgnoreCase) ? _title
                : string.Equals(cellStyle, "_HEADER", StringComparison.OrdinalIgnoreCase) ? _header
                : string.Equals(cellStyle, "_DATA", StringComparison.OrdinalIgnoreCase) ? _data
                : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            Touch();
            if ((nMargin & CellMargins.Top) != 0) r._top = fMargin;
            if ((nMargin & CellMargins.Left) != 0) r._left = fMargin;
            if ((nMargin & CellMargins.Bottom) != 0) r._bottom = fMargin;
            if ((nMargin & CellMargins.Right) != 0) r._right = fMargin;
        }
    }
}
