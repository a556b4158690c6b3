// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Blocks: block references with their attributes and dynamic properties, and what a block definition tells of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class BlockTableRecord
    {
        // A dynamic block carries its property definitions (with default values); an anonymous copy
        // made from a dynamic block names it in _dynamicOwner and may carry its own values.
        internal bool _isDynamic;
        internal ObjectId _dynamicOwner;
        internal List<DynamicBlockReferenceProperty> _dynProps;

        public bool HasAttributeDefinitions => Entities.Any(e => e is AttributeDefinition);

        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            var result = new ObjectIdCollection();
            if (_db == null) return result;
            var blocks = new List<ObjectId> { ObjectId };
            for (int i = 0; i < blocks.Count; i++)
            {
                foreach (BlockReference r in _db.AllObjects.OfType<BlockReference>())
                {
                    if (r._erased || r._block != blocks[i] || !(r._owner.Resolve() is BlockTableRecord owner) || owner._erased) continue;
                    if (!result.Contains(r.ObjectId)) result.Add(r.ObjectId);
                    if (!directOnly && !owner.IsLayout && !blocks.Contains(owner.ObjectId)) blocks.Add(owner.ObjectId);
                }
            }
            return result;
        }

        public ObjectIdCollection GetAnonymousBlockIds()
        {
            var result = new ObjectIdCollection();
            if (_db == null) return result;
            foreach (BlockTableRecord b in _db.AllObjects.OfType<BlockTableRecord>())
                if (!b._erased && b._dynamicOwner == ObjectId) result.Add(b.ObjectId);
            return result;
        }

        // The SORTENTS table lives in the block's extension dictionary; AutoCAD makes it when first asked.
        public ObjectId DrawOrderTableId
        {
            get
            {
                if (_db == null) return ObjectId.Null;
                if (_extDict.IsNull) CreateExtensionDictionary();
                var dict = (DBDictionary)_extDict.Resolve();
                if (dict.Contains("ACAD_SORTENTS")) return dict.GetAt("ACAD_SORTENTS");
                return dict.SetAt("ACAD_SORTENTS", new DrawOrderTable { _block = ObjectId });
            }
        }
    }

    public partial class BlockReference : Entity
    {
        internal ObjectId _block;
        internal Point3d _position;
        internal Scale3d _scale = new Scale3d(1, 1, 1);
        internal double _rotation;
        internal Vector3d _normal = Vector3d.ZAxis;
        internal List<ObjectId> _attributes = new List<ObjectId>();
        internal List<DynamicBlockReferenceProperty> _dynProps;

        internal BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { _position = position; _block = blockTableRecord; }

        BlockTableRecord Definition => _block.Resolve() as BlockTableRecord;

        public ObjectId BlockTableRecord { get => _block; set { Touch(); _block = value; _dynProps = null; } }
        public string Name => Definition?.Name ?? "";
        public Point3d Position { get => _position; set { Touch(); _position = value; } }
        public Scale3d ScaleFactors { get => _scale; set { Touch(); _scale = value; } }
        public double Rotation { get => _rotation; set { Touch(); _rotation = value; } }
        public Vector3d Normal { get => _normal; set { Touch(); _normal = value.GetNormal(); } }
        public AttributeCollection AttributeCollection => new AttributeCollection(this);

        // Definition space to world: block origin to Position, scaled, rotated in the plane of Normal.
        public Matrix3d BlockTransform
        {
            get
            {
                Vector3d x = Ecs.Direction(_normal, _rotation), z = _normal.GetNormal(), y = z.CrossProduct(x);
                x *= _scale.X; y *= _scale.Y; z *= _scale.Z;
                Point3d o = Definition?._origin ?? Point3d.Origin;
                Vector3d t = _position.GetAsVector() - x * o.X - y * o.Y - z * o.Z;
                return new Matrix3d(new[] { x.X, y.X, z.X, t.X, x.Y, y.Y, z.Y, t.Y, x.Z, y.Z, z.Z, t.Z, 0, 0, 0, 1 });
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d x = Ecs.Direction(_normal, _rotation), z = _normal.GetNormal(), y = z.CrossProduct(x);
            Vector3d u = x.TransformBy(transform), v = y.TransformBy(transform), w = z.TransformBy(transform);
            Vector3d n = u.CrossProduct(v);
            if (n.IsZeroLength()) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DegenerateGeometry);
            n = n.GetNormal();
            if (n.DotProduct(w) < 0) n = -n;
            Vector3d xd = u.GetNormal();
            double sx = _scale.X * u.Length;
            // A mirroring transform keeps the plane and turns the X scale negative, as AutoCAD does.
            if (n.CrossProduct(xd).DotProduct(v) < 0) { xd = -xd; sx = -sx; }
            Touch();
            _position = _position.TransformBy(transform);
            _normal = n;
            _rotation = Ecs.Angle(n, xd);
            _scale = new Scale3d(sx, _scale.Y * v.Length, _scale.Z * w.Length);
            foreach (ObjectId id in _attributes)
                if (id.Resolve() is AttributeReference a && !a._erased) a.TransformBy(transform);
        }

        // Extents of the definition's entities carried by the block transform, and of the visible attributes.
        public override Extents3d GeometricExtents
        {
            get
            {
                Extents3d? ext = null;
                Matrix3d bt = BlockTransform;
                foreach (Entity e in Definition?.Entities ?? Enumerable.Empty<Entity>())
                {
                    if (!e._visible || e is AttributeDefinition d && !d._constant) continue;
                    Add(ref ext, TransformedExtents(e, bt));
                }
                foreach (ObjectId id in _attributes)
                    if (id.Resolve() is AttributeReference a && !a._erased && !a._invisible && a._visible) Add(ref ext, a.Bounds);
                return ext ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidExtents);
            }
        }

        static void Add(ref Extents3d? ext, Extents3d? e)
        {
            if (e == null) return;
            if (ext == null) ext = e;
            else { Extents3d x = ext.Value; x.AddExtents(e.Value); ext = x; }
        }

        static Extents3d? TransformedExtents(Entity e, Matrix3d m)
        {
            try { return e.GetTransformedCopy(m).GeometricExtents; }
            catch (System.Exception)
            {
                Extents3d? b = e.Bounds;
                if (b == null) return null;
                Point3d p = b.Value.MinPoint, q = b.Value.MaxPoint;
                Extents3d? r = null;
                foreach (double cx in new[] { p.X, q.X })
                    foreach (double cy in new[] { p.Y, q.Y })
                        foreach (double cz in new[] { p.Z, q.Z })
                        {
                            Point3d c = new Point3d(cx, cy, cz).TransformBy(m);
                            Add(ref r, new Extents3d(c, c));
                        }
                return r;
            }
        }

        // Copies of the definition's entities in world place; the reference's attributes are left out.
        public override void Explode(DBObjectCollection entitySet)
        {
            Matrix3d bt = BlockTransform;
            foreach (Entity e in Definition?.Entities ?? Enumerable.Empty<Entity>())
            {
                var copy = (Entity)e.Clone();
                copy.TransformBy(bt);
                entitySet.Add(copy);
            }
        }

        public override void Erase(bool erasing)
        {
            base.Erase(erasing);
            foreach (ObjectId id in _attributes)
                if (id.Resolve() is DBObject a && a._erased != erasing) a.Erase(erasing);
        }

        public override object Clone()
        {
            var copy = (BlockReference)base.Clone();
            copy._attributes = new List<ObjectId>();
            return copy;
        }

        internal override void ForgetChild(ObjectId id) => _attributes.Remove(id);

        public bool IsDynamicBlock => Definition is BlockTableRecord b && (b._isDynamic || !b._dynamicOwner.IsNull);
        public ObjectId DynamicBlockTableRecord => Definition is BlockTableRecord b && !b._dynamicOwner.IsNull ? b._dynamicOwner : _block;

        // The reference keeps its own property values, first taken from its definition.
        internal List<DynamicBlockReferenceProperty> DynamicProperties
        {
            get
            {
                if (_dynProps == null)
                {
                    BlockTableRecord b = Definition;
                    List<DynamicBlockReferenceProperty> defs = b?._dynProps?.Count > 0 ? b._dynProps
                        : (b == null ? null : b._dynamicOwner.Resolve() as BlockTableRecord)?._dynProps;
                    _dynProps = defs?.Select(p => p.Copy()).ToList() ?? new List<DynamicBlockReferenceProperty>();
                }
                foreach (var p in _dynProps) p._owner = this;
                return _dynProps;
            }
        }

        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection
            => new DynamicBlockReferencePropertyCollection(DynamicProperties);
    }

    public sealed partial class AttributeCollection : IEnumerable
    {
        readonly BlockReference _ref;
        internal AttributeCollection(BlockReference blockReference) { _ref = blockReference; }

        List<ObjectId> Live => _ref._attributes.Where(id => !id.IsErased).ToList();

        public int Count => Live.Count;
        public ObjectId this[int index] => Live[index];

        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            if (_ref._db == null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotInDatabase);
            if (attributeToAdd._db != null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.AlreadyInDb);
            _ref.Touch();
            _ref._db.AddObject(attributeToAdd);
            attributeToAdd._owner = _ref.ObjectId;
            _ref._attributes.Add(attributeToAdd.ObjectId);
            return attributeToAdd.ObjectId;
        }

        public IEnumerator GetEnumerator() => Live.GetEnumerator();
    }

    public enum DynamicBlockReferencePropertyUnitsType { NoUnits = 0, Angular = 1, Distance = 2, Area = 3 }

    // One dynamic property: name, value (its type kept), and the rules its definition sets.
    public sealed partial class DynamicBlockReferenceProperty
    {
        internal string _name = "", _description = "";
        internal TypedValue _value;
        internal bool _readOnly, _show = true;
        internal DynamicBlockReferencePropertyUnitsType _units;
        internal List<TypedValue> _allowed = new List<TypedValue>();
        [NonSerialized] internal BlockReference _owner;

        DynamicBlockReferenceProperty() { }

        internal DynamicBlockReferenceProperty Copy()
            => new DynamicBlockReferenceProperty
            {
                _name = _name, _description = _description, _value = _value, _readOnly = _readOnly, _show = _show,
                _units = _units, _allowed = new List<TypedValue>(_allowed)
            };

        public string PropertyName => _name;
        public bool ReadOnly => _readOnly;
        public DynamicBlockReferencePropertyUnitsType UnitsType => _units;
        public object[] GetAllowedValues() => _allowed.Select(v => v.Value).ToArray();

        public object Value
        {
            get => _value.Value;
            set
            {
                if (_readOnly) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
                object v = value, current = _value.Value;
                if (current != null && v is IConvertible && current is IConvertible && v.GetType() != current.GetType())
                    v = Convert.ChangeType(v, current.GetType(), CultureInfo.InvariantCulture);
                if (_allowed.Count > 0 && !_allowed.Any(a => Equals(a.Value, v)))
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
                _owner?.Touch();
                // Setting a value here only stores it on this reference, and the reference keeps
                // its definition and geometry. AutoCAD instead regenerates a dynamic block whose
                // geometry the value changes into an anonymous definition, and points
                // BlockTableRecord at that definition.
                _value = new TypedValue(_value.TypeCode, v);
            }
        }
    }

    public sealed partial class DynamicBlockReferencePropertyCollection : IEnumerable<DynamicBlockReferenceProperty>
    {
        readonly List<DynamicBlockReferenceProperty> _items;
        internal DynamicBlockReferencePropertyCollection(List<DynamicBlockReferenceProperty> items) { _items = items; }
        public int Count => _items.Count;
        public DynamicBlockReferenceProperty this[int index] => _items[index];
        public IEnumerator<DynamicBlockReferenceProperty> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
