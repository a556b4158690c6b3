/*
 * Holds a schema of coded-value domains and feature classes, each keyed by name. A feature class
 * has a shape type and an ordered list of fields, and a field may name a domain. Callers pick
 * classes by shape type, test for a field by name, or turn a class's fields into a new collection
 * of RoadAttribute objects. A static table maps road attribute layer numbers to their names.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel; // Observable........
using System.Linq;
using RenraVo.Classes;
using RenraVo.Controls;

namespace RenraVo
{
    public class KELDDataSet
    {
        /// <summary>
        /// Keyed by the integer value of each layer enum member, with text equal to the member's
        /// name; a repeated key would throw when the class is first used.
        /// </summary>
        public static Dictionary<int, string> CommDataMapping = new()
        {
            { (int)RoadAttrLayer.Layer.KelioNr, "KelioNr"},
            { (int)RoadAttrLayer.Layer.Sutartis, "Sutartis"},
            { (int)RoadAttrLayer.Layer.ProjNr, "ProjNr"},
            { (int)RoadAttrLayer.Layer.Matavo, "Matavo"},
            { (int)RoadAttrLayer.Layer.Mat_data, "Mat_data"},
            { (int)RoadAttrLayer.Layer.Ireng_Data, "Ireng_Data"},
            { (int)RoadAttrLayer.Layer.Remdata, "Remdata"},
            { (int)RoadAttrLayer.Layer.Verte, "Verte"},
            { (int)RoadAttrLayer.Layer.DuomSalt, "DuomSalt"},
            { (int)RoadAttrLayer.Layer.Atlik_data, "Atlik_data"},
            { (int)RoadAttrLayer.Layer.Prid_data, "Prid_data"},
            { (int)RoadAttrLayer.Layer.Gar_data, "Gar_data"},
            { (int)RoadAttrLayer.Layer.Rangovas, "Rangovas"}
        };

        /// <summary>
        /// Not created by the class, so both dictionaries stay null until assigned, and GetFetures
        /// throws while Features is null.
        /// </summary>
        public Dictionary<string, Domain> Domains { get; set; }
        public Dictionary<string, FeatureClass> Features { get; set; }

        public List<FeatureClass> GetFetures(string shapeType)
        {
            // Compares the shape type with ordinal, case-sensitive equality and returns a new list
            // in the dictionary's enumeration order; an unknown type gives an empty list.
            return Features.Where(kvp => kvp.Value.ShapeType == shapeType).Select(kvp => kvp.Value).ToList();
        }

        public class CodedValue
        {
            public string Name { get; set; }
            public string Code { get; set; }
        }

        public class Domain
        {
            public string DomainName { get; set; }
            public string FieldType { get; set; }
            public List<CodedValue> CodedValues { get; set; }

            public Domain()
            {
                // Starts with an empty list, so coded values can be added without a null check.
                CodedValues = new List<CodedValue>();
            }
        }

        public class Field
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string Type { get; set; }
            public bool Privalomas { get; set; }
            public int Length { get; set; }
            public string DomainName { get; set; }
        }

        public class FeatureClass
        {
            public string Name { get; set; }
            public string ShapeType { get; set; }
            public string Description { get; set; }
            public List<Field> Fields { get; set; }

            public FeatureClass()
            {
                // Starts with an empty list, so fields can be added without a null check.
                Fields = new List<Field>();
            }

            /// <summary>
            /// Builds a new collection on each call, one RoadAttribute per field in field order,
            /// each given an empty string as its second argument. Adding to or removing from the
            /// returned collection does not change Fields.
            /// </summary>
            public ObservableCollection<RoadAttribute> GetRoadAttributes()
            {
                ObservableCollection<RoadAttribute> road_attributes = new();

                // Add road attributes from the xml file:
                foreach (Field field in Fields)
                {
                    RoadAttribute roadAttribute = new(field, "");
                    road_attributes.Add(roadAttribute);
                }

                return road_attributes;
            }

            /// <summary>
            /// Exact, case-sensitive name match; false when there are no fields.
            /// </summary>
            public bool ContainsField(string fieldName) => Fields.Any(f => f.Name == fieldName);
        }
    }
}
