/*
 * Indexes the model space of the active drawing so that line objects (polylines, multilines,
 * hatches) can be matched with their annotation blocks and texts. The IdPointsAnnotations
 * constructor scans model space once. It sorts id points, direction points, well covers, card
 * blocks, 2014 texts and line objects into dictionaries and sets, keyed by block name, linetype,
 * TIO code or link GUID. The Get methods then claim matching entries by link GUID or by geometry
 * and usually remove them, so later calls skip claimed entries and what remains can be reported as
 * orphans. DirPoint2020.SyncCard copies altitude, material and diameters between a card and a
 * direction point with its pipe. The structs hold endpoints, positions and hatch paths in scaled
 * Clipper integer coordinates for tolerance comparisons.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;

namespace SkaiTopas
{
    /// <summary>
    /// The constructor is the only place that scans the drawing and fills the dictionaries and
    /// sets. The lookup methods then consume entries from them, so later drawing changes are seen
    /// only through AddIdPoint2020 or a new instance.
    /// </summary>
    public class IdPointsAnnotations
    {
        /// <summary>
        /// An id point block reference paired with the link GUID read from it. Identity is the
        /// ObjectId alone, so two instances for the same block compare equal and hash alike
        /// whatever their GUIDs. List.Remove and Contains in GetIdPoints2020 depend on this.
        /// </summary>
        public class IdPoint2020 : IEquatable<IdPoint2020>
        {
            public IdPoint2020(ObjectId objectid, string linkguid)
            {
                ObjectId = objectid;
                LinkGUID = linkguid;
            }

            public ObjectId ObjectId { get; set; }
            public string LinkGUID { get; set; }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                IdPoint2020 other = obj as IdPoint2020;

                // Comparing with default (null) goes through the overloaded operator. That
                // operator settles the null cases with ReferenceEquals before it calls Equals, so
                // this check does not recurse.
                if (other == default(IdPoint2020))
                    return false;

                return Equals(other);
            }
            public override int GetHashCode()
            {
                return ObjectId.GetHashCode();
            }
            public bool Equals(IdPoint2020 other)
            {
                if (other == default(IdPoint2020))
                    return false;

                return ObjectId.Equals(other.ObjectId);
            }
            /// <summary>
            /// Two nulls are equal and one null is unequal to anything; otherwise equality falls to
            /// the ObjectId comparison in Equals.
            /// </summary>
            public static bool operator ==(IdPoint2020 obj1, IdPoint2020 obj2)
            {
                if (ReferenceEquals(obj1, obj2))
                    return true;

                if (ReferenceEquals(obj1, null))
                    return false;

                if (ReferenceEquals(obj2, null))
                    return false;

                return obj1.Equals(obj2);
            }
            public static bool operator !=(IdPoint2020 obj1, IdPoint2020 obj2)
            {
                return !(obj1 == obj2);
            }
        }

        /// <summary>
        /// A 2014 text annotation with its link GUID and text style. Like IdPoint2020 it is equal
        /// by ObjectId only, so GUID and style play no part in List.Remove.
        /// </summary>
        public class Annotation2014 : IEquatable<Annotation2014>
        {
            public Annotation2014(ObjectId objectid, string linkguid, string textstylename)
            {
                ObjectId = objectid;
                LinkGUID = linkguid;
                TextStyleName = textstylename;
            }

            public ObjectId ObjectId { get; set; }
            public string LinkGUID { get; set; }
            public string TextStyleName { get; set; }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                Annotation2014 other = obj as Annotation2014;

                if (other == default(Annotation2014))
                    return false;

                return Equals(other);
            }
            public override int GetHashCode()
            {
                return ObjectId.GetHashCode();
            }
            public bool Equals(Annotation2014 other)
            {
                if (other == default(Annotation2014))
                    return false;

                return ObjectId.Equals(other.ObjectId);
            }
            public static bool operator ==(Annotation2014 obj1, Annotation2014 obj2)
            {
                if (ReferenceEquals(obj1, obj2))
                    return true;

                if (ReferenceEquals(obj1, null))
                    return false;

                if (ReferenceEquals(obj2, null))
                    return false;

                return obj1.Equals(obj2);
            }
            public static bool operator !=(Annotation2014 obj1, Annotation2014 obj2)
            {
                return !(obj1 == obj2);
            }
        }

        /// <summary>
        /// A direction point block tied to a card by CardGUID and to a pipe by PipeGUID.
        /// PipeObjectId stays ObjectId.Null until GetDirPoints2020 resolves the pipe GUID through
        /// NetworkPolylines.
        /// </summary>
        public class DirPoint2020 : IEquatable<DirPoint2020>
        {
            public DirPoint2020(ObjectId objectid, string cardguid, string pipeguid)
            {
                ObjectId = objectid;
                CardGUID = cardguid;
                PipeGUID = pipeguid;
                PipeObjectId = ObjectId.Null;
            }
            public DirPoint2020(ObjectId objectid, string cardguid, string pipeguid, ObjectId pipeobjectid)
            {
                ObjectId = objectid;
                CardGUID = cardguid;
                PipeGUID = pipeguid;
                PipeObjectId = pipeobjectid;
            }

            public ObjectId ObjectId { get; set; }
            public string CardGUID { get; set; }
            public string PipeGUID { get; set; }
            public ObjectId PipeObjectId { get; set; }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                DirPoint2020 other = obj as DirPoint2020;

                if (other == default(DirPoint2020))
                    return false;

                return Equals(other);
            }
            public override int GetHashCode()
            {
                return ObjectId.GetHashCode();
            }
            public bool Equals(DirPoint2020 other)
            {
                if (other == default(DirPoint2020))
                    return false;

                return ObjectId.Equals(other.ObjectId);
            }
            public static bool operator ==(DirPoint2020 obj1, DirPoint2020 obj2)
            {
                if (ReferenceEquals(obj1, obj2))
                    return true;

                if (ReferenceEquals(obj1, null))
                    return false;

                if (ReferenceEquals(obj2, null))
                    return false;

                return obj1.Equals(obj2);
            }
            public static bool operator !=(DirPoint2020 obj1, DirPoint2020 obj2)
            {
                return !(obj1 == obj2);
            }

            /// <summary>
            /// Copies values between a card's XDATA collection and this point and its pipe.
            /// DirectionToCard true writes into CardXDATAValueCollection; false writes into the
            /// point and pipe entities and renews them. Card keys are a base name plus the point's
            /// Imones_nr: for Imones_nr "3" the altitudes live under H_vv3 and H_va3, and the pipe
            /// data under Medz3, Diam_v3 and Diam_i3.
            /// </summary>
            public void SyncCard(Dictionary<string, string> CardXDATAValueCollection, Transaction acTrans, ref IdPointsAnnotations m_DwgIdPointsAnnotations, bool DirectionToCard = true)
            {
                TIOentity tioent = new TIOentity(ObjectId, acTrans, ref m_DwgIdPointsAnnotations, null, true);
                string cardnr = tioent.XDATAValueCollection["Imones_nr"];
                if (DirectionToCard)
                {
                    string Altitude = tioent.XDATAValueCollection["Altitude"];
                    string Atskaita = tioent.XDATAValueCollection["Atskaita"];
                    if (Altitude.Length > 0)
                    {
                        // The last letter of Atskaita picks the card slot: ending in v goes to
                        // H_vv, ending in a goes to H_va, anything else is not copied.
                        if (Atskaita.EndsWith("v"))
                            CardXDATAValueCollection["H_vv" + cardnr] = Altitude;
                        else if (Atskaita.EndsWith("a"))
                            CardXDATAValueCollection["H_va" + cardnr] = Altitude;
                    }
                }
                else
                {
                    // Both fields are cleared first. If the card holds neither altitude, the point
                    // ends with an empty Altitude and Atskaita set to the default vv.
                    tioent.XDATAValueCollection["Altitude"] = "";
                    tioent.XDATAValueCollection["Atskaita"] = "";
                    string H_vv = CardXDATAValueCollection["H_vv" + cardnr];
                    string H_va = CardXDATAValueCollection["H_va" + cardnr];
                    string dirpr = "";
                    string atsk = "vv";
                    // The pipe's TIO code, when a pipe is resolved and has a row, decides the
                    // reference type written below. With no pipe, dirpr stays empty and only the
                    // plain vv or va apply.
                    if (PipeObjectId != ObjectId.Null)
                    {
                        SkaiTopasDataSet.TIO_Row tior = PipeObjectId.GetTIOrow(acTrans);
                        if (tior != null)
                        {
                            dirpr = tior.Kodas;
                        }
                    }
                    // H_vv wins over H_va when both are filled. Example: pipe code 3154 ends in
                    // 54, so a filled H_vv gives avv; code 3101 gives kbv from either altitude;
                    // any other code gives vv.
                    if (H_vv.Length > 0)
                    {
                        tioent.XDATAValueCollection["Altitude"] = H_vv;
                        if (dirpr.EndsWith("54"))
                            atsk = "avv";
                        else if (dirpr == "3101" || dirpr == "3102" || dirpr == "3108" || dirpr == "3801")
                            atsk = "kbv";
                        else
                            atsk = "vv";
                    }
                    else if (H_va.Length > 0)
                    {
                        tioent.XDATAValueCollection["Altitude"] = H_va;
                        if (dirpr.EndsWith("54"))
                            atsk = "ava";
                        else if (dirpr == "3101" || dirpr == "3102" || dirpr == "3108" || dirpr == "3801")
                            atsk = "kbv";
                        else
                            atsk = "va";
                    }
                    tioent.XDATAValueCollection["Atskaita"] = atsk;
                    // The point is renewed only in this direction, because the card-bound branch
                    // leaves it unchanged.
                    tioent.Renew(false, false);
                }
                // The pipe part runs in both directions, but only when GetDirPoints2020 or the
                // caller set a pipe ObjectId.
                if (PipeObjectId != ObjectId.Null)
                {
                    TIOentity pipeent = new TIOentity(PipeObjectId, acTrans, ref m_DwgIdPointsAnnotations, null, false);
                    string d_v = "";
                    string d_i = "";
                    // Missing diameter keys fall back to empty strings. Kiekis, and Medziaga in
                    // the card direction, are read without a presence check.
                    if (pipeent.XDATAValueCollection.ContainsKey("Diam_vid"))
                        d_v = pipeent.XDATAValueCollection["Diam_vid"];
                    if (pipeent.XDATAValueCollection.ContainsKey("Diam_isor"))
                        d_i = pipeent.XDATAValueCollection["Diam_isor"];
                    string kiekis = pipeent.XDATAValueCollection["Kiekis"];
                    if (DirectionToCard)
                    {
                        string medz = pipeent.XDATAValueCollection["Medziaga"];
                        CardXDATAValueCollection["Medz" + cardnr] = medz;
                        // The card keeps one value per diameter, built by Functions.CardDiameter
                        // from that diameter and Kiekis. PipeDiameterQuantity below turns such a
                        // value back into a diameter and a quantity.
                        CardXDATAValueCollection["Diam_v" + cardnr] = Functions.CardDiameter(d_v, kiekis);
                        CardXDATAValueCollection["Diam_i" + cardnr] = Functions.CardDiameter(d_i, kiekis);
                    }
                    else
                    {
                        pipeent.XDATAValueCollection["Medziaga"] = CardXDATAValueCollection["Medz" + cardnr];
                        // The quantity from the inner-diameter value is preferred. The outer one
                        // is used only when the first is empty, and Kiekis is left as it was when
                        // both are empty.
                        Functions.PipeDiameterQuantity(CardXDATAValueCollection["Diam_v" + cardnr], out d_v, out kiekis);
                        pipeent.XDATAValueCollection["Diam_vid"] = d_v;
                        Functions.PipeDiameterQuantity(CardXDATAValueCollection["Diam_i" + cardnr], out d_i, out string k2);
                        pipeent.XDATAValueCollection["Diam_isor"] = d_i;
                        if (kiekis.Length > 0)
                            pipeent.XDATAValueCollection["Kiekis"] = kiekis;
                        else if (k2.Length > 0)
                            pipeent.XDATAValueCollection["Kiekis"] = k2;
                        pipeent.Renew(false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Id points keyed by block origin name. Lists shrink as GetIdPoints2020 claims points, and
        /// GetOrphanLineObjectIdPoints2020 reads what is left.
        /// </summary>
        public Dictionary<string, List<IdPoint2020>> GKTR2020IdPoints { get; set; }
        /// <summary>
        /// 2014 texts grouped by the text's linetype name, which is the key GetAnnotations2014
        /// looks up as code.
        /// </summary>
        private Dictionary<string, List<Annotation2014>> GKTR2014Annotations { get; set; }
        /// <summary>
        /// Direction points keyed by block origin name, consumed by both GetDirPoints2020
        /// overloads.
        /// </summary>
        private Dictionary<string, List<DirPoint2020>> GKTR2020DirPoints { get; set; }
        /// <summary>
        /// One well cover block per link GUID; only the first cover seen with a non-empty GUID is
        /// kept.
        /// </summary>
        private Dictionary<string, ObjectId> WellCovers { get; set; }
        /// <summary>
        /// Line objects whose TIO code starts with 3, keyed by link GUID; the first object seen
        /// with a given GUID wins.
        /// </summary>
        private Dictionary<string, ObjectId> NetworkPolylines { get; set; }
        /// <summary>
        /// Every polyline, multiline and hatch that has a TIO row, grouped by TIO code.
        /// </summary>
        public Dictionary<string, ObjectIdCollection> LineObjects { get; set; }
        /// <summary>
        /// LinkGUIDs holds each non-empty line object GUID seen. SameLinkGUIDs receives a GUID the
        /// second time it is seen, marking it as shared by several objects.
        /// </summary>
        private HashSet<string> SameLinkGUIDs { get; set; }
        private HashSet<string> LinkGUIDs { get; set; }
        /// <summary>
        /// The same pair for card blocks. An empty card GUID is recorded too, because card GUIDs
        /// are not checked for length.
        /// </summary>
        private HashSet<string> CardLinkGUIDs { get; set; }
        private HashSet<string> SameCardLinkGUIDs { get; set; }


        /// <summary>
        /// Reads model space of the active document in one transaction and sorts each entity by DXF
        /// name. INSERT goes by origin name into id points, direction points, covers or cards,
        /// tested in that order, so a name in several lists lands in the first match. TEXT goes
        /// into 2014 annotations. LWPOLYLINE, MLINE and HATCH with a TIO row go into line objects
        /// and the GUID sets. Other entity types are ignored.
        /// </summary>
        public IdPointsAnnotations()
        {
            CardLinkGUIDs = new HashSet<string>();
            SameCardLinkGUIDs = new HashSet<string>();
            SameLinkGUIDs = new HashSet<string>();
            LinkGUIDs = new HashSet<string>();
            GKTR2020IdPoints = new Dictionary<string, List<IdPoint2020>>();
            GKTR2014Annotations = new Dictionary<string, List<Annotation2014>>();
            GKTR2020DirPoints = new Dictionary<string, List<DirPoint2020>>();
            NetworkPolylines = new Dictionary<string, ObjectId>();
            WellCovers = new Dictionary<string, ObjectId>();
            LineObjects = new Dictionary<string, ObjectIdCollection>();
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId entid in acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord)
                {
                    string dxfname = entid.ObjectClass.DxfName;
                    if (dxfname == "INSERT")
                    {
                        BlockReference blkref = acTrans.GetObject(entid, OpenMode.ForRead) as BlockReference;
                        string originname = blkref.OriginName();
                        string linkguid = blkref.GetLinkGuidGKTR2020(acTrans);
                        if (MyCommands.DataSet.TIO.IdPointNamesList.Contains(originname))
                        {
                            IdPoint2020 idpoint = new IdPoint2020(entid, linkguid);
                            if (!GKTR2020IdPoints.ContainsKey(originname))
                                GKTR2020IdPoints.Add(originname, new List<IdPoint2020>());
                            GKTR2020IdPoints[originname].Add(idpoint);
                        }
                        else if (MyCommands.DataSet.TIO.DirPointNamesList.Contains(originname))
                        {
                            // The pipe GUID stored on the direction point is kept as text here; it
                            // is resolved to an ObjectId later through NetworkPolylines.
                            string dirpipeguid = MyExtensions.GetDirPointPipeLinkGuidGKTR2020(blkref, acTrans);
                            DirPoint2020 dirpoint = new DirPoint2020(entid, linkguid, dirpipeguid);
                            if (!GKTR2020DirPoints.ContainsKey(originname))
                                GKTR2020DirPoints.Add(originname, new List<DirPoint2020>());
                            GKTR2020DirPoints[originname].Add(dirpoint);
                        }
                        else if (MyCommands.DataSet.TIO.CoverNamesList.Contains(originname))
                        {
                            if (linkguid.Length > 0 && !WellCovers.ContainsKey(linkguid))
                                WellCovers.Add(linkguid, entid);
                        }
                        else if (MyCommands.DataSet.TIO.CardNamesList.Contains(originname))
                        {
                            // A card GUID met again goes into SameCardLinkGUIDs, which
                            // HasSameCardLinkGuid reports.
                            if (!CardLinkGUIDs.Contains(linkguid))
                                CardLinkGUIDs.Add(linkguid);
                            else
                                SameCardLinkGUIDs.Add(linkguid);
                        }
                    }
                    else if (dxfname == "TEXT")
                    {
                        DBText text = acTrans.GetObject(entid, OpenMode.ForRead) as DBText;
                        // The text's linetype name is used as the grouping key.
                        string linetypename = text.Linetype;
                        string linkguid = text.GetLinkGuidGKTR2014(acTrans);
                        string stylename = text.TextStyleName;

                        Annotation2014 ann = new Annotation2014(entid, linkguid, stylename);
                        if (!GKTR2014Annotations.ContainsKey(linetypename))
                            GKTR2014Annotations.Add(linetypename, new List<Annotation2014>());
                        GKTR2014Annotations[linetypename].Add(ann);
                    }
                    else if (dxfname == "LWPOLYLINE" || dxfname == "MLINE" || dxfname == "HATCH")
                    {
                        // Entities without a TIO row are skipped entirely, so they join no
                        // dictionary or set.
                        SkaiTopasDataSet.TIO_Row tior = entid.GetTIOrow(acTrans);
                        if (tior != null)
                        {
                            string linkguid = MyExtensions.GetLinkGuidGKTR2020(acTrans.GetObject(entid, OpenMode.ForRead) as Entity, acTrans);
                            string tiokodas = tior.Kodas;
                            if (!LineObjects.ContainsKey(tiokodas))
                                LineObjects.Add(tiokodas, new ObjectIdCollection());
                            LineObjects[tiokodas].Add(entid);
                            if (linkguid.Length > 0)
                            {
                                // Only codes starting with 3 are registered as network lines that
                                // direction points can reference by GUID.
                                if (tiokodas.StartsWith("3") && !NetworkPolylines.ContainsKey(linkguid))
                                    NetworkPolylines.Add(linkguid, entid);

                                if (!LinkGUIDs.Contains(linkguid))
                                    LinkGUIDs.Add(linkguid);
                                else
                                    SameLinkGUIDs.Add(linkguid);
                            }
                        }
                    }
                }
                // Nothing is modified; committing ends the read-only transaction.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Returns and removes the texts under code whose 2014 link GUID equals the entity's. An
        /// entity without a GUID, or a code with no texts, yields an empty list and removes
        /// nothing. Matches are collected first and removed after the loop, since removing inside
        /// the indexed loop would skip the next item.
        /// </summary>
        public List<Annotation2014> GetAnnotations2014(string code, Entity ent, Transaction acTrans)
        {
            List<Annotation2014> annlst = new List<Annotation2014>();
            if (GKTR2014Annotations.TryGetValue(code, out List<Annotation2014> annlstInt))
            {
                List<Annotation2014> remList = new List<Annotation2014>();
                string linkguid = ent.GetLinkGuidGKTR2014(acTrans);
                if (linkguid.Length > 0)
                {
                    for (int i = 0; i < annlstInt.Count; i++)
                    {
                        if (annlstInt[i].LinkGUID == linkguid)
                        {
                            annlst.Add(annlstInt[i]);
                            remList.Add(annlstInt[i]);
                        }
                    }
                    foreach (Annotation2014 ann in remList)
                        annlstInt.Remove(ann);
                }
            }
            return annlst;
        }

        /// <summary>
        /// Finds all 2020 Id Point annotations that belong to the object and optionally removes them from the internal dictionary.
        /// </summary>
        /// <param name="code">TIO code of object.</param>
        /// <param name="ent">Core entity object.</param>
        /// <param name="acTrans">Transaction.</param>
        /// <param name="RemoveFromInternalDictionary">Default is true. False value is used when we do not remove annotation objects during check.</param>
        public List<IdPoint2020> GetIdPoints2020(string code, Entity ent, Transaction acTrans, bool RemoveFromInternalDictionary = true)
        {
            List<IdPoint2020> pointlst = new List<IdPoint2020>();
            string linkguid = ent.GetLinkGuidGKTR2020(acTrans);
            // A GUID shared by several line objects is ambiguous. The first entity asking for it
            // drops it from SameLinkGUIDs and is handled as if it had no GUID. Later entities with
            // that GUID then match by GUID as usual.
            if (SameLinkGUIDs.Contains(linkguid))
            {
                SameLinkGUIDs.Remove(linkguid);
                linkguid = "";
            }
            if (GKTR2020IdPoints.TryGetValue(code, out List<IdPoint2020> pointlstInt))
            {
                List<IdPoint2020> remList = new List<IdPoint2020>();
                if (linkguid.Length > 0)
                {
                    for (int i = 0; i < pointlstInt.Count; i++)
                    {
                        if (pointlstInt[i].LinkGUID == linkguid)
                        {
                            pointlst.Add(pointlstInt[i]);
                            if (RemoveFromInternalDictionary)
                                remList.Add(pointlstInt[i]);
                        }
                    }
                }
                else
                {
                    // With no usable GUID the entity gets a new one in 32-hex-digit format N,
                    // which the geometric pass then writes onto each point it finds. This happens
                    // only when code has a list; otherwise the entity keeps its GUID.
                    linkguid = Guid.NewGuid().ToString("N");
                    ent.SaveLinkGuidGKTR2020(acTrans, linkguid);
                }

                // Geometric pass over all points under code, GUID matches included. A point lying
                // on the polyline or multiline within TopologyTolerance, or on the hatch within
                // IDpointTolerance, is added unless already present and gets the entity GUID saved
                // on its block. Other DXF types match nothing here.
                for (int i = 0; i < pointlstInt.Count; i++)
                {
                    BlockReference blkref = acTrans.GetObject(pointlstInt[i].ObjectId, OpenMode.ForRead) as BlockReference;
                    Point3d pt = blkref.Position;
                    bool IsGood = false;
                    switch (ent.ObjectId.ObjectClass.DxfName)
                    {
                        case "LWPOLYLINE":
                            IsGood = MyExtensions.IsOnPolyline(pt, ent as Polyline, Constants.TopologyTolerance);
                            break;
                        case "MLINE":
                            IsGood = MyExtensions.IsOnMultiLine(pt, ent as Mline, Constants.TopologyTolerance);
                            break;
                        case "HATCH":
                            IsGood = MyExtensions.IsOnHatch(pt, ent as Hatch, Constants.IDpointTolerance);
                            break;
                    }
                    // Contains compares by ObjectId, so a point already found by GUID is not added
                    // twice.
                    if (IsGood && !pointlst.Contains(pointlstInt[i]))
                    {
                        pointlst.Add(pointlstInt[i]);
                        MyExtensions.SaveLinkGuidGKTR2020(blkref, acTrans, linkguid);
                        // The GUID is saved even when the flag is false; only removal from the
                        // internal list is skipped.
                        if (RemoveFromInternalDictionary)
                            remList.Add(pointlstInt[i]);
                    }
                }
                foreach (IdPoint2020 p in remList)
                    pointlstInt.Remove(p);
            }
            return pointlst;
        }

        /// <summary>
        /// Registers a point created after the scan so that later GetIdPoints2020 and orphan checks
        /// see it.
        /// </summary>
        public void AddIdPoint2020(string code, ObjectId objectid, string linkguid)
        {
            if (!GKTR2020IdPoints.ContainsKey(code))
                GKTR2020IdPoints.Add(code, new List<IdPoint2020>());
            GKTR2020IdPoints[code].Add(new IdPoint2020(objectid, linkguid));
        }

        /// <summary>
        /// Obtains all 2020 Dir Point annotations that belong to the Card (HookOnCard) and removes them from the internal dictionary.
        /// </summary>
        /// <param name="code">TIO code HOOK_ON_CARD.</param>
        /// <param name="ent">Core entity object.</param>
        /// <param name="acTrans">Transaction.</param>
        public DirPoint2020[] GetDirPoints2020(string code, Entity ent, Transaction acTrans)
        {
            // Twelve slots, one per direction point number from 1 to 12, filled at index number
            // minus one; unfilled slots stay null. Example: a point numbered 3 lands in index 2.
            DirPoint2020[] dirpointlst = new DirPoint2020[12];
            if (GKTR2020DirPoints.TryGetValue(code, out List<DirPoint2020> dirpointlstInt))
            {
                List<DirPoint2020> remList = new List<DirPoint2020>();
                string linkguid = ent.GetLinkGuidGKTR2020(acTrans);
                if (linkguid.Length > 0)
                {
                    for (int i = 0; i < dirpointlstInt.Count; i++)
                    {
                        if (dirpointlstInt[i].CardGUID == linkguid)
                        {
                            int num = (acTrans.GetObject(dirpointlstInt[i].ObjectId, OpenMode.ForRead) as BlockReference).GetDirPointNumber(acTrans);
                            if (num >= 1 && num <= 12)
                            {
                                string pipeguid = dirpointlstInt[i].PipeGUID;
                                if (NetworkPolylines.ContainsKey(pipeguid))
                                {
                                    // The resolved pipe is stored on the shared DirPoint2020
                                    // object, where SyncCard reads it. If two points carry the
                                    // same number, the later one in the list overwrites the slot.
                                    dirpointlstInt[i].PipeObjectId = NetworkPolylines[pipeguid];
                                    dirpointlst[(num - 1)] = dirpointlstInt[i];
                                }
                            }
                            // Every point tied to this card is removed here, including those
                            // numbered outside 1 to 12 or whose pipe GUID is not in
                            // NetworkPolylines. Such points never reach the result.
                            remList.Add(dirpointlstInt[i]);
                        }
                    }
                    foreach (DirPoint2020 p in remList)
                        dirpointlstInt.Remove(p);
                }
            }
            return dirpointlst;
        }
        /// <summary>
        /// The same lookup as the overload above, repeated over codes 3155 to 3955 (i = 4 gives
        /// "3455") and merged into one array. A later code overwrites any slot an earlier code
        /// filled.
        /// </summary>
        public DirPoint2020[] GetDirPoints2020(Entity ent, Transaction acTrans)
        {
            DirPoint2020[] dirpointlst = new DirPoint2020[12];
            string code = "";
            for (int i = 1; i <= 9; i++)
            {
                code = "3" + i.ToString() + "55";
                if (GKTR2020DirPoints.TryGetValue(code, out List<DirPoint2020> dirpointlstInt))
                {
                    List<DirPoint2020> remList = new List<DirPoint2020>();
                    string linkguid = ent.GetLinkGuidGKTR2020(acTrans);
                    if (linkguid.Length > 0)
                    {
                        for (int k = 0; k < dirpointlstInt.Count; k++)
                        {
                            if (dirpointlstInt[k].CardGUID == linkguid)
                            {
                                int num = (acTrans.GetObject(dirpointlstInt[k].ObjectId, OpenMode.ForRead) as BlockReference).GetDirPointNumber(acTrans);
                                if (num >= 1 && num <= 12)
                                {
                                    string pipeguid = dirpointlstInt[k].PipeGUID;
                                    if (NetworkPolylines.ContainsKey(pipeguid))
                                    {
                                        dirpointlstInt[k].PipeObjectId = NetworkPolylines[pipeguid];
                                        dirpointlst[(num - 1)] = dirpointlstInt[k];
                                    }
                                }
                                remList.Add(dirpointlstInt[k]);
                            }
                        }
                        foreach (DirPoint2020 p in remList)
                            dirpointlstInt.Remove(p);
                    }
                }
            }
            return dirpointlst;
        }

        /// <summary>
        /// The cover block recorded for the card GUID by the constructor, or ObjectId.Null when
        /// none was found.
        /// </summary>
        public ObjectId GetCardWellCover(string cardGUID)
        {
            if (WellCovers.ContainsKey(cardGUID))
            {
                return WellCovers[cardGUID];
            }
            return ObjectId.Null;
        }

        /// <summary>
        /// True when two or more card blocks carried this GUID at scan time.
        /// </summary>
        public bool HasSameCardLinkGuid(string LinkGUID)
        {
            return SameCardLinkGUIDs.Contains(LinkGUID);
        }

        /// <summary>
        /// Collects id points whose names are in LineObjectIdPointNamesList and that are still in
        /// the internal lists, where the GUID is empty or was on no line object at scan time.
        /// Points already claimed by GetIdPoints2020 are not reported, and GUIDs created there are
        /// not added to LinkGUIDs.
        /// </summary>
        public ObjectIdCollection GetOrphanLineObjectIdPoints2020()
        {
            ObjectIdCollection lineobjects = new ObjectIdCollection();
            foreach (string id in MyCommands.DataSet.TIO.LineObjectIdPointNamesList)
                if (GKTR2020IdPoints.ContainsKey(id))
                    foreach (IdPoint2020 idpoint in GKTR2020IdPoints[id])
                        if (idpoint.LinkGUID.Length <= 0 || !LinkGUIDs.Contains(idpoint.LinkGUID))
                            lineobjects.Add(idpoint.ObjectId);
            return lineobjects;
        }
    }

    /// <summary>
    /// Endpoints of a multiline (first and last vertex) or, for any other id, a lightweight
    /// polyline. Copies scaled to Clipper integer coordinates by DefaulDoubleToLongMultiplier are
    /// kept for tolerance tests.
    /// </summary>
    public struct StartEndPoints
    {
        public StartEndPoints(ObjectId PolylineId, Transaction acTrans)
        {
            if (PolylineId.ObjectClass.DxfName == "MLINE")
            {
                Mline pl = acTrans.GetObject(PolylineId, OpenMode.ForRead) as Mline;
                StartPoint = pl.VertexAt(0).ToPoint2d();
                EndPoint = pl.VertexAt(pl.NumberOfVertices - 1).ToPoint2d();
                IsClosed = pl.IsClosed;
            }
            else
            {
                Polyline pl = acTrans.GetObject(PolylineId, OpenMode.ForRead) as Polyline;
                StartPoint = pl.StartPoint.ToPoint2d();
                EndPoint = pl.EndPoint.ToPoint2d();
                IsClosed = pl.Closed;
            }
            StartPoint64 = StartPoint.ToPoint64(Constants.DefaulDoubleToLongMultiplier);
            EndPoint64 = EndPoint.ToPoint64(Constants.DefaulDoubleToLongMultiplier);
            PlineObjectId = PolylineId;
        }
        public Point2d StartPoint { get; }
        public Point2d EndPoint { get; }
        public Clipper2Lib.Point64 StartPoint64 { get; }
        public Clipper2Lib.Point64 EndPoint64 { get; }
        public ObjectId PlineObjectId { get; }
        public bool IsClosed { get; }
        /// <summary>
        /// Returns true when either endpoint of this line lies within the squared tolerance of
        /// either endpoint of sep, and reports that endpoint of this line. The start is tested
        /// first, so when both ends touch, the start is reported; on false, notJoinedLocation is
        /// left unchanged. tol64Sqr is in scaled units squared: with a multiplier of 1000, a
        /// tolerance of 0.01 becomes 10 and is passed as 100.
        /// </summary>
        public bool IsNotJoinedWith(StartEndPoints sep, double tol64Sqr, ref Point2d notJoinedLocation)
        {
            if (Clipper2Lib.Clipper.DistanceSqr(this.StartPoint64, sep.StartPoint64) <= tol64Sqr
                || Clipper2Lib.Clipper.DistanceSqr(this.StartPoint64, sep.EndPoint64) <= tol64Sqr)
            {
                notJoinedLocation = this.StartPoint;
                return true;
            }
            else if (Clipper2Lib.Clipper.DistanceSqr(this.EndPoint64, sep.StartPoint64) <= tol64Sqr
                || Clipper2Lib.Clipper.DistanceSqr(this.EndPoint64, sep.EndPoint64) <= tol64Sqr)
            {
                notJoinedLocation = this.EndPoint;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A block reference position flattened to 2d, with a scaled integer copy for tolerance
    /// comparison.
    /// </summary>
    public struct TopologyPoint2d
    {
        public TopologyPoint2d(ObjectId BlkRefId, Transaction acTrans)
        {
            BlockReference blkRef = acTrans.GetObject(BlkRefId, OpenMode.ForRead) as BlockReference;
            Position = blkRef.Position.ToPoint2d();
            Position64 = Position.ToPoint64(Constants.DefaulDoubleToLongMultiplier);
            ObjectId = BlkRefId;
        }
        public Point2d Position { get; }
        public ObjectId ObjectId { get; }
        public Clipper2Lib.Point64 Position64 { get; }
        /// <summary>
        /// Returns true if the points are equal with tolerance (tol64Sqr).
        /// </summary>
        /// <param name="pointToCompare">Other point to compare.</param>
        /// <param name="tol64Sqr">Squared tolerance.</param>
        public bool isEqual64(TopologyPoint2d pointToCompare, double tol64Sqr)
        {
            return Clipper2Lib.Clipper.DistanceSqr(this.Position64, pointToCompare.Position64) <= tol64Sqr;
        }
    }

    /// <summary>
    /// A layer name paired with a color index.
    /// </summary>
    public struct TopologyLayer
    {
        public TopologyLayer(string name, short colorindex)
        {
            Name = name;
            ColorIndex = colorindex;
        }
        public string Name { get; set; }
        public short ColorIndex { get; set; }
    }

    /// <summary>
    /// A hatch boundary converted to Clipper paths at the default scale, together with its layer;
    /// linearTopology is passed to ToPaths64 unchanged.
    /// </summary>
    public struct TopologyHatch2d
    {
        public TopologyHatch2d(ObjectId HatchId, Transaction acTrans, bool linearTopology = false)
        {
            Hatch hatch = acTrans.GetObject(HatchId, OpenMode.ForRead) as Hatch;
            Paths64 = hatch.ToPaths64(Constants.DefaulDoubleToLongMultiplier, linearTopology);
            Layer = hatch.Layer;
            ObjectId = HatchId;
        }
        public Clipper2Lib.Paths64 Paths64 { get; }
        public string Layer { get; }
        public ObjectId ObjectId { get; }
    }
}
