/*
 * Commands that annotate the active drawing, each working inside its own transaction.
 * SKADA_3x09_Duomenys and SKADA_NuotekuTinklo_Duomenys select entities through a filter built from
 * configured name sets. They copy a label block from the SKada template database when the drawing
 * lacks it, then insert one reference per selected entity, scaled by LTSCALE, and fill its
 * attributes. SKADA_VamzdynoGylis reads four Altitude attributes from picked blocks and writes an
 * average depth as text. The remaining commands prepare a block's environment in a committed
 * transaction, then hand insertion to InsertMyBlocksJig.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Gis.Map;
using Autodesk.Gis.Map.Constants;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map.Utilities;
using Clipper2Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Forms;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcPl = Autodesk.AutoCAD.PlottingServices;
using AcPnt = Autodesk.AutoCAD.Geometry;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcWnd = Autodesk.AutoCAD.Windows;
using AppException = Autodesk.AutoCAD.Runtime.Exception;
using ColorCad = Autodesk.AutoCAD.Colors.Color;
using DatabaseServices = Autodesk.AutoCAD.DatabaseServices;
using DockStyle = System.Windows.Forms.DockStyle;
using WinColor = System.Drawing.Color;
using WinPoint = System.Drawing.Point;

namespace SkaiTopas {
	public partial class MyDwgSubroutines {
		public void SKADA_3x09_Duomenys() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Editor ed = mDoc.Editor;
			Database db = mDoc.Database;
			HashSet<string> kortelesBlokuVardai = MyCommands.DataSet.TIO.CardNamesList;
			/* Užpildome AutoCAD api reikalingą filtrą blokų atrinkimui */
			TypedValue[] acTypValAr = new TypedValue[kortelesBlokuVardai.Count + 5];
			// Five fixed entries (open AND, INSERT type, open OR, close OR, close AND) plus one
			// block-name entry (group code 2) per card name. With two names the names sit at
			// indices 3 and 4, OR> at 5 and AND> at 6, filling all 7 slots.
			acTypValAr.SetValue(new TypedValue(-4, "<AND"), 0);
			acTypValAr.SetValue(new TypedValue(0, "INSERT"), 1);
			acTypValAr.SetValue(new TypedValue(-4, "<OR"), 2);
			// idx starts at the open-OR slot and is incremented before each write, so after the
			// loop it points at the last name written.
			int idx = 2;
			foreach (string cardName in kortelesBlokuVardai) {
				idx++;
				acTypValAr.SetValue(new TypedValue(2, cardName), idx);
			}
			acTypValAr.SetValue(new TypedValue(-4, "OR>"), idx + 1);
			acTypValAr.SetValue(new TypedValue(-4, "AND>"), idx + 2);
			PromptSelectionOptions opts = new PromptSelectionOptions();
			opts.MessageForAdding = "" +
						"\nParink EO „Šulinį / kamerą aprašantis taškas“ (įvesk _ALL visiems): "
			;
			SelectionFilter filter = new SelectionFilter(acTypValAr);
			PromptSelectionResult res = ed.GetSelection(opts, filter);
			// A cancelled selection ends the command before any transaction is opened.
			if (res.Status == PromptStatus.OK) {
				using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
					BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
					BlockTableRecord acBlkTblRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
					db.SetLayer(acTrans, "pazymejimai_NuotSalinTinkl", 7, "continuous", -3, "Nuotekų šalinimo tinklo kadastro duomenys", true);
					string NewBlockName = "NuotSalinTinkl_Sulinys";
					foreach (SelectedObject selectedItem in res.Value) {
						ObjectId idBlockRef = selectedItem.ObjectId;
						BlockReference pt = (BlockReference)acTrans.GetObject(idBlockRef, OpenMode.ForRead);
						KadastroDuomenys3x09 sulinioDuomenys = new KadastroDuomenys3x09(pt, acTrans);
						// The definition is copied at most once per run: after the first copy the
						// block table has the name, and later items reuse it.
						if (!acBlkTbl.Has(NewBlockName)) {
							db.CopyReplaceBlockFromTemplateDatabase(acTrans, NewBlockName, MyCommands.SKadaTemplateDatabase);
						}
						ObjectId blockTableRecId = acBlkTbl[NewBlockName];
						BlockTableRecord blkRecDef = (BlockTableRecord)acTrans.GetObject(blockTableRecId, OpenMode.ForRead);
						// Each label is placed at the insertion point of the selected block.
						BlockReference blkRef = new BlockReference(pt.Position, blkRecDef.ObjectId);
						blkRef.SetDatabaseDefaults();
						// Uniform scale equal to the drawing's LTSCALE.
						blkRef.ScaleFactors = new Scale3d(db.Ltscale);
						acBlkTblRec.AppendEntity(blkRef);
						// Prisega prie transakcijos objekto
						acTrans.AddNewlyCreatedDBObject(blkRef, true);
						// Attribute references are appended from the definition first, then filled
						// with the values KadastroDuomenys3x09 read from the selected block.
						blkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, blkRecDef);
						blkRef.FillAttribRefValues2020(acTrans, sulinioDuomenys.ToDataDictionary());
					}
					// One commit covers every inserted label; an exception before it leaves none
					// of them in the drawing.
					acTrans.Commit();
				}
			}
		}

		/// <summary>
		/// Picks come in a fixed order: pipe start altitude, ground at start, pipe end altitude,
		/// ground at end. Any cancelled pick, missing Altitude attribute or non-numeric value stops
		/// the chain silently; the transaction is still committed, with nothing added.
		/// </summary>
		public void SKADA_VamzdynoGylis() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Editor ed = mDoc.Editor;
			Database db = mDoc.Database;
			using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
				string attributeTag = "Altitude";
				PromptEntityOptions opts = new PromptEntityOptions("" +
					"\nParink vamzdžio pradžios aukščio tašką: "
				);
				opts.SetRejectMessage("" +
					"\nParink tik bloką! "
				);
				// Only block references are accepted; the same options object serves all four
				// picks, with only its message changed.
				opts.AddAllowedClass(typeof(BlockReference), true);
				PromptEntityResult pasirinktasTaskasRes = ed.GetEntity(opts);
				if (pasirinktasTaskasRes.Status == PromptStatus.OK) {
					BlockReference ptVamzdPr = (BlockReference)acTrans.GetObject(pasirinktasTaskasRes.ObjectId, OpenMode.ForRead);
					AttributeReference atVamzdPr = ptVamzdPr.GetAttributeReference(acTrans, attributeTag, OpenMode.ForRead);
					if (atVamzdPr != null) {
						string aukstPradString = atVamzdPr.TextString;
						if (aukstPradString.IsNumeric()) {
							double aukstPrad = aukstPradString.ToMyDouble(out bool vf);
							opts.Message = "" +
						"\nParink vamzdžio pradžios žemės paviršiaus aukščio tašką: "
							;
							pasirinktasTaskasRes = ed.GetEntity(opts);
							if (pasirinktasTaskasRes.Status == PromptStatus.OK) {
								AttributeReference atPrZemP = ((BlockReference)acTrans.GetObject(pasirinktasTaskasRes.ObjectId, OpenMode.ForRead)).GetAttributeReference(acTrans, attributeTag, OpenMode.ForRead);
								if (atPrZemP != null) {
									string aukstPradZemP = atPrZemP.TextString;
									if (aukstPradZemP.IsNumeric()) {
										double aukstPradZP = aukstPradZemP.ToMyDouble(out vf);
										opts.Message = "\nParink vamzdžio galo aukščio tašką: ";
										pasirinktasTaskasRes = ed.GetEntity(opts);
										if (pasirinktasTaskasRes.Status == PromptStatus.OK) {
											BlockReference ptVamzdGalas = (BlockReference)acTrans.GetObject(pasirinktasTaskasRes.ObjectId, OpenMode.ForRead);
											AttributeReference atVamzdGalas = ptVamzdGalas.GetAttributeReference(acTrans, attributeTag, OpenMode.ForRead);
											if (atVamzdGalas != null) {
												string aukstGalString = atVamzdGalas.TextString;
												if (aukstGalString.IsNumeric()) {
													double aukstGal = aukstGalString.ToMyDouble(out vf);
													opts.Message = "" +
												"\nParink vamzdžio galo žemės paviršiaus aukščio tašką: "
													;
													pasirinktasTaskasRes = ed.GetEntity(opts);
													if (pasirinktasTaskasRes.Status == PromptStatus.OK) {
														AttributeReference atGalZemP = ((BlockReference)acTrans.GetObject(pasirinktasTaskasRes.ObjectId, OpenMode.ForRead)).GetAttributeReference(acTrans, attributeTag, OpenMode.ForRead);
														if (atGalZemP != null) {
															string aukstGalasZemP = atGalZemP.TextString;
															if (aukstGalasZemP.IsNumeric()) {
																double aukstGalP = aukstGalasZemP.ToMyDouble(out vf);
																// Average of the two ground-minus-pipe differences:
																// pipe 100.20 under ground 101.70 and pipe 99.80
																// under ground 101.50 give (1.50 + 1.70) / 2 = 1.60.
																double vidutinisGylis = ((aukstPradZP - aukstPrad) + (aukstGalP - aukstGal)) / 2;
																BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
																BlockTableRecord acBlkTblRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
																db.SetLayer(acTrans, "_SKADA_VAMZDYNU_GYLIAI", 7, "continuous", -3, "Vamzdynų gyliai", true);
																DBText gylioText = new DBText();
																gylioText.SetDatabaseDefaults();
																gylioText.ColorIndex = 256;
																gylioText.Linetype = "ByLayer";
																gylioText.LineWeight = LineWeight.ByLayer;
																// Text height follows LTSCALE, as the block scale
																// does in the other commands.
																gylioText.Height = db.Ltscale;
																gylioText.TextString = "gylis = " + vidutinisGylis.AsString(2);
																// Midpoint of the two pipe points: the start plus
																// half the start-to-end vector. The ground points
																// play no part in placement.
																gylioText.Position = ptVamzdPr.Position + ptVamzdPr.Position.GetVectorTo(ptVamzdGalas.Position).DivideBy(2);
																acBlkTblRec.AppendEntity(gylioText);
																// Prisega prie transakcijos objekto
																acTrans.AddNewlyCreatedDBObject(gylioText, true);
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				acTrans.Commit();
			}
		}

		public void SKADA_NuotekuTinklo_Duomenys() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Editor ed = mDoc.Editor;
			Database db = mDoc.Database;
			HashSet<string> nuotLinijuTipai = MyCommands.DataSet.TIO.VFLtinkluLinijos;
			/* Užpildome AutoCAD api reikalingą filtrą blokų atrinkimui */
			TypedValue[] acTypValAr = new TypedValue[nuotLinijuTipai.Count + 5];
			// Same layout as the block filter above, but group code 6 matches the linetype name,
			// so only lightweight polylines drawn with one of the configured linetypes can be
			// selected.
			acTypValAr.SetValue(new TypedValue(-4, "<AND"), 0);
			acTypValAr.SetValue(new TypedValue(0, "LWPOLYLINE"), 1);
			acTypValAr.SetValue(new TypedValue(-4, "<OR"), 2);
			int idx = 2;
			foreach (string linija in nuotLinijuTipai) {
				idx++;
				acTypValAr.SetValue(new TypedValue(6, linija), idx);
			}
			acTypValAr.SetValue(new TypedValue(-4, "OR>"), idx + 1);
			acTypValAr.SetValue(new TypedValue(-4, "AND>"), idx + 2);
			PromptSelectionOptions opts = new PromptSelectionOptions();
			opts.MessageForAdding = "" +
						"\nParink vandentiekio arba nuotekų šalinimo tinklo liniją (įvesk _ALL visoms): "
			;
			SelectionFilter filter = new SelectionFilter(acTypValAr);
			// Running label number shared across rounds; it starts at 1 and continues from where
			// the previous round stopped.
			int zymejimoPpradzia = 1;
			PromptSelectionResult res;
			// Each successful selection starts a round with its own transaction and commit;
			// cancelling the selection ends the command.
			while ((res = ed.GetSelection(opts, filter)).Status == PromptStatus.OK) {
				using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
					PromptIntegerOptions acPromptIntegerOpts = new PromptIntegerOptions("" +
						"\nĮrašyk žymėjimo plane pradžios numerį: "
					);
					acPromptIntegerOpts.AllowZero = false;
					acPromptIntegerOpts.AllowNegative = false;
					acPromptIntegerOpts.DefaultValue = zymejimoPpradzia;
					acPromptIntegerOpts.UseDefaultValue = true;
					acPromptIntegerOpts.AllowNone = false;
					// Zero and negative numbers are refused and an empty answer returns the
					// default, so a typed value resets the sequence for this round only and the
					// next round defaults to the continued count. Esc ends the command.
					PromptIntegerResult pradziosRes = ed.GetInteger(acPromptIntegerOpts);
					if (pradziosRes.Status != PromptStatus.OK) {
						// Breaking here disposes this round's transaction uncommitted before
						// anything was written in it; earlier rounds stay committed.
						break;
					}
					zymejimoPpradzia = pradziosRes.Value;
					BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
					BlockTableRecord acBlkTblRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
					db.SetLayer(acTrans, "pazymejimai_VandNuotSalinTinkl", 7, "continuous", -3, "Vandentiekio arba nuotekų šalinimo tinklo kadastro duomenys", true);
					string NewBlockName = "NuotSalinTinkl_NuotLinAtkarpa";
					// Only these XData keys are requested from each polyline.
					List<string> aptiktosSavybes = new List<string> { "Medziaga", "Diam_isor", "Diam_vid" };
					foreach (SelectedObject selectedItem in res.Value) {
						ObjectId plineId = selectedItem.ObjectId;
						Polyline pline = (Polyline)acTrans.GetObject(plineId, OpenMode.ForRead);
						string prefiksas = "";
						// Prefix from the start of the linetype name: 36 gives F-, 37 gives L-, 35
						// gives V-; any other linetype gets no prefix.
						if (pline.Linetype.StartsWith("36")) {
							prefiksas = "F-";
						} else if (pline.Linetype.StartsWith("37")) {
							prefiksas = "L-";
						} else if (pline.Linetype.StartsWith("35")) {
							prefiksas = "V-";
						}
						Dictionary<string, string> xDataValues = pline.GetXDataValuesGKTR2020(aptiktosSavybes);
						if (!acBlkTbl.Has(NewBlockName)) {
							db.CopyReplaceBlockFromTemplateDatabase(acTrans, NewBlockName, MyCommands.SKadaTemplateDatabase);
						}
						ObjectId blockTableRecId = acBlkTbl[NewBlockName];
						BlockTableRecord blkRecDef = (BlockTableRecord)acTrans.GetObject(blockTableRecId, OpenMode.ForRead);
						// The insertion point comes from the polyline's GetIdBlockRefPosition
						// extension.
						BlockReference blkRef = new BlockReference(pline.GetIdBlockRefPosition(), blkRecDef.ObjectId);
						blkRef.SetDatabaseDefaults();
						blkRef.ScaleFactors = new Scale3d(db.Ltscale);
						acBlkTblRec.AppendEntity(blkRef);
						// Prisega prie transakcijos objekto
						acTrans.AddNewlyCreatedDBObject(blkRef, true);
						blkRef.NewBlockRefAppendAttribFromBlockDef(acTrans, blkRecDef);
						// Ilgis is the drawn polyline length, not an XData value.
						Dictionary<string, string> atributuSpinta = new Dictionary<string, string> {
								{ "Ilgis", pline.Length.AsString(2) }
						};
						// Medziaga is passed on even when its value is empty.
						if (xDataValues.ContainsKey("Medziaga")) {
							atributuSpinta.Add("Medziaga", xDataValues["Medziaga"]);
						}
						// The outer diameter wins. The inner one is used only when the outer is
						// missing or empty, and with both empty no Skersmuo is set.
						if (xDataValues.ContainsKey("Diam_isor") && xDataValues["Diam_isor"].Length > 0) {
							atributuSpinta.Add("Skersmuo", xDataValues["Diam_isor"]);
						} else if (xDataValues.ContainsKey("Diam_vid") && xDataValues["Diam_vid"].Length > 0) {
							atributuSpinta.Add("Skersmuo", xDataValues["Diam_vid"]);
						}
						// Numbers follow selection order: start 5 with three lines of a 36
						// linetype gives F-5, F-6 and F-7, and the next round offers 8 as its
						// default.
						atributuSpinta.Add("Zymejimas", prefiksas + zymejimoPpradzia.ToString());
						zymejimoPpradzia++;
						blkRef.FillAttribRefValues2020(acTrans, atributuSpinta);
					}
					// Įrašome duomenis į modelį
					acTrans.Commit();
				}
			}
		}

		/// <summary>
		/// Prepares the environment for db_Laiptu-kryptis and commits it, then starts the insertion
		/// jig with the same block name. The jig runs after the commit, outside this transaction.
		/// </summary>
		public void SKADA_LaiptuKryptis() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = mDoc.Database;
			using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
				SKADASetBlockEnvironment(db, acTrans, "db_Laiptu-kryptis", "laiptai", 1);
				acTrans.Commit();
			}
			InsertMyBlocksJig("db_Laiptu-kryptis", false, true);
		}

		/// <summary>
		/// Same two-step pattern for db_Durys, with "langai-durys" as the second string argument.
		/// </summary>
		public void SKADA_Durys() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = mDoc.Database;
			using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
				SKADASetBlockEnvironment(db, acTrans, "db_Durys", "langai-durys", 1);
				acTrans.Commit();
			}
			InsertMyBlocksJig("db_Durys", false, true);
		}

		/// <summary>
		/// Same pattern for db_Langas, sharing "langai-durys" with the other commands below.
		/// </summary>
		public void SKADA_Langas() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = mDoc.Database;
			using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
				SKADASetBlockEnvironment(db, acTrans, "db_Langas", "langai-durys", 1);

				acTrans.Commit();
			}
			InsertMyBlocksJig("db_Langas", false, true);
		}

		/// <summary>
		/// Same pattern for db_Anga.
		/// </summary>
		public void SKADA_Anga() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = mDoc.Database;
			using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
				SKADASetBlockEnvironment(db, acTrans, "db_Anga", "langai-durys", 1);

				acTrans.Commit();
			}
			InsertMyBlocksJig("db_Anga", false, true);
		}

		/// <summary>
		/// Same pattern for db_Durys-medineje-pertvaroje.
		/// </summary>
		public void SKADA_DurysMedPertv() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = mDoc.Database;
			using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
				SKADASetBlockEnvironment(db, acTrans, "db_Durys-medineje-pertvaroje", "langai-durys", 1);

				acTrans.Commit();
			}
			InsertMyBlocksJig("db_Durys-medineje-pertvaroje", false, true);
		}

		/// <summary>
		/// Same pattern for db_Langas-medineje-pertvaroje; the block name passed to
		/// SKADASetBlockEnvironment and InsertMyBlocksJig must match.
		/// </summary>
		public void SKADA_LangasMedPertv() {
			Document mDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = mDoc.Database;
			using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
				SKADASetBlockEnvironment(db, acTrans, "db_Langas-medineje-pertvaroje", "langai-durys", 1);

				acTrans.Commit();
			}
			InsertMyBlocksJig("db_Langas-medineje-pertvaroje", false, true);
		}
	}
}
