/*
 * Extension methods on AutoCAD entities that read and write SKAITOP-prefixed extended data, store
 * link GUIDs in Xrecords of the entity's extension dictionary, apply layer, linetype, color and
 * hatch settings from a TIO row, and compute points and rotations for placing an identifying block
 * on polylines, multilines and hatches. Two generations of data coexist. Fields with the
 * "SKAITOP_" prefix are read by the 2014 methods, and fields with "SKAITOP2_" are read and written
 * by the 2020 methods. Methods that open the registered-application table or the extension
 * dictionary do so through the passed Transaction, and several methods upgrade the entity to write
 * mode, so the entity must be open inside that transaction. Placement helpers turn multilines into
 * polylines through ToPolyline, so the same polyline geometry code serves both types.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Returns the first string (group code 1000) stored under the registered application
        /// "SKAITOP2_" + FieldName. It returns an empty string when the entity has no data for that
        /// application or none of its values is a string. AttachXDataGKTR2020 removes a field saved
        /// with an empty value, so an absent field and an empty one read the same here.
        /// </summary>
        public static string GetXDataValueGKTR2020(this Entity ent, string FieldName)
        {
            string result = "";

            ResultBuffer resultBuffer = ent.GetXDataForApplication("SKAITOP2_" + FieldName);

            if (resultBuffer != null)
            {
                ResultBufferEnumerator resultBuffEnum = resultBuffer.GetEnumerator();

                while (resultBuffEnum.MoveNext())
                {
                    TypedValue typedValue = resultBuffEnum.Current;

                    // Group code 1000 is an XData string. The leading 1001 item holding the
                    // application name is skipped, and only the first string counts.
                    if (typedValue.TypeCode == 1000)
                    {
                        result = (string)typedValue.Value;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Batch form of GetXDataValueGKTR2020: each requested field that has a string value
        /// becomes one dictionary entry, and fields with no data are left out rather than mapped to
        /// an empty string. Example: for names ["A","B"] where only SKAITOP2_A holds "5", the
        /// result is {A: "5"}.
        /// </summary>
        public static Dictionary<string, string> GetXDataValuesGKTR2020(this Entity ent, List<string> FieldNames)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            foreach (string FieldName in FieldNames)
            {
                ResultBuffer resultBuffer = ent.GetXDataForApplication("SKAITOP2_" + FieldName);

                if (resultBuffer != null)
                {
                    ResultBufferEnumerator resultBuffEnum = resultBuffer.GetEnumerator();

                    while (resultBuffEnum.MoveNext())
                    {
                        TypedValue typedValue = resultBuffEnum.Current;

                        if (typedValue.TypeCode == 1000)
                        {
                            string Value = (string)typedValue.Value;
                            // Dictionary.Add throws if FieldNames lists the same name twice and
                            // that field has a value, because the second Add meets an existing
                            // key.
                            result.Add(FieldName, Value);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup as GetXDataValueGKTR2020 but for the older "SKAITOP_" prefix. Nothing here
        /// writes this prefix; AttachXDataGKTR2020 only removes it.
        /// </summary>
        public static string GetXDataValueGKTR2014(this Entity ent, string FieldName)
        {
            string result = "";

            ResultBuffer resultBuffer = ent.GetXDataForApplication("SKAITOP_" + FieldName);

            if (resultBuffer != null)
            {
                ResultBufferEnumerator resultBuffEnum = resultBuffer.GetEnumerator();

                while (resultBuffEnum.MoveNext())
                {
                    TypedValue typedValue = resultBuffEnum.Current;
                    if (typedValue.TypeCode == 1000)
                    {
                        result = (string)typedValue.Value;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes each pair of data as XData under its own registered application "SKAITOP2_" +
        /// key, registering missing application names first. When ClearFromIncompatible is set and
        /// a TIO row is found for the entity, it first drops all "SKAITOP_" data and every
        /// "SKAITOP2_" field whose bare name is not in the row's SavybiuSarasas. Fields whose keys
        /// are not in data are otherwise left as they were.
        /// </summary>
        public static void AttachXDataGKTR2020(this Entity ent, Transaction acTrans, Dictionary<string, string> data, bool ClearFromIncompatible = false)
        {
            // Both the clearing step and the writes below assign ent.XData, which needs write
            // access.
            if (!ent.IsWriteEnabled)
            {
                ent.UpgradeOpen();
            }

            if (ClearFromIncompatible && ent.XData != null)
            {
                SkaiTopasDataSet.TIO_Row TIOrow = ent.GetTIOrow(acTrans);

                if (TIOrow != null)
                {
                    ResultBufferEnumerator resultBuffEnum = ent.XData.GetEnumerator();

                    while (resultBuffEnum.MoveNext())
                    {
                        TypedValue typedValue = resultBuffEnum.Current;

                        // Each application's block in XData starts with a 1001 item carrying its
                        // name, so this branch runs once per application present.
                        if (typedValue.TypeCode == 1001)
                        {
                            string fieldName = typedValue.Value.ToString();

                            // "SKAITOP2_" does not start with "SKAITOP_", because its eighth
                            // character is '2', so the two branches never overlap.
                            if (fieldName.StartsWith("SKAITOP_"))
                            {
                                // Assigning a buffer that holds only the 1001 application name
                                // removes all XData of that application and leaves other
                                // applications' data in place.
                                ent.XData = new ResultBuffer(typedValue);

                            }
                            else if (fieldName.StartsWith("SKAITOP2_"))
                            {
                                fieldName = fieldName.Substring("SKAITOP2_".Length);

                                // Example: for "SKAITOP2_X" the bare name "X" is looked up, and if
                                // the list lacks it, that field's data is removed.
                                if (!TIOrow.SavybiuSarasas.Contains(fieldName))
                                {
                                    ent.XData = new ResultBuffer(typedValue);
                                }
                            }
                        }
                    }
                }
            }

            RegAppTable acRegAppTbl;
            // XData can only be attached under an application name registered in this table, so
            // each missing name is added before its first use.
            acRegAppTbl = acTrans.GetObject(ent.Database.RegAppTableId, OpenMode.ForRead) as RegAppTable;

            foreach (string key in data.Keys)
            {
                string FieldValue = data[key];
                string fieldName = "SKAITOP2_" + key;

                if (!acRegAppTbl.Has(fieldName))
                {
                    RegAppTableRecord acRegAppTblRec = new RegAppTableRecord();
                    acRegAppTblRec.Name = fieldName;

                    // The table is opened for read and upgraded only when a name is actually
                    // missing, so existing names need no write access.
                    if (!acRegAppTbl.IsWriteEnabled)
                    {
                        acRegAppTbl.UpgradeOpen();
                    }
                    acRegAppTbl.Add(acRegAppTblRec);
                    // Registers the new record with the transaction so it is committed or rolled
                    // back along with it.
                    acTrans.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                }

                // Clears the field's previous value first; without this, an empty FieldValue would
                // leave the old value in place.
                ent.XData = new ResultBuffer(new TypedValue(1001, fieldName));
                ResultBuffer resultBuffer = new ResultBuffer();

                // An empty value therefore removes the field, and GetXDataValueGKTR2020 later
                // returns "" for it. A non-empty value writes the 1001 name followed by a single
                // 1000 string.
                if (FieldValue.Length > 0)
                {
                    resultBuffer.Add(new TypedValue(1001, fieldName));
                    resultBuffer.Add(new TypedValue(1000, FieldValue));

                    ent.XData = resultBuffer;
                }
            }
        }

        /// <summary>
        /// Reads the text stored in the "SKAITOP2_GUID" Xrecord of the entity's extension
        /// dictionary. It returns an empty string when there is no dictionary, no such entry or no
        /// data, and it is the reader for SaveLinkGuidGKTR2020.
        /// </summary>
        public static string GetLinkGuidGKTR2020(this Entity ent, Transaction acTrans)
        {
            string guid = "";

            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary existingDic = acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;

                if (existingDic.Contains("SKAITOP2_GUID"))
                {
                    Xrecord extRecord = acTrans.GetObject(existingDic.GetAt("SKAITOP2_GUID"), OpenMode.ForRead) as Xrecord;

                    if (extRecord.Data != null)
                    {
                        // Only the first item of the Xrecord is read; SaveLinkGuidGKTR2020 writes
                        // exactly one item, a group-code-1 text value.
                        guid = (string)extRecord.Data.AsArray()[0].Value;
                    }
                }
            }

            return guid;
        }

        /// <summary>
        /// Same lookup as GetLinkGuidGKTR2020 but for the separate "SKAITOP2_DIRPOINTPIPEGUID"
        /// entry written by SaveDirPointPipeLinkGuidGKTR2020, so an entity can carry both links at
        /// once.
        /// </summary>
        public static string GetDirPointPipeLinkGuidGKTR2020(this Entity ent, Transaction acTrans)
        {
            string guid = "";

            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary existingDic = acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;

                if (existingDic.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                {
                    Xrecord extRecord = acTrans.GetObject(existingDic.GetAt("SKAITOP2_DIRPOINTPIPEGUID"), OpenMode.ForRead) as Xrecord;

                    if (extRecord.Data != null)
                    {
                        guid = (string)extRecord.Data.AsArray()[0].Value;
                    }
                }
            }

            return guid;
        }

        /// <summary>
        /// Reads the older "SKAITOP_GUID" entry in the same way; no method here writes that entry.
        /// </summary>
        public static string GetLinkGuidGKTR2014(this Entity ent, Transaction acTrans)
        {
            string guid = "";

            if (!ent.ExtensionDictionary.IsNull)
            {
                DBDictionary existingDic = acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;

                if (existingDic.Contains("SKAITOP_GUID"))
                {
                    Xrecord extRecord = acTrans.GetObject(existingDic.GetAt("SKAITOP_GUID"), OpenMode.ForRead) as Xrecord;

                    if (extRecord.Data != null)
                    {
                        guid = (string)extRecord.Data.AsArray()[0].Value;
                    }
                }
            }

            return guid;
        }

        /// <summary>
        /// Stores UID as a single text value in the "SKAITOP2_GUID" Xrecord, creating the extension
        /// dictionary and the Xrecord when missing and overwriting an existing record. An empty UID
        /// instead removes the entry and leaves the dictionary itself in place.
        /// </summary>
        public static void SaveLinkGuidGKTR2020(this Entity ent, Transaction acTrans, string UID)
        {
            if (UID.Length > 0)
            {
                // Remembers whether the caller passed the entity open for write, so that mode can
                // be restored at the end.
                bool IsWriteEnabled = ent.IsWriteEnabled;

                if (ent.ExtensionDictionary.IsNull)
                {
                    // Creating an extension dictionary modifies the entity, so it must be
                    // write-open here. If it was upgraded only for this, it stays write-open after
                    // the method returns.
                    if (!ent.IsWriteEnabled)
                    {
                        ent.UpgradeOpen();
                    }
                    ent.CreateExtensionDictionary();
                }

                // An entity that arrived write-open is dropped to read mode while its dictionary
                // is opened for write, then upgraded again at the end. An entity upgraded above is
                // not downgraded.
                if (IsWriteEnabled)
                {
                    ent.DowngradeOpen();
                }

                DBDictionary extDic = acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;

                if (extDic.Contains("SKAITOP2_GUID"))
                {
                    Xrecord extRecord = acTrans.GetObject(extDic.GetAt("SKAITOP2_GUID"), OpenMode.ForWrite) as Xrecord;
                    extRecord.Data = new ResultBuffer(new TypedValue(1, UID));
                }
                else
                {
                    Xrecord extRecord = new Xrecord();
                    extRecord.Data = new ResultBuffer(new TypedValue(1, UID));
                    // SetAt makes the dictionary the owner of the new Xrecord under this key, and
                    // AddNewlyCreatedDBObject ties the Xrecord to the transaction.
                    extDic.SetAt("SKAITOP2_GUID", extRecord);
                    acTrans.AddNewlyCreatedDBObject(extRecord, true);
                }

                if (IsWriteEnabled)
                {
                    ent.UpgradeOpen();
                }
            }
            else
            {
                if (!ent.ExtensionDictionary.IsNull)
                {
                    DBDictionary extDic = acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;

                    if (extDic.Contains("SKAITOP2_GUID"))
                    {
                        // The dictionary was opened for read above and is upgraded only when there
                        // is an entry to remove.
                        extDic.UpgradeOpen();
                        extDic.Remove("SKAITOP2_GUID");
                    }
                }
            }
        }

        /// <summary>
        /// Twin of SaveLinkGuidGKTR2020 for the "SKAITOP2_DIRPOINTPIPEGUID" entry, with the same
        /// write-mode handling and the same removal on an empty UID.
        /// </summary>
        public static void SaveDirPointPipeLinkGuidGKTR2020(this Entity ent, Transaction acTrans, string UID)
        {
            if (UID.Length > 0)
            {
                bool IsWriteEnabled = ent.IsWriteEnabled;

                if (ent.ExtensionDictionary.IsNull)
                {
                    if (!ent.IsWriteEnabled)
                    {
                        ent.UpgradeOpen();
                    }
                    ent.CreateExtensionDictionary();
                }

                if (IsWriteEnabled)
                {
                    ent.DowngradeOpen();
                }

                DBDictionary extDic = acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite, false) as DBDictionary;

                if (extDic.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                {
                    Xrecord extRecord = acTrans.GetObject(extDic.GetAt("SKAITOP2_DIRPOINTPIPEGUID"), OpenMode.ForWrite) as Xrecord;
                    extRecord.Data = new ResultBuffer(new TypedValue(1, UID));
                }
                else
                {
                    Xrecord extRecord = new Xrecord();
                    extRecord.Data = new ResultBuffer(new TypedValue(1, UID));
                    extDic.SetAt("SKAITOP2_DIRPOINTPIPEGUID", extRecord);
                    acTrans.AddNewlyCreatedDBObject(extRecord, true);
                }

                if (IsWriteEnabled)
                {
                    ent.UpgradeOpen();
                }
            }
            else
            {
                if (!ent.ExtensionDictionary.IsNull)
                {
                    DBDictionary extDic = acTrans.GetObject(ent.ExtensionDictionary, OpenMode.ForRead) as DBDictionary;

                    if (extDic.Contains("SKAITOP2_DIRPOINTPIPEGUID"))
                    {
                        extDic.UpgradeOpen();
                        extDic.Remove("SKAITOP2_DIRPOINTPIPEGUID");
                    }
                }
            }
        }

        /// <summary>
        /// Removes the XData of every registered application whose name, with "SKAITOP2_" taken
        /// out, is not in retainedFieldsGKTR2020. The check covers all applications present, so a
        /// name without that prefix is compared whole. Example: with retained ["A"], SKAITOP2_A is
        /// kept and SKAITOP2_B is removed.
        /// </summary>
        public static void EraseUnnecessaryXDATA(this Entity ent, List<string> retainedFieldsGKTR2020)
        {
            ResultBuffer resultBuffer = ent.XData;

            if (resultBuffer != null)
            {
                ent.UpgradeOpen();

                ResultBufferEnumerator resultBuffEnum = resultBuffer.GetEnumerator();

                while (resultBuffEnum.MoveNext())
                {
                    TypedValue typedValue = resultBuffEnum.Current;

                    if (typedValue.TypeCode == 1001)
                    {
                        string fieldName = typedValue.Value.ToString();
                        string NewfieldName = fieldName.Replace("SKAITOP2_", "");

                        if (!retainedFieldsGKTR2020.Contains(NewfieldName))
                        {
                            // A buffer holding only the application name clears that application's
                            // data.
                            ent.XData = new ResultBuffer(new TypedValue(1001, fieldName));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a TIO row to the entity. Layer and linetype both take the name in the row's
        /// Kodas, so a layer and a linetype of that name must already exist in the drawing for the
        /// assignments to succeed. Color and line weight are copied only when ChangeColorLineWeight
        /// is true, and hatches also get a custom pattern of that same name, scaled by the
        /// drawing's LTSCALE.
        /// </summary>
        public static void SetPropertiesByGKTR2020(this Entity ent, Transaction acTrans, SkaiTopasDataSet.TIO_Row TIOrow,
            bool ChangeColorLineWeight = true)
        {
            ent.UpgradeOpen();

            string layerName = TIOrow.Kodas;

            ent.Layer = layerName;
            ent.Linetype = layerName;

            if (ChangeColorLineWeight)
            {
                // Storis is cast straight to the LineWeight enum, whose values are in hundredths
                // of a millimetre, and Spalva is used as an ACI color index.
                ent.LineWeight = (LineWeight)TIOrow.Storis;
                ent.ColorIndex = (int)TIOrow.Spalva;
            }

            if (ent.ObjectId.ObjectClass.DxfName == "HATCH")
            {
                Hatch hatchSolid = (Hatch)ent;
                hatchSolid.SetHatchPattern(HatchPatternType.CustomDefined, layerName);
                hatchSolid.PatternScale = ent.Database.Ltscale;
            }
        }

        public static SkaiTopasDataSet.TIO_Row GetTIOrow(this Entity ent, Transaction acTrans)
        {
            // Looks the row up through the entity's ObjectId, using the overload that works from
            // an id.
            return GetTIOrow(ent.ObjectId, acTrans);
        }

        /// <summary>
        /// Finds where pickPoint falls on a lightweight polyline or a multiline, reports that
        /// snapped point through insPoint, and returns the annotation rotation of the segment
        /// there. For other entity types insPoint stays pickPoint and the rotation is 0. The
        /// rotation is also 0 when no segment contains the snapped point.
        /// </summary>
        public static double GetIdBlockRefRotation(this Entity ent, Point3d pickPoint,
            out Point3d insPoint)
        {
            insPoint = pickPoint;
            double rotation = 0;

            Polyline polyline = null;

            if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                polyline = ToPolyline((Mline)ent);
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                polyline = (Polyline)ent;
            }

            if (polyline != null)
            {
                // extend=true projects onto the curve's extension, so a pick past an end can give
                // a point beyond the polyline. No segment lies under such a point, and the
                // rotation stays 0.
                insPoint = polyline.GetClosestPointTo(pickPoint, true);

                // Each vertex index stands for the segment that starts at it. Indices whose type
                // is neither arc nor line give no segment and are skipped.
                for (int i = 0; i <= polyline.NumberOfVertices - 1; i++)
                {
                    Curve3d segment = null;

                    SegmentType type = polyline.GetSegmentType(i);

                    if (type == SegmentType.Arc)
                    {
                        segment = polyline.GetArcSegmentAt(i);
                    }
                    else if (type == SegmentType.Line)
                    {
                        segment = polyline.GetLineSegmentAt(i);
                    }

                    // The 0.0001 tolerance absorbs rounding from GetClosestPointTo. At a shared
                    // vertex the point lies on two segments, and the break makes the lower index
                    // win.
                    if (segment != null && segment.IsOn(insPoint, new Tolerance(0.0001, 0.0001)))
                    {
                        rotation = GetAnnotationRotation(segment);
                        break;
                    }
                }
            }

            return rotation;
        }

        /// <summary>
        /// Snaps pickPoint to the closest point on a lightweight polyline or a multiline, extending
        /// the curve as GetIdBlockRefRotation does so that the two agree. Any other entity type
        /// returns pickPoint unchanged.
        /// </summary>
        public static Point3d GetIdBlockRefPosition(this Entity ent, Point3d pickPoint)
        {
            Point3d point = pickPoint;

            if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                point = ((Polyline)ent).GetClosestPointTo(pickPoint, true);
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                point = point = ToPolyline((Mline)ent).GetClosestPointTo(pickPoint, true);
            }

            return point;
        }

        /// <summary>
        /// Picks a default spot for the identifying block when there is no pick point. It uses the
        /// middle of a polyline or multiline by length, and otherwise the center of the geometric
        /// extents. For a hatch, that center is nudged into the hatch's area when it falls outside
        /// the hatch.
        /// </summary>
        public static Point3d GetIdBlockRefPosition(this Entity ent)
        {
            Extents3d extents3D = ent.GeometricExtents;
            // Adding half the vector from MaxPoint to MinPoint to MaxPoint gives the box center.
            // Example: with Max (10,4) and Min (2,0), the vector (-8,-4) halved is (-4,-2), so the
            // center is (6,2).
            Vector3d vector3D = extents3D.MaxPoint.GetVectorTo(extents3D.MinPoint).DivideBy(2);
            Point3d pnt3D = extents3D.MaxPoint.Add(vector3D);

            if (ent.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {
                Polyline polyline = (Polyline)ent;

                // Converting half the length to a parameter yields the midpoint along the path,
                // which for a bent polyline differs from the extents center.
                pnt3D = polyline.GetPointAtParameter(polyline.GetParameterAtDistance(polyline.Length / 2));
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "MLINE")
            {
                Polyline polyline = ToPolyline((Mline)ent);
                pnt3D = polyline.GetPointAtParameter(polyline.GetParameterAtDistance(polyline.Length / 2));
            }
            else if (ent.ObjectId.ObjectClass.DxfName == "HATCH")
            {
                Hatch hatch = (Hatch)ent;

                // A hatch's extents center can lie in a hole or outside a concave boundary, so the
                // point is moved only when IsOnHatch rejects it within Constants.IDpointTolerance.
                if (!IsOnHatch(pnt3D, hatch, Constants.IDpointTolerance))
                {
                    for (int i = 0; i < hatch.NumberOfLoops; i++)
                    {
                        HatchLoop hatchLoop = hatch.GetLoopAt(i);

                        if (IsExternal(hatchLoop))
                        {
                            // Only the first loop that IsExternal accepts is used, because both
                            // branches below end with break. Its boundary comes back as points
                            // from ToPoints2d with 0.01, and here they are joined by straight
                            // segments into a temporary open polyline.
                            List<Point2d> vertices = ToPoints2d(hatchLoop, 0.01);

                            Polyline polylineLoop = new Polyline();
                            int j = -1;

                            foreach (Point2d vertex in vertices)
                            {
                                j++;
                                polylineLoop.AddVertexAt(j, vertex, 0, 0, 0);
                            }

                            // extend=false keeps the border point on the traced boundary itself.
                            Point3d borderPoint = polylineLoop.GetClosestPointTo(pnt3D, false);

                            Vector3d vector = borderPoint.GetVectorTo(pnt3D);

                            // A unit vector from the border toward the center, scaled to 0.05
                            // drawing units, gives a point just past the border on the center's
                            // side.
                            Vector3d distance = vector.DivideBy(vector.Length).MultiplyBy(0.05);

                            Point3d newPnt = borderPoint.Add(distance);

                            // If that point is still off the hatch, the step is taken the other
                            // way, away from the center, and this second point is not checked
                            // again.
                            if (!IsOnHatch(newPnt, hatch, Constants.IDpointTolerance))
                            {
                                newPnt = borderPoint.Subtract(distance);
                                pnt3D = newPnt;
                                break;
                            }

                            pnt3D = newPnt;
                            break;
                        }
                    }
                }
            }

            return pnt3D;
        }

        /// <summary>
        /// Copies layer, linetype, color, linetype scale, line weight and transparency from
        /// CopyEntity to PasteEntity. When both entities are of the same kind it also copies
        /// type-specific settings: block scale factors, polyline elevation, thickness, linetype
        /// generation and width, or hatch pattern, elevation and background color. Mixed types get
        /// only the common properties.
        /// </summary>
        public static void CopyProperties(this Entity CopyEntity, ref Entity PasteEntity, bool SetOrigin = false)
        {
            if (!PasteEntity.IsWriteEnabled)
            {
                PasteEntity.UpgradeOpen();
            }

            PasteEntity.Layer = CopyEntity.Layer;
            PasteEntity.Linetype = CopyEntity.Linetype;
            PasteEntity.Color = CopyEntity.Color;
            PasteEntity.LinetypeScale = CopyEntity.LinetypeScale;
            PasteEntity.LineWeight = CopyEntity.LineWeight;
            PasteEntity.Transparency = CopyEntity.Transparency;

            string CopyEntityDxfName = CopyEntity.ObjectId.ObjectClass.DxfName;
            string PasteEntityDxfName = PasteEntity.ObjectId.ObjectClass.DxfName;

            if (CopyEntityDxfName == "INSERT" && PasteEntityDxfName == "INSERT")
            {
                BlockReference blockReference1 = (BlockReference)CopyEntity;
                BlockReference blockReference2 = (BlockReference)PasteEntity;
                blockReference2.ScaleFactors = blockReference1.ScaleFactors;
            }
            else if (CopyEntityDxfName == "LWPOLYLINE" && PasteEntityDxfName == "LWPOLYLINE")
            {
                Polyline polyline1 = (Polyline)CopyEntity;
                Polyline polyline2 = (Polyline)PasteEntity;
                polyline2.Elevation = polyline1.Elevation;
                polyline2.Thickness = polyline1.Thickness;
                polyline2.Plinegen = polyline1.Plinegen;
                polyline2.ConstantWidth = polyline1.ConstantWidth;
            }
            else if (CopyEntityDxfName == "HATCH" && PasteEntityDxfName == "HATCH")
            {
                Hatch hatchSolid1 = (Hatch)CopyEntity;
                Hatch hatchSolid2 = (Hatch)PasteEntity;

                if (SetOrigin)
                {
                    // With SetOrigin set, the pattern origin is placed at the paste hatch's own
                    // default block position, which is computed from its geometry before the
                    // pattern changes.
                    hatchSolid2.Origin = ToPoint2d(PasteEntity.GetIdBlockRefPosition());
                }

                hatchSolid2.SetHatchPattern(hatchSolid1.PatternType, hatchSolid1.PatternName);

                // Scale, spacing, double and angle are copied only when the pattern just set is
                // not a solid fill.
                if (!hatchSolid2.IsSolidFill)
                {
                    hatchSolid2.PatternScale = hatchSolid1.PatternScale;
                    hatchSolid2.PatternSpace = hatchSolid1.PatternSpace;
                    hatchSolid2.PatternDouble = hatchSolid1.PatternDouble;
                    hatchSolid2.PatternAngle = hatchSolid1.PatternAngle;
                }

                hatchSolid2.Elevation = hatchSolid1.Elevation;
                hatchSolid2.BackgroundColor = hatchSolid1.BackgroundColor;
            }
        }

        /// <summary>
        /// Resets the entity to layer "0" with line weight, linetype and color all following the
        /// layer, and returns its linetype scale to 1. Color index 256 means ByLayer.
        /// </summary>
        public static void SetPropertiesToZero(this Entity ent)
        {
            if (!ent.IsWriteEnabled)
            {
                ent.UpgradeOpen();
            }

            ent.Layer = "0";
            ent.LineWeight = LineWeight.ByLayer;
            ent.LinetypeScale = 1;
            ent.Linetype = "ByLayer";
            ent.ColorIndex = 256;
        }
    }
}
