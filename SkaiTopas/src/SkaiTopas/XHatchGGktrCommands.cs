/*
 * Converts area objects in the active drawing. The block name lists are checked and normalised,
 * then passed to XHatchGGktrCadGeometry.Convert, and the counts are written to the command line.
 * After that the code tries to purge the emptied source layer and regenerates the drawing if
 * anything changed. In every case, even after an exception, the collected issues go to
 * XHatchGGktrDiagnosticsWindow.Update, which shows, refreshes or skips the per-drawing diagnostics
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;

namespace SkaiTopas
{
    public class XHatchGGktrCommands
    {
        [Obfuscation(Feature = "renaming")]
        public static void XHatchG_GKTR(
            IEnumerable<string> idBlockNames,
            IEnumerable<string> color255BlockNames)
        {
            if (idBlockNames == null)
                throw new ArgumentNullException(nameof(idBlockNames));
            if (color255BlockNames == null)
                throw new ArgumentNullException(nameof(color255BlockNames));

            var idNames = NormalizeNames(idBlockNames);
            var color255Names = NormalizeNames(color255BlockNames);

            // The check runs after normalisation and ignores case. For example, ids {"A","B"} with
            // color {"b"} passes, but color {"C"} throws. An id list that holds only blank entries
            // becomes empty and also throws.
            if (idNames.Count == 0 || !color255Names.IsSubsetOf(idNames))
                throw new ArgumentException("Nekorektiški Id blokų vardų sąrašai.");

            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // With no active drawing the method returns quietly, and the diagnostics window is not
            // touched.
            if (document == null)
                return;

            // This list starts empty so that if Convert throws, the finally block passes an empty
            // list. An existing window then shows "no errors", and no new window is created.
            List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects = 
                new List<XCleanCadGeometry.IncorrectObjectInfo>();

            try
            {
                var result = XHatchGGktrCadGeometry.Convert(
                    document.Database,
                    idNames,
                    color255Names);

                incorrectObjects = result.Issues;

                document.Editor.WriteMessage(
                    "\nPatikrinta plotinių EO: {0}; pakeista: {1}; nepakeista: {2}.",
                    result.Examined,
                    result.Changed,
                    result.Examined - result.Changed);

                if (result.Examined == 0)
                {
                    document.Editor.WriteMessage(
                        "\nSluoksnyje _STK3_XHatchG nėra apdorotinų plotinių objektų.");
                }

                bool layerRemoved = false;
                // Purge failure is caught on its own, so the counts already written stay and the
                // outer error message is not triggered.
                try 
                { 
                    layerRemoved = XHatchGGktrCadGeometry.PurgeEmptySourceLayer(document.Database); 
                }
                catch(System.Exception ex) 
                { 
                    document.Editor.WriteMessage(
                        "\nSluoksnio _STK3_XHatchG nepavyko pašalinti: {0}", ex.Message); 
                }

                // Regen runs only when geometry or the layer table actually changed.
                if (result.Changed > 0 || layerRemoved)
                    document.Editor.Regen();
            }
            catch (System.Exception ex)
            {
                document.Editor.WriteMessage("\nKlaida: {0}", ex.Message);
            }
            finally
            {
                try 
                { 
                    XHatchGGktrDiagnosticsWindow.Update(document, incorrectObjects); 
                }
                catch(System.Exception ex) 
                { 
                    document.Editor.WriteMessage(
                        "\nDiagnostikos lango nepavyko parodyti: {0}", ex.Message); 
                }
            }
        }

        /// <summary>
        /// Drops null and whitespace-only names, trims the rest and collapses case-insensitive
        /// duplicates. For example, [" A ", "a", ""] becomes one entry, "A".
        /// </summary>
        private static HashSet<string> NormalizeNames(IEnumerable<string> names)
        {
            return new HashSet<string>(
                names.Where(s => !string.IsNullOrWhiteSpace(s))
                     .Select(s => s.Trim()),
                StringComparer.OrdinalIgnoreCase);
        }
    }
}
