/*
 * Wraps one drawing entity and its TIO_Row and keeps two dictionaries keyed by property name, one
 * of values and one of attribute visibility, which every other method reads or edits. The
 * constructor fills them in a fixed priority order: current attribute text first, then GKTR2020
 * XData, then GKTR2014 XData and attributes reached through the Savybes2020_2014 and
 * Savybes2014_2020 maps, with corrections for some property IDs. Later calls write the
 * dictionaries back as XData and attribute text. They also create, renew or move
 * identification-point block references tied to the entity by a link GUID and registered in the
 * shared IdPointsAnnotations. The remaining methods swap, copy or split the entity together with
 * those points. Every object is opened through the Transaction given to the constructor, so it has
 * to stay open while any method is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    /// <summary>
    /// An object is built once per entity inside a transaction, and its dictionaries are then
    /// edited by callers before Renew or UpdateCreateObjectData writes them back. The collections
    /// are created only when a TIO_Row is found, so an entity without one leaves Code, Title and
    /// both public dictionaries null.
    /// </summary>
    public class TIOentity
    {
        private Database m_acCurDb;
        private Transaction m_acTrans;
        private ObjectId m_EntId;
        private Entity m_Ent;
        private SkaiTopasDataSet.TIO_Row m_TIOrow;
        private string m_Code;
        private string m_LinkGUID;
        private readonly bool m_EntIsBlockRef;
        private readonly bool m_IsKortele;
        private readonly bool m_isText;
        private readonly bool m_isPolyline;
        /// <summary>
        /// This is the shared lookup of identification points and 2014 annotations for the drawing.
        /// It is passed by ref so that SyncCard and nested TIOentity instances work on the same
        /// instance this object uses.
        /// </summary>
        private IdPointsAnnotations m_DwgIdPointsAnnotations;
        /// <summary>
        /// These are the identification-point block references already linked to a non-block
        /// entity. The field stays null for block references, because the constructor only fills it
        /// in the non-block branch.
        /// </summary>
        private List<IdPointsAnnotations.IdPoint2020> m_IdPoints2020;
        /// <summary>
        /// These are 2014-style annotation texts found for a non-block entity. They are used to
        /// read values and placements, and are erased after the data is written back. The field is
        /// null for block references.
        /// </summary>
        private List<IdPointsAnnotations.Annotation2014> m_Texts2014;
        /// <summary>
        /// Holds the placements taken from 2014 texts with the styles MEDZIAGA, ITAMPA, PAVADINIMAS
        /// or AUKSTIS. When no identification point exists, a new one is inserted at each of them.
        /// </summary>
        private List<IdBlockRefGeometry> m_IdBlockRefsGeometryList;
        /// <summary>
        /// Holds the attribute text found under a tag equal to the 2020 property name. Null means
        /// no such attribute was found, which makes the constructor fall back to XData for that
        /// property.
        /// </summary>
        private Dictionary<string, string> m_InitialAttribRefValues2020;
        /// <summary>
        /// Holds the attribute text found under a 2014 tag and mapped to its 2020 name, or read
        /// from a 2014 card block. It is used only when both the 2020 and 2014 XData are empty.
        /// </summary>
        private Dictionary<string, string> m_InitialAttribRefValues2020by2014;
        public Dictionary<string, bool> AttributesVisibilityCollection { get; set; }
        public Dictionary<string, string> XDATAValueCollection { get; set; }
        public string Title { get; }
        public ObjectId KorteleLayoutId { get; set; }
        public string KorteleLayoutName { get; set; }
        public string Code => m_Code;
        public SkaiTopasDataSet.TIO_Row TIOrow => m_TIOrow;
        public IdPointsAnnotations.DirPoint2020[] KorteleDirPoints { get; set; }
        public ObjectId WellCoverObjectId { get; set; }
        public bool HasWellCover { get; set; }
        public string LinkGUID => m_LinkGUID;
        public List<IdPointsAnnotations.IdPoint2020> IdPoints2020 => m_IdPoints2020;
        /// <summary>
        /// The ObjectClass DXF name fixes the branch for the object's whole life. INSERT means a
        /// point symbol that carries its own attributes. Any other type takes its attributes from
        /// the first linked identification point. TIOrow can be supplied to skip the lookup from
        /// the entity. RemoveIdPointsFromDictionary is passed on to GetIdPoints2020.
        /// </summary>
        public TIOentity(ObjectId entId, Transaction acTrans, ref IdPointsAnnotations DwgIdPointsAnnotations, SkaiTopasDataSet.TIO_Row TIOrow = null, bool RemoveIdPointsFromDictionary = true)
        {
            m_LinkGUID = "";
            m_acTrans = acTrans;
            m_EntId = entId;
            m_EntIsBlockRef = m_EntId.ObjectClass.DxfName == "INSERT";
            m_isText = m_EntId.ObjectClass.DxfName == "TEXT";
            m_isPolyline = m_EntId.ObjectClass.DxfName == "LWPOLYLINE";
            m_Ent = (Entity)m_acTrans.GetObject(m_EntId, OpenMode.ForRead);
            KorteleLayoutId = ObjectId.Null;
            KorteleLayoutName = "";
            HasWellCover = false;
            if (TIOrow != null)
            {
                m_TIOrow = TIOrow;
            }
            else
            {
                m_TIOrow = m_Ent.GetTIOrow(m_acTrans);
            }
            m_acCurDb = m_Ent.Database;
            if (m_TIOrow != null)
            {
                m_Code = m_TIOrow.Kodas;
                Title = m_Code + "." + m_TIOrow.Pavadinimas;
                m_DwgIdPointsAnnotations = DwgIdPointsAnnotations;
                // All three dictionaries below get one key per Savybes row, and each is created
                // with Add. Two Savybes rows with the same Pavadinimas would therefore throw here.
                AttributesVisibilityCollection = [];
                XDATAValueCollection = [];
                m_IdBlockRefsGeometryList = [];
                m_InitialAttribRefValues2020 = [];
                m_InitialAttribRefValues2020by2014 = [];
                // The link GUID read here is what ties the entity to its identification points,
                // its dir points and its well cover. It stays "" when nothing is stored until
                // InitializeLinkGUID creates one.
                m_LinkGUID = m_Ent.GetLinkGuidGKTR2020(m_acTrans);
                m_IsKortele = m_TIOrow.IsKortele;
                foreach (SkaiTopasDataSet.TIOS_Row TIOSrow in m_TIOrow.Savybes)
                {
                    AttributesVisibilityCollection.Add(TIOSrow.Pavadinimas, TIOSrow.Matoma);
                    m_InitialAttribRefValues2020.Add(TIOSrow.Pavadinimas, null);
                    m_InitialAttribRefValues2020by2014.Add(TIOSrow.Pavadinimas, null);
                }
                if (m_EntIsBlockRef)
                {
                    // A block reference is read from its own attributes. Other entities use their
                    // first identification point only, even when several are linked.
                    FillAttributesCollections((BlockReference)m_Ent);
                }
                else
                {
                    m_IdPoints2020 = m_DwgIdPointsAnnotations.GetIdPoints2020(m_Code, m_Ent, m_acTrans, RemoveIdPointsFromDictionary);
                    if (m_IdPoints2020.Count > 0)
                    {
                        BlockReference idRef = (BlockReference)acTrans.GetObject(m_IdPoints2020[0].ObjectId, OpenMode.ForRead);
                        FillAttributesCollections(idRef);
                    }
                    m_Texts2014 = m_DwgIdPointsAnnotations.GetAnnotations2014(m_Code, m_Ent, m_acTrans);
                    // When any 2014 text exists, every attribute starts hidden. The loop below
                    // then shows only the properties whose text styles map through
                    // Savybes2014_2020, so visibility follows which 2014 texts were actually
                    // drawn.
                    if (m_Texts2014.Count > 0)
                    {
                        foreach (string att in m_TIOrow.SavybiuSarasas)
                        {
                            AttributesVisibilityCollection[att] = false;
                        }
                    }
                    foreach (IdPointsAnnotations.Annotation2014 ann in m_Texts2014)
                    {
                        if (ann.TextStyleName == "MEDZIAGA" || ann.TextStyleName == "ITAMPA" || ann.TextStyleName == "PAVADINIMAS" || ann.TextStyleName == "AUKSTIS")
                        {
                            DBText text = (DBText)m_acTrans.GetObject(ann.ObjectId, OpenMode.ForRead);
                            IdBlockRefGeometry geom = new(text);
                            // The text position is converted by GetIdBlockRefPosition into a
                            // position relative to the entity. The new identification point then
                            // lands where the old text was placed.
                            Point3d pos = m_Ent.GetIdBlockRefPosition(geom.Position);
                            geom.Position = pos;
                            m_IdBlockRefsGeometryList.Add(geom);
                        }
                        if (m_TIOrow.Savybes2014_2020.TryGetValue(ann.TextStyleName, out string value))
                        {
                            AttributesVisibilityCollection[value] = true;
                        }
                    }
                }
                // This loop resolves each property in order. It takes the 2020 attribute text
                // first, then the 2020 XData, then the 2014 XData under the mapped name, and last
                // the attribute reached through a 2014 tag. An empty string at one step moves on
                // to the next step.
                if (m_TIOrow.Savybes != null)
                {
                    // This flag is declared outside the loop and never reset. Once any property
                    // took a non-empty value from a 2014 source, every later property in Savybes
                    // order is also refined with PatikslintaReiksmeJeiGKTR2014, and the material
                    // and diameter rules after the loop run.
                    bool pagal2014 = false;
                    foreach (SkaiTopasDataSet.TIOS_Row TIOSrow in m_TIOrow.Savybes)
                    {
                        string name = TIOSrow.Pavadinimas;
                        string value = "";
                        if (m_InitialAttribRefValues2020[name] != null)
                        {
                            value = m_InitialAttribRefValues2020[name];
                        }
                        else
                        {
                            value = m_Ent.GetXDataValueGKTR2020(name);
                            if (String.IsNullOrEmpty(value) && m_TIOrow.Savybes2020_2014.TryGetValue(name, out string value2))
                            {
                                value = m_Ent.GetXDataValueGKTR2014(value2);
                                if (String.IsNullOrEmpty(value) && m_InitialAttribRefValues2020by2014[name] != null)
                                {
                                    value = m_InitialAttribRefValues2020by2014[name];
                                }
                                if (String.IsNullOrEmpty(value) is false)
                                {
                                    pagal2014 = true;
                                    // The parse uses invariant culture and allows only a sign and
                                    // a decimal point, so "1,500" fails and is kept as text. For
                                    // example, "1500" becomes 1.5 before AsString(2) formats it.
                                    if (TIOSrow.ID == 227 && double.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double number))
                                    {
                                        number /= 1000.0;
                                        value = number.AsString(2);
                                    }
                                }
                            }
                        }
                        // Only when values came from 2014 data is SUV_ZIM merged into property
                        // 314, joined with "; ". For example, "abc" and "x" give "abc; x", and an
                        // empty value becomes just "x". Kita_info is then made visible through the
                        // indexer, which adds the key if it is missing.
                        if (pagal2014 && TIOSrow.ID == 314)
                        {
                            bool suv = false;
                            string suv_zim = m_Ent.GetXDataValueGKTR2014("SUV_ZIM");
                            if (String.IsNullOrEmpty(suv_zim) is false)
                            {
                                suv = true;
                                if (value.Length == 0)
                                {
                                    value = suv_zim;
                                }
                                else
                                {
                                    value += "; " + suv_zim;
                                }
                            }
                            if (suv)
                            {
                                AttributesVisibilityCollection["Kita_info"] = true;
                            }
                        }
                        else
                        {
                            // For codes 2121 and 2122, an empty property 201 takes the polyline
                            // elevation formatted to two decimals. This branch casts the entity to
                            // Polyline.
                            if ((m_Code == "2121" || m_Code == "2122") && value.Length == 0 && TIOSrow.ID == 201)
                            {
                                value = ((Polyline)m_Ent).Elevation.AsString(2);
                            }
                            else if (TIOSrow.ID == 402)
                            {
                                // Property 402 is always recomputed from the block position
                                // through Nomenklatura, whatever value was found above.
                                value = MyExtensions.Nomenklatura(((BlockReference)m_Ent).Position, 0.5, true);
                            }
                            else if (TIOSrow.ID == 403 && String.IsNullOrEmpty(value))
                            {
                                // An empty property 403 takes the Pavadinimas of the KTInklai row
                                // whose Kodas equals this object's code.
                                value = MyCommands.DataSet.KTInklai.FindByKodas(m_Code).Pavadinimas;
                            }
                            else if ((TIOSrow.ID == 437 || TIOSrow.ID == 438 || TIOSrow.ID == 439) && value.Length > 0 && DateTime.TryParse(value, out DateTime data))
                            {
                                // Properties 437 to 439 are parsed with the current culture and
                                // rewritten as year-month-day, with the month and day padded to
                                // two digits, so a month of 3 becomes "03". Text that does not
                                // parse is kept unchanged.
                                value = data.Year + "-" + data.Month.ToString("D2") + "-" + data.Day.ToString("D2");
                            }
                        }
                        if (pagal2014)
                        {
                            XDATAValueCollection.Add(name, TIOSrow.PatikslintaReiksmeJeiGKTR2014(value));
                        }
                        else
                        {
                            XDATAValueCollection.Add(name, value);
                        }
                        // Read-only properties fall back to FiksuotaReiksme only when nothing was
                        // found. Renew later forces the fixed value even over a non-empty one.
                        if (TIOSrow.TikSkaitymui)
                        {
                            if (value.Length == 0)
                            {
                                XDATAValueCollection[name] = TIOSrow.FiksuotaReiksme;
                            }
                        }
                    }
                    if (pagal2014)
                    {
                        if (m_IsKortele)
                        {
                            // Cards have twelve numbered material and diameter slots. The indexers
                            // throw if any of the Medz, Diam_i or Diam_v keys from 1 to 12 is
                            // missing from Savybes. For example, Medz3 "bet" with Diam_i3 "300"
                            // becomes Diam_i3 "" and Diam_v3 "300".
                            for (int i = 1; i <= 12; i++)
                            {
                                string keyMedziaga = "Medz" + i.ToString();
                                string keyIsorDiam = "Diam_i" + i.ToString();
                                string keyVidDiam = "Diam_v" + i.ToString();
                                string medz = XDATAValueCollection[keyMedziaga];
                                string isordiam = XDATAValueCollection[keyIsorDiam];
                                if (isordiam.Length > 0 && (medz == "ker" || medz == "ket" || medz == "bet" || medz == "glžb" || medz == "pln"))
                                {
                                    XDATAValueCollection[keyIsorDiam] = "";
                                    XDATAValueCollection[keyVidDiam] = isordiam;
                                }
                            }
                        }
                        else if (XDATAValueCollection.ContainsKey("Medziaga") && XDATAValueCollection.ContainsKey("Diam_isor") && XDATAValueCollection.ContainsKey("Diam_vid"))
                        {
                            string medz = XDATAValueCollection["Medziaga"];
                            string isordiam = XDATAValueCollection["Diam_isor"];
                            if (isordiam.Length > 0 && (medz == "ker" || medz == "ket" || medz == "bet" || medz == "glžb" || medz == "pln"))
                            {
                                XDATAValueCollection["Diam_isor"] = "";
                                XDATAValueCollection["Diam_vid"] = isordiam;
                                if (AttributesVisibilityCollection["Diam_isor"])
                                {
                                    AttributesVisibilityCollection["Diam_isor"] = false;
                                    AttributesVisibilityCollection["Diam_vid"] = true;
                                }
                            }
                        }
                        // m_Texts2014 is null for block references, so this hides all attributes
                        // only for non-block entities that had 2014 values but no 2014 texts at
                        // all.
                        if (m_Texts2014 != null && m_Texts2014.Count == 0)
                        {
                            foreach (string att in m_TIOrow.SavybiuSarasas)
                            {
                                AttributesVisibilityCollection[att] = false;
                            }
                        }
                    }
                }
                if (m_IsKortele)
                {
                    // Dir points are synced from the values just built. The true argument
                    // distinguishes this call from the one in Renew, which passes false. Entries
                    // in the returned array can be null and are skipped.
                    KorteleDirPoints = m_DwgIdPointsAnnotations.GetDirPoints2020(m_Ent, m_acTrans);
                    foreach (IdPointsAnnotations.DirPoint2020 DP in KorteleDirPoints)
                    {
                        if (DP is not null)
                        {
                            DP.SyncCard(XDATAValueCollection, m_acTrans, ref m_DwgIdPointsAnnotations, true);
                        }
                    }
                    // The well cover is found by link GUID. It is built as a nested TIOentity from
                    // the same transaction and dictionary, and only its Altitude is copied. That
                    // indexer throws if the cover has no Altitude property.
                    WellCoverObjectId = m_DwgIdPointsAnnotations.GetCardWellCover(m_LinkGUID);
                    if (WellCoverObjectId != ObjectId.Null)
                    {
                        TIOentity tio = new(WellCoverObjectId, m_acTrans, ref m_DwgIdPointsAnnotations);
                        XDATAValueCollection["Altitude"] = tio.XDATAValueCollection["Altitude"];
                        HasWellCover = true;
                    }

                    // The card layout is looked up by name. KorteleLayoutId stays ObjectId.Null
                    // when no valid layout has that name.
                    string kortNr = KortelesNr();
                    ObjectId kortlapis = LayoutManager.Current.GetLayoutId(kortNr);
                    if (kortlapis.IsValid)
                    {
                        KorteleLayoutId = kortlapis;
                        KorteleLayoutName = kortNr;
                    }
                }
            }
        }
        /// <summary>
        /// Records visibility and text for each attribute whose tag is either a 2020 property name
        /// or a 2014 tag in Savybes2014_2020. A 2014 tag is stored under its 2020 name in the
        /// by2014 dictionary, so it only wins when the XData is empty.
        /// </summary>
        private void FillAttributesCollections(BlockReference BlockRef)
        {
            List<string> foundAttribs = [];
            foreach (ObjectId AttRefId in BlockRef.AttributeCollection)
            {
                AttributeReference TheAttribRef = (AttributeReference)m_acTrans.GetObject(AttRefId, OpenMode.ForRead);
                string currentAttRefName = TheAttribRef.Tag;
                if (m_TIOrow.SavybiuSarasas.Contains(currentAttRefName))
                {
                    foundAttribs.Add(currentAttRefName);
                    AttributesVisibilityCollection[currentAttRefName] = !TheAttribRef.Invisible;
                    m_InitialAttribRefValues2020[currentAttRefName] = TheAttribRef.TextString;
                }
                else if (m_TIOrow.Savybes2014_2020.Keys.Contains(currentAttRefName))
                {
                    string currentAttRefName2020 = m_TIOrow.Savybes2014_2020[currentAttRefName];
                    AttributesVisibilityCollection[currentAttRefName2020] = !TheAttribRef.Invisible;
                    m_InitialAttribRefValues2020by2014[currentAttRefName2020] = TheAttribRef.TextString;
                    foundAttribs.Add(currentAttRefName2020);
                }
            }
            // When only some properties have attributes, the missing ones get their default
            // Matoma. When none are found, the defaults set by the constructor remain.
            if (foundAttribs.Count > 0 && foundAttribs.Count != m_TIOrow.SavybiuSarasas.Count)
            {
                foreach (string name in m_TIOrow.SavybiuSarasas)
                {
                    if (!foundAttribs.Contains(name))
                    {
                        AttributesVisibilityCollection[name] = m_TIOrow.FindTIOSrowByPavadinimas(name).Matoma;
                    }
                }
            }
            // A card block without a Kort_nr attribute is read as a 2014 card. It is used only
            // when exactly 119 values come back. Here the values in Savybes2020_2014 are parsed as
            // integer positions into that list, and int.Parse throws on anything else. All
            // attributes are then hidden except Kort_nr.
            if (m_IsKortele && m_InitialAttribRefValues2020["Kort_nr"] == null)
            {
                List<string> s2014reiksmes = BlockRef.ReadKortele2014(m_acTrans);
                if (s2014reiksmes.Count == 119)
                {
                    foreach (string key in m_TIOrow.Savybes2020_2014.Keys)
                    {
                        int indexOf2014 = int.Parse(m_TIOrow.Savybes2020_2014[key]);
                        m_InitialAttribRefValues2020by2014[key] = s2014reiksmes[indexOf2014];
                    }
                }
                foreach (string name in m_TIOrow.SavybiuSarasas)
                {
                    AttributesVisibilityCollection[name] = false;
                }
                AttributesVisibilityCollection["Kort_nr"] = true;
            }
        }
        /// <summary>
        /// Inserts one identification-point block named after the code, copying the definition from
        /// the template database when it is absent. It returns without inserting if the block id is
        /// still invalid. The new reference takes the entity's layer, color and lineweight, and the
        /// geometry's position, scale and rotation. It is then linked by m_LinkGUID, registered in
        /// the shared dictionary, and filled with the current values and visibility.
        /// </summary>
        private void InsertIdBlockRef(BlockTable BT, BlockTableRecord CurSpace, IdBlockRefGeometry geom)
        {
            //-----------------------------------Identification point block start-----------
            if (!BT.Has(m_Code))
            {
                m_acCurDb.CopyReplaceBlockFromTemplateDatabase(m_acTrans, m_Code);
            }
            //insert block reference
            ObjectId idBlockRefId = BT[m_Code];
            if (idBlockRefId.IsValid is false)
            {
                return;
            }
            // Get the block table record being ref
            BlockTableRecord idBlock = (BlockTableRecord)m_acTrans.GetObject(idBlockRefId, OpenMode.ForRead);
            // if block different than template - recreate it
            idBlock = idBlock.RenewByTemplate(m_TIOrow, m_acTrans, BT);
            // Create the idBlockRef
            BlockReference idBlockRef = new(geom.Position, idBlock.ObjectId)
            {
                ScaleFactors = new Scale3d(geom.ScaleFactor),
                Layer = m_Ent.Layer
            };
            // Color index 255 on the entity is not copied, and the reference gets index 7 instead.
            // The same rule is repeated where existing identification points are synced.
            if (m_Ent.ColorIndex == 255)
            {
                idBlockRef.ColorIndex = 7;
            }
            else
            {
                idBlockRef.Color = m_Ent.Color;
            }
            idBlockRef.LineWeight = m_Ent.LineWeight;
            idBlockRef.Rotation = geom.Rotation;
            ObjectId idBlockRefId2 = CurSpace.AppendEntity(idBlockRef);
            m_acTrans.AddNewlyCreatedDBObject(idBlockRef, true);
            // The linetype, link GUID, registration and attributes are set only after the
            // reference has been appended to the space and added to the transaction.
            idBlockRef.Linetype = m_Code;
            idBlockRef.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
            m_DwgIdPointsAnnotations.AddIdPoint2020(m_Code, idBlockRefId2, m_LinkGUID);
            idBlockRef.NewBlockRefAppendAttribFromBlockDef(m_acTrans, idBlock);
            idBlockRef.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
            //-----------------------------------Identification point block end-------------
        }
        /// <summary>
        /// Builds the card number from Nom_nr and Kort_nr joined by an underscore, so "A1" and "7"
        /// give "A1_7". It is used both as the layout name and as the Kortele value. Both keys must
        /// exist in the dictionary.
        /// </summary>
        private string KortelesNr() => XDATAValueCollection["Nom_nr"] + "_" + XDATAValueCollection["Kort_nr"];
        /// <summary>
        /// Creates and stores a new 32-character hex GUID ("N" format, no hyphens) when none
        /// exists, or whenever KeepExisting is false. Regenerating it breaks the match with
        /// identification points that were saved under the old GUID.
        /// </summary>
        public void InitializeLinkGUID(bool KeepExisting = true)
        {
            if (m_LinkGUID.Length == 0 || KeepExisting is false)
            {
                m_LinkGUID = System.Guid.NewGuid().ToString("N");
                m_Ent.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
            }
        }
        /// <summary>
        /// Writes the dictionaries to a newly classified or edited entity. It sets the linetype and
        /// color, sets Z from Altitude for six codes, and attaches the XData. Then it syncs or
        /// creates identification points and erases consumed 2014 texts. entPickPoint and
        /// blockRefScalePercent are used only when a fresh identification point has to be placed
        /// without 2014 geometry.
        /// </summary>
        public void UpdateCreateObjectData(Point3d entPickPoint, int blockRefScalePercent, bool ReCreateIdBlockRefs)
        {
            // Get the block table and model space record
            BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
            BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
            m_Ent.UpgradeOpen();
            if (m_Ent.Linetype != m_Code)
            {
                if (((LinetypeTable)m_acTrans.GetObject(m_acCurDb.LinetypeTableId, OpenMode.ForRead)).Has(m_Code) is false)
                {
                    m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, m_Code);
                }
                m_Ent.Linetype = m_Code;
            }
            // Color index 256 (ByLayer) and 0 (ByBlock) are replaced with the row's Spalva. Any
            // explicit color on the entity is kept.
            if (m_Ent.ColorIndex == 256 || m_Ent.ColorIndex == 0)
            {
                m_Ent.ColorIndex = (int)m_TIOrow.Spalva;
            }
            double elevationZ = 0.0;
            bool hasParsedDouble = false;
            if (m_Code == "2121" || m_Code == "2122" || m_Code == "2131" || m_Code == "2132" || m_Code == "2133" || m_Code == "2134")
            {
                if (XDATAValueCollection.ContainsKey("Altitude"))
                {
                    // Z is moved only when Altitude parses as a number. An unparsable or missing
                    // Altitude leaves hasParsedDouble false, which also skips the Z change for
                    // identification points further down.
                    elevationZ = XDATAValueCollection["Altitude"].ToMyDouble(out hasParsedDouble);
                }
                if (hasParsedDouble)
                {
                    if (m_EntId.ObjectClass.DxfName == "INSERT")
                    {
                        BlockReference br = (BlockReference)m_Ent;
                        if (br.Position.Z != elevationZ)
                        {
                            br.Position = new Point3d(br.Position.X, br.Position.Y, elevationZ);
                        }
                    }
                    else
                    {
                        Polyline pl = (Polyline)m_Ent;
                        if (pl.Elevation != elevationZ)
                        {
                            pl.Elevation = elevationZ;
                        }
                    }
                }
            }
            m_Ent.AttachXDataGKTR2020(m_acTrans, XDATAValueCollection, false);
            // Erasing the existing points and clearing the list sends a non-block entity into the
            // final branch, where fresh points are inserted from 2014 geometry or at the pick
            // point.
            if (m_EntIsBlockRef is false && ReCreateIdBlockRefs)
            {
                foreach (IdPointsAnnotations.IdPoint2020 ip in m_IdPoints2020)
                {
                    DBObject DBO = m_acTrans.GetObject(ip.ObjectId, OpenMode.ForWrite);
                    DBO.Erase();
                }
                m_IdPoints2020.Clear();
            }
            if (m_EntIsBlockRef) //Point
            {
                BlockReference pointRef = ((BlockReference)m_Ent).RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);
                pointRef.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
            }
            else if (m_IdPoints2020.Count > 0) //Plane with id point
            {
                foreach (IdPointsAnnotations.IdPoint2020 ip in m_IdPoints2020)
                {
                    BlockReference idRef = (BlockReference)m_acTrans.GetObject(ip.ObjectId, OpenMode.ForRead);
                    idRef = idRef.RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);
                    idRef.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
                    if (idRef.IsWriteEnabled is false)
                    {
                        idRef.UpgradeOpen();
                    }
                    if (idRef.Layer != m_Ent.Layer)
                    {
                        idRef.Layer = m_Ent.Layer;
                    }
                    if (idRef.Linetype != m_Ent.Linetype)
                    {
                        idRef.Linetype = m_Ent.Linetype;
                    }
                    if (m_Ent.ColorIndex != 255)
                    {
                        if (idRef.Color != m_Ent.Color)
                        {
                            idRef.Color = m_Ent.Color;
                        }
                    }
                    else
                    {
                        if (idRef.ColorIndex != 7)
                        {
                            idRef.ColorIndex = 7;
                        }
                    }
                    if (idRef.LineWeight != m_Ent.LineWeight)
                    {
                        idRef.LineWeight = m_Ent.LineWeight;
                    }
                    if (hasParsedDouble)
                    {
                        if (idRef.Position.Z != elevationZ)
                        {
                            idRef.Position = new Point3d(idRef.Position.X, idRef.Position.Y, elevationZ);
                        }
                    }
                }
            }
            else //Linear or area
            {
                InitializeLinkGUID(true);
                if (m_IdBlockRefsGeometryList.Count > 0)
                {
                    foreach (IdBlockRefGeometry geom in m_IdBlockRefsGeometryList)
                    {
                        if (hasParsedDouble)
                        {
                            IdBlockRefGeometry IBRgeom = geom;
                            IBRgeom.Position = new Point3d(geom.Position.X, geom.Position.Y, elevationZ);
                            InsertIdBlockRef(BT, CurSpace, IBRgeom);
                        }
                        else
                        {
                            InsertIdBlockRef(BT, CurSpace, geom);
                        }
                    }
                }
                else
                {
                    // With no 2014 placement, one point goes at the pick point. The scale is
                    // Ltscale times the percentage over 100, so an Ltscale of 2 at 50 percent
                    // gives 1.0.
                    IdBlockRefGeometry geom = new()
                    {
                        Rotation = m_Ent.GetIdBlockRefRotation(entPickPoint, out Point3d idBlockPosition),
                        Position = idBlockPosition,
                        ScaleFactor = m_acCurDb.Ltscale * blockRefScalePercent / 100
                    };
                    InsertIdBlockRef(BT, CurSpace, geom);
                }
            }
            // The 2014 texts are erased only after their values and positions have been consumed.
            // The block-reference test comes first because m_Texts2014 is null for block
            // references.
            if (m_EntIsBlockRef is false && m_Texts2014.Count > 0)
            {
                foreach (IdPointsAnnotations.Annotation2014 ann in m_Texts2014)
                {
                    DBObject DBO = m_acTrans.GetObject(ann.ObjectId, OpenMode.ForWrite);
                    DBO.Erase();
                }
            }
        }
        /// <summary>
        /// Normalizes the entity from the current dictionaries. It cleans the polyline and sets the
        /// linetype and color. It fixes Altitude, Itampa and the defaults Kiekis, Busena and Ilgis,
        /// then attaches the XData. Finally it branches on the object kind to renew the block, the
        /// card, the text style or the identification points. pagalKortDlg turns on syncing dir
        /// points and the well cover, and itampaVoltais converts Itampa by dividing it by 1000.
        /// </summary>
        public void Renew(bool pagalKortDlg = false, bool itampaVoltais = false)
        {
            BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
            BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
            m_Ent.UpgradeOpen();
            double polylineLengthGKTR2020 = 0.0;
            if (m_isPolyline)
            {
                Polyline pl = (Polyline)m_Ent;
                if (pl.Length > 0)
                {
                    // Duplicate vertices are removed before the length is captured, and that
                    // length is later written into Ilgis. A zero-length polyline is left as it is.
                    pl.WeedDuplicateVertices(m_acTrans);
                }
                polylineLengthGKTR2020 = pl.Length;
            }
            if (m_Ent.Linetype != m_Code)
            {
                if (((LinetypeTable)m_acTrans.GetObject(m_acCurDb.LinetypeTableId, OpenMode.ForRead)).Has(m_Code) is false)
                {
                    m_acCurDb.CopyReplaceLinetypeFromTemplateDatabase(m_acTrans, m_Code);
                }
                m_Ent.Linetype = m_Code;
            }
            if (m_Ent.ColorIndex == 256 || m_Ent.ColorIndex == 0)
            {
                m_Ent.ColorIndex = (int)m_TIOrow.Spalva;
            }
            bool hasParsedDouble = false;
            double elevationZ = 0.0;
            if (XDATAValueCollection.ContainsKey("Altitude"))
            {
                if (Constants.ObjectsToChangeZbyAltitude.Contains(m_Code))
                {
                    string input = XDATAValueCollection["Altitude"];
                    // A value starting with "%%" drops its first three characters, which is the
                    // control sequence and one code letter, so "%%c12.5" becomes "12.5". The
                    // trimmed text is written back so attributes show the cleaned number too.
                    if (input.StartsWith("%%") && input.Length > 3)
                    {
                        input = input.Substring(3);
                    }
                    input = input.TrimTrailingZeros(2);
                    XDATAValueCollection["Altitude"] = input;
                    elevationZ = input.ToMyDouble(out hasParsedDouble);
                    if (hasParsedDouble)
                    {
                        if (m_EntIsBlockRef)
                        {
                            if (((BlockReference)m_Ent).Position.Z != elevationZ)
                            {
                                ((BlockReference)m_Ent).Position = new Point3d(((BlockReference)m_Ent).Position.X, ((BlockReference)m_Ent).Position.Y, elevationZ);
                            }
                        }
                        else
                        {
                            if (((Polyline)m_Ent).Elevation != elevationZ)
                            {
                                ((Polyline)m_Ent).Elevation = elevationZ;
                            }
                        }
                    }
                }
                else if (m_Code.StartsWith("3"))
                {
                    if (((BlockReference)m_Ent).Position.Z != 0.0)
                    {
                        ((BlockReference)m_Ent).Position = new Point3d(((BlockReference)m_Ent).Position.X, ((BlockReference)m_Ent).Position.Y, 0.0);
                    }
                }
            }
            if (itampaVoltais && XDATAValueCollection.ContainsKey("Itampa"))
            {
                string input = XDATAValueCollection["Itampa"];
                double dbl = input.ToMyDouble(out bool ok);
                if (ok)
                {
                    // Itampa is divided by 1000 and formatted with two decimals. Trailing zeros
                    // are removed, and then a bare trailing dot. If AsString(2) gives "10.00" for
                    // 10000, the result is "10".
                    input = (dbl / 1000).AsString(2).TrimEnd('0');
                    if (input.EndsWith("."))
                    {
                        input = input.Remove(input.Length - 1);
                    }
                    XDATAValueCollection["Itampa"] = input;
                }
            }
            // Every Savybes name was added by the constructor, so these indexers find their keys.
            // Read-only properties are forced to FiksuotaReiksme even when they hold another
            // value.
            foreach (SkaiTopasDataSet.TIOS_Row TIOSrow in m_TIOrow.Savybes)
            {
                string name = TIOSrow.Pavadinimas;
                if (TIOSrow.TikSkaitymui && XDATAValueCollection[name] != TIOSrow.FiksuotaReiksme)
                {
                    XDATAValueCollection[name] = TIOSrow.FiksuotaReiksme;
                }
                // An empty or default Kiekis ("1") and Busena ("v") are stored but hidden. Any
                // other value keeps its current visibility.
                if (name == "Kiekis")
                {
                    if (XDATAValueCollection[name].Length == 0)
                    {
                        XDATAValueCollection[name] = "1";
                        AttributesVisibilityCollection[name] = false;
                    }
                    else if (XDATAValueCollection[name] == "1")
                    {
                        AttributesVisibilityCollection[name] = false;
                    }
                }
                else if (name == "Busena")
                {
                    if (XDATAValueCollection[name].Length == 0)
                    {
                        XDATAValueCollection[name] = "v";
                        AttributesVisibilityCollection[name] = false;
                    }
                    else if (XDATAValueCollection[name] == "v")
                    {
                        AttributesVisibilityCollection[name] = false;
                    }
                }
                else if (name == "Ilgis" && m_isPolyline && MyCommands.DataSet.TIO.LineObjectsLenghtToIlgis.Contains(m_Code))
                {
                    XDATAValueCollection[name] = polylineLengthGKTR2020.AsString(2);
                }
            }
            if (m_IsKortele)
            {
                // Kortele is set from Nom_nr and Kort_nr before the XData is attached, so the
                // stored card number always matches those two values.
                XDATAValueCollection["Kortele"] = KortelesNr();
            }
            m_Ent.AttachXDataGKTR2020(m_acTrans, XDATAValueCollection, true);
            if (m_EntIsBlockRef)
            {
                BlockReference br = ((BlockReference)m_Ent).RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);
                // For cover codes, Kort_nr and Nom_nr are blanked after the XData was already
                // attached. Only the attribute text filled below loses them.
                if (MyCommands.DataSet.TIO.CoverNamesList.Contains(m_Code))
                {
                    if (XDATAValueCollection.ContainsKey("Kort_nr") && XDATAValueCollection["Kort_nr"].Length > 0)
                    {
                        XDATAValueCollection["Kort_nr"] = "";
                    }
                    if (XDATAValueCollection.ContainsKey("Nom_nr") && XDATAValueCollection["Nom_nr"].Length > 0)
                    {
                        XDATAValueCollection["Nom_nr"] = "";
                    }
                }
                br.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
                if (m_IsKortele)
                {
                    InitializeLinkGUID(true);
                    // With pagalKortDlg, dir points are synced with false, and the well cover is
                    // given the card's Altitude and has its Kort_nr and Nom_nr cleared. The cover
                    // is renewed only if one of those changed.
                    if (pagalKortDlg)
                    {
                        foreach (IdPointsAnnotations.DirPoint2020 DP in KorteleDirPoints)
                        {
                            if (DP is not null)
                            {
                                DP.SyncCard(XDATAValueCollection, m_acTrans, ref m_DwgIdPointsAnnotations, false);
                            }
                        }
                        if (WellCoverObjectId != ObjectId.Null) //ID tašką pakeičia kanalizacijos šulinys
                        {
                            TIOentity tio = new(WellCoverObjectId, m_acTrans, ref m_DwgIdPointsAnnotations);
                            bool atnaujinti = false;
                            if (tio.XDATAValueCollection["Altitude"] != XDATAValueCollection["Altitude"])
                            {
                                tio.XDATAValueCollection["Altitude"] = XDATAValueCollection["Altitude"];
                                atnaujinti = true;
                            }
                            if (tio.XDATAValueCollection.ContainsKey("Kort_nr") && tio.XDATAValueCollection["Kort_nr"].Length > 0)
                            {
                                tio.XDATAValueCollection["Kort_nr"] = "";
                                atnaujinti = true;
                            }
                            if (tio.XDATAValueCollection.ContainsKey("Nom_nr") && tio.XDATAValueCollection["Nom_nr"].Length > 0)
                            {
                                tio.XDATAValueCollection["Nom_nr"] = "";
                                atnaujinti = true;
                            }
                            if (atnaujinti)
                            {
                                tio.Renew();
                            }
                        }
                    }
                    // The card layout is renamed to KorteleLayoutName. Each Kortele2020 block
                    // reference in that layout gets a newly recalculated KorteleData.
                    if (KorteleLayoutId != ObjectId.Null) //Sutvarkyti kortelės layout'ą
                    {
                        Layout lay = (Layout)m_acTrans.GetObject(KorteleLayoutId, OpenMode.ForWrite);
                        lay.LayoutName = KorteleLayoutName;
                        BlockTableRecord BTR = (BlockTableRecord)m_acTrans.GetObject(lay.BlockTableRecordId, OpenMode.ForRead);
                        foreach (ObjectId dbo in BTR)
                        {
                            if (dbo.ObjectClass.DxfName == "INSERT")
                            {
                                BlockReference br2 = (BlockReference)m_acTrans.GetObject(dbo, OpenMode.ForWrite);
                                if (br2.OriginName() == "Kortele2020")
                                {
                                    KorteleData kd = new(this);
                                    kd.ReCalculate(false);
                                    br2.FillAttribRefValues2020(m_acTrans, kd.Data, null);
                                }
                            }
                        }
                    }
                }
            }
            else if (m_isText) //textas ne iš Koordinuojamų inžinerinių objektų grupės
            {
                DBText text = (DBText)m_Ent;
                // Only the style name is compared. Any text style not named "Times New Roman" is
                // replaced with the style returned by CreateTextStyle_TimesNewRoman.
                if (text.TextStyleName != "Times New Roman")
                {
                    text.TextStyleId = m_acCurDb.CreateTextStyle_TimesNewRoman(m_acTrans);
                }
            }
            else if (m_IdPoints2020.Count > 0) //Linija su id tašku ne iš Koordinuojamų inžinerinių objektų grupės
            {
                foreach (IdPointsAnnotations.IdPoint2020 ip in m_IdPoints2020)
                {
                    BlockReference idBlockRef = (BlockReference)m_acTrans.GetObject(ip.ObjectId, OpenMode.ForWrite);
                    idBlockRef = idBlockRef.RenewByTemplate(m_TIOrow, m_acTrans, BT, CurSpace);
                    // update attributes
                    idBlockRef.FillAttribRefValues2020(m_acTrans, XDATAValueCollection, AttributesVisibilityCollection);
                    if (idBlockRef.IsWriteEnabled is false)
                    {
                        idBlockRef.UpgradeOpen();
                    }
                    if (idBlockRef.Layer != m_Ent.Layer)
                    {
                        idBlockRef.Layer = m_Ent.Layer;
                    }
                    if (idBlockRef.Linetype != m_Ent.Linetype)
                    {
                        idBlockRef.Linetype = m_Ent.Linetype;
                    }
                    if (m_Ent.ColorIndex != 255)
                    {
                        if (idBlockRef.Color != m_Ent.Color)
                        {
                            idBlockRef.Color = m_Ent.Color;
                        }
                    }
                    else
                    {
                        if (idBlockRef.ColorIndex != 7)
                        {
                            idBlockRef.ColorIndex = 7;
                        }
                    }
                    if (idBlockRef.LineWeight != m_Ent.LineWeight)
                    {
                        idBlockRef.LineWeight = m_Ent.LineWeight;
                    }
                    if (hasParsedDouble)
                    {
                        if (idBlockRef.Position.Z != elevationZ)
                        {
                            idBlockRef.Position = new Point3d(idBlockRef.Position.X, idBlockRef.Position.Y, elevationZ);
                        }
                    }
                    // For these codes, the point is rotated about its own insertion point by the
                    // difference between the rotation wanted at its position and its current
                    // rotation. With 1.2 wanted and 0.2 current, it turns by 1.0. The point is
                    // moved onto the entity only if its position differs from the computed one.
                    // Other codes are always moved onto the entity.
                    if (Constants.NetworksWithDiferentLineWeihgt.Contains(m_Code))
                    {
                        double dtheta = m_Ent.GetIdBlockRefRotation(idBlockRef.Position, out Point3d idBlockPosition);
                        dtheta -= idBlockRef.Rotation;
                        idBlockRef.TransformBy(Matrix3d.Rotation(dtheta, idBlockRef.Normal, idBlockRef.Position));
                        if (idBlockRef.Position != idBlockPosition)
                        {
                            idBlockRef.MoveIdPoint2020OnEntity(m_Ent);
                        }
                    }
                    else
                    {
                        idBlockRef.MoveIdPoint2020OnEntity(m_Ent);
                    }
                }
            }
            else //Linear or area be Id point
            {
                InitializeLinkGUID(true);
                if (m_IdBlockRefsGeometryList.Count > 0)
                {
                    foreach (IdBlockRefGeometry geom in m_IdBlockRefsGeometryList)
                    {
                        if (hasParsedDouble)
                        {
                            IdBlockRefGeometry IBRgeom = geom;
                            IBRgeom.Position = new Point3d(geom.Position.X, geom.Position.Y, elevationZ);
                            InsertIdBlockRef(BT, CurSpace, IBRgeom);
                        }
                        else
                        {
                            InsertIdBlockRef(BT, CurSpace, geom);
                        }
                    }
                }
                else
                {
                    // Without 2014 geometry, a new point is inserted only when the code parses as
                    // an integer above 2000. "2121" gets one and "1500" does not. Its scale is
                    // Ltscale, and its position and rotation come from the entity itself.
                    int kodas = m_Code.ToMyInteger(out bool ok);
                    if (ok && kodas > 2000)
                    {
                        IdBlockRefGeometry geom = new() { ScaleFactor = m_acCurDb.Ltscale };
                        Point3d pt = m_Ent.GetIdBlockRefPosition();
                        geom.Rotation = m_Ent.GetIdBlockRefRotation(pt, out _);
                        geom.Position = pt;
                        InsertIdBlockRef(BT, CurSpace, geom);
                    }
                }
            }
            if (m_EntIsBlockRef is false && m_Texts2014.Count > 0)
            {
                foreach (IdPointsAnnotations.Annotation2014 ann in m_Texts2014)
                {
                    DBObject DBO = m_acTrans.GetObject(ann.ObjectId, OpenMode.ForWrite);
                    DBO.Erase();
                }
            }
        }
        /// <summary>
        /// Replaces a point block with a reference to the block named by the new code. It keeps the
        /// old placement, copies the XData filtered to the new property list, and sets KODAS to the
        /// new code. The old reference is erased last, after its parameters and XData have been
        /// read.
        /// </summary>
        public void ReplacePointObject(SkaiTopasDataSet.TIO_Row NewTIOrow, BlockTable BT, ref BlockTableRecord CurSpace)
        {
            //-----------------------------start make new block ref-----------------------
            BlockReference br = (BlockReference)m_Ent;
            BlockRefParameters brp = new(br, m_acTrans);
            string newKodas = NewTIOrow.Kodas;
            ObjectId id = BT[newKodas];
            BlockTableRecord blockTableRecord = (BlockTableRecord)m_acTrans.GetObject(id, OpenMode.ForRead);
            BlockReference newBr = new(Point3d.Origin, id);
            // When the new block allows only uniform scale and the old transform is not uniform,
            // the transform is rebuilt from the old rotation, position and the smaller of the X
            // and Y scales. X 2 and Y 1.5 give 1.5 for all axes.
            if (blockTableRecord.BlockScaling == BlockScaling.Uniform && !brp.BlockTransform.IsUniformlyScaled())
            {
                newBr.Rotation = br.Rotation;
                double scalefactor = br.ScaleFactors.X;
                if (scalefactor > br.ScaleFactors.Y)
                {
                    scalefactor = br.ScaleFactors.Y;
                }
                newBr.ScaleFactors = new Scale3d(scalefactor);
                newBr.Position = br.Position;
            }
            else
            {
                newBr.TransformBy(brp.BlockTransform);
            }
            CurSpace.AppendEntity(newBr);
            m_acTrans.AddNewlyCreatedDBObject(newBr, true);
            newBr.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
            newBr.NewBlockRefAppendAttribFromBlockDef(m_acTrans, blockTableRecord);
            newBr.SetByParameters(m_acTrans, brp, NewTIOrow);
            Dictionary<string, string> values = m_Ent.GetXDataValuesGKTR2020(NewTIOrow.SavybiuSarasas);
            if (values.ContainsKey("KODAS") && values["KODAS"] != NewTIOrow.Kodas)
            {
                values["KODAS"] = NewTIOrow.Kodas;
            }
            newBr.AttachXDataGKTR2020(m_acTrans, values, false);
            //----------------------------end make new block ref-----------------------
            br.UpgradeOpen();
            br.Erase();
        }
        /// <summary>
        /// Changes the code of a line or area object. MLINE and LWPOLYLINE may be rebuilt as the
        /// other type depending on Geometrinis_elementas and AllowMultiPolySwapping. Any other
        /// type, or a combination that does not match, is updated in place. The XData is read from
        /// the old entity before it is erased.
        /// </summary>
        public void ChangeLineAreaObject(SkaiTopasDataSet.TIO_Row NewTIOrow, BlockTable BT, ref BlockTableRecord CurSpace, bool AllowMultiPolySwapping)
        {
            string newKodas = NewTIOrow.Kodas;
            //----------------------------start make new entity ----------------------"
            Entity replacementEntity = null; //The variable to receive the newly created object.
            switch (m_EntId.ObjectClass.DxfName)
            {
                case "MLINE":
                    // An MLINE whose target is PolilinijaMultilinija is rebuilt as a new MLINE for
                    // the new code unless swapping is allowed. It becomes a polyline for
                    // Polilinija, or for PolilinijaMultilinija when swapping is allowed. An
                    // LWPOLYLINE becomes a multiline only in that last case.
                    if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija && !AllowMultiPolySwapping)
                    {
                        replacementEntity = ((Mline)m_Ent).ToNewMline(m_acTrans, CurSpace, newKodas);
                    }
                    else if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Polilinija || (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija && AllowMultiPolySwapping))
                    {
                        replacementEntity = ((Mline)m_Ent).ToPolyline(m_acTrans, CurSpace);
                    }
                    break;
                case "LWPOLYLINE":
                    if (NewTIOrow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija && AllowMultiPolySwapping)
                    {
                        replacementEntity = ((Polyline)m_Ent).ToMultiline(m_acTrans, CurSpace, newKodas);
                    }
                    break;
            }
            Dictionary<string, string> values = m_Ent.GetXDataValuesGKTR2020(NewTIOrow.SavybiuSarasas);
            if (values.ContainsKey("KODAS") && values["KODAS"] != NewTIOrow.Kodas)
            {
                values["KODAS"] = NewTIOrow.Kodas;
            }
            if (replacementEntity is not null)
            {
                m_Ent.UpgradeOpen();
                m_Ent.Erase(); //Sena (seną reikėjo išsaugoti skaitant atributus)
                replacementEntity.AttachXDataGKTR2020(m_acTrans, values, false);
                replacementEntity.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
            }
            else
            {
                // The entity is changed in place, so XData names absent from the new property list
                // are removed before the new values are attached.
                m_Ent.EraseUnnecessaryXDATA(NewTIOrow.SavybiuSarasas);
                m_Ent.AttachXDataGKTR2020(m_acTrans, values, false);
                m_Ent.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
            }
            //----------------------------end make new entity ----------------------"
            if (NewTIOrow.Savybes.Count > 0 && m_IdPoints2020 != null && m_IdPoints2020.Count > 0)
            {
                if (replacementEntity is not null)
                {
                    replacementEntity.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
                }
                //--------------------------start block data structure for multiline or polyline-----------"
                if (!BT.Has(newKodas))
                {
                    m_acCurDb.CopyReplaceBlockFromTemplateDatabase(m_acTrans, newKodas);
                }
                //insert block reference
                ObjectId idBlockRefId = BT[newKodas];
                // Get the block table record being ref
                BlockTableRecord idBlock = (BlockTableRecord)m_acTrans.GetObject(idBlockRefId, OpenMode.ForRead);
                // if block different than template - recreate it
                idBlock = idBlock.RenewByTemplate(NewTIOrow, m_acTrans, BT);
                foreach (IdPointsAnnotations.IdPoint2020 ip in m_IdPoints2020)
                {
                    ObjectId idPointAnnotationBlockId = ip.ObjectId;
                    BlockReference br = (BlockReference)m_acTrans.GetObject(idPointAnnotationBlockId, OpenMode.ForRead);
                    BlockRefParameters brp = new(br, m_acTrans);
                    BlockReference newBr = new(Point3d.Origin, idBlock.ObjectId);
                    newBr.TransformBy(brp.BlockTransform);
                    ObjectId idBlockRefId2 = CurSpace.AppendEntity(newBr);
                    m_acTrans.AddNewlyCreatedDBObject(newBr, true);
                    newBr.SetPropertiesByGKTR2020(m_acTrans, NewTIOrow, true);
                    newBr.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
                    m_DwgIdPointsAnnotations.AddIdPoint2020(m_Code, idBlockRefId2, m_LinkGUID);
                    newBr.NewBlockRefAppendAttribFromBlockDef(m_acTrans, idBlock);
                    newBr.SetByParameters(m_acTrans, brp, null);
                }
                //--------------------------end block data structure for multiline or polyline-----------"
            }
            // Old identification points are erased in every case, including when no replacements
            // were made because the new row has no properties.
            if (m_IdPoints2020 != null)
            {
                foreach (IdPointsAnnotations.IdPoint2020 ip in m_IdPoints2020)
                {
                    DBObject DBO = m_acTrans.GetObject(ip.ObjectId, OpenMode.ForWrite);
                    DBO.Erase();
                }
            }
        }
        /// <summary>
        /// Adds one more identification point at the pick point. It copies the X scale of the first
        /// existing point. Nothing happens when the entity has no identification point.
        /// </summary>
        public void CopyLineObjectIdPoint2020(Point3d entPickPoint)
        {
            //--------------- id points--------"
            if (m_IdPoints2020.Count > 0)
            {
                // Get the block table and model space record
                BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
                BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
                IdPointsAnnotations.IdPoint2020 ip = m_IdPoints2020[0];
                BlockReference br = (BlockReference)m_acTrans.GetObject(ip.ObjectId, OpenMode.ForRead);
                IdBlockRefGeometry geom = new()
                {
                    Rotation = m_Ent.GetIdBlockRefRotation(entPickPoint, out Point3d idBlockPosition),
                    Position = idBlockPosition,
                    ScaleFactor = br.ScaleFactors.X
                };
                InsertIdBlockRef(BT, CurSpace, geom);
            }
        }
        /// <summary>
        /// Splits the polyline at the given points, erasing the original only if the split returned
        /// pieces. Each piece is appended to the current space. When the row has properties, each
        /// piece gets its own new link GUID. If the original had an identification point, a new one
        /// is placed at the piece's mid-length point.
        /// </summary>
        public void DivideLinearObject(Point3dCollection DividePoints)
        {
            // Get the block table and model space record
            BlockTable BT = (BlockTable)m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead);
            BlockTableRecord CurSpace = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);
            m_Ent.UpgradeOpen();
            Polyline pl = (Polyline)m_Ent;
            DBObjectCollection acDBObjColl = pl.GetSplitCurves(DividePoints);
            bool hasTIOrow = m_TIOrow != null;
            if (acDBObjColl.Count > 0)
            {
                pl.Erase(); //Sena išdalinta atkarpomis
                // The scale of the new points is 0.5 unless old points exist. In that case it
                // takes the X scale of the last old point that was erased.
                double newPointScale = 0.5;
                bool hadIdPoint = m_IdPoints2020.Count > 0;
                if (hadIdPoint)
                {
                    foreach (IdPointsAnnotations.IdPoint2020 ip in m_IdPoints2020) //feitai yra viena
                    {
                        BlockReference idRef = (BlockReference)m_acTrans.GetObject(ip.ObjectId, OpenMode.ForWrite);
                        if (newPointScale != idRef.ScaleFactors.X)
                        {
                            newPointScale = idRef.ScaleFactors.X;
                        }
                        idRef.Erase();
                    }
                }
                foreach (var line in acDBObjColl)
                {
                    Polyline lineN = (Polyline)line;
                    CurSpace.AppendEntity(lineN);
                    m_acTrans.AddNewlyCreatedDBObject(lineN, true);
                    if (hasTIOrow && m_TIOrow.SavybiuSarasas.Count > 0)
                    {
                        // m_LinkGUID is overwritten for each piece so that InsertIdBlockRef links
                        // the piece's point to that piece. After the loop, it holds the last
                        // piece's GUID.
                        m_LinkGUID = System.Guid.NewGuid().ToString("N");
                        lineN.SaveLinkGuidGKTR2020(m_acTrans, m_LinkGUID);
                        if (hadIdPoint)
                        {
                            // Half the piece's length is turned into a curve parameter and then a
                            // point. A 10-unit piece gets its point 5 units along the curve.
                            Point3d pt = lineN.GetPointAtParameter(lineN.GetParameterAtDistance(lineN.Length / 2.0));
                            IdBlockRefGeometry geom = new()
                            {
                                Rotation = lineN.GetIdBlockRefRotation(pt, out Point3d idBlockPosition),
                                Position = idBlockPosition,
                                ScaleFactor = newPointScale
                            };
                            InsertIdBlockRef(BT, CurSpace, geom);
                        }
                    }
                }
            }
        }
    }
}
