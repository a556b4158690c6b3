// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// The stand-in's drawing format: JSON of the fields of the Database and of its objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static partial class DwgFormat
    {
        [ThreadStatic] internal static Database Reading;

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new ShortNames(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Converters = { new ObjectIdConverter(), new TypedValueConverter() },
            ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
            FloatParseHandling = FloatParseHandling.Double,
        };

        internal static string Write(Database db) => JsonConvert.SerializeObject(db, Formatting.Indented, Settings);

        internal static void Read(Database db, string json)
        {
            Database old = Reading;
            Reading = db;
            try
            {
                db._objects = new SortedDictionary<long, DBObject>();
                JsonConvert.PopulateObject(json, db, Settings);
                foreach (var kv in db._objects) { kv.Value._db = db; kv.Value._handle = kv.Key; kv.Value._write = false; }
                if (db._objects.Count > 0) db._nextHandle = Math.Max(db._nextHandle, db._objects.Keys.Max() + 1);
            }
            finally { Reading = old; }
        }

        internal static string State(DBObject obj) => JsonConvert.SerializeObject(obj, Settings);

        internal static void Restore(DBObject obj, string state)
        {
            Database old = Reading;
            Reading = obj._db;
            try { JsonConvert.PopulateObject(state, obj, Settings); }
            finally { Reading = old; }
        }

        internal static T Copy<T>(T obj) where T : DBObject
        {
            Database old = Reading;
            Reading = obj._db;
            try
            {
                string json = JsonConvert.SerializeObject(obj, typeof(DBObject), Settings);
                return (T)JsonConvert.DeserializeObject(json, typeof(DBObject), Settings);
            }
            finally { Reading = old; }
        }

        // State is kept in fields (auto-property backing fields included), never in computed properties.
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                return fields;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var props = new List<JsonProperty>();
                var names = new HashSet<string>();
                foreach (FieldInfo f in GetSerializableMembers(type).Cast<FieldInfo>())
                {
                    JsonProperty p = CreateProperty(f, memberSerialization);
                    string name = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
                    p.PropertyName = names.Add(name) ? name : f.DeclaringType.Name + "." + name;
                    p.ValueProvider = new ReflectionValueProvider(f);
                    p.Readable = p.Writable = true;
                    p.Ignored = false;
                    props.Add(p);
                }
                return props;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
                return c;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // Structs and classes of the stand-in (enumerable ones too) are written by their fields.
                if (objectType.Assembly == typeof(DwgFormat).Assembly && !objectType.IsEnum
                    && objectType != typeof(ObjectId) && objectType != typeof(TypedValue))
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }
        }

        // "$type" holds the short class name of the stand-in's own types.
        sealed class ShortNames : DefaultSerializationBinder
        {
            static readonly Dictionary<string, Type> own = typeof(DwgFormat).Assembly.GetTypes()
                .Where(t => t.IsPublic || t.IsNestedPublic).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

            public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                if (serializedType.Assembly == typeof(DwgFormat).Assembly && own.TryGetValue(serializedType.Name, out Type t) && t == serializedType)
                { assemblyName = null; typeName = serializedType.Name; }
                else base.BindToName(serializedType, out assemblyName, out typeName);
            }

            public override Type BindToType(string assemblyName, string typeName)
                => assemblyName == null && own.TryGetValue(typeName, out Type t) ? t : base.BindToType(assemblyName, typeName);
        }

        sealed class ObjectIdConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(ObjectId);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
                => writer.WriteValue(((ObjectId)value).IsNull ? 0L : ((ObjectId)value)._handle);
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                long h = reader.TokenType == JsonToken.Null ? 0 : Convert.ToInt64(reader.Value);
                return h == 0 ? ObjectId.Null : new ObjectId(Reading, h);
            }
        }

        // A TypedValue keeps its value's type: [code, "type", value].
        sealed class TypedValueConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(TypedValue);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var tv = (TypedValue)value;
                writer.WriteStartArray();
                writer.WriteValue((int)tv.TypeCode);
                Type t = tv.Value?.GetType();
                writer.WriteValue(t == null ? null : t.Assembly == typeof(DwgFormat).Assembly ? t.Name : t.FullName);
                serializer.Serialize(writer, tv.Value, t);
                writer.WriteEndArray();
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var a = JArray.Load(reader);
                short code = a[0].Value<short>();
                string tn = a[1].Value<string>();
                if (tn == null) return new TypedValue(code);
                Type t = Type.GetType(tn) ?? typeof(DwgFormat).Assembly.GetTypes().First(x => x.Name == tn);
                return new TypedValue(code, a[2].ToObject(t, serializer));
            }
        }
    }
}
