/*
 * Shows and edits the properties of one drawing entity as rows in a data grid, then writes the
 * edited values and visibility flags back to the entity. The constructor builds one
 * DataGridRowData per Savybes row of the supplied dataset row and takes each current value from
 * the TIOentity wrapper. OK validates every row before writing back and saving the slider scale.
 * Optional length and slope buttons fill their rows from the entity's polyline length and from two
 * blocks picked in the drawing. The caller's transaction is kept and used again by these handlers,
 * so it must stay open while the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

using System.Windows.Markup;


namespace SkaiTopas.Dialogs.SpatialObject
{
    /// <summary>
    /// Interaction logic for Dlg_TIOproperties.xaml
    /// </summary>
    public partial class Dlg_TIOproperties : Window
    {
        /// <summary>
        /// Grid rows in the same order as TIO_row.Savybes; TIO_lenght_index and TIO_slope_index are
        /// positions in this list.
        /// </summary>
        ObservableCollection<DataGridRowData> m_data;
        Point3d m_EntPickPoint;
        TIOentity m_TIOattrib;
        SkaiTopasDataSet.TIO_Row m_TIOrow;

        /// <summary>
        /// Reused by the OK and slope handlers after construction, not only in the constructor.
        /// </summary>
        Transaction m_acTrans;
        Database m_Database;
        /// <summary>
        /// Set only when an ID 306 row exists and the entity is an LWPOLYLINE or MLINE; otherwise
        /// it stays 0. It is the divisor in the slope formula.
        /// </summary>
        double TIO_lenght = 0;
        /// <summary>
        /// Both indexes default to 0, so they are meaningful only when isIlgis or isNuolydis is
        /// true.
        /// </summary>
        int TIO_lenght_index = 0;
        int TIO_slope_index = 0;
        bool isIlgis = false;
        bool isNuolydis = false;

        public Dlg_TIOproperties(ObjectId TIO_ID, SkaiTopasDataSet.TIO_Row TIO_row, Point3d EntityPickPoint, Transaction acTrans, ref IdPointsAnnotations IdPntAnn)
        {
            InitializeComponent();

            BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;

            m_acTrans = acTrans;
            m_Database = TIO_ID.Database;
            m_EntPickPoint = EntityPickPoint;
            m_TIOattrib = new TIOentity(TIO_ID, acTrans, ref IdPntAnn, TIO_row, true);
            m_TIOrow = TIO_row;

            this.Title = m_TIOattrib.Title;
            // The slider starts from the scale stored in the database; OK writes the chosen value
            // back.
            slider.Value = m_Database.GetIdBlockRefScale(acTrans);
            m_data = new ObservableCollection<DataGridRowData>();
            foreach (var savybesRow in TIO_row.Savybes)
            {
                DataGridRowData dgd = new DataGridRowData();
                dgd.Pavadinimas = savybesRow.Pavadinimas;
                dgd.Apibudinimas = savybesRow.Apibudinimas;
                if (savybesRow.TikSkaitymui)
                    dgd.ReiksmesFonas = System.Windows.Media.Colors.PaleGreen;
                dgd.Reiksme = m_TIOattrib.XDATAValueCollection[savybesRow.Pavadinimas];
                dgd.ReiksmeTikSkaitymui = savybesRow.TikSkaitymui;
                dgd.ReiksmiuSarasas = new List<Classifier>();
                foreach (var klasifRow in savybesRow.Klasifikatoriai)
                {
                    Classifier cl = new Classifier(klasifRow.Reiksme, klasifRow.Apibudinimas);
                    dgd.ReiksmiuSarasas.Add(cl);
                }


                // Stored visibility is skipped only when the entity's code is in IdPointNamesList
                // and the entity has no IdPoints2020 yet. In that case each row falls back to the
                // dataset's Matoma default.
                bool useStoredVisibility = true;
                if (MyCommands.DataSet.TIO.IdPointNamesList.Contains(m_TIOrow.Kodas)) //yra id
                    {
                    if (m_TIOattrib.IdPoints2020.Count == 0) //netureja id
                            {
                        useStoredVisibility = false;
                    }
                }
                if (useStoredVisibility)
                    dgd.Matomas = m_TIOattrib.AttributesVisibilityCollection[dgd.Pavadinimas];
                else
                    dgd.Matomas = savybesRow.Matoma;
                // The index is taken before Add, so m_data.Count equals the position this row is
                // about to get.
                if (savybesRow.ID == 306) //Ilgis
                {
                    TIO_lenght_index = m_data.Count;
                    isIlgis = true;
                }
                if (savybesRow.ID == 312) //Nuolydis
                {
                    TIO_slope_index = m_data.Count;
                    isNuolydis = true;
                }
                m_data.Add(dgd);
            }

            if (isIlgis)
            {
                Polyline pl = null;
                // Only these two DXF types give a length; an MLINE is first converted with
                // ToPolyline. Any other type leaves pl null, and the length and slope buttons stay
                // hidden.
                if (TIO_ID.ObjectClass.DxfName == "LWPOLYLINE")
                    pl = (Polyline)acTrans.GetObject(TIO_ID, OpenMode.ForRead);
                else if (TIO_ID.ObjectClass.DxfName == "MLINE")
                {
                    pl = ((Mline)acTrans.GetObject(TIO_ID, OpenMode.ForRead)).ToPolyline();
                }
                if (pl != null)
                {
                    TIO_lenght = pl.Length;
                    Ilgis.Visibility = Visibility.Visible;
                    Ilgis.Content = "Ilgis = " + TIO_lenght.AsString(2);
                    // Slope buttons appear only when a length exists, because the slope divides by
                    // it.
                    if (isNuolydis)
                    {
                        Nuolydis.Visibility = Visibility.Visible;
                        Nuolydis_bv.Visibility = Visibility.Visible;
                    }
                }
            }

            dataGrid.DataContext = m_data;
        } //________________________________________________________________________
        /// <summary>
        /// When validation fails, the dialog stays open and the failing rows are marked. When it
        /// passes, DialogResult is set first, and then the values, visibility flags and scale are
        /// written through the kept transaction.
        /// </summary>
        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            if (CheckObjectData())
            {
                this.DialogResult = true;
                // The slider value is truncated to an int before use.
                int scale = (int)slider.Value;
                foreach (var row in m_data)
                {
                    m_TIOattrib.XDATAValueCollection[row.Pavadinimas] = row.Reiksme;
                    m_TIOattrib.AttributesVisibilityCollection[row.Pavadinimas] = row.Matomas;
                }
                m_TIOattrib.UpdateCreateObjectData(m_EntPickPoint, scale, false);
                m_Database.SaveIdBlockRefScale(m_acTrans, scale);
            }
        }
        //________________________________________________________________________
        private bool CheckObjectData()
        {
            // Every row is checked without stopping at the first failure, so all invalid rows get
            // highlighted at once. Rows that pass are not reset here, so marks from an earlier
            // failed attempt remain.
            bool isConsistent = true;

            foreach (var row in m_data)
            {

                // The rule for each row comes from the dataset's property row with the same name.
                var rowInfo = m_TIOrow.FindTIOSrowByPavadinimas(row.Pavadinimas);
                string status;
                if (!rowInfo.ReiksmeYraTeisinga(row.Reiksme, out status))
                {
                    row.ReiksmesFonas = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#EBA28F");
                    row.KlaidosInfo = status;
                    isConsistent = false;
                }

            }

            return isConsistent;
        } //________________________________________________________________________
        private void Ilgis_Click(object sender, RoutedEventArgs e)
        {
            // Writes the length formatted with precision 2 into the length row. The row is then
            // validated like any other on OK.
            m_data[TIO_lenght_index].Reiksme = TIO_lenght.AsString(2);
        } //________________________________________________________________________
        private void Nuolydis_Click(object sender, RoutedEventArgs e)
        {
            // Two buttons share this handler. By default the height difference is multiplied by
            // 100 and formatted with precision 1. Nuolydis_bv keeps the raw ratio with precision
            // 3. For example, heights 10.50 and 10.20 over a length of 15 give 2 in the first case
            // and 0.02 in the second.
            int tikslumas = 1;
            int pertaikyti = 100;
            if ((sender as Button).Name == "Nuolydis_bv")
            {
                tikslumas = 3;
                pertaikyti = 1;
            }
            string Error = "";
            double slope = 0;
            // Takes the first two characters of Kodas, so Kodas must have at least two; a shorter
            // code makes Substring throw.
            string Prefix = m_TIOrow.Kodas.Substring(0, 2);
            // Accepts only block references (INSERT) whose linetype is the prefix followed by one
            // of the listed suffixes, or the fixed "2241".
            TypedValue[] acTypValAr = { new TypedValue((int)DxfCode.Operator, "<AND" ),
                                        new TypedValue((int)DxfCode.Start, "INSERT" ),
                                        new TypedValue((int)DxfCode.Operator, "<OR" ),
                                        new TypedValue((int)DxfCode.LinetypeName, Prefix+"10" ),
                                        new TypedValue((int)DxfCode.LinetypeName, Prefix+"22" ),
                                        new TypedValue((int)DxfCode.LinetypeName, Prefix+"23" ),
                                        new TypedValue((int)DxfCode.LinetypeName, Prefix+"55" ),
                                        new TypedValue((int)DxfCode.LinetypeName, Prefix+"56" ),
                                        new TypedValue((int)DxfCode.LinetypeName, Prefix+"42" ),
                                        new TypedValue((int)DxfCode.LinetypeName, "2241" ),
                                        new TypedValue((int)DxfCode.Operator, "OR>" ),
                                        new TypedValue((int)DxfCode.Operator, "AND>") };
            var acSelFtr = new SelectionFilter(acTypValAr);
            var options = new PromptSelectionOptions();
            options.MessageForAdding = "\nParink vamzdžio pradžioje esantį jungties, akligalio arba aukščio tašką:";
            options.AllowDuplicates = false;
            // Only one object per prompt is accepted, so Value[0] below is the single picked
            // block.
            options.SingleOnly = true;

            // Diameters come from the current grid values, including edits not yet saved, and are
            // passed to both altitude calculations.
            string outsideDiam = "", insideDiam = "";
            foreach (var _row in m_data)
            {
                if (_row.Pavadinimas == "Diam_isor")
                    outsideDiam = _row.Reiksme;
                else if (_row.Pavadinimas == "Diam_vid")
                    insideDiam = _row.Reiksme;
            }

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // StartUserInteraction hides this window so the user can pick in the drawing;
            // disposing it at the end of the using block gives control back to the dialog.
            using (ed.StartUserInteraction(this))
            {
                PromptSelectionResult acSSPrompt = ed.GetSelection(options, acSelFtr);
                // Any non-OK status on the first pick shows the linetype message, including a
                // cancel. A non-OK second pick returns without any message.
                if (acSSPrompt.Status == PromptStatus.OK)
                {
                    var attrib = ((BlockReference)m_acTrans.GetObject(acSSPrompt.Value[0].ObjectId, OpenMode.ForRead)).GetAllAttribRefValues(m_acTrans);
                    if (attrib.ContainsKey("Altitude") && attrib.ContainsKey("Atskaita"))
                    {
                        string Z = attrib["Altitude"];
                        string AR = attrib["Atskaita"];
                        double height = Functions.PipeBottomAltitude(Z, AR, outsideDiam, insideDiam, out bool isValid);
                        if (isValid)
                        {
                            //antras taskas
                            options.MessageForAdding = "\nParink vamzdžio gale esantį jungties, akligalio arba aukščio tašką:";
                            PromptSelectionResult acSSPrompt2 = ed.GetSelection(options, acSelFtr);
                            if (acSSPrompt2.Status == PromptStatus.OK)
                            {
                                var attrib2 = ((BlockReference)m_acTrans.GetObject(acSSPrompt2.Value[0].ObjectId, OpenMode.ForRead)).GetAllAttribRefValues(m_acTrans);
                                if (attrib2.ContainsKey("Altitude") && attrib2.ContainsKey("Atskaita"))
                                {
                                    string Z2 = attrib2["Altitude"];
                                    string AR2 = attrib2["Atskaita"];
                                    double height2 = Functions.PipeBottomAltitude(Z2, AR2, outsideDiam, insideDiam, out bool isValid2);
                                    if (isValid2)
                                    {
                                        // The start bottom height minus the end bottom height, so
                                        // the result is positive when the pipe falls from the
                                        // first pick toward the second.
                                        slope = ((height - height2) * pertaikyti) / TIO_lenght;
                                    }
                                    else
                                        Error = "Vamzdžio gale nurodyta altitudė nėra skaičius arba atskaita nėra „va“ arba \u0098„vv“, arba vamzdžio išorinis arba vidinis diametras nėra skaičius!";
                                }
                                else
                                    Error = "Vamzdžio gale nurodytas blokas neturi atributo „Altitude“ arba „Atskaita“!";
                            }
                            else
                                return;
                        }
                        else
                            Error = "Vamzdžio pradžioje nurodyta altitudė nėra skaičius arba atskaita nėra „va“ arba \u0098„vv“, arba vamzdžio išorinis arba vidinis diametras nėra skaičius!";
                    }
                    else
                        Error = "Vamzdžio pradžioje nurodytas blokas neturi atributo „Altitude“ arba „Atskaita“!";
                }
                else
                    Error = "Nurodyto bloko linijos tipas neatitinka vamzdžio kodą!";


                // The slope row is changed only when every step succeeded; otherwise the error is
                // shown and the grid is left as it was.
                if (Error.Length == 0)
                    m_data[TIO_slope_index].Reiksme = slope.AsString(tikslumas);
                else
                    MessageBox.Show(Error, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //________________________________________________________________________
        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab moves focus from a TextBox to the next element. The key is marked handled even
            // when the source is not a TextBox, so in that case no focus move happens.
            if (e.Key == Key.Tab)
            {
                var txtBox = e.Source as TextBox;

                txtBox?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        } //________________________________________________________________________
        /// <summary>
        /// Makes every row visible except KODAS. The companion hide-all handler below clears KODAS
        /// as well.
        /// </summary>
        private void ContextMenuVisiMatomi_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in m_data)
            {
                if (item.Pavadinimas != "KODAS")
                    item.Matomas = true;
            }
        } //________________________________________________________________________
        private void ContextMenuVisiNematomi_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in m_data)
            {
                item.Matomas = false;
            }
        } //________________________________________________________________________
        /// <summary>
        /// Runs on every activation and restores the position that Window_Deactivated last stored.
        /// This keeps the window where it was left, across activations and across dialog instances
        /// within the settings' lifetime.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            Left = (double)Properties.Settings.Default["DlgTIOproperties_Left"];
            Top = (double)Properties.Settings.Default["DlgTIOproperties_Top"];
        } //________________________________________________________________________
        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Stores the current position in the settings object; no Save call is made here.
            Properties.Settings.Default["DlgTIOproperties_Left"] = Left;
            Properties.Settings.Default["DlgTIOproperties_Top"] = Top;
        } //________________________________________________________________________
    }
}
