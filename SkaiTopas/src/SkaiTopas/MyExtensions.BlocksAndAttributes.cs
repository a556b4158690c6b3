/*
 * Extension methods over AutoCAD database objects, all of which run inside a caller's open
 * Transaction. GetTIOrow maps a block reference, hatch, multiline, lightweight polyline or text to
 * a row of the shared MyCommands.DataSet.TIO table through a chain of fallback name lookups. Other
 * methods pair a block reference with the model-space entity that carries the same link GUID, and
 * group closed polylines into outer contours with their holes. The attribute helpers read
 * attribute references into dictionaries, write stored BlockRefParameters back onto a reference,
 * and replace a block definition from a template when its attribute tags differ from the TIO row's
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.LayerManager;
using Autodesk.AutoCAD.Runtime.Interop;
using System.Windows.Forms;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows;
using System.Net.Http;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace SkaiTopas
{
	public static partial class MyExtensions
	{
		/// <summary>
		/// Nuskaito ir suformuoja DataSet.TIO lentelės eilutę iš Id
		/// Jeigu Id blockRef tai pagal jo DynamicBlockName arba Block name. Jeigu Hatch, tai iš layerio arba Pattern
		/// </summary>
		/// <param name="EntId"></param>
		/// <param name="acTrans"></param>
		/// <returns></returns>
		public static SkaiTopasDataSet.TIO_Row GetTIOrow(this ObjectId EntId, Transaction acTrans)
		{
			// The DXF class name picks the lookup rule without opening the object; any type not
			// handled below leaves row null.
			string dxfName = EntId.ObjectClass.DxfName;
			SkaiTopasDataSet.TIO_Row row = null;

			switch (dxfName)
			{
				// OriginName is used so that a dynamic block's instances resolve to their
				// definition's name, not to a per-instance block name.
				case "INSERT": // BlockRef
					BlockReference BlockRef = (BlockReference)acTrans.GetObject(EntId, OpenMode.ForRead);
					string BlName = BlockRef.OriginName();
					row = MyCommands.DataSet.TIO.FindByKodas(BlName);

					break;

				case "HATCH":
					Hatch entHatch = (Hatch)acTrans.GetObject(EntId, OpenMode.ForRead);
					// The hatch pattern name is tried first; the layer name is the fallback only
					// when the pattern name has no TIO row.
					row = MyCommands.DataSet.TIO.FindByKodas(entHatch.PatternName);
                    if (row != null)
                    {
                        break;
                    }
                    row = MyCommands.DataSet.TIO.FindByKodas(entHatch.Layer);

					break;

				case "MLINE":
					Mline entMline = (Mline)acTrans.GetObject(EntId, OpenMode.ForRead);
					// The style is a separate database object and is opened in the same
					// transaction to read its name; the style name takes precedence over the
					// layer.
					MlineStyle mLineStyle = (MlineStyle)acTrans.GetObject(entMline.Style, OpenMode.ForRead);
					string styleName = mLineStyle.Name;
					row = MyCommands.DataSet.TIO.FindByKodas(styleName);
					if (row != null)
					{
						break;
					}
					row = MyCommands.DataSet.TIO.FindByKodas(entMline.Layer);

					break;

				case "LWPOLYLINE":
					Polyline entPoly = (Polyline)acTrans.GetObject(EntId, OpenMode.ForRead);
					// The order is linetype, then layer (skipped for that one layer), then the two
					// fixed-code fallbacks below, which only apply when no row was found.
					row = MyCommands.DataSet.TIO.FindByKodas(entPoly.Linetype);
					if (row == null && entPoly.Layer != "2801") // di linija atitikmuo iš sluoksnio neimamas. Tik iš linijos tipo
					{
						row = MyCommands.DataSet.TIO.FindByKodas(entPoly.Layer);

					}
					if (row != null)
					{
						break;
					}

					if (entPoly.Linetype == "__XY_13")
					{
						row = MyCommands.DataSet.TIO.FindByKodas("_XY");
					}
					if (entPoly.Linetype == "2801_14")
					{
						row = MyCommands.DataSet.TIO.FindByKodas("0001");
					}

					break;
				case "TEXT":
					DBText entText = (DBText)acTrans.GetObject(EntId, OpenMode.ForRead);
					// Text is tried by its own linetype, then layer, then a fixed code for one
					// specific linetype.
					row = MyCommands.DataSet.TIO.FindByKodas(entText.Linetype);
					if (row == null)
					{
						row = MyCommands.DataSet.TIO.FindByKodas(entText.Layer);
					}
					if (row == null && entText.Linetype == "__XY_12")
					{
						row = MyCommands.DataSet.TIO.FindByKodas("_XY");
					}
					break;
            }
			return row;
		}

		/// <summary>
		/// Surando savo poriniuose DWG blokų įterpimų
		/// </summary>
		/// <param name="IdBlockRefId"></param>
		/// <param name="acTrans"></param>
		/// <returns></returns>
		public static ObjectId GetEntityIdByIdBlockRefId(this ObjectId IdBlockRefId, Transaction acTrans)
		{
			// ObjectId.Null is returned when the reference has no link GUID or no matching entity
			// exists, so callers must check IsNull.
			ObjectId ObjId = ObjectId.Null;
			BlockReference BlockRef = (BlockReference)acTrans.GetObject(IdBlockRefId, OpenMode.ForRead);
			string BlockName = BlockRef.OriginName();
			string GuidGKTR2020 = BlockRef.GetLinkGuidGKTR2020(acTrans);
			// An empty GUID means the reference is not linked, so model space is not scanned at
			// all.
			if (GuidGKTR2020.Length > 0)
			{
				BlockTable BT = (BlockTable)acTrans.GetObject(BlockRef.Database.BlockTableId, OpenMode.ForRead);
				BlockTableRecord BTrecord = (BlockTableRecord)acTrans.GetObject(BT[BlockTableRecord.ModelSpace], OpenMode.ForRead);
				foreach (ObjectId id in BTrecord)
				{
					// The filter uses the runtime class name (AcDb...) rather than the DXF name;
					// only polylines, hatches and multilines can be partners.
					if (((id.ObjectClass.Name == "AcDbPolyline") || (id.ObjectClass.Name == "AcDbHatch") || id.ObjectClass.Name == "AcDbMline"))
					{
						Entity Ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
						// A partner must carry the block's origin name as its linetype or its
						// layer, and also share the GUID; the first such entity found wins.
						if (Ent.Linetype == BlockName || Ent.Layer == BlockName)
						{
							string GuidGKTR2020a = Ent.GetLinkGuidGKTR2020(acTrans);
							if (GuidGKTR2020 == GuidGKTR2020a)
							{
								ObjId = Ent.ObjectId;
								break;
							}

						}
					}
				}
			}
			return ObjId;
		}  // GetEntityIdByIdBlockRefId

		/// <summary>
		/// Surändami sąskaitoje esantys kontūrai ir susividuje tarp savęs sugrupuojami tiems kontūrams kurie yra jų viduje
		/// </summary>
		/// <param name="ClosedPolylines"></param>
		/// <param name="acTrans"></param>
		/// <returns></returns>
		public static List<PolylinesPolygon> GetPolylinesPolygon(this ObjectIdCollection ClosedPolylines, Transaction acTrans)
		{
			List<PolylinesPolygon> polygons = new List<PolylinesPolygon>();

			if (ClosedPolylines.Count > 0)
			{
				// isInnerPolyline[i] and outerPolyline_found[i] record, per input index, whether
				// polyline i lies inside another and which one contained it first.
				bool[] isInnerPolyline = new bool[ClosedPolylines.Count];
				ObjectId[] outerPolyline_found = new ObjectId[ClosedPolylines.Count];


				for (int i = 0; i <= ClosedPolylines.Count - 1; i++)
				{
					Polyline PL = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
					bool isIn = false;

					for (int j = 0; j <= ClosedPolylines.Count - 1; j++)
					{
						if (i != j)
						{
							Polyline possibleOuter = (Polyline)acTrans.GetObject(ClosedPolylines[j], OpenMode.ForRead);

							// Both outlines are converted to integer Clipper paths using the
							// shared multiplier, so containment is tested on scaled integer
							// coordinates.
							isIn = Clipper2Lib.DravirioExtension.IsInPolygon(PL.ToPath64(Constants.DefaulDoubleToLongMultiplier), possibleOuter.ToPath64(Constants.DefaulDoubleToLongMultiplier));

							// These are overwritten on each j; since the loop breaks on the first
							// hit, the final value is true only if some other polyline contains i.
							isInnerPolyline[i] = isIn;
							outerPolyline_found[i] = default;
							if (isIn)
							{
								outerPolyline_found[i] = ClosedPolylines[j];
								break; // randai visai užtenku surasti pirmą kontūrą į kurį įeina vidinis kontūras
							}
						}
					}
				}

				// Only polylines not contained in any other become polygons; e.g. A contains B, B
				// contains C: A becomes a polygon, and C joins A only if A was the first container
				// found for C.
				for (int i = 0; i <= ClosedPolylines.Count - 1; i++) // išoriniai kontūrai
				{
					Polyline PL = (Polyline)acTrans.GetObject(ClosedPolylines[i], OpenMode.ForRead);
					if (isInnerPolyline[i] == false)
					{
						PolylinesPolygon polygon = default;
						polygon.OuterPolyline = ClosedPolylines[i];
						polygon.InnerPolylines = new ObjectIdCollection();
						for (int j = 0; j <= ClosedPolylines.Count - 1; j++)   // vidiniai kontūrai
						{
							if (i != j && isInnerPolyline[j])
							{
								// An inner polyline is attached only to the container recorded for
								// it, so each inner appears in at most one polygon.
								if (outerPolyline_found[j] == ClosedPolylines[i])
								{
									polygon.InnerPolylines.Add(ClosedPolylines[j]);
								}
							}
						}
						polygons.Add(polygon);
					}
				}
			}
			return polygons;
		} // end GetPolylinesPolygon

		/// <summary>
		/// The returned polyline is a new in-memory object that is not added to any database; the
		/// caller owns it. For a type other than LWPOLYLINE or MLINE it comes back with no
		/// vertices.
		/// </summary>
		public static Polyline GetAsNewPolyline(this ObjectId PlineOrMlineId, Transaction acTrans)
		{
			Polyline NewPolyline = new Polyline();
			string dxfname = PlineOrMlineId.ObjectClass.DxfName;
			if (dxfname == "LWPOLYLINE")
			{
				Polyline oldPolyline = (Polyline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);
				// Each vertex is copied with its bulge and both widths so arcs and tapered
				// segments keep their shape.
				for (int i = 0; i < oldPolyline.NumberOfVertices; i++)
				{
					NewPolyline.AddVertexAt(i, oldPolyline.GetPoint2dAt(i), oldPolyline.GetBulgeAt(i), oldPolyline.GetStartWidthAt(i), oldPolyline.GetEndWidthAt(i));
				}
				NewPolyline.Closed = oldPolyline.Closed;
				NewPolyline.ColorIndex = oldPolyline.ColorIndex;
				NewPolyline.LineWeight = oldPolyline.LineWeight;
				NewPolyline.LinetypeScale = oldPolyline.LinetypeScale;
				// Linetype and other entity properties not set here keep the new polyline's
				// defaults.
				NewPolyline.Layer = oldPolyline.Layer;

			}
			else if (dxfname == "MLINE")
			{
				Mline mLine = (Mline)acTrans.GetObject(PlineOrMlineId, OpenMode.ForRead);
				// The empty polyline created above is replaced by the one ToPolyline builds from
				// the multiline.
				NewPolyline = mLine.ToPolyline();
			}
			return NewPolyline;
		}
		/// <summary>
		/// Pridedami visi įrašai iš ikitos kolekcijos
		/// </summary>
		/// <param name="ObjIdColl"></param>
		/// <param name="ObjIdCollToAdd"></param>
		public static void AddObjectIdCollection(this ObjectIdCollection ObjIdColl, ObjectIdCollection ObjIdCollToAdd)
		{
			// Union in place: ids already present are skipped, so the target never gains
			// duplicates; Contains scans linearly, so cost grows with both sizes.
			foreach (ObjectId id in ObjIdCollToAdd)
			{
				if (!ObjIdColl.Contains(id))
				{
					ObjIdColl.Add(id);
				}
			}
		}

		/// <summary>
		/// Randamas atributas pagal pavadinimą
		/// </summary>
		/// <returns></returns>
		public static AttributeReference GetAttributeReference(this BlockReference BlockRef, Transaction acTrans, string Tag,OpenMode mode)
		{
			// Returns the first attribute whose tag equals Tag exactly (case-sensitive); null when
			// none matches. Each attribute visited is opened in the given mode, not only the
			// match.
			AttributeReference found = null;
			AttributeCollection attCol = BlockRef.AttributeCollection;
			foreach (ObjectId id in attCol)
			{
				AttributeReference entAtrRef = (AttributeReference)acTrans.GetObject(id, mode);
				if (entAtrRef.Tag == Tag)
				{
					return entAtrRef;
				}
			}
			return found;
		}  // GetAttributeReference

		/// <summary>
		/// Nuskaito blokoįterpimuose esančius atributus
		/// </summary>
		/// <param name="entBlockRef"></param>
		/// <returns></returns>
		public static Dictionary<string, string> GetAllAttribRefValues(this BlockReference BlockRef, Transaction acTrans)
		{
			Dictionary<string, string> atrValues = new Dictionary<string, string>();
			AttributeCollection attCol = BlockRef.AttributeCollection;
			foreach (ObjectId id in attCol)
			{
				AttributeReference entAtrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
				// Dictionary.Add throws if two attributes share a tag; GetAllAttribRefs below
				// keeps every duplicate.
				atrValues.Add(entAtrRef.Tag, entAtrRef.TextString);
			}
			return atrValues;
		}

		/// <summary>
		/// Nurodant, kad gali prisidėti galimai klaidą darančių įrašų, kai atributai turi tokį pačių vardą. Metodas grąžina      id visų kolekcijoje esančių atributų
		/// </summary>
		/// <param name="BlockRef"></param>
		/// <returns></returns>
		public static Dictionary<string, ObjectIdCollection> GetAllAttribRefs(this BlockReference BlockRef, Transaction acTrans)
		{
			Dictionary<string, ObjectIdCollection> atrIds = new Dictionary<string, ObjectIdCollection>();
			AttributeCollection attCol = BlockRef.AttributeCollection;
			foreach (ObjectId id in attCol)
			{
				AttributeReference entAtrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
				string Tag = entAtrRef.Tag;
				// Ids are grouped by tag, so an attribute tag repeated on one reference yields a
				// collection with several ids.
				if (!atrIds.ContainsKey(Tag))
				{
					atrIds.Add(entAtrRef.Tag, new ObjectIdCollection());
				}
				atrIds[Tag].Add(id);
			}
			return atrIds;

		}

		/// <summary>
		/// UpgradeOpen. Nustatomas blokoįterpimas ir jo atributai
		/// </summary>
		/// <param name="BlockRef"></param>
		/// <param name="BlockRefParam"></param>
		public static void SetByParameters(this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam, SkaiTopasDataSet.TIO_Row TIOrow = null)
		{
			// The reference is upgraded to write here, so it must arrive open for read in acTrans.
			BlockRef.UpgradeOpen();
			if (BlockRef.IsDynamicBlock)
			{
				DynamicBlockReferencePropertyCollection dynPropCollection = BlockRef.DynamicBlockReferencePropertyCollection;
				// Stored dynamic property values are copied by matching name; the Origin property
				// is always skipped.
				if (BlockRefParam.IsDynamicBlock)
				{
					foreach (DynamicBlockReferenceProperty dynprop in dynPropCollection)
					{
						foreach (DynamicBlockReferenceProperty dynprop2 in BlockRefParam.BlockRefDynPropColl)
						{
							if (dynprop.PropertyName != "Origin" && dynprop.PropertyName == dynprop2.PropertyName)
							{
								dynprop.Value = dynprop2.Value;
								break;
							}
						}
					}
				}
				else
				{
					// priverčiama perkelti atributą kad vėl būtų rodomas
					if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA") || BlockRefParam.AttribRefParams.ContainsKey("Atskaita"))
					{
						Point3d locationPt;
						if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA"))
						{
							locationPt = BlockRefParam.AttribRefParams["ATSKAITA"].Position;
						}
						else
						{
							locationPt = BlockRefParam.AttribRefParams["Atskaita"].Position;
						}
						// The Position1 X/Y parameters are set to the stored attribute position
						// relative to the insertion point, e.g. stored (105,203) with the block at
						// (100,200) gives X=5, Y=3.
						Point3d pos = BlockRef.Position;
						foreach (DynamicBlockReferenceProperty dynprop in dynPropCollection)
						{
							if (dynprop.PropertyName == "Position1 X")
							{
								dynprop.Value = locationPt.X - pos.X;
							}
							if (dynprop.PropertyName == "Position1 Y")
							{
								dynprop.Value = locationPt.Y - pos.Y;
							}
						}
					}
				}
			}
			foreach (ObjectId id in BlockRef.AttributeCollection)
			{
				AttributeReference entAtrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
				string Tag = entAtrRef.Tag;
				// When the tag has no stored parameter, the TIO row's property map can rename it
				// to the key used in the stored parameters; on a card row, Kort_nr maps to NUMERIS
				// instead.
				if (!BlockRefParam.AttribRefParams.ContainsKey(Tag) && TIOrow != null)
				{
					if (TIOrow.Savybes2020_2014.Keys.Contains(Tag))
					{
						if (TIOrow.IsKortele && Tag == "Kort_nr")
						{
							Tag = "NUMERIS";
						}
						else
						{
							Tag = TIOrow.Savybes2020_2014[Tag];
						}
					}
				}
				if (BlockRefParam.AttribRefParams.ContainsKey(Tag))
				{
					AttribRefParameters ar = BlockRefParam.AttribRefParams[Tag];
					entAtrRef.UpgradeOpen();
					// Rotation, height, position and justification are only written for attributes
					// not locked in the block; AlignmentPoint is applied only for non-BaseLeft
					// justification.
					if (!entAtrRef.LockPositionInBlock)
					{
						entAtrRef.Rotation = ar.Rotation;
						entAtrRef.Height = ar.Height;
						entAtrRef.Position = ar.Position;
						entAtrRef.Justify = ar.Justify;
						if (entAtrRef.Justify != AttachmentPoint.BaseLeft)
						{
							entAtrRef.AlignmentPoint = ar.AlignmentPoint;
						}
					}
					if (entAtrRef.Invisible != ar.Invisible)
					{
						entAtrRef.Invisible = ar.Invisible;
					}
					// The KODAS attribute takes its text from the TIO row's code, not from the
					// stored parameters; when TIOrow is null its text stays unchanged.
					if (Tag != "KODAS")
					{
						// Values are compared first so an attribute whose text already matches is
						// not reassigned.
						if (entAtrRef.TextString != ar.TextString)
						{
							entAtrRef.TextString = ar.TextString;
						}
					}
					else if (TIOrow != null)
					{
                        if (entAtrRef.TextString != TIOrow.Kodas)
						{
                            entAtrRef.TextString = TIOrow.Kodas;
                        }
					}
				}
			}
		}


        /// <summary>
        /// Same steps as the overload above, except that an attribute's Invisible flag is changed
        /// only when changeAttribVisibility is true.
        /// </summary>
        public static void SetByParameters(this BlockReference BlockRef, Transaction acTrans, BlockRefParameters BlockRefParam,bool changeAttribVisibility, SkaiTopasDataSet.TIO_Row TIOrow = null)
        {
            BlockRef.UpgradeOpen();
            if (BlockRef.IsDynamicBlock)
            {
                DynamicBlockReferencePropertyCollection dynPropCollection = BlockRef.DynamicBlockReferencePropertyCollection;
                if (BlockRefParam.IsDynamicBlock)
                {
                    foreach (DynamicBlockReferenceProperty dynprop in dynPropCollection)
                    {
                        foreach (DynamicBlockReferenceProperty dynprop2 in BlockRefParam.BlockRefDynPropColl)
                        {
                            if (dynprop.PropertyName != "Origin" && dynprop.PropertyName == dynprop2.PropertyName)
                            {
                                dynprop.Value = dynprop2.Value;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // priverčiama perkelti atributą kad vėl būtų rodomas
                    if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA") || BlockRefParam.AttribRefParams.ContainsKey("Atskaita"))
                    {
                        Point3d locationPt;
                        if (BlockRefParam.AttribRefParams.ContainsKey("ATSKAITA"))
                        {
                            locationPt = BlockRefParam.AttribRefParams["ATSKAITA"].Position;
                        }
                        else
                        {
                            locationPt = BlockRefParam.AttribRefParams["Atskaita"].Position;
                        }
                        Point3d pos = BlockRef.Position;
                        foreach (DynamicBlockReferenceProperty dynprop in dynPropCollection)
                        {
                            if (dynprop.PropertyName == "Position1 X")
                            {
                                dynprop.Value = locationPt.X - pos.X;
                            }
                            if (dynprop.PropertyName == "Position1 Y")
                            {
                                dynprop.Value = locationPt.Y - pos.Y;
                            }
                        }
                    }
                }
            }
            foreach (ObjectId id in BlockRef.AttributeCollection)
            {
                AttributeReference entAtrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
                string Tag = entAtrRef.Tag;
                if (!BlockRefParam.AttribRefParams.ContainsKey(Tag) && TIOrow != null)
                {
                    if (TIOrow.Savybes2020_2014.Keys.Contains(Tag))
                    {
                        if (TIOrow.IsKortele && Tag == "Kort_nr")
                        {
                            Tag = "NUMERIS";
                        }
                        else
                        {

                            Tag = TIOrow.Savybes2020_2014[Tag];
                        }
                    }
                }
                if (BlockRefParam.AttribRefParams.ContainsKey(Tag))
                {
                    AttribRefParameters ar = BlockRefParam.AttribRefParams[Tag];
                    entAtrRef.UpgradeOpen();
                    if (!entAtrRef.LockPositionInBlock)
                    {
                        entAtrRef.Rotation = ar.Rotation;
                        entAtrRef.Height = ar.Height;
                        entAtrRef.Position = ar.Position;
                        entAtrRef.Justify = ar.Justify;
                        if (entAtrRef.Justify != AttachmentPoint.BaseLeft)
                        {
                            entAtrRef.AlignmentPoint = ar.AlignmentPoint;
                        }
                    }
                    // With changeAttribVisibility false the current visibility of every attribute
                    // is kept, even when the stored parameters differ.
                    if (changeAttribVisibility && entAtrRef.Invisible != ar.Invisible)
                    {
                        entAtrRef.Invisible = ar.Invisible;
                    }
                    if (Tag != "KODAS")
                    {
                        if (entAtrRef.TextString != ar.TextString)
                        {
                            entAtrRef.TextString = ar.TextString;
                        }
                    }
                    else if (TIOrow != null)
                    {
                        if (entAtrRef.TextString != TIOrow.Kodas)
                        {
                            entAtrRef.TextString = TIOrow.Kodas;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Nukopijuoja atributus iš paduoto BlockDef
        /// </summary>
        /// <param name="NewBlockRef"></param>
        /// <param name="acTrans"></param>
        /// <param name="BlockDef"></param>
        public static void NewBlockRefAppendAttribFromBlockDef(this BlockReference NewBlockRef, Transaction acTrans, BlockTableRecord BlockDef)
		{
			// Each attribute definition in BlockDef gets a new attribute reference placed through
			// NewBlockRef.BlockTransform, so attributes follow the reference's insertion point,
			// scale and rotation.
			foreach (ObjectId id1 in BlockDef)
			{
				if (id1.ObjectClass.DxfName == "ATTDEF")
				{
					AttributeDefinition entAtrDef = (AttributeDefinition)acTrans.GetObject(id1, OpenMode.ForRead);
					AttributeReference entAtrReference = new AttributeReference();
					entAtrReference.SetAttributeFromBlock(entAtrDef, NewBlockRef.BlockTransform);
					NewBlockRef.AttributeCollection.AppendAttribute(entAtrReference);
					// The new attribute is registered with the transaction so it is committed or
					// rolled back together with the reference.
					acTrans.AddNewlyCreatedDBObject(entAtrReference, true);
				}
			}
		}

		/// <summary>
		/// Atnaujinamas kartografinis simbolis pagal TIO lentelės eilutę. Kai lentelėje atsiranda naujų simbolio atributų,
		/// arba kai atkeliauja naujas simbolis iš ETAP.
		/// </summary>
		/// <param name="BlockDef"></param>
		/// <param name="TIOrow"></param>
		/// <param name="acTrans"></param>
		/// <param name="BT"></param>
		/// <returns></returns>
		public static BlockTableRecord RenewByTemplate(this BlockTableRecord BlockDef, SkaiTopasDataSet.TIO_Row TIOrow, Transaction acTrans, BlockTable BT)
		{
			bool NewAtribsRequired = false;
			List<String> NewAtribTags = new List<string>();
			// NewAtribTags starts as the TIO row's required tags; each tag found in the definition
			// is removed, so whatever remains is missing from the block.
			NewAtribTags.AddRange(TIOrow.SavybiuSarasas.ToArray());
			foreach (ObjectId id in BlockDef)
			{
				if (id.ObjectClass.DxfName == "ATTDEF")
				{
					AttributeDefinition entAtrDef = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
					string Tag = entAtrDef.Tag;
					if (NewAtribTags.Contains(Tag))
					{
						NewAtribTags.Remove(Tag);
					}
					// A definition tag that is absent from the row's list also forces replacement;
					// the scan stops there because the decision is already made.
					if (!TIOrow.SavybiuSarasas.Contains(Tag))
					{
						NewAtribsRequired = true;
						break;
					}
				}
			}

			// E.g. required {A,B} with definition {A} leaves B and triggers replacement;
			// definition {A,B,C} triggers it through C; only an exact tag match keeps the block.
			if (NewAtribsRequired || NewAtribTags.Count > 0)
			{
				CopyReplaceBlockFromTemplateDatabase(BlockDef.Database, acTrans, TIOrow.Kodas);
			}

			// The record is fetched again by the row's code, so callers should use the returned
			// record, not BlockDef, after a possible replacement.
			return (BlockTableRecord)acTrans.GetObject(BT[TIOrow.Kodas], OpenMode.ForRead);
		}

		/// <summary>
		/// Gaunami bloko atributų vardai
		/// </summary>
		/// <returns></returns>
		public static System.Collections.Generic.HashSet<string> GetAttributeTags(this BlockTableRecord BlockDef, Transaction acTrans)
		{
			// A HashSet is used, so a tag defined more than once is listed once.
			HashSet<string> Tags = new HashSet<string>();
			// visų atributų atributai
			foreach (ObjectId id in BlockDef)
			{
				if (id.ObjectClass.DxfName == "ATTDEF")
				{
					AttributeDefinition entAtrDef = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
					Tags.Add(entAtrDef.Tag);
				}
			}

			return Tags;
		}

		/// <summary>
		/// Gaunami BlockDef esančių atributų matomumas
		/// </summary>
		/// <param name="BlockDef"></param>
		/// <param name="acTrans"></param>
		/// <returns></returns>
		public static Dictionary<string,bool> GetBlockAttribDefsVisibility(this BlockTableRecord BlockDef, Transaction acTrans)
		{
			// Values are true for visible attributes (the negated Invisible flag); when a tag
			// repeats, the first definition found wins.
			Dictionary<string,bool> Tags = new Dictionary<string,bool>();
			// visų atributų atributai
			foreach (ObjectId id in BlockDef)
			{
				if (id.ObjectClass.DxfName == "ATTDEF")
				{
					AttributeDefinition entAtrDef = (AttributeDefinition)acTrans.GetObject(id, OpenMode.ForRead);
					string Tag = entAtrDef.Tag;
					if (!Tags.ContainsKey(Tag))
					{
						Tags.Add(entAtrDef.Tag, !entAtrDef.Invisible);
					}
				}
			}

			return Tags;
		}
		public static Dictionary<string, bool> GetBlockRefAttribRefsVisibility(this BlockReference BlockRef, Transaction acTrans)
		{
			// Same mapping as for definitions but read from the reference's own attributes, so it
			// reflects per-instance visibility.
			Dictionary<string, bool> Tags = new Dictionary<string, bool>();
			// visų atributų atributai
			foreach (ObjectId id in BlockRef.AttributeCollection)
			{
				AttributeReference entAtrRef = (AttributeReference)acTrans.GetObject(id, OpenMode.ForRead);
				string Tag = entAtrRef.Tag;
				if (!Tags.ContainsKey(Tag))
				{
					Tags.Add(entAtrRef.Tag, !entAtrRef.Invisible);
				}
			}
			return Tags;
		}

		/// <summary>
		/// Grąžinamas dinamiškai kintančio simbolio vardas. Kuris  Dynamic Block Name ir garantuotai visada į DataSet.TIO nenurodytų, kad įrašas
		/// yra dinaminis. nes generuojasi iš JSON (OnlineTio)
		/// Jeigu ne dinaminis, grąžinamas Name
		/// </summary>
		/// <param name="BlockRef"></param>
		/// <returns></returns>
		public static string OriginName(this BlockReference BlockRef)
		{
			if (!BlockRef.IsDynamicBlock)
			{
				return BlockRef.Name;
			}
			// A dynamic reference's own Name can be that of an anonymous block, so the name is
			// read from its dynamic block definition; ObjectId.GetObject opens it without the
			// caller's transaction object.
			ObjectId dynObjectId = BlockRef.DynamicBlockTableRecord;
			SymbolTableRecord DynBlock = (BlockTableRecord)dynObjectId.GetObject(OpenMode.ForRead);
			return DynBlock.Name;
		}

		/// <summary>
		/// Grąžinama altitudė. Ir BlockRef Z koordinatė ir Atributo Altitude vadinamas atributas.
		/// Jeigu neįmanoma nuskaityti. Grąžinama 0
		/// </summary>
		/// <param name="BlockRef"></param>
		/// <param name="acTrans"></param>
		/// <returns></returns>
		public static double GetZ(this BlockReference BlockRef, Transaction acTrans)
		{
			// Position.Z is the default result and is kept when there is no Altitude attribute or
			// its text does not parse, e.g. text "abc" returns Position.Z.
			double Z = BlockRef.Position.Z;
			AttributeReference Altitude = BlockRef.GetAttributeReference(acTrans, "Altitude", OpenMode.ForRead);
			if (Altitude != null)
			{
				double altitudeZ = ToMyDouble(Altitude.TextString, out bool ok); // metoda jau paiso tiek kablelį, tiek tašką
				if (ok)
				{
					Z = altitudeZ;
				}
			}
			return Z;
		}

	} //End of class

}  //End of namespace
