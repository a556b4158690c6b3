/*
 * Builds a length report for linear objects, grouped first by the entity's integer code and then
 * by a property text assembled from its XData. Each Prideti call adds one entity. It derives the
 * property key, takes an attribute length from Ilgis and a drawn length from the geometry, and
 * adds both to the matching ITOataskaita row. That row updates its per-property ITOilgis and its
 * own totals, while the outer object keeps report-wide totals. The code, property and overall sums
 * only agree while every addition goes through Prideti.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Clipper2Lib;
using static System.Net.Mime.MediaTypeNames;

namespace SkaiTopas {
	public class IITLO_ataskaita {
		public string AtaskaitosPavadinimas { get; }

		/// <summary>
		/// Keyed and sorted by code, so rows come out in ascending code order; Prideti adds an
		/// empty row the first time a code is seen.
		/// </summary>
		public SortedDictionary<int, ITOataskaita> Ataskaita { get; set; }

		public double BendrasIlgisLinijose { get; set; }
		public double BendrasIlgisAtributuose { get; set; }

		public IITLO_ataskaita() {
			Ataskaita = new SortedDictionary<int, ITOataskaita>();
			BendrasIlgisLinijose = 0;
			BendrasIlgisAtributuose = 0;
			AtaskaitosPavadinimas = "Išmatuotų inžinerinių tinklų linijinių objektų ataskaita";
		}

		/// <summary>
		/// tiklsumas is the number of decimals both lengths are rounded to before they are added,
		/// so every total is a sum of rounded values.
		/// </summary>
		public void Prideti(Transaction acTrans, Entity Ent, TIOentity TIOent, int tiklsumas) {
			int kodasInt = TIOent.Code.ToMyInteger(out bool vf1);
			double ilgisLinijoje = 0;
			double ilgisAtribute = 0;
			if (!Ataskaita.ContainsKey(kodasInt)) {
				Ataskaita.Add(kodasInt, new ITOataskaita());
			}
			string savybe = "";
			// The property key is built piece by piece: Kiekis "2", Medziaga "PE", Diam_vid "100"
			// and Diam_isor "110" give "2×PE 100/110". Kiekis is written only when it is numeric
			// and greater than 1.
			if (TIOent.XDATAValueCollection.ContainsKey("Kiekis") && TIOent.XDATAValueCollection["Kiekis"].Length > 0 && TIOent.XDATAValueCollection["Kiekis"].IsNumeric() && TIOent.XDATAValueCollection["Kiekis"].ToMyInteger(out bool vf) > 1) {
				savybe = TIOent.XDATAValueCollection["Kiekis"] + "×";
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Medziaga") && TIOent.XDATAValueCollection["Medziaga"].Length > 0) {
				savybe = savybe + TIOent.XDATAValueCollection["Medziaga"] + " ";
			}
			// Diameters are used only when both keys exist; if only one of the two values is
			// filled, that value is written alone without a slash.
			if (TIOent.XDATAValueCollection.ContainsKey("Diam_isor") && TIOent.XDATAValueCollection.ContainsKey("Diam_vid")) {
				bool yraVidinisDiametras = false;
				if (TIOent.XDATAValueCollection["Diam_vid"].Length > 0) {
					savybe += TIOent.XDATAValueCollection["Diam_vid"];
					yraVidinisDiametras = true;
				}
				if (TIOent.XDATAValueCollection["Diam_isor"].Length > 0) {
					if (yraVidinisDiametras) {
						savybe = savybe + "/" + TIOent.XDATAValueCollection["Diam_isor"];
					} else {
						savybe += TIOent.XDATAValueCollection["Diam_isor"];
					}

				}
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Itampa") && TIOent.XDATAValueCollection["Itampa"].Length > 0) {
				// For code 3103 Itampa is joined with a slash; for any other code it is appended
				// directly.
				if (kodasInt == 3103) {
					savybe = savybe + "/" + TIOent.XDATAValueCollection["Itampa"];
				} else {
					savybe += TIOent.XDATAValueCollection["Itampa"];
				}
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Izol_stor") && TIOent.XDATAValueCollection["Izol_stor"].Length > 0) {
				savybe = savybe + "/" + TIOent.XDATAValueCollection["Izol_stor"];
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Slegis_kat") && TIOent.XDATAValueCollection["Slegis_kat"].Length > 0) {
				savybe = savybe + " " + TIOent.XDATAValueCollection["Slegis_kat"];
			}
			if (TIOent.XDATAValueCollection.ContainsKey("Ilgis") && TIOent.XDATAValueCollection["Ilgis"].Length > 0) {
				string ilgisString = TIOent.XDATAValueCollection["Ilgis"];
				// A missing or non-numeric Ilgis leaves the attribute length at 0.
				if (ilgisString.IsNumeric()) {
					ilgisAtribute = Math.Round(ilgisString.ToMyDouble(out bool vf2), tiklsumas);
				}
			}
			ObjectId idEnt = Ent.ObjectId;
			Polyline? pline = null;
			// Only lightweight polylines and multilines get a measured length, a multiline through
			// its ToPolyline result; any other entity type adds 0 as drawn length.
			if (idEnt.ObjectClass.DxfName == "LWPOLYLINE") {
				pline = (Polyline)acTrans.GetObject(idEnt, OpenMode.ForRead);
			} else if (idEnt.ObjectClass.DxfName == "MLINE") {
				pline = ((Mline)acTrans.GetObject(idEnt, OpenMode.ForRead)).ToPolyline();
			}
			if (pline is not null) {
				ilgisLinijoje = Math.Round(pline.Length, tiklsumas);
			}
			Ataskaita[kodasInt].Prideti(savybe, ilgisLinijoje, ilgisAtribute);
			BendrasIlgisLinijose += ilgisLinijoje;
			BendrasIlgisAtributuose += ilgisAtribute;
		}

		public class ITOilgis {
			public ITOilgis() {
				IlgisLinijose = 0;
				IlgisAtributuose = 0;
			}

			public double IlgisLinijose { get; set; }
			public double IlgisAtributuose { get; set; }
		}

		/// <summary>
		/// One row per code: Savybes splits it by property key in sorted order, and the Viso fields
		/// hold the row totals.
		/// </summary>
		public class ITOataskaita {
			public ITOataskaita() {
				Savybes = new SortedDictionary<string, ITOilgis>();
				IlgisLinijoseViso = 0;
				IlgisAtributuoseViso = 0;
			}

			public SortedDictionary<string, ITOilgis> Savybes { get; set; }
			public double IlgisLinijoseViso { get; set; }
			public double IlgisAtributuoseViso { get; set; }

			public void Prideti(string savybe, double ilgisLinijoje, double ilgisAtribute) {
				if (!Savybes.ContainsKey(savybe)) {
					Savybes.Add(savybe, new ITOilgis());
				}
				Savybes[savybe].IlgisLinijose = Savybes[savybe].IlgisLinijose + ilgisLinijoje;
				Savybes[savybe].IlgisAtributuose = Savybes[savybe].IlgisAtributuose + ilgisAtribute;
				IlgisLinijoseViso += ilgisLinijoje;
				IlgisAtributuoseViso += ilgisAtribute;
			}
		}
	}
}
