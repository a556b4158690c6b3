// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Layouts (ACAD_LAYOUT), the layout manager, viewports, draw order, and the default layouts of a new drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        partial void OnDefaultDrawing()
        {
            var layouts = (DBDictionary)LayoutDictionaryId.Resolve();
            foreach (var (name, block, tab) in new[] { ("Model", ModelSpaceId, 0), ("Layout1", PaperSpaceId, 1) })
            {
                var layout = new Layout { _name = name, _block = block, _tabOrder = tab };
                layouts.SetAt(name, layout);
                ((BlockTableRecord)block.Resolve())._layout = layout.ObjectId;
            }
            ((DBDictionary)TableStyleDictionaryId.Resolve()).SetAt("Standard", new TableStyle { _name = "Standard" });
            OnDefaultMlineStyle();
        }

        // The multiline part adds the "Standard" multiline style here.
        partial void OnDefaultMlineStyle();

        internal IEnumerable<Layout> Layouts
            => LayoutDictionaryId.Resolve() is DBDictionary d ? d.Select(e => e.Value.Resolve()).OfType<Layout>() : Enumerable.Empty<Layout>();
    }

    public partial class Layout : DBObject
    {
        internal string _name = "";
        internal ObjectId _block;
        internal int _tabOrder;

        public Layout() { }

        // Renaming a layout renames its entry in the layout dictionary too.
        public string LayoutName
        {
            get => _name;
            set
            {
                if (_owner.Resolve() is DBDictionary d && !string.Equals(value, _name, StringComparison.OrdinalIgnoreCase))
                {
                    if (d.Contains(value)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateKey);
                    string key = d.NameAt(ObjectId);
                    if (key != null) d.SetName(key, value);
                }
                Touch(); _name = value;
            }
        }
        public ObjectId BlockTableRecordId => _block;
        internal bool ModelType => _block.Resolve() is BlockTableRecord b && string.Equals(b._name, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase);
    }

    // Works on the working database, as AutoCAD's does.
    public sealed partial class LayoutManager
    {
        static LayoutManager _current;
        LayoutManager() { }
        public static LayoutManager Current => _current ??= new LayoutManager();

        static Database Db => HostApplicationServices.WorkingDatabase ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoDatabase);

        static Layout Find(string name)
            => Db.Layouts.FirstOrDefault(l => !l._erased && string.Equals(l._name, name, StringComparison.OrdinalIgnoreCase));

        public ObjectId GetLayoutId(string name) => Find(name)?.ObjectId ?? ObjectId.Null;

        // The current paper layout's block is the one named *Paper_Space; switching swaps block names.
        public string CurrentLayout
        {
            get
            {
                Database db = Db;
                ObjectId space = db.TileMode ? db.ModelSpaceId : db.PaperSpaceId;
                return db.Layouts.FirstOrDefault(l => l._block == space)?._name ?? "";
            }
            set
            {
                Database db = Db;
                Layout layout = Find(value) ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
                if (layout.ModelType) { db.TileMode = true; return; }
                var target = (BlockTableRecord)layout._block.Resolve();
                if (db.PaperSpaceId.Resolve() is BlockTableRecord paper && paper != target)
                {
                    paper.Touch(); target.Touch();
                    (paper._name, target._name) = (target._name, paper._name);
                }
                db.TileMode = false;
            }
        }

        // A copy of a paper layout with its own block (entities, viewports) under the new name, as the last tab.
        public void CopyLayout(string copyname, string newname)
        {
            Database db = Db;
            Layout source = Find(copyname) ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound);
            if (source.ModelType) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
            if (string.IsNullOrEmpty(newname) || Find(newname) != null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateKey);
            var mapping = new IdMapping();
            var cloner = new ObjectCloner(db, db, mapping, DuplicateRecordCloning.Ignore);
            cloner.ClonePrimary(source.ObjectId, db.LayoutDictionaryId.Resolve(), newname);
            cloner.Finish();
            var copy = (Layout)mapping[source.ObjectId].Value.Resolve();
            copy._name = newname;
        }
    }

    public partial class Viewport : Entity
    {
        internal Point3d _center;
        internal double _width, _height, _viewHeight;
        internal Point2d _viewCenter;
        internal bool _locked;

        public Viewport() { }

        public Point2d ViewCenter { get => _viewCenter; set { Touch(); _viewCenter = value; } }
        public bool Locked { get => _locked; set { Touch(); _locked = value; } }

        // Paper units per model unit: the viewport's height over the model height it shows.
        public double CustomScale
        {
            get => _viewHeight > 0 ? _height / _viewHeight : 0;
            set
            {
                if (value <= 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
                Touch(); _viewHeight = _height / value;
            }
        }

        public override Extents3d GeometricExtents
            => Ecs.Box(_center, Vector3d.XAxis, Vector3d.YAxis, -_width / 2, _width / 2, -_height / 2, _height / 2);

        public override void TransformBy(Matrix3d transform)
        {
            double s = Vector3d.XAxis.TransformBy(transform).Length;
            Touch();
            _center = _center.TransformBy(transform);
            _width *= s; _height *= s;
        }
    }

    // The SORTENTS table of a block: an explicit draw order, bottom first; entities not in it follow in their block order.
    public partial class DrawOrderTable : DBObject
    {
        internal ObjectId _block;
        internal List<ObjectId> _order = new List<ObjectId>();

        public DrawOrderTable() { }

        internal List<ObjectId> Full()
        {
            List<ObjectId> live = ((BlockTableRecord)_block.Resolve())._entities.Where(id => !id.IsErased).ToList();
            var inBlock = new HashSet<ObjectId>(live);
            List<ObjectId> order = _order.Where(inBlock.Contains).Distinct().ToList();
            var placed = new HashSet<ObjectId>(order);
            order.AddRange(live.Where(id => !placed.Contains(id)));
            return order;
        }

        /// <summary>
        /// The mask is ignored in this stub, which always gives the SORTENTS order with the
        /// remaining entities after it. AutoCAD checks the mask against the SORTENTS setting and
        /// may give plain block order instead.
        /// </summary>
        public ObjectIdCollection GetFullDrawOrder(byte honorSortentsMask) => new ObjectIdCollection(Full().ToArray());
        public void MoveToBottom(ObjectIdCollection objectIds) => Move(objectIds, true);
        public void MoveToTop(ObjectIdCollection objectIds) => Move(objectIds, false);

        // The moved entities keep their order among themselves.
        void Move(ObjectIdCollection ids, bool bottom)
        {
            List<ObjectId> full = Full();
            var moving = new HashSet<ObjectId>(ids);
            if (moving.Any(id => !full.Contains(id))) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            List<ObjectId> moved = full.Where(moving.Contains).ToList(), rest = full.Where(id => !moving.Contains(id)).ToList();
            Touch();
            _order = bottom ? moved.Concat(rest).ToList() : rest.Concat(moved).ToList();
        }
    }
}
