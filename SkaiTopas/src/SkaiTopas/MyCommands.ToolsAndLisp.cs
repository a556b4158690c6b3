/*
 * Exposes the plugin's AutoCAD entry points: a few LISP-callable functions and a long list of
 * typed commands. On the LISP side, a code argument is matched to a row of the TIO table, and that
 * row's '/'-separated layer list becomes a filtered selection of visible lightweight polylines.
 * The other LISP functions return a hatch code, a fixed font name and a text height based on the
 * drawing. Most commands check AppLicense.IsActive and then hand off to AppFunctions. The KELD,
 * coordinate extractor and subscription commands run without that check. The class itself keeps no
 * fields, so calls share state only through those outside members.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        #region AutoCAD Required Code 2

        /// <summary>
        /// Builds a selection filter from a '/'-separated list of layer names and selects every
        /// matching entity in the active drawing. Returns null when the list is empty or when
        /// SelectAll does not report OK, for example when nothing matches. Callers must therefore
        /// handle a null set.
        /// </summary>
        private SelectionSet GetHatchBoundarySet(string TIO_IDs, ref Editor acDocEd)
        {
            SelectionSet SS_result = null;

            // An empty string skips filtering entirely. Without this check, the split would give
            // one empty layer name and the filter would still be built.
            if (TIO_IDs.Length > 0)
            {
                // Split keeps empty entries. So "A//B" or a trailing '/' adds an empty layer name
                // to the OR group.
                string[] ids = TIO_IDs.Split('/');
                int IDsCount = ids.Length;

                // The array needs three leading items, one entry per layer and one closing
                // operator. For "A/B" it has 6 slots: [0] LWPOLYLINE, [1] visibility 0, [2] <OR,
                // [3] A, [4] B, [5] OR>.
                var acFiltArr = new TypedValue[IDsCount + 4];
                acFiltArr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
                // DXF group 60 with value 0 restricts the selection to visible entities. Outside
                // the OR group, it is ANDed with the entity type.
                acFiltArr.SetValue(new TypedValue((int)DxfCode.Visibility, 0), 1);
                // The layer conditions sit between "<OR" and "OR>", so an entity matches if it
                // lies on any one of the listed layers.
                acFiltArr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 2);

                for (int i = 0; i < IDsCount; i++)
                {
                    // Layer entries start at index 3, right after the "<OR" marker. Shifting this
                    // offset would overwrite the marker or leave a null slot before the closing
                    // operator.
                    acFiltArr.SetValue(new TypedValue((int)DxfCode.LayerName, ids[i]), 3 + i);
                }

                // The closing operator goes in the last slot, 3 + IDsCount, which is exactly the
                // last index of an array of length IDsCount + 4.
                acFiltArr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 3 + IDsCount);

                var selFilter = new SelectionFilter(acFiltArr);
                // SelectAll searches the whole drawing without prompting the user, so no picking
                // happens here.
                var acSSPrompt = acDocEd.SelectAll(selFilter);

                // Any status other than OK leaves the result null instead of returning an empty
                // set.
                if (acSSPrompt.Status == PromptStatus.OK) { SS_result = acSSPrompt.Value; }
            }

            return SS_result;
        }

        /// <summary>
        /// Scans every LISP argument and returns the text of the last one whose type code is one of
        /// the three accepted values. Returns an empty string when there are no arguments or none
        /// match. An earlier matching argument is overwritten by a later one, so with two codes
        /// passed only the second is used.
        /// </summary>
        private string GetCode(ResultBuffer rbArgs)
        {
            string result = "";

            // A call with no arguments gives a null buffer, which this check turns into the
            // empty-string result.
            if (rbArgs != default)
            {
                var args = rbArgs.GetEnumerator();

                while (args.MoveNext())
                {
                    var arg = args.Current;

                    // Only these three type codes are read. Arguments of any other type are
                    // skipped without error.
                    if ((arg.TypeCode == 5003) | (arg.TypeCode == 5010) | (arg.TypeCode == 5005))
                    {
                        // ToString makes numeric and text arguments come out the same way. For
                        // example, both 12 and "12" yield "12" for the table lookup.
                        result = arg.Value.ToString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lets LISP code get the hatch boundary polylines for a TIO code. The chain is code
        /// argument → TIO row → layer list → SelectAll. The result stays null when no arguments are
        /// given, when no row has the code, or when nothing is selected.
        /// </summary>
        [LispFunction("STLF3_GetHatchBoundarySelectionSet")]
        public SelectionSet STLF3_GetHatchBoundarySelectionSet(ResultBuffer rbArgs)
        {
            SelectionSet result = null;

            if (rbArgs != default)
            {
                // The code may be an empty string here if no argument had an accepted type. The
                // lookup then simply finds no row.
                string code = GetCode(rbArgs);

                // FindByKodas looks the row up by its key column and returns null when no row has
                // that key. That null case skips the selection.
                var row = DataSet.TIO.FindByKodas(code);

                if (row != null)
                {
                    // The editor of the document active at call time is used, so the selection
                    // always runs against the current drawing.
                    var acDocEd = Application.DocumentManager.MdiActiveDocument.Editor;

                    // The row's Bruksniuote_riboja value is used as the '/'-separated layer list
                    // that GetHatchBoundarySet expects.
                    result = GetHatchBoundarySet(row.Bruksniuote_riboja, ref acDocEd);
                }
            }

            return result;
        }

        /// <summary>
        /// The LISP arguments are ignored. The value comes straight from AppFunctions.HatchCode, so
        /// it reflects whatever was last stored there.
        /// </summary>
        [LispFunction("STLF3_GetHatchCode")]
        public string STLF3_GetHatchCode(ResultBuffer rbArgs)
        {
            return AppFunctions.HatchCode;
        }

        /// <summary>
        /// Returns a fixed font name regardless of the arguments or the drawing.
        /// </summary>
        [LispFunction("STLF3_TextStyleName")]
        public string STLF3_TextStyleName(ResultBuffer rbArgs)
        {
            return "Times New Roman";
        }

        [LispFunction("STLF3_TextHeight")]
        public double STLF3_TextHeight(ResultBuffer rbArgs)
        {
            // Text height is twice the drawing's LTSCALE. For example, LTSCALE 500 gives a height
            // of 1000, and LTSCALE 0.5 gives 1.
            return Application.DocumentManager.MdiActiveDocument.Database.Ltscale * 2;
        }

        #endregion

        // --------------------- AutoCAD komandos, programos turinys

        #region Komandos

        [CommandMethod("KELD", "STK3_KELD", CommandFlags.Modal)]
        public void KELD()
        {
            // The KELD commands call straight into RenraVo.DwgSubroutines without the license
            // check used by most commands below.
            RenraVo.DwgSubroutines.KELD();
        }

        [CommandMethod("KELD", "STK3_KELDX", CommandFlags.Modal)]
        public void KELDX()
        {
            // Same command group as KELD, but this one calls the KELDX_SHP routine.
            RenraVo.DwgSubroutines.KELDX_SHP();
        }


        /// <summary>
        /// The four coordinate extractor commands also skip the license check and only forward to
        /// EvleTec.DwgSubroutines.
        /// </summary>
        [CommandMethod("CoordinateExtractor", "STK3_COORDEXSETT", CommandFlags.Modal)]
        public void CEX3_SETTINGS()
        {
            EvleTec.DwgSubroutines.CEX3_SETTINGS();
        }

        [CommandMethod("CoordinateExtractor", "STK3_COORDEXPOINT", CommandFlags.Modal)]
        public void CEX3_COORDINATE_POINT()
        {
            EvleTec.DwgSubroutines.CEX3_COORDINATE_POINT();
        }

        [CommandMethod("CoordinateExtractor", "STK3_COORDEXPOLY", CommandFlags.Modal)]
        public void CEX3_COORDINATE_POLYLINE()
        {
            EvleTec.DwgSubroutines.CEX3_COORDINATE_POLYLINE();
        }

        [CommandMethod("CoordinateExtractor", "STK3_COORDEXEX", CommandFlags.Modal)]
        public void CEX3_EXTRACT()
        {
            EvleTec.DwgSubroutines.CEX3_EXTRACT();
        }


        /// <summary>
        /// Users type the global name given in the attribute, not the C# method name. The pattern
        /// from here on is: if the license is active, delegate to AppFunctions; otherwise the
        /// command silently does nothing.
        /// </summary>
        [CommandMethod("SkaiTopas", "SKADA_3x09_DUOM", CommandFlags.Modal)]
        public void SKADA_3x09_DUOM()
        {
            // When the license is inactive the command returns without any message, so a user sees
            // no feedback from this layer.
            if (AppLicense.IsActive) { AppFunctions.SKADA_3x09_Duomenys(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_VAMZDYNO_GYLIS", CommandFlags.Modal)]
        public void SKADA_VAMZDYNO_GYLIS()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_VamzdynoGylis(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_VAMZDYNO_DUOM", CommandFlags.Modal)]
        public void SKADA_VAMZDYNO_DUOM()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_NuotekuTinklo_Duomenys(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_LAIPTU_KRYPTIS", CommandFlags.Modal)]
        public void SKADA_LAIPTU_KRYPTIS()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_LaiptuKryptis(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_DURYS", CommandFlags.Modal)]
        public void SKADA_DURYS()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_Durys(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_LANGAS", CommandFlags.Modal)]
        public void SKADA_LANGAS()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_Langas(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_ANGA", CommandFlags.Modal)]
        public void SKADA_ANGA()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_Anga(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_DURYS_MEDPERTV", CommandFlags.Modal)]
        public void SKADA_DURYS_MEDPERTV()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_DurysMedPertv(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_LANGAS_MEDPERTV", CommandFlags.Modal)]
        public void SKADA_LANGAS_MEDPERTV()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_LangasMedPertv(); }
        }

        [CommandMethod("SkaiTopas", "SKADA_ASIES_KADNR", CommandFlags.Modal)]
        public void SKADA_ASIES_KADNR()
        {
            if (AppLicense.IsActive) { AppFunctions.SKADA_AsiesKadNr(); }
        }


        [CommandMethod("SkaiTopas", "STK3_MASTELIS", CommandFlags.Modal)]
        public void STK3_MASTELIS()
        {
            if (AppLicense.IsActive) { AppFunctions.SetDrawingScale(); }
        }

        [CommandMethod("SkaiTopas", "STK3_PRENUMERATA", CommandFlags.Modal)]
        public void STK3_PRENUMERATA()
        {
            // The subscription dialog is deliberately reachable without an active license, since
            // the license check is absent here.
            AppLicense.ShowSubscriptionDialog();
        }


        [CommandMethod("SkaiTopas", "STK3_IKELT_SABLONO_MAKETA", CommandFlags.Modal)]
        public void STK3_IKELT_SABLONO_MAKETA()
        {
            if (AppLicense.IsActive) { AppFunctions.LayoutFromTemplate(); }
        }


        [CommandMethod("SkaiTopas", "STK3_SLUOKSNIAI_KODAIS", CommandFlags.Modal)]
        public void STK3_SLUOKSNIAI_KODAIS()
        {
            if (AppLicense.IsActive) { AppFunctions.AssignLayerAndLinetypeByCode(); }
        }

        /// <summary>
        /// The typed command name (…_POKLASIAIS) differs from the method name (…_GRUPEMIS).
        /// Renaming the method does not change what users type.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_SLUOKSNIAI_POKLASIAIS", CommandFlags.Modal)]
        public void STK3_SLUOKSNIAI_GRUPEMIS()
        {
            if (AppLicense.IsActive) { AppFunctions.AssignLayerByGroupAndLinetypeByCode(); }
        }


        [CommandMethod("SkaiTopas", "STK3_EO_SAVYBES", CommandFlags.Modal)]
        public void STK3_EO_SAVYBES()
        {
            if (AppLicense.IsActive) { AppFunctions.CreateEditObjectData(); }
        }


        [CommandMethod("SkaiTopas", "STK3_ATNAUJINT_SUTVARKYT", CommandFlags.Modal)]
        public void STK3_ATNAUJINT_SUTVARKYT()
        {
            if (AppLicense.IsActive) { AppFunctions.RenewDrawing(); }
        }


        [CommandMethod("SkaiTopas", "STK3_BRAIZYMO_REZIMAS", CommandFlags.Modal)]
        public void STK3_BRAIZYMO_REZIMAS()
        {
            if (AppLicense.IsActive) { AppFunctions.DrawingMode_Draw(); }
        }

        [CommandMethod("SkaiTopas", "STK3_KEITIMO_REZIMAS", CommandFlags.Modal)]
        public void STK3_KEITIMO_REZIMAS()
        {
            if (AppLicense.IsActive) { AppFunctions.DrawingMode_Change(); }
        }


        /// <summary>
        /// Transparent lets this command run while another command is waiting for input. The 0.5
        /// and 0.25 variants differ only in the AppFunctions routine they call.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_INTERPOLIUOT05", CommandFlags.Transparent)]
        public void STK3_INTERPOL05()
        {
            if (AppLicense.IsActive) { AppFunctions.Interpolate05(); }
        }

        [CommandMethod("SkaiTopas", "STK3_INTERPOLIUOT025", CommandFlags.Transparent)]
        public void STK3_INTERPOL025()
        {
            if (AppLicense.IsActive) { AppFunctions.Interpolate025(); }
        }

        [CommandMethod("SkaiTopas", "STK3_GLUDINT_LANKAIS", CommandFlags.Modal)]
        public void STK3_GLUDINT_LANKAIS()
        {
            if (AppLicense.IsActive) { AppFunctions.FitPolyline(); }
        }


        /// <summary>
        /// As above, the registered name STK3_LANKAI_LAUZTEM is what users type, not the longer
        /// method name.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_LANKAI_LAUZTEM", CommandFlags.Modal)]
        public void STK3_POLILIN_LANKAI_LAUZTEM()
        {
            if (AppLicense.IsActive) { AppFunctions.PolylinesRemoveBulges(); }
        }

        /// <summary>
        /// UsePickSet lets the called routine use objects that were already selected before the
        /// command started.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_POLI2D_POLI", CommandFlags.UsePickSet)]
        public void STK3_POLY2D_POLY()
        {
            if (AppLicense.IsActive) { AppFunctions.Polyline2dToPolyline(); }
        }


        [CommandMethod("SkaiTopas", "STK3_PLOTU_FONO_SPALVA", CommandFlags.Modal)]
        public void STK3_PLOTU_FONO_SPALVA()
        {
            if (AppLicense.IsActive) { AppFunctions.HatchBackgroundColor(); }
        }

        [CommandMethod("SkaiTopas", "STK3_DUKART_SPRAGT_RODYT", CommandFlags.Modal)]
        public void STK3_DUKART_SPRAGT_RODYT()
        {
            if (AppLicense.IsActive)
            {
                // Sets the AutoCAD system variable DBLCLKEDIT to 0, which turns off double-click
                // editing. The message below is written only after the setting succeeds.
                Application.SetSystemVariable("DBLCLKEDIT", 0);

                Application.DocumentManager.MdiActiveDocument.Editor
                    .WriteMessage("\nDukart spragtelėjimas aktyvuotas.");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_DUKART_SPRAGT_NERODYT", CommandFlags.Modal)]
        public void STK3_DUKART_SPRAGT_NERODYT()
        {
            if (AppLicense.IsActive)
            {
                // Sets DBLCLKEDIT to 1, which turns double-click editing back on. This is the
                // counterpart of the command above.
                Application.SetSystemVariable("DBLCLKEDIT", 1);

                Application.DocumentManager.MdiActiveDocument.Editor
                    .WriteMessage("\nDukart spragtelėjimas deaktyvuotas.");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_PASUKT180", CommandFlags.Modal)]
        public void STK3_PASUKT180()
        {
            if (AppLicense.IsActive) { AppFunctions.Rotate180(); }
        }

        [CommandMethod("SkaiTopas", "STK3_ATRIB_PASUKIMAS0", CommandFlags.Modal)]
        public void STK3_ATRIB_PASUKIMAS0()
        {
            if (AppLicense.IsActive) { AppFunctions.AttribRefRotation0(); }
        }

        /// <summary>
        /// UsePickSet again lets the routine use a preselection, so attribute editing can start
        /// from objects picked beforehand.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_BLOKU_ATRIB_RED", CommandFlags.UsePickSet)]
        public void STK3_BLOKU_ATRIB_RED()
        {
            if (AppLicense.IsActive) { AppFunctions.BlockAttribRefEditor(); }
        }

        [CommandMethod("SkaiTopas", "STK3_KOPIJUOT_BLOKO_ATRIBUTUS", CommandFlags.Modal)]
        public void STK3_KOPIJUOT_BLOKO_ATRIBUTUS()
        {
            if (AppLicense.IsActive) { AppFunctions.CopyBlockAttributes(); }
        }

        [CommandMethod("SkaiTopas", "STK3_KOPIJUOT_ID", CommandFlags.Modal)]
        public void STK3_KOPIJUOT_ID()
        {
            if (AppLicense.IsActive) { AppFunctions.CopyIDpoint(); }
        }

        [CommandMethod("SkaiTopas", "STK3_KOPIJUOT_SAVYBES", CommandFlags.Modal)]
        public void STK3_KOPIJUOT_SAVYBES()
        {
            if (AppLicense.IsActive) { AppFunctions.CopyProperties(); }
        }

        [CommandMethod("SkaiTopas", "STK3_SKAIDYT_LINIJA", CommandFlags.Modal)]
        public void STK3_SKAIDYT_LINIJA()
        {
            if (AppLicense.IsActive) { AppFunctions.DivideLinearObject(); }
        }

        [CommandMethod("SkaiTopas", "STK3_TASKAI3D", CommandFlags.Modal)]
        public void STK3_TASKAI3D()
        {
            if (AppLicense.IsActive) { AppFunctions.CreatePoints3d(); }
        }

        [CommandMethod("SkaiTopas", "STK3_ALTITUDZIU_PRIEAUGIS", CommandFlags.Modal)]
        public void STK3_ALTITUDZIU_PRIEAUGIS()
        {
            if (AppLicense.IsActive) { AppFunctions.DH(); }
        }

        [CommandMethod("SkaiTopas", "STK3_ATKARPU_ILGIAI", CommandFlags.Modal)]
        public void STK3_ATKARPU_ILGIAI()
        {
            if (AppLicense.IsActive) { AppFunctions.DrawDistAnnotationsAlongPoyline(); }
        }

        [CommandMethod("SkaiTopas", "STK3_WWW_GOOGLE_EARTH", CommandFlags.Modal)]
        public void STK3_WWW_GOOGLE_EARTH()
        {
            if (AppLicense.IsActive) { AppFunctions.BrowseGoogleEarth(); }
        }

        [CommandMethod("SkaiTopas", "STK3_WWW_GEOPORTAL", CommandFlags.Modal)]
        public void STK3_WWW_GEOPORTAL()
        {
            if (AppLicense.IsActive) { AppFunctions.BrowseGeoportal(); }
        }

        [CommandMethod("SkaiTopas", "STK3_WWW_REGIA", CommandFlags.Modal)]
        public void STK3_WWW_REGIA()
        {
            if (AppLicense.IsActive) { AppFunctions.BrowseRegia(); }
        }

        [CommandMethod("SkaiTopas", "STK3_WWW_MAPSLT", CommandFlags.Modal)]
        public void STK3_WWW_MAPSLT()
        {
            if (AppLicense.IsActive) { AppFunctions.BrowseMapsLT(); }
        }

        [CommandMethod("SkaiTopas", "STK3_WWW_LIDAR_LT", CommandFlags.Modal)]
        public void STK3_WWW_LIDAR_LT()
        {
            if (AppLicense.IsActive) { AppFunctions.BrowseLidarLT(); }
        }


        [CommandMethod("SkaiTopas", "STK3_ORT10LT", CommandFlags.Modal)]
        public void STK3_ORT10LT()
        {
            if (AppLicense.IsActive) { AppFunctions.InsertORT10LT(); }
        }


        [CommandMethod("SkaiTopas", "STK3_TASKU_IMPORTAS", CommandFlags.Modal)]
        public void STK3_TASKU_IMPORTAS()
        {
            if (AppLicense.IsActive) { AppFunctions.PointImport(); }
        }

        [CommandMethod("SkaiTopas", "STK3_SHP_IMPORTAS", CommandFlags.Modal)]
        public void STK3_SHP_IMPORTAS()
        {
            if (AppLicense.IsActive) { AppFunctions.SHP_Import(); }
        }


        [CommandMethod("SkaiTopas", "STK3_XDATA_MTEXT", CommandFlags.Modal)]
        public void STK3_XDATA_MTEXT()
        {
            if (AppLicense.IsActive) { AppFunctions.Xdata_MText(); }
        }

        [CommandMethod("SkaiTopas", "STK3_PATIKRA", CommandFlags.Modal)]
        public void STK3_PATIKRA()
        {
            if (AppLicense.IsActive) { AppFunctions.CheckData(); }
        }

        [CommandMethod("SkaiTopas", "STK3_PIKETAI_AUKSCIU_TASKAI", CommandFlags.Modal)]
        public void STK3_PIKETAI_AUKSCIU_TASKAI()
        {
            if (AppLicense.IsActive) { AppFunctions.PiketaiAuksciuTaskai(); }
        }


        [CommandMethod("SkaiTopas", "STK3_ITLEO_PASTORINTAI", CommandFlags.Modal)]
        public void STK3_ITLEO_PASTORINTAI()
        {
            if (AppLicense.IsActive) { AppFunctions.SetNetworksLineWeight(); }
        }

        /// <summary>
        /// Uses the pickset like the other UsePickSet commands, so the report can run on objects
        /// the user selected before starting the command.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_ITLEO_ATASKAITA", CommandFlags.UsePickSet)]
        public void STK3_ITLEO_ATASKAITA()
        {
            if (AppLicense.IsActive) { AppFunctions.BoldNetworkLinesReport(); }
        }

        [CommandMethod("SkaiTopas", "STK3_PLOTU_MATOMUMAS", CommandFlags.Modal)]
        public void STK3_PLOTU_MATOMUMAS()
        {
            if (AppLicense.IsActive) { AppFunctions.ShowHideHatch(); }
        }

        [CommandMethod("SkaiTopas", "STK3_MATAVIMO_TASKU_DATA_LAIKAS", CommandFlags.Modal)]
        public void STK3_MATAVIMO_TASKU_DATA_LAIKAS()
        {
            if (AppLicense.IsActive) { AppFunctions.MeasurePointDateTimeReport(); }
        }


        [CommandMethod("SkaiTopas", "STK3_EDR_GM", CommandFlags.Modal)]
        public void STK3_EDR_GM()
        {
            if (AppLicense.IsActive) { AppFunctions.CreateEDRbyGMtemplate(); }
        }

        [CommandMethod("SkaiTopas", "STK3_EDR_ST", CommandFlags.Modal)]
        public void STK3_EDR_ST()
        {
            if (AppLicense.IsActive) { AppFunctions.CreateEDRbySTtemplate(); }
        }

        [CommandMethod("SkaiTopas", "STK3_EDR_3X09", CommandFlags.Modal)]
        public void STK3_EDR_3X09()
        {
            if (AppLicense.IsActive) { AppFunctions.Create3x09File(); }
        }


        /// <summary>
        /// Runs two steps in a fixed order. First it clears the objects left by the previous check,
        /// then it runs a new one. This way repeated runs start from a drawing without earlier
        /// check objects.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_TOPOLOGIJOS_PATIKRA", CommandFlags.Modal)]
        public void STK3_TOPOLOGIJOS_PATIKRA()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.EraseTopologyCheckObjects();
                AppFunctions.CheckTopology2();
            }
        }

        /// <summary>
        /// Exposes the same erase step alone, so check objects can be removed without running a new
        /// check.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_TRINT_PATIKROS_OBJ", CommandFlags.Modal)]
        public void STK3_TRINT_PATIKROS_OBJ()
        {
            if (AppLicense.IsActive) { AppFunctions.EraseTopologyCheckObjects(); }
        }


        [CommandMethod("SkaiTopas", "STK3_BREZINIO_STRUKTURA", CommandFlags.Modal)]
        public void STK3_BREZINIO_STRUKTURA()
        {
            if (AppLicense.IsActive) { AppFunctions.DrawingStructure(); }
        }


        [CommandMethod("SkaiTopas", "STK3_PAVEIKSLELIAI_I_APACIA", CommandFlags.Modal)]
        public void STK3_PAVEIKSLELIAI_I_APACIA()
        {
            if (AppLicense.IsActive) { AppFunctions.SendImagesBack(); }
        }


        [CommandMethod("SkaiTopas", "STK3_PLOTU_SUJUNGIMAS", CommandFlags.Modal)]
        public void STK3_PLOTU_SUJUNGIMAS()
        {
            if (AppLicense.IsActive) { AppFunctions.JoinHatch(); }
        }

        [CommandMethod("SkaiTopas", "STK3_PLOTO_SKAIDYMAS", CommandFlags.Modal)]
        public void STK3_PLOTO_SKAIDYMAS()
        {
            if (AppLicense.IsActive) { AppFunctions.SplitHatch(); }
        }


        [CommandMethod("SkaiTopas", "STK3_LAUZTE_BLOKAIS", CommandFlags.Modal)]
        public void STK3_LAUZTE_BLOKAIS()
        {
            if (AppLicense.IsActive) { AppFunctions.DrawPolylineByBlockRefPositions(); }
        }


        /// <summary>
        /// Also accepts a preselection through UsePickSet, so polylines picked beforehand are
        /// passed on to InflatePolylines.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_SUKURT_TERITORIJA", CommandFlags.UsePickSet)]
        public void STK3_SUKURT_TERITORIJA()
        {
            if (AppLicense.IsActive) { AppFunctions.InflatePolylines(); }
        }

        [CommandMethod("SkaiTopas", "STK3_AUKSCIU_TASKAI_INTERPOLIUOJANT", CommandFlags.Modal)]
        public void STK3_AUKSCIU_TASKAI_INTERPOLIUOJANT()
        {
            if (AppLicense.IsActive) { AppFunctions.InterpolateByPath(); }
        }


        /// <summary>
        /// Only delegates. Any changes made to drawing data happen inside ReverseAltitudeReading.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_PERSKAICIUOT_VV_VA", CommandFlags.Modal)]
        public void STK3_PERSKAICIUOT_VV_VA()
        {
            if (AppLicense.IsActive) { AppFunctions.ReverseAltitudeReading(); }
        }


        [CommandMethod("SkaiTopas", "STK3_TERITORIJOS_SANKIRTOS_DUOMENYS", CommandFlags.Modal)]
        public void STK3_TERITORIJOS_SANKIRTOS_DUOMENYS()
        {
            if (AppLicense.IsActive) { AppFunctions.GetAreaIntersectionsData(); }
        }


        [CommandMethod("SkaiTopas", "STK3_EL_DOK_NUORASAS", CommandFlags.Modal)]
        public void STK3_EL_DOK_NUORASAS()
        {
            if (AppLicense.IsActive) { AppFunctions.CreateText_ElektroninioDokumentoNuorasas(); }
        }


        /// <summary>
        /// Like the other wrappers, this one adds no arguments or prompts of its own. All
        /// interaction happens inside UdergroundObjectsActions.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_PARINK_POZ_EO", CommandFlags.Modal)]
        public void STK3_PARINK_POZ_EO()
        {
            if (AppLicense.IsActive) { AppFunctions.UdergroundObjectsActions(); }
        }

        #endregion. Komandos
    }
}
