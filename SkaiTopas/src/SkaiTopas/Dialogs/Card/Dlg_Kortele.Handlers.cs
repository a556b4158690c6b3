/*
 * Handles the card dialog's context menus. The height menus take a value from an object picked in
 * the drawing and write it into the text box the menu was opened on; SetTextBoxValue also pushes
 * that value into the bound card property. The pipe menus get a row number from the name of the
 * lvN label the menu was opened on and act on that row of m_kortData. The unlink handlers clear
 * the link GUIDs on the drawing object, then clear the card's side. Every pick runs inside
 * StartUserInteraction and reads objects through the dialog's m_acTrans.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas.Dialogs.Card
{
    /// <summary>
    /// Kortelės kontekstinių meniu veiksmai
    /// </summary>
    public partial class Dlg_Kortele
    {
        #region Aukščių meniu: reikšmė į laukelį, ant kurio atvertas meniu

        /// <summary>
        /// Įrašo parinkto bloko atributo tekstą į laukelį
        /// </summary>
        private void ContextMenuGetDATAFromBlockRefAttrRef_Click(object sender, RoutedEventArgs e)
        {
            // If the menu was opened on anything other than a TextBox, tb is null: the pick still
            // runs, but SetTextBoxValue then does nothing.
            TextBox tb = MenuTextBox(sender);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // Hands control from the dialog to the editor for the pick; disposing the returned
            // object gives control back to the dialog.
            using (ed.StartUserInteraction(this))
            {
                // A nested pick lets the user click an attribute inside a block reference
                // directly; any other nested entity fails the DXF name check and nothing is
                // written.
                PromptNestedEntityResult res = ed.GetNestedEntity(new PromptNestedEntityOptions("\nParink bloko atributą: "));
                if (res.Status == PromptStatus.OK && res.ObjectId.ObjectClass.DxfName == "ATTRIB")
                {
                    SetTextBoxValue(tb, ((AttributeReference)m_acTrans.GetObject(res.ObjectId, OpenMode.ForRead)).TextString);
                }
            }
        }

        /// <summary>
        /// Įrašo parinkto bloko atributo „Altitude“ reikšmę į laukelį
        /// </summary>
        private void ContextMenuGetAltitudeFromBlockRefAttrRef_Click(object sender, RoutedEventArgs e)
        {
            TextBox tb = MenuTextBox(sender);
            BlockReference blkRef = PickBlockReference();
            if (blkRef != null)
            {
                var attribValues = blkRef.GetAllAttribRefValues(m_acTrans);
                if (attribValues.ContainsKey("Altitude"))
                    SetTextBoxValue(tb, attribValues["Altitude"]);
                else
                    MessageBox.Show("Blokas neturi atributo „Altitude“!", "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Įrašo parinkto teksto skaičių į laukelį
        /// </summary>
        private void ContextMenuGetAltitudeFromText_Click(object sender, RoutedEventArgs e)
        {
            TextBox tb = MenuTextBox(sender);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (ed.StartUserInteraction(this))
            {
                PromptEntityOptions opts = new PromptEntityOptions("\nParink tekstą: ");
                opts.SetRejectMessage("\nKlaida! Parink tekstą! ");
                // With exact matching, classes derived from DBText, such as attribute references,
                // are refused, so anything that is not MText is a plain DBText at the cast below.
                opts.AddAllowedClass(typeof(DBText), true);
                opts.AddAllowedClass(typeof(MText), true);
                PromptEntityResult res = ed.GetEntity(opts);
                if (res.Status == PromptStatus.OK)
                {
                    Entity ent = (Entity)m_acTrans.GetObject(res.ObjectId, OpenMode.ForRead);
                    // MText.Text returns the text without its formatting codes; the trimmed text
                    // is both tested and written.
                    string text = (ent is MText mText ? mText.Text : ((DBText)ent).TextString).Trim();
                    if (MyExtensions.IsNumeric(text))
                        SetTextBoxValue(tb, text);
                    else
                        MessageBox.Show("Tekstas „" + text + "“ nėra skaičius!", "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Įrašo parinkto bloko įterpimo taško Z (2 ženklai po kablelio) į laukelį
        /// </summary>
        private void ContextMenuGetAltitudeFromBlockRefZ2_Click(object sender, RoutedEventArgs e)
        {
            TextBox tb = MenuTextBox(sender);
            BlockReference blkRef = PickBlockReference();
            // Z2 and Z3 differ only in the number of decimal places passed to AsString.
            if (blkRef != null) SetTextBoxValue(tb, blkRef.Position.Z.AsString(2));
        }

        /// <summary>
        /// Įrašo parinkto bloko įterpimo taško Z (3 ženklai po kablelio) į laukelį
        /// </summary>
        private void ContextMenuGetAltitudeFromBlockRefZ3_Click(object sender, RoutedEventArgs e)
        {
            TextBox tb = MenuTextBox(sender);
            BlockReference blkRef = PickBlockReference();
            if (blkRef != null) SetTextBoxValue(tb, blkRef.Position.Z.AsString(3));
        }

        #endregion

        #region Vamzdžių meniu (lv1..lv12)

        private void ContextMenuClearPipeData_Click(object sender, RoutedEventArgs e)
        {
            // A zero row number means the menu target was not lv1..lv12, and the handler does
            // nothing.
            int n = MenuPipeNumber(sender);
            if (n > 0) m_kortData.ClearCardRow(n);
        }

        /// <summary>
        /// Atsieja vamzdžio krypties tašką nuo kortelės (brėžinyje ir kortelėje)
        /// </summary>
        private void ContextMenuDeletePipeLink_Click(object sender, RoutedEventArgs e)
        {
            int n = MenuPipeNumber(sender);
            if (n == 0) return;
            // Rows are numbered from 1 and the array from 0, so lv3 uses slot 2.
            IdPointsAnnotations.DirPoint2020 dirPoint = m_TIOentity.KorteleDirPoints[n - 1];
            if (dirPoint != null)
            {
                Entity ent = (Entity)m_acTrans.GetObject(dirPoint.ObjectId, OpenMode.ForWrite);
                // Both link GUIDs are cleared on the direction point. The change lasts only if the
                // dialog's transaction is committed.
                MyExtensions.SaveLinkGuidGKTR2020(ent, m_acTrans, "");
                MyExtensions.SaveDirPointPipeLinkGuidGKTR2020(ent, m_acTrans, "");
                m_TIOentity.KorteleDirPoints[n - 1] = null;
            }
            // Reflection reaches the card property named after the row, such as V5B for lv5; it is
            // cleared even when no direction point was linked.
            m_kortData.m_KortType.GetProperty("V" + n + "B").SetValue(m_kortData, null, null);
        }

        private void ContextMenuVvVa_Click(object sender, RoutedEventArgs e)
        {
            int n = MenuPipeNumber(sender);
            if (n > 0) m_kortData.ReCalculateCardRowToVA(n);
        }

        private void ContextMenuVaVv_Click(object sender, RoutedEventArgs e)
        {
            int n = MenuPipeNumber(sender);
            if (n > 0) m_kortData.ReCalculateCardRowToVV(n);
        }

        #endregion

        /// <summary>
        /// Atsieja įrenginio dangtį nuo kortelės (brėžinyje ir kortelėje)
        /// </summary>
        private void ContextMenuDeleteWellCoverLink_Click(object sender, RoutedEventArgs e)
        {
            if (m_TIOentity.WellCoverObjectId != ObjectId.Null)
            {
                Entity cover = (Entity)m_acTrans.GetObject(m_TIOentity.WellCoverObjectId, OpenMode.ForWrite);
                MyExtensions.SaveLinkGuidGKTR2020(cover, m_acTrans, "");
                m_TIOentity.WellCoverObjectId = ObjectId.Null;
            }
            // Cleared whether or not a cover was linked, so the card always ends with no cover.
            m_TIOentity.HasWellCover = false;
            m_kortData.DanB = null;
        }

        // Laukelis, ant kurio atvertas kontekstinis meniu
        private static TextBox MenuTextBox(object sender)
        {
            // For an item placed directly in the ContextMenu, Parent is the menu itself, and
            // PlacementTarget is the element it was opened on.
            return ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as TextBox;
        }

        // Vamzdžio numeris iš etiketės lvN vardo, ant kurios atvertas meniu; 0, kai nerastas
        private static int MenuPipeNumber(object sender)
        {
            FrameworkElement target = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as FrameworkElement;
            // For "lv12", Substring(2) gives "12" and the result is 12; "lv13", "lv0" or "lvA"
            // give 0.
            if (target != null && target.Name.StartsWith("lv") && int.TryParse(target.Name.Substring(2), out int n) && n >= 1 && n <= 12)
                return n;
            return 0;
        }

        // Reikšmė įrašoma ir į susietą kortelės savybę
        private static void SetTextBoxValue(TextBox tb, string value)
        {
            if (tb == null) return;
            tb.Text = value;
            // By default a TextBox binding updates its source only on lost focus, so the value is
            // pushed at once; a box without a binding only shows it.
            tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private BlockReference PickBlockReference()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            using (ed.StartUserInteraction(this))
            {
                PromptEntityOptions opts = new PromptEntityOptions("\nParink bloką: ");
                opts.SetRejectMessage("\nKlaida! Parink bloką! ");
                // Without exact matching, classes derived from BlockReference are accepted too; a
                // cancelled or failed pick returns null.
                opts.AddAllowedClass(typeof(BlockReference), false);
                PromptEntityResult res = ed.GetEntity(opts);
                if (res.Status == PromptStatus.OK)
                    return (BlockReference)m_acTrans.GetObject(res.ObjectId, OpenMode.ForRead);
            }
            return null;
        }
    }
}
