/*
 * Runs the batch hatch command over all of model space. It clears the output layer, collects
 * segments whose linetypes are in the given set, builds every closed boundary at once and passes
 * them all to a single preview and confirmation. Objects that block filling are gathered along the
 * way, and the finally block refreshes the diagnostics window with them and draws the risk
 * markers, however the command ends. When the version read from ACADVER is below 24.3, undo
 * recording is switched off for the run and back on in the finally block.
 */
#pragma warning disable CA1416 // AutoCAD API callbacks are confirmed on 64-bit Windows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace SkaiTopas
{
    public class XHatchGCommands
    {
        public static void XHatchG(
            IEnumerable<string> HierarchyLinetypes,
            XHatchCommands.HatchProperties hatchProperties)
        {
            if (HierarchyLinetypes == null) throw new ArgumentNullException("HierarchyLinetypes");
            if (hatchProperties == null) throw new ArgumentNullException("hatchProperties");

            // Uses the same normalisation as XHatch: blank entries are dropped, names are trimmed
            // and matching ignores case; an empty result throws.
            HashSet<string> allowed = new HashSet<string>(
                HierarchyLinetypes.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()),
                StringComparer.OrdinalIgnoreCase);
            if (allowed.Count == 0) throw new ArgumentException("Linijinių EO linijų tipų sąrašas tuščias.", "HierarchyLinetypes");

            Document document = CadApplication.DocumentManager.MdiActiveDocument;
            // With no active drawing there is nothing to work on, so the command returns without a
            // message.
            if (document == null) return;
            Database db = document.Database;
            Editor ed = document.Editor;
            // Both lists start empty so the finally block has valid values even if an exception
            // comes before they are filled.
            var incorrectObjects = new List<XCleanCadGeometry.IncorrectObjectInfo>();
            var riskPoints = new List<Point2d>();

            double acadVersion = 0.0;
            try
            {
                // The first four characters of ACADVER are parsed with the invariant culture, so a
                // value starting "25.0" gives 25.0 and leaves undo recording on. If parsing
                // throws, acadVersion stays 0.0 and the handlers below report the error.
                acadVersion = Convert.ToDouble(((string)CadApplication.GetSystemVariable("ACADVER")).Substring(0, 4), CultureInfo.InvariantCulture);
                if (acadVersion < 24.3) db.DisableUndoRecording(true);

                XHatchGCadGeometry.ClearOutputLayer(db);
                List<XCleanCadGeometry.IncorrectObjectInfo> modelSpaceIssues;
                List<XHatchGeometry.RawSegment> rawSegments = XHatchGCadGeometry.CollectHierarchySegments(
                    db,
                    allowed,
                    out modelSpaceIssues);
                // Issues found during collection stop the run, and because incorrectObjects now
                // holds them, the finally block lists them in the diagnostics window.
                incorrectObjects = modelSpaceIssues;
                if (modelSpaceIssues.Count > 0)
                {
                    ed.WriteMessage(
                        "\nRasta netinkamų linijinių EO: {0}. Brūkšniavimas nevykdytas.\n" +
                        "Kliudantys objektai pateikti diagnostikos lange.",
                        modelSpaceIssues.Count);
                    return;
                }

                if (rawSegments.Count == 0)
                {
                    ed.WriteMessage("\nModel space nerasta brūkšniavimui tinkamų linijinių EO.");
                    return;
                }

                XHatchGeometry.HatchBoundaryCollection boundaries = XHatchGeometry.BuildAllHatchBoundaries(rawSegments);
                // Boundary issues replace the list even when boundaries are built, so problem
                // objects are still listed when the remaining regions are hatched.
                incorrectObjects = XHatchCadGeometry.CollectBoundaryErrorObjects(db, boundaries.Issues, modelSpace: true);
                if (boundaries.UnfillableRegionCount > 0)
                {
                    ed.WriteMessage(
                        "\nBrėžinyje yra {0} sričių, kurių neįmanoma užpildyti taisyklingais plotiniais objektais.",
                        boundaries.UnfillableRegionCount);
                }
                // If the unfillable count has already been reported, the generic message about no
                // closed region is not added.
                if (boundaries.Failure != XHatchGeometry.BoundaryFailure.None || boundaries.Boundaries.Count == 0)
                {
                    if (boundaries.UnfillableRegionCount == 0)
                        ed.WriteMessage("\nIš linijinių EO nepavyko suformuoti nė vienos uždaros srities.");
                    return;
                }

                ed.WriteMessage("\nAptikta uždarų sričių: {0}.\n", boundaries.Boundaries.Count);
                riskPoints = XHatchGeometry.GetBoundaryRiskVertices(boundaries.Boundaries);
                // The callback draws the risk markers and then asks for one confirmation that
                // covers every boundary.
                bool confirmed = XHatchGCadGeometry.ShowPreviewAndConfirm(
                    db,
                    ed,
                    boundaries.Boundaries,
                    hatchProperties,
                    delegate
                    {
                        XHatchCadGeometry.DrawRiskMarkers(ed, riskPoints);
                        return ConfirmPreview(ed, riskPoints.Count > 0);
                    });

                ed.WriteMessage(confirmed ? "\nSukurta brūkšniavimų: " + boundaries.Boundaries.Count.ToString() + "." : "\nAtšaukta.");
            }
            catch (Exception ex)
            {
                // The Autodesk runtime exception derives from System.Exception, so its handler
                // must come before the general one.
                ed.WriteMessage("\nCAD API klaida: {0}", ex.Message);
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("\nKlaida: {0}", ex.Message);
            }
            finally
            {
                // Uses the same version test as the call that turned undo recording off.
                if (acadVersion < 24.3) db.DisableUndoRecording(false);
                // Kept in its own try block, so a failure to show the window is only reported and
                // the marker call below still runs.
                try
                {
                    XHatchDiagnosticsWindow.Update(document, incorrectObjects, "XHATCHG");
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage("\nDiagnostikos lango nepavyko parodyti: {0}", ex.Message);
                }
                // Draws the same points as the preview callback; the list is still empty when the
                // run ended before risk vertices were computed.
                XHatchCadGeometry.DrawRiskMarkers(ed, riskPoints);
            }
        }

        /// <summary>
        /// Works like XHatch's prompt, worded for all boundaries: Enter or Taip returns true, and
        /// Ne or a cancelled prompt returns false.
        /// </summary>
        private static bool ConfirmPreview(Editor ed, bool hasBoundaryRisks)
        {
            string riskMessage = hasBoundaryRisks
                ? "Dėmesio: kuriamų objektų kontūruose yra kraštinių, kurių ilgis ≤ 1 cm, "
                    + "arba viršūnių, kurių atstumas iki kitų kontūro segmentų ≤ 1 cm. "
                : string.Empty;
            PromptKeywordOptions pko = new PromptKeywordOptions(
                "\nPeržiūra. " + riskMessage + "Sukurti visus brūkšniavimus? [Taip/Ne] <Taip>: ");
            pko.AppendKeywordsToMessage = false;
            pko.AllowNone = true;
            pko.Keywords.Add("Taip");
            pko.Keywords.Add("Ne");

            PromptResult res = ed.GetKeywords(pko);
            return res.Status == PromptStatus.None
                || (res.Status == PromptStatus.OK
                    && string.Equals(res.StringResult, "Taip", StringComparison.OrdinalIgnoreCase));
        }
    }
}
#pragma warning restore CA1416
