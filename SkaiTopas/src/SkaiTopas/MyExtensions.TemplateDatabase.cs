/*
 * Extension methods that keep AutoCAD block references and drawing settings in step with a
 * template database and with data stored in dictionaries. RenewByTemplate compares a reference's
 * attribute tags with a row's property list. It then either adds the missing attributes in place,
 * or builds a new reference from the refreshed block definition, carrying over placement, display
 * properties, XData and a link GUID. Other methods fill attribute values, read Xrecords from an
 * extension dictionary or the named objects dictionary, and move an id-point block onto a
 * polyline, multiline or hatch. The CopyReplace and CopyLayout methods clone named objects from
 * the template database with WblockCloneObjects, inside a separate transaction on the template.
 * All methods expect the caller's transaction to be active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using System.Data.Common;


namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Returns the reference to keep using: the same BlockRef, or a new reference that replaced
        /// it when the old one was erased. Callers must switch to the returned object. BT must hold
        /// a record named TIOrow.Kodas, or the indexer below throws. Example: the row lists A, B, C
        /// and the reference has A and D. After the loop TIO_savybes = {B, C} and neturisavybes is
        /// true, because D is not in the row, so the reference is replaced.
        /// </summary>
        public static BlockReference RenewByTemplate(this BlockReference BlockRef, SkaiTopasDataSet.TIO_Row TIOrow, Transaction acTrans, BlockTable BT, BlockTableRecord CurSpace)
        {
            //lyginu šio blokre ir jo įrašo TIO savybių sąrašus
            bool neturisavybes = false;
            // A working copy, because tags are removed from it as they are matched. The row's own
            // list must stay whole for the extra-tag test and the XData backup further down.
            List<string> TIO_savybes = new List<string>();
            TIO_savybes.AddRange(TIOrow.SavybiuSarasas);
            foreach (ObjectId attId in BlockRef.AttributeCollection)
            {
                AttributeReference attrRef = (AttributeReference)acTrans.GetObject(attId, OpenMode.ForRead);
                string tag = attrRef.Tag;
                if (TIO_savybes.Contains(tag))
                {
                    // List.Remove drops only the first occurrence, so a tag listed twice in the
                    // row still counts as missing after one match.
                    TIO_savybes.Remove(tag);
                }
                // Tested against the full row list, not the working copy, so an already matched
                // tag is never flagged as extra. Once the flag is set, later lookups are skipped.
                if (!neturisavybes && ! TIOrow.SavybiuSarasas.Contains(tag))
                {
                    neturisavybes = true;
                }
            }
            //bloko I4APDR_1717 neturi galiojančios savybės I4APDRVER. Reikia iš šablono pasitraukti I4APDR_***** bloką su visommis jo savybėmis
            if (neturisavybes || TIO_savybes.Count > 0)
            {
                // The definition is refreshed through the BlockTableRecord overload before any
                // reference is built, and the record it returns is the one used from here on.
                ObjectId wkbid = BT[TIOrow.Kodas];
                BlockTableRecord wkbtr = (BlockTableRecord)acTrans.GetObject(wkbid, OpenMode.ForRead);
                wkbtr = wkbtr.RenewByTemplate(TIOrow, acTrans, BT);
                BlockScaling acBS = wkbtr.BlockScaling;

                if (neturisavybes)
                {
                    // Created at the origin with default rotation and scale. It is then either
                    // placed field by field or transformed by the old reference's full transform.
                    BlockReference NewBlkRef = new BlockReference(Point3d.Origin, wkbtr.ObjectId);
                    //kuriamas naujas blokas/ wkblkref de facto yra perrašymas bloko su naujomis savybėmis iš atnaujinto bloko wkblkref
                    BlockRefParameters wkblkrefparams = new BlockRefParameters(BlockRef, acTrans);
                    // A definition with uniform scaling is not given a non-uniform transform.
                    // Rotation, position and the smaller of the X and Y factors are copied
                    // instead, and Z is ignored. Example: X=2, Y=0.5 gives a uniform 0.5. The raw
                    // values are compared, so a mirrored X=-1 with Y=2 gives -1.
                    if (acBS == BlockScaling.Uniform && ! IsUniformlyScaled(wkblkrefparams.BlockTransform))
                    {
                        NewBlkRef.Rotation = BlockRef.Rotation;
                        double ssc = BlockRef.ScaleFactors.X;
                        if (ssc > BlockRef.ScaleFactors.Y)
                        {
                            ssc = BlockRef.ScaleFactors.Y;
                        }
                        NewBlkRef.ScaleFactors = new Scale3d(ssc);
                        NewBlkRef.Position = BlockRef.Position;
                    }
                    else
                    {
                        // In every other case the whole block transform is applied, reproducing
                        // position, rotation and any non-uniform scale.
                        NewBlkRef.TransformBy(wkblkrefparams.BlockTransform);
                    }
                    // The new reference joins the current space and the transaction before its
                    // attributes are appended and parameters set.
                    CurSpace.AppendEntity(NewBlkRef);
                    acTrans.AddNewlyCreatedDBObject(NewBlkRef, true);
                    NewBlkRef.Layer = BlockRef.Layer;
                    NewBlkRef.Linetype = BlockRef.Linetype;
                    NewBlkRef.LineWeight = BlockRef.LineWeight;
                    NewBlkRef.Color = BlockRef.Color;
                    // Attribute references come from the refreshed definition. SetByParameters
                    // then applies the values captured from the old reference, so it has to run
                    // after the attributes exist.
                    NewBlockRefAppendAttribFromBlockDef(NewBlkRef, acTrans, wkbtr);
                    SetByParameters(NewBlkRef, acTrans, wkblkrefparams, TIOrow);
                    ///cia atiduodamas XData iš BlockRef į NewBlkRef

                    Dictionary<string, string> atsargineKopija = GetXDataValuesGKTR2020(BlockRef, TIOrow.SavybiuSarasas);
                    NewBlkRef.AttachXDataGKTR2020(acTrans, atsargineKopija, false);

                    // An empty string means no link, and only a non-empty GUID is copied.
                    string guid = BlockRef.GetLinkGuidGKTR2020(acTrans);
                    if (guid.Length > 0)
                    {
                        NewBlkRef.SaveLinkGuidGKTR2020(acTrans, guid);
                    }

                    //ištrinama blkkref, nes buvo sukurta nauja
                    BlockRef.UpgradeOpen();
                    // Erasing comes last, because every step above still reads from the old
                    // reference.
                    BlockRef.Erase();
                    return NewBlkRef;
                }
                else
                {
                    //šiuo atveju I4APDR_1717 atitinka visas savybes.
                    //reikia sukurti tik AttribRefžymes paliekant tą pačią blkkref su tais pačiais xdata, planbd.
                    BlockRef.UpgradeOpen();
                    // In-place branch: only the tags still left in TIO_savybes get new attribute
                    // references. Existing attributes, XData and the object id stay unchanged.
                    foreach (ObjectId id in wkbtr)
                    {
                        // Checking the DXF class name from the ObjectId avoids opening every
                        // entity of the definition.
                        if (id.ObjectClass.DxfName == "ATTDEF")
                        {
                            //ATTDEF
                            AttributeDefinition objectAtt = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
                            string tag = objectAtt.Tag;
                            if (TIO_savybes.Contains(tag))
                            {
                                AttributeReference attRef = new AttributeReference();
                                // Position and orientation come from the reference's current
                                // transform, so the new attribute lines up with the existing
                                // geometry.
                                attRef.SetAttributeFromBlock(objectAtt, BlockRef.BlockTransform);
                                BlockRef.AttributeCollection.AppendAttribute(attRef);
                                acTrans.AddNewlyCreatedDBObject(attRef, true);
                            }
                        }
                    }
                }
            }
            return BlockRef;
        }

        /// <summary>
        /// Only attributes whose tag is a key in data are touched, and an attribute is opened for
        /// write only when its text or visibility must change. If Visibility is given, it needs an
        /// entry for every tag found in data, or the indexer throws.
        /// </summary>
        public static void FillAttribRefValues2020(this BlockReference BlockRef, Transaction acTrans, Dictionary<string, string> data, Dictionary<string, bool> Visibility = null)
        {
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference attRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                string tag = attRef.Tag;

                if (data.ContainsKey(tag))
                {
                    bool changeAttributeText = attRef.TextString != data[tag];
                    // Invisible equal to the requested visibility means the state is wrong.
                    // Example: Visibility[tag] = true with Invisible = true triggers a change, and
                    // Invisible becomes false.
                    bool changeAttributeVisibility = Visibility == null ? false : attRef.Invisible == Visibility[tag];
                    if (changeAttributeText || changeAttributeVisibility)
                    {
                        attRef.UpgradeOpen();
                        if (changeAttributeText)
                        {
                            attRef.TextString = data[tag];
                        }
                        if (changeAttributeVisibility)
                        {
                            //pvz jei atributo Visibility = false, atributo Invisible = true.
                            //todėl atributo invisible negali būt lygus visibility
                            attRef.Invisible = !Visibility[tag];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the values of the "1_STK_kortele1" Xrecord as strings, in stored order. The list
        /// is empty when there is no extension dictionary, no such entry or a null id.
        /// </summary>
        public static List<string> ReadKortele2014(this BlockReference BlockRef, Transaction acTrans)
        {
            List<string> avs = new List<string>();
            if (!(BlockRef.ExtensionDictionary.IsNull))
            {
                DBDictionary extdict = (DBDictionary)acTrans.GetObject(BlockRef.ExtensionDictionary, OpenMode.ForRead);
                if (extdict.Contains("1_STK_kortele1"))
                {
                    ObjectId kortele1XrecordID = extdict.GetAt("1_STK_kortele1");
                    if (!(kortele1XrecordID.IsNull))
                    {
                        Xrecord wkXr = (Xrecord)acTrans.GetObject(kortele1XrecordID, OpenMode.ForRead);
                        ResultBufferEnumerator wkbufs = wkXr.Data.GetEnumerator();
                        while (wkbufs.MoveNext())
                        {
                            TypedValue tval = wkbufs.Current;
                            avs.Add(tval.Value.ToString());
                        }
                    }
                }
            }
            return avs;
        }

        /// <summary>
        /// Parses the "Imones_nr" attribute as an integer. It returns 0 when the attribute is
        /// missing or the text does not parse, so a stored 0 looks the same as a failure.
        /// </summary>
        public static int GetDirPointNumber(this BlockReference BlockRef, Transaction acTrans)
        {
            AttributeReference attr = BlockRef.GetAttributeReference(acTrans, "Imones_nr", OpenMode.ForRead);
            if (attr != null)
            {
                bool success;
                int result = attr.TextString.ToMyInteger(out success);                
                return success ? result : 0;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Moves the block so that its position lies on the entity. Entity types other than the
        /// three cases are ignored. The block is opened for write only when it actually has to
        /// move.
        /// </summary>
        public static void MoveIdPoint2020OnEntity(this BlockReference IdPoint2020, Entity ent)
        {
            Point3d bsp = IdPoint2020.Position;
            switch (ent.ObjectId.ObjectClass.DxfName)
            {
                case "LWPOLYLINE":
                    Polyline cpl = (Polyline)ent;
                    if (!bsp.IsOnPolyline(cpl, Constants.TopologyTolerance))
                    {
                        // With extend set to true, the target point can fall on the extension
                        // beyond the ends of an open polyline.
                        Point3d closestPointOnPoline = cpl.GetClosestPointTo(bsp, true);
                        IdPoint2020.UpgradeOpen();
                        IdPoint2020.TransformBy(Matrix3d.Displacement(bsp.GetVectorTo(closestPointOnPoline)));
                    }
                    break;
                case "MLINE":
                    // A multiline is turned into a polyline so that it gets the same on-curve test
                    // and closest-point move.
                    Polyline plg = ((Mline)ent).ToPolyline();
                    if (!bsp.IsOnPolyline(plg, Constants.TopologyTolerance))
                    {
                        Point3d closestPointOnPoline = plg.GetClosestPointTo(bsp, true);
                        IdPoint2020.UpgradeOpen();
                        IdPoint2020.TransformBy(Matrix3d.Displacement(bsp.GetVectorTo(closestPointOnPoline)));
                    }
                    break;
                case "HATCH":
                    Hatch hatch = (Hatch)ent;
                    // Hatches use a different tolerance. When the point is not on the hatch, the
                    // block moves to the position GetIdBlockRefPosition gives, not to the closest
                    // point.
                    if (!bsp.IsOnHatch(hatch, Constants.IDpointTolerance)) //setinam į tinkamą padėtį
                    {
                        Point3d hatchCenter = hatch.GetIdBlockRefPosition();
                        IdPoint2020.UpgradeOpen();
                        IdPoint2020.TransformBy(Matrix3d.Displacement(bsp.GetVectorTo(hatchCenter)));
                    }
                    break;
            }
        }
        /// <summary>
        /// Replaces the whole Xrecord stored under dicName with one type-1 (text) value per string,
        /// in list order. The record is created on the first write. An empty list stores an empty
        /// buffer.
        /// </summary>
        public static void WriteDataToNOD(this Database db, Transaction acTrans, string dicName, List<string> data)
        {
            // Get the Named Objects dictionary:
            DBDictionary nod = (DBDictionary)acTrans.GetObject(
            db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);

            // Create a Xrecord holding data to be saved:

            Xrecord xRec;
            TypedValue[] wkbufsArr = new TypedValue[data.Count];
            // Starts at -1 because the index is incremented before each use.
            int i = -1;

            foreach (string r in data)
            {
                i++;
                wkbufsArr.SetValue(new TypedValue(1, r), i);
            }

            if (nod.Contains(dicName))
            {
                xRec = (Xrecord)acTrans.GetObject(nod.GetAt(dicName), OpenMode.ForWrite, false);
                xRec.Data = new ResultBuffer(wkbufsArr);
            }
            else
            {
                xRec = new Xrecord();
                xRec.Data = new ResultBuffer(wkbufsArr);
                nod.SetAt(dicName, xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
            }

        }

        /// <summary>
        /// Returns every stored value as a string. The list is empty when the key is missing or the
        /// Xrecord has no data.
        /// </summary>
        public static List<string> ReadDataFromNOD(this Database db, Transaction acTrans, string dicName)
        {
            List<string> result = new List<string>();
            DBDictionary nod = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
            if (nod.Contains(dicName))
            {
                Xrecord wkXr = (Xrecord)acTrans.GetObject(nod.GetAt(dicName), OpenMode.ForRead, false);
                if (wkXr.Data != null)
                {
                    foreach (TypedValue tv in wkXr.Data.AsArray())
                    {
                        result.Add(tv.Value.ToString());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets application system variables for the current document: snap base at the origin,
        /// rectangular standard snap, and equal X and Y spacing. SNAPMODE takes 1 for on and 0 for
        /// off.
        /// </summary>
        public static void SetSnap(this Database db, double Spacing, bool On)
        {
            int snapOn = 0;
            if (On) snapOn = 1;

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPBASE",
              new Point2d(0.0, 0.0));
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPMODE", snapOn);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPSTYL", 0);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPTYPE", 0);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SNAPUNIT",
              new Point2d(Spacing, Spacing));
        }

        /// <summary>
        /// Reads the id-block scale, defaulting to 100. When the key is missing, the dictionary is
        /// upgraded and a record holding 100 is created, so even a read changes the drawing. The
        /// first value is cast to int, which matches the code 90 (32-bit integer) used when
        /// writing.
        /// </summary>
        public static int GetIdBlockRefScale(this Database db, Transaction acTrans)
        {
            int result = 100;
            DBDictionary nod = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead, false);
            if (nod.Contains("SKAITOP2_IDBLKREFSCALE"))
            {
                Xrecord xRec = (Xrecord)acTrans.GetObject(nod.GetAt("SKAITOP2_IDBLKREFSCALE"), OpenMode.ForRead, false);
                if (xRec.Data != null)
                {
                    TypedValue[] tvs = xRec.Data.AsArray();
                    result = (int)tvs[0].Value;
                }
            }
            else
            {
                nod.UpgradeOpen();
                Xrecord xRec = new Xrecord();
                xRec.Data = new ResultBuffer(new TypedValue(90, result));
                nod.SetAt("SKAITOP2_IDBLKREFSCALE", xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
            }
            return result;
        }

        /// <summary>
        /// Uses the same key and group code 90 as GetIdBlockRefScale, so the getter reads back
        /// exactly this value.
        /// </summary>
        public static void SaveIdBlockRefScale(this Database db, Transaction acTrans, int value)
        {
            // Get the Named Objects dictionary:
            DBDictionary nod = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);
            Xrecord xRec;
            if (nod.Contains("SKAITOP2_IDBLKREFSCALE"))
            {
                xRec = (Xrecord)acTrans.GetObject(nod.GetAt("SKAITOP2_IDBLKREFSCALE"), OpenMode.ForWrite, false);
                xRec.Data = new ResultBuffer(new TypedValue(90, value));
            }
            else
            {
                xRec = new Xrecord();
                xRec.Data = new ResultBuffer(new TypedValue(90, value));
                nod.SetAt("SKAITOP2_IDBLKREFSCALE", xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
            }
        }

        /// <summary>
        /// Clones the named block definition from MyCommands.TemplateDatabase into db. Nothing
        /// happens when the template lacks it. The template gets its own transaction, which is
        /// committed whether or not anything was cloned. acTrans only opens the target block table.
        /// </summary>
        public static void CopyReplaceBlockFromTemplateDatabase(this Database db, Transaction acTrans, string BlockName)
        {
            BlockTable BT = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            Database TemplateDatabase = MyCommands.TemplateDatabase;
            using (Transaction myT = TemplateDatabase.TransactionManager.StartTransaction())
            {
                BlockTable BT1 = (BlockTable)myT.GetObject(TemplateDatabase.BlockTableId, OpenMode.ForRead);
                // Has to be an object id
                // collection - can't just be a single id
                if (BT1.Has(BlockName))
                {
                    ObjectIdCollection blockToClone = new ObjectIdCollection();
                    blockToClone.Add(BT1[BlockName]);
                    IdMapping acIdMap = new IdMapping();
                    // DuplicateRecordCloning.Replace overwrites a same-named definition already in
                    // db, so existing references in db show the template's content.
                    TemplateDatabase.WblockCloneObjects(blockToClone, BT.ObjectId, acIdMap, DuplicateRecordCloning.Replace, false);
                }
                myT.Commit();
            }
        }

        /// <summary>
        /// Same as the overload above, but clones from the template database passed in instead of
        /// MyCommands.TemplateDatabase.
        /// </summary>
        public static void CopyReplaceBlockFromTemplateDatabase(this Database db, Transaction acTrans, string BlockName, Database TemplateDatabase)
        {
            BlockTable BT = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            using (Transaction myT = TemplateDatabase.TransactionManager.StartTransaction())
            {
                BlockTable BT1 = (BlockTable)myT.GetObject(TemplateDatabase.BlockTableId, OpenMode.ForRead);
                // Has to be an object id
                // collection - can't just be a single id
                if (BT1.Has(BlockName))
                {
                    ObjectIdCollection blockToClone = new ObjectIdCollection();
                    blockToClone.Add(BT1[BlockName]);
                    IdMapping acIdMap = new IdMapping();
                    TemplateDatabase.WblockCloneObjects(blockToClone, BT.ObjectId, acIdMap, DuplicateRecordCloning.Replace, false);
                }
                myT.Commit();
            }
        }


        /// <summary>
        /// Same clone-and-replace pattern for a linetype. A same-named linetype in db is
        /// overwritten, and a name missing from the template is a silent no-op.
        /// </summary>
        public static void CopyReplaceLinetypeFromTemplateDatabase(this Database db, Transaction acTrans, string LinetypeName)
        {
            LinetypeTable LT = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            Database TemplateDatabase = MyCommands.TemplateDatabase;
            using (Transaction myT = TemplateDatabase.TransactionManager.StartTransaction())
            {
                LinetypeTable LT1 = (LinetypeTable)myT.GetObject(TemplateDatabase.LinetypeTableId, OpenMode.ForRead);
                // Has to be an object id
                // collection - can't just be a single id
                if (LT1.Has(LinetypeName))
                {
                    ObjectIdCollection linetypeToClone = new ObjectIdCollection();
                    linetypeToClone.Add(LT1[LinetypeName]);
                    IdMapping acIdMap = new IdMapping();
                    TemplateDatabase.WblockCloneObjects(linetypeToClone, LT.ObjectId, acIdMap, DuplicateRecordCloning.Replace, false);
                }
                myT.Commit();
            }
        }

        /// <summary>
        /// Returns the multiline style's id, or ObjectId.Null when db has no style of that name.
        /// The ACAD_MLINESTYLE entry must exist in the named objects dictionary, or GetAt throws.
        /// </summary>
        public static ObjectId GetMlineStyle(this Database db, Transaction acTrans, string MultiLineStyle)
        {
            DBDictionary NOD = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            DBDictionary MLStyles = (DBDictionary)acTrans.GetObject(NOD.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);
            if (MLStyles.Contains(MultiLineStyle))
            {
                return MLStyles.GetAt(MultiLineStyle);
            }
            return ObjectId.Null;
        }
        
        /// <summary>
        /// Clones the style from the template, replacing any copy in db, then makes it current.
        /// </summary>
        public static void CopyReplaceSetCurrentMultiLineStyleFromTemplateDatabase(this Database db, Transaction acTrans, string MultiLineStyle)
        {
            DBDictionary NOD = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            DBDictionary MLStyles = (DBDictionary)acTrans.GetObject(NOD.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);

            Database TemplateDatabase = MyCommands.TemplateDatabase;

            using (Transaction myT = TemplateDatabase.TransactionManager.StartTransaction())
            {
                DBDictionary TemplateNOD = (DBDictionary)myT.GetObject(TemplateDatabase.NamedObjectsDictionaryId, OpenMode.ForRead);
                DBDictionary TemplateMLStyles = (DBDictionary)myT.GetObject(TemplateNOD.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);

                if (TemplateMLStyles.Contains(MultiLineStyle))
                {
                    ObjectIdCollection oic = new ObjectIdCollection();
                    oic.Add(TemplateMLStyles.GetAt(MultiLineStyle));
                    IdMapping acIdMap = new IdMapping();
                    TemplateDatabase.WblockCloneObjects(oic, MLStyles.ObjectId, acIdMap, DuplicateRecordCloning.Replace, false);
                }
                myT.Commit();
            }
            // Looked up after cloning so that a style copied just now is found. If neither the
            // template nor db has the name, GetAt throws here.
            db.CmlstyleID = MLStyles.GetAt(MultiLineStyle);
        }

        /// <summary>
        /// Copies a layout only when db lacks it. The result is the id of the new layout in db. It
        /// is ObjectId.Null when db already had the layout or the template lacks it, so Null does
        /// not always mean "absent".
        /// </summary>
        public static ObjectId CopyLayoutFromTemplateDatabase(this Database db, Transaction acTrans, string LayoutName)
        {
            ObjectId result = ObjectId.Null;
            DBDictionary Layouts = (DBDictionary)acTrans.GetObject(db.LayoutDictionaryId, OpenMode.ForRead);
            Database TemplateDatabase = MyCommands.TemplateDatabase;
            if (!Layouts.Contains(LayoutName))
            {
                using (Transaction myT = TemplateDatabase.TransactionManager.StartTransaction())
                {
                    DBDictionary TemplateLayouts = (DBDictionary)myT.GetObject(TemplateDatabase.LayoutDictionaryId, OpenMode.ForRead);
                    if (TemplateLayouts.Contains(LayoutName))
                    {
                        ObjectIdCollection oic = new ObjectIdCollection();
                        oic.Add(TemplateLayouts.GetAt(LayoutName));
                        IdMapping acIdMap = new IdMapping();
                        // Ignore keeps any existing entry; the Contains check above already skips
                        // names that db has.
                        TemplateDatabase.WblockCloneObjects(oic, Layouts.ObjectId, acIdMap, DuplicateRecordCloning.Ignore, false);
                        // The IdMapping maps the template's layout id to the id of its clone in
                        // db.
                        result = acIdMap[oic[0]].Value;
                    }
                    myT.Commit();
                }
            }
            return result;
        }

    }
}
