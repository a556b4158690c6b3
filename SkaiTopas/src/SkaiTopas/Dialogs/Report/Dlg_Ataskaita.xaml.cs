/*
 * Lets the user edit report data for the current drawing in a WPF window and write it back to the
 * drawing's tables. The constructor reads a string list stored under the named-object-dictionary
 * key SKAITOP2_ATASKAITA through the caller's transaction and wraps it in an Ataskaita model that
 * becomes the DataContext. OK_Click calls updateSource, then Savybes_DuomenuSarasas, then writes
 * that same list back under the same key, in that order. FillTables_Click also calls updateSource
 * first, then writes model and activity values into layout tables, picking each table by its table
 * style name and row count. Other handlers copy or paste field groups through the clipboard as
 * JSON, read coordinates or measurement times from model-space blocks, and save and restore the
 * window position.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using static SkaiTopas.ActivityDetails;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Controls;

namespace SkaiTopas.Dialogs.Report
{
    public partial class Dlg_Ataskaita : Window
    {
        /// <summary>
        /// Clipboard payload for the client group only: the ten client controls read by
        /// UzsakovasKopijuoti_Click and written back by UzsakovasIklijuoti_Click, in the same
        /// order.
        /// </summary>
        [Serializable]
        public class UzsakovasDuomenys
        {
            public string Pavadinimas { get; set; }
            public string VadovoPareigos { get; set; }
            public string VadovoVardasPavarde { get; set; }
            public string Kodas { get; set; }
            public string Adresas { get; set; }
            public string ElPastas { get; set; }
            public string Telefonas { get; set; }
            public string SudarymoVieta { get; set; }
            public bool YraImone { get; set; }
            public string TikrasisUzsakovas { get; set; }
        }

        /// <summary>
        /// Clipboard payload for every field in the dialog. The first ten properties match the
        /// client snapshot, and the rest cover the order and report groups. Dates are carried as
        /// DatePicker display text, so pasting relies on the DatePicker parsing that text back into
        /// a date.
        /// </summary>
        [Serializable]
        public class AtaskaitaDuomenys
        {
            public string Pavadinimas { get; set; }
            public string VadovoPareigos { get; set; }
            public string VadovoVardasPavarde { get; set; }
            public string Kodas { get; set; }
            public string Adresas { get; set; }
            public string ElPastas { get; set; }
            public string Telefonas { get; set; }
            public string SudarymoVieta { get; set; }
            public bool YraImone { get; set; }
            public string TikrasisUzsakovas { get; set; }
            public string UzsakymasData { get; set; }
            public string UzsakymasObjektoPavadinimas { get; set; }
            public string UzsakymasObjektoAdresas { get; set; }
            public string UzsakymasPlanoTipas { get; set; }
            public string UzsakymasKitaInformacija { get; set; }
            public string UzsakymasHVKP95 { get; set; }
            public string UzsakymasVVKP95KietuPavirsiu { get; set; }
            public string UzsakymasVVKP95KituPavirsiu { get; set; }
            public string UzsakymasObjektaiDidesniuTiklsumu { get; set; }
            public string UzsakymasTeritorija { get; set; }
            public string UzsakymasVamzdziai { get; set; }
            public string UzsakymasSlegis { get; set; }
            public string UzsakymasProfiliai { get; set; }
            public string UzsakymasRangovas { get; set; }
            public string UzsakymasTinklaiKitiReikalavimai { get; set; }
            public string AtaskaitaData { get; set; }
            public string AtaskaitaPavadinimas { get; set; }
            public string AtaskaitaPlanoPavadinimas { get; set; }
            public string AtaskaitaZymuo { get; set; }
            public string AtaskaitaTIIISNr { get; set; }
            public string AtaskaitaMatavimuDataLaikas { get; set; }
            public string AtaskaitaPanaudotiPunktai { get; set; }
            public string AtaskaitaIrengtasGeodezinisPagrindas { get; set; }
            public string AtaskaitaGeodezinioPagrindoKoordinates { get; set; }
            public string AtaskaitaPasiektasHVKP95 { get; set; }
            public string AtaskaitaPasiektasVVKP95 { get; set; }
            public string AtaskaitaStatybosLeidimoNr { get; set; }
            public string AtaskaitaKitaTopoParengimoInfo { get; set; }
        }

        /// <summary>
        /// Custom clipboard format name for the client snapshot. Copy and paste must use the same
        /// string, and it is kept apart from the full snapshot format so a client paste never reads
        /// a full snapshot.
        /// </summary>
        private const string UzsakovasDataFormat = "Skaitop2UzsakovasData";
        /// <summary>
        /// Custom clipboard format name for the full snapshot, used only by ViskaKopijuoti_Click
        /// and ViskaIklijuoti_Click.
        /// </summary>
        private const string AtaskaitaDataFormat = "Skaitop2AtaskaitaData";
        /// <summary>
        /// Matches when the text contains at least one digit. A typed "7" matches and is let
        /// through, while a typed "a" does not match and is blocked by
        /// PreviewTextInputPositiveIntegerNumber.
        /// </summary>
        private static readonly Regex regexPositiveIntegerNumber = new Regex("[0-9]");

        /// <summary>
        /// String list read from the named-object dictionary. It is passed by ref into the
        /// Ataskaita constructor, and OK_Click later writes this field back under the same key
        /// after Savybes_DuomenuSarasas has run.
        /// </summary>
        private List<string> m_ataskaitaDuomenys;
        /// <summary>
        /// Bound model for all controls. FillTables_Click reads its properties, so updateSource
        /// must run first for the latest control text to reach them.
        /// </summary>
        private Ataskaita m_Ataskaita;
        /// <summary>
        /// Drawing database supplied by the caller. It is used for the dictionary read and write,
        /// the layout and block tables, and the Ltscale value in the plan title.
        /// </summary>
        private Database m_acCurDb;
        /// <summary>
        /// Transaction owned by the caller. Every GetObject in this class goes through it, and
        /// nothing here commits or ends it, so the caller must keep it open while the dialog is
        /// shown.
        /// </summary>
        private Transaction m_acTrans;

        /// <summary>
        /// Construtor da Classe
        /// </summary>
        public Dlg_Ataskaita(Transaction acTrans, Database acCurDb)
        {
            // Must run before anything touches named controls or Resources, because it creates
            // them from the XAML.
            InitializeComponent();

            // Set icons for the window
            BitmapImage imgs = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            // Registers the icon under the resource key Logo. The pack URI is built from
            // MyCommands.MyAssemblyName so that the icon is resolved inside the plugin assembly.
            this.Resources["Logo"] = imgs;

            m_acCurDb = acCurDb;
            m_acTrans = acTrans;

            // Uses the same key that OK_Click writes to, so values saved on OK are the ones loaded
            // on the next open.
            m_ataskaitaDuomenys = acCurDb.ReadDataFromNOD(acTrans, "SKAITOP2_ATASKAITA");
            // The model builds its properties from the stored list. Passing the list by ref lets
            // the constructor replace the field itself.
            m_Ataskaita = new Ataskaita(ref m_ataskaitaDuomenys);

            // Set after the model is built so that bindings start with the stored values.
            DataContext = m_Ataskaita;
        }

        /// <summary>
        /// Builds the client snapshot from control text rather than from the model, so edits not
        /// yet pushed through bindings are included.
        /// </summary>
        private void UzsakovasKopijuoti_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UzsakovasDuomenys uzsakovasDuomenys = new UzsakovasDuomenys
            {
                Pavadinimas = tbUzsakovasPavadinimas.Text,
                VadovoPareigos = cbUzsakovasVadovoPareigos.Text,
                VadovoVardasPavarde = tbUzsakovasVadovoVardasPavarde.Text,
                Kodas = tbUzsakovasKodas.Text,
                Adresas = tbUzsakovasAdresas.Text,
                ElPastas = tbUzsakovasElPastas.Text,
                Telefonas = tbUzsakovasTelefonas.Text,
                SudarymoVieta = tbUzsakovasSudarymoVieta.Text,
                YraImone = (bool)chbUzsakovasYraImone.IsChecked,
                TikrasisUzsakovas = cbUzsakovasTikrasisUzsakovas.Text
            };
            // Clearing first removes any other formats, leaving the clipboard with only this
            // custom entry.
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData(UzsakovasDataFormat, JsonConvert.SerializeObject(uzsakovasDuomenys));
        }

        private void UzsakovasIklijuoti_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // When the clipboard holds no client snapshot, the click does nothing.
            if (System.Windows.Clipboard.ContainsData(UzsakovasDataFormat))
            {
                // Values pasted into controls reach m_Ataskaita through the bindings, at the
                // latest when updateSource runs in OK_Click or FillTables_Click.
                UzsakovasDuomenys uzsakovasDuomenys = JsonConvert.DeserializeObject<UzsakovasDuomenys>(System.Windows.Clipboard.GetData(UzsakovasDataFormat) as string ?? "");
                tbUzsakovasPavadinimas.Text = uzsakovasDuomenys.Pavadinimas;
                cbUzsakovasVadovoPareigos.Text = uzsakovasDuomenys.VadovoPareigos;
                tbUzsakovasVadovoVardasPavarde.Text = uzsakovasDuomenys.VadovoVardasPavarde;
                tbUzsakovasKodas.Text = uzsakovasDuomenys.Kodas;
                tbUzsakovasAdresas.Text = uzsakovasDuomenys.Adresas;
                tbUzsakovasElPastas.Text = uzsakovasDuomenys.ElPastas;
                tbUzsakovasTelefonas.Text = uzsakovasDuomenys.Telefonas;
                tbUzsakovasSudarymoVieta.Text = uzsakovasDuomenys.SudarymoVieta;
                chbUzsakovasYraImone.IsChecked = uzsakovasDuomenys.YraImone;
                cbUzsakovasTikrasisUzsakovas.Text = uzsakovasDuomenys.TikrasisUzsakovas;
            }
        }

        /// <summary>
        /// Same pattern as the client copy, extended to the order and report fields. Date pickers
        /// contribute their displayed text, not a DateTime.
        /// </summary>
        private void ViskaKopijuoti_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AtaskaitaDuomenys ataskaitaDuomenys = new AtaskaitaDuomenys
            {
                Pavadinimas = tbUzsakovasPavadinimas.Text,
                VadovoPareigos = cbUzsakovasVadovoPareigos.Text,
                VadovoVardasPavarde = tbUzsakovasVadovoVardasPavarde.Text,
                Kodas = tbUzsakovasKodas.Text,
                Adresas = tbUzsakovasAdresas.Text,
                ElPastas = tbUzsakovasElPastas.Text,
                Telefonas = tbUzsakovasTelefonas.Text,
                SudarymoVieta = tbUzsakovasSudarymoVieta.Text,
                YraImone = (bool)chbUzsakovasYraImone.IsChecked,
                TikrasisUzsakovas = cbUzsakovasTikrasisUzsakovas.Text,
                UzsakymasData = dpUzsakymasData.Text,
                UzsakymasObjektoPavadinimas = tbUzsakymasObjektoPavadinimas.Text,
                UzsakymasObjektoAdresas = tbUzsakymasObjektoAdresas.Text,
                UzsakymasPlanoTipas = cbUzsakymasPlanoTipas.Text,
                UzsakymasKitaInformacija = tbUzsakymasKitaInformacija.Text,
                UzsakymasHVKP95 = tbUzsakymasHVKP95.Text,
                UzsakymasVVKP95KietuPavirsiu = tbUzsakymasVVKP95KietuPavirsiu.Text,
                UzsakymasVVKP95KituPavirsiu = tbUzsakymasVVKP95KituPavirsiu.Text,
                UzsakymasObjektaiDidesniuTiklsumu = tbUzsakymasObjektaiDidesniuTiklsumu.Text,
                UzsakymasTeritorija = cbUzsakymasTeritorija.Text,
                UzsakymasVamzdziai = tbUzsakymasVamzdziai.Text,
                UzsakymasSlegis = cbUzsakymasSlegis.Text,
                UzsakymasProfiliai = cbUzsakymasProfiliai.Text,
                UzsakymasRangovas = cbUzsakymasRangovas.Text,
                UzsakymasTinklaiKitiReikalavimai = cbUzsakymasTinklaiKitiReikalavimai.Text,
                AtaskaitaData = dpAtaskaitaData.Text,
                AtaskaitaPavadinimas = tbAtaskaitaPavadinimas.Text,
                AtaskaitaPlanoPavadinimas = cbAtaskaitaPlanoPavadininmas.Text,
                AtaskaitaZymuo = tbAtaskaitaZymuo.Text,
                AtaskaitaTIIISNr = tbAtaskaitaTIIISNr.Text,
                AtaskaitaMatavimuDataLaikas = tbAtaskaitaMatavimuDataLaikas.Text,
                AtaskaitaPanaudotiPunktai = cbAtaskaitaPanaudotiPunktai.Text,
                AtaskaitaIrengtasGeodezinisPagrindas = tbAtaskaitaIrengtasGeodezinisPagrindas.Text,
                AtaskaitaGeodezinioPagrindoKoordinates = tbAtaskaitaGeodezinioPagrindoKoordinates.Text,
                AtaskaitaPasiektasHVKP95 = tbAtaskaitaPasiektasHVKP95.Text,
                AtaskaitaPasiektasVVKP95 = tbAtaskaitaPasiektasVVKP95.Text,
                AtaskaitaStatybosLeidimoNr = tbAtaskaitaStatybosLeidimoNr.Text,
                AtaskaitaKitaTopoParengimoInfo = tbAtaskaitaKitaTopoParengimoInfo.Text
            };
            // Clears the clipboard and stores only the full snapshot under its own format.
            System.Windows.Clipboard.Clear();
            System.Windows.Clipboard.SetData(AtaskaitaDataFormat, JsonConvert.SerializeObject(ataskaitaDuomenys));
        }

        /// <summary>
        /// Restores every field from a full snapshot. Setting a DatePicker's Text makes it parse
        /// that string into its selected date.
        /// </summary>
        private void ViskaIklijuoti_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (System.Windows.Clipboard.ContainsData(AtaskaitaDataFormat))
            {
                AtaskaitaDuomenys ataskaitaDuomenys = JsonConvert.DeserializeObject<AtaskaitaDuomenys>(System.Windows.Clipboard.GetData(AtaskaitaDataFormat) as string ?? "");
                tbUzsakovasPavadinimas.Text = ataskaitaDuomenys.Pavadinimas;
                cbUzsakovasVadovoPareigos.Text = ataskaitaDuomenys.VadovoPareigos;
                tbUzsakovasVadovoVardasPavarde.Text = ataskaitaDuomenys.VadovoVardasPavarde;
                tbUzsakovasKodas.Text = ataskaitaDuomenys.Kodas;
                tbUzsakovasAdresas.Text = ataskaitaDuomenys.Adresas;
                tbUzsakovasElPastas.Text = ataskaitaDuomenys.ElPastas;
                tbUzsakovasTelefonas.Text = ataskaitaDuomenys.Telefonas;
                tbUzsakovasSudarymoVieta.Text = ataskaitaDuomenys.SudarymoVieta;
                chbUzsakovasYraImone.IsChecked = ataskaitaDuomenys.YraImone;
                cbUzsakovasTikrasisUzsakovas.Text = ataskaitaDuomenys.TikrasisUzsakovas;
                // Date text is parsed by the DatePicker, so a snapshot copied under a different
                // date culture may not convert back to the same date.
                dpUzsakymasData.Text = ataskaitaDuomenys.UzsakymasData;
                tbUzsakymasObjektoPavadinimas.Text = ataskaitaDuomenys.UzsakymasObjektoPavadinimas;
                tbUzsakymasObjektoAdresas.Text = ataskaitaDuomenys.UzsakymasObjektoAdresas;
                cbUzsakymasPlanoTipas.Text = ataskaitaDuomenys.UzsakymasPlanoTipas;
                tbUzsakymasKitaInformacija.Text = ataskaitaDuomenys.UzsakymasKitaInformacija;
                tbUzsakymasHVKP95.Text = ataskaitaDuomenys.UzsakymasHVKP95;
                tbUzsakymasVVKP95KietuPavirsiu.Text = ataskaitaDuomenys.UzsakymasVVKP95KietuPavirsiu;
                tbUzsakymasVVKP95KituPavirsiu.Text = ataskaitaDuomenys.UzsakymasVVKP95KituPavirsiu;
                tbUzsakymasObjektaiDidesniuTiklsumu.Text = ataskaitaDuomenys.UzsakymasObjektaiDidesniuTiklsumu;
                cbUzsakymasTeritorija.Text = ataskaitaDuomenys.UzsakymasTeritorija;
                tbUzsakymasVamzdziai.Text = ataskaitaDuomenys.UzsakymasVamzdziai;
                cbUzsakymasSlegis.Text = ataskaitaDuomenys.UzsakymasSlegis;
                cbUzsakymasProfiliai.Text = ataskaitaDuomenys.UzsakymasProfiliai;
                cbUzsakymasRangovas.Text = ataskaitaDuomenys.UzsakymasRangovas;
                cbUzsakymasTinklaiKitiReikalavimai.Text = ataskaitaDuomenys.UzsakymasTinklaiKitiReikalavimai;
                dpAtaskaitaData.Text = ataskaitaDuomenys.AtaskaitaData;
                tbAtaskaitaPavadinimas.Text = ataskaitaDuomenys.AtaskaitaPavadinimas;
                cbAtaskaitaPlanoPavadininmas.Text = ataskaitaDuomenys.AtaskaitaPlanoPavadinimas;
                tbAtaskaitaZymuo.Text = ataskaitaDuomenys.AtaskaitaZymuo;
                tbAtaskaitaTIIISNr.Text = ataskaitaDuomenys.AtaskaitaTIIISNr;
                tbAtaskaitaMatavimuDataLaikas.Text = ataskaitaDuomenys.AtaskaitaMatavimuDataLaikas;
                cbAtaskaitaPanaudotiPunktai.Text = ataskaitaDuomenys.AtaskaitaPanaudotiPunktai;
                tbAtaskaitaIrengtasGeodezinisPagrindas.Text = ataskaitaDuomenys.AtaskaitaIrengtasGeodezinisPagrindas;
                tbAtaskaitaGeodezinioPagrindoKoordinates.Text = ataskaitaDuomenys.AtaskaitaGeodezinioPagrindoKoordinates;
                tbAtaskaitaPasiektasHVKP95.Text = ataskaitaDuomenys.AtaskaitaPasiektasHVKP95;
                tbAtaskaitaPasiektasVVKP95.Text = ataskaitaDuomenys.AtaskaitaPasiektasVVKP95;
                tbAtaskaitaStatybosLeidimoNr.Text = ataskaitaDuomenys.AtaskaitaStatybosLeidimoNr;
                tbAtaskaitaKitaTopoParengimoInfo.Text = ataskaitaDuomenys.AtaskaitaKitaTopoParengimoInfo;
            }
        }

        /// <summary>
        /// Order matters here: control values are pushed into the model, the model then produces
        /// its data, and only then is the shared list written. Swapping these steps would store
        /// stale values.
        /// </summary>
        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            updateSource();

            // Runs between the push and the write. The list written next is the same field that
            // was handed to m_Ataskaita at construction.
            m_Ataskaita.Savybes_DuomenuSarasas();

            // Writes the list under the key the constructor read from, through the caller's
            // transaction.
            m_acCurDb.WriteDataToNOD(m_acTrans, "SKAITOP2_ATASKAITA", m_ataskaitaDuomenys);
            this.Close();
        }

        /// <summary>
        /// Closes without calling updateSource or writing the dictionary, so nothing from this
        /// session is stored in the drawing.
        /// </summary>
        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Previews the text input positive integer number.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void PreviewTextInputPositiveIntegerNumber(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true stops the input from reaching the control, so only text
            // containing a digit is accepted.
            e.Handled = !regexPositiveIntegerNumber.IsMatch(e.Text);
        }

        /// <summary>
        /// Maps the plan-type combo choice to a PlanoTipai row, copies the linked report title into
        /// tbAtaskaitaPavadinimas, and has the model regenerate the plan name choices for that
        /// type.
        /// </summary>
        private void CbUzsakymasPlanoTipas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is zero-based and is -1 when nothing is selected, which the next check
            // filters out.
            int selectedIndex = (sender as ComboBox).SelectedIndex;
            if (selectedIndex >= 0)
            {
                selectedIndex++; // Kad iÅ¡vengti atskiro 1 suklijavimo
                // After the increment, the first list item (index 0) is looked up as id 1. If no
                // row has that id, nothing changes.
                var rowPlanoTipai = MyCommands.DataSet.PlanoTipai.FindById(selectedIndex);

                if (rowPlanoTipai != null)
                {
                    // The report title comes from the Ataskaitos row whose id is stored on the
                    // plan-type row, not from the combo text.
                    tbAtaskaitaPavadinimas.Text = MyCommands.DataSet.Ataskaitos.FindById(rowPlanoTipai.Ataskaitos_ID).Pavadinimas;
                    // Receives the same one-based id used for the lookup above.
                    m_Ataskaita.GeneruokGalimusPlanoPavadinimus(selectedIndex);
                }
            }
        }

        /// <summary>
        /// Presets the three required accuracy fields from an accuracy class letter.
        /// FillTables_Click later appends " cm" to each value.
        /// </summary>
        private void TiklsumoKlases_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when nothing is selected or when the item is not a string, and
            // in both cases the fields are left as they are.
            string selectedTip = (sender as ComboBox).SelectedItem as string;
            if (selectedTip != null)
            {
                switch (selectedTip)
                {
                    case "A":
                        {
                            // Class A gives horizontal 10 and vertical 10 for hard surfaces and 20
                            // for other surfaces.
                            tbUzsakymasHVKP95.Text = "10";
                            tbUzsakymasVVKP95KietuPavirsiu.Text = "10";
                            tbUzsakymasVVKP95KituPavirsiu.Text = "20";
                            break;
                        }
                    case "B":
                        {
                            // Class B differs from A only in the horizontal value, which is 20.
                            tbUzsakymasHVKP95.Text = "20";
                            tbUzsakymasVVKP95KietuPavirsiu.Text = "10";
                            tbUzsakymasVVKP95KituPavirsiu.Text = "20";
                            break;
                        }

                    case "C":
                        {
                            // Class C gives 50, 25 and 50.
                            tbUzsakymasHVKP95.Text = "50";
                            tbUzsakymasVVKP95KietuPavirsiu.Text = "25";
                            tbUzsakymasVVKP95KituPavirsiu.Text = "50";
                            break;
                        }
                    case "D":
                        {
                            // Class D gives 80, 80 and 100.
                            tbUzsakymasHVKP95.Text = "80";
                            tbUzsakymasVVKP95KietuPavirsiu.Text = "80";
                            tbUzsakymasVVKP95KituPavirsiu.Text = "100";
                            break;
                        }
                    default:
                        {
                            // Any other string clears all three fields, which in turn makes
                            // FillTables_Click print a dash instead of the accuracy text.
                            tbUzsakymasHVKP95.Text = "";
                            tbUzsakymasVVKP95KietuPavirsiu.Text = "";
                            tbUzsakymasVVKP95KituPavirsiu.Text = "";
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Forces each listed binding to copy the control's current value into m_Ataskaita, so
        /// values still waiting on the binding's normal update trigger are not lost. Controls whose
        /// binding is missing are skipped by the null checks.
        /// </summary>
        private void updateSource()
        {
            {
                // Each block has the same shape: get the binding on the control's value property,
                // then push it if one exists.
                BindingExpression expression = tbAtaskaitaGeodezinioPagrindoKoordinates.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaIrengtasGeodezinisPagrindas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaKitaTopoParengimoInfo.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaPasiektasHVKP95.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaPasiektasVVKP95.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaPavadinimas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaStatybosLeidimoNr.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaTIIISNr.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaZymuo.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbAtaskaitaMatavimuDataLaikas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                // Combo boxes are pushed through their Text property, so typed text that is not in
                // the item list is also stored.
                BindingExpression expression = cbAtaskaitaPanaudotiPunktai.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbAtaskaitaPlanoPavadininmas.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                // Date pickers are pushed through SelectedDate, not Text, so the model receives a
                // date value.
                BindingExpression expression = dpAtaskaitaData.GetBindingExpression(DatePicker.SelectedDateProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakovasAdresas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakovasElPastas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakovasKodas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakovasPavadinimas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakovasSudarymoVieta.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakovasTelefonas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakovasVadovoVardasPavarde.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbUzsakovasVadovoPareigos.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                // The checkbox pushes IsChecked, which backs the company/private choice used in
                // FillTables_Click.
                BindingExpression expression = chbUzsakovasYraImone.GetBindingExpression(CheckBox.IsCheckedProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbUzsakovasTikrasisUzsakovas.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakymasHVKP95.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakymasKitaInformacija.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakymasObjektaiDidesniuTiklsumu.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakymasObjektoAdresas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakymasObjektoPavadinimas.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbUzsakymasRangovas.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakymasVamzdziai.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakymasVVKP95KietuPavirsiu.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = tbUzsakymasVVKP95KituPavirsiu.GetBindingExpression(TextBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbUzsakymasPlanoTipas.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbUzsakymasProfiliai.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbUzsakymasSlegis.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbUzsakymasTeritorija.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                BindingExpression expression = cbUzsakymasTinklaiKitiReikalavimai.GetBindingExpression(ComboBox.TextProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
            {
                // Last binding pushed. Any control not listed above depends only on its own
                // binding trigger.
                BindingExpression expression = dpUzsakymasData.GetBindingExpression(DatePicker.SelectedDateProperty);
                if (expression != null)
                    expression.UpdateSource();
            }
        }

        /// <summary>
        /// Fills tables in every layout from the model and the activity details, choosing each
        /// table by its table style name and guarding every cell write with a minimum row count.
        /// Only the title, order, simplified explanatory (14 or more rows) and plan sheet tables
        /// add to the count shown at the end.
        /// </summary>
        private void FillTables_Click(object sender, RoutedEventArgs e)
        {
            // Pushes pending control values first so that the tables receive what the user
            // currently sees.
            updateSource();

            // In AutoCAD the layout dictionary also holds the Model layout, so tables in model
            // space are visited as well.
            DBDictionary layoutDictionary = (DBDictionary)m_acTrans.GetObject(m_acCurDb.LayoutDictionaryId, OpenMode.ForRead);
            int fillCount = 0;

            // Contractor details line built from MyActivityDetails. A company gets its code, while
            // an individual gets the certificate number, which also comes from the Kodas property.
            string apgvad = "";
            if (MyCommands.MyActivityDetails.YraImone)
            {
                apgvad = "kodas: " + MyCommands.MyActivityDetails.Kodas + ", adresas: " + MyCommands.MyActivityDetails.Adresas + ", el. paštas: " + MyCommands.MyActivityDetails.ElPastas + ", telefonas: " + MyCommands.MyActivityDetails.Telefonas;
            }
            else
            {
                apgvad = "individualios veiklos pažymos Nr.: " + MyCommands.MyActivityDetails.Kodas + ", adresas: " + MyCommands.MyActivityDetails.Adresas + ", el. paštas: " + MyCommands.MyActivityDetails.ElPastas + ", telefonas: " + MyCommands.MyActivityDetails.Telefonas;
            }

            // Both accuracy strings stay a dash unless all three required values are non-empty.
            string hvKPKl = "–";
            string vvKPKl = "–";

            if (m_Ataskaita.UzsakymasHVKP95.Length > 0 && m_Ataskaita.UzsakymasVVKP95KietuPavirsiu.Length > 0 && m_Ataskaita.UzsakymasVVKP95KituPavirsiu.Length > 0)
            {
                // The \P codes are MText paragraph breaks, giving one line per value. For class A
                // this reads "Horizontalios tvirtų kontūrų – 10 cm;" then "Vertikalios kietų
                // paviršių – 10 cm;" then "Vertikalios kitų paviršių – 20 cm."
                hvKPKl = "Horizontalios tvirtų kontūrų – " + m_Ataskaita.UzsakymasHVKP95 + " cm;\\PVertikalios kietų paviršių – " + m_Ataskaita.UzsakymasVVKP95KietuPavirsiu + " cm;\\PVertikalios kitų paviršių – " + m_Ataskaita.UzsakymasVVKP95KituPavirsiu + " cm.";
                // Single-line, lower-case form of the same three values, used in the explanatory
                // table.
                vvKPKl = "horizontalios tvirtų kontūrų – " + m_Ataskaita.UzsakymasHVKP95 + " cm; vertikalios kietų paviršių – " + m_Ataskaita.UzsakymasVVKP95KietuPavirsiu + " cm; vertikalios kitų paviršių – " + m_Ataskaita.UzsakymasVVKP95KituPavirsiu + " cm.";
            }

            // With no specialists, all three values stay a dash.
            string signVardasPav = "–";
            string signKvalPaz = "–";
            string duomSpecial = "–";
            int iIndex = 0;
            // The first specialist supplies the signing name and qualification number, and every
            // specialist is appended to duomSpecial. Two specialists give "P1 N1 – W1, P2 N2 –
            // W2".
            foreach (Specialistas mySpecialist in MyCommands.MyActivityDetails.Specialistai)
            {
                iIndex++;
                if (iIndex == 1)
                {
                    duomSpecial = mySpecialist.Pareigos + " " + mySpecialist.VardasPavarde + " – " + mySpecialist.AtliktiDarbai;
                    signVardasPav = mySpecialist.VardasPavarde;
                    signKvalPaz = mySpecialist.KvalPazNr;
                }
                else
                {
                    duomSpecial += ", " + mySpecialist.Pareigos + " " + mySpecialist.VardasPavarde + " – " + mySpecialist.AtliktiDarbai;
                }

            }

            // Walks every layout, and each layout's block table record, looking for table
            // entities.
            foreach (DBDictionaryEntry entry in layoutDictionary)
            {
                Layout layout = (Layout)m_acTrans.GetObject(entry.Value, OpenMode.ForRead);
                // The block table record is opened for write here, while the tables themselves are
                // opened for read and upgraded only when one matches.
                foreach (ObjectId btrId in (BlockTableRecord)m_acTrans.GetObject(layout.BlockTableRecordId, OpenMode.ForWrite))
                {
                    // Checking the DXF class name avoids opening entities that are not tables.
                    if (btrId.ObjectClass.DxfName == "ACAD_TABLE")
                    {
                        Table tb = (Table)m_acTrans.GetObject(btrId, OpenMode.ForRead);
                        TableStyle tableStyle = (TableStyle)m_acTrans.GetObject(tb.TableStyle, OpenMode.ForRead);

                        // Titulinis
                        if (tableStyle.Name == "SkaiTopas_Titulinis" && tb.Rows.Count >= 11)
                        {
                            // Upgraded only after the style and row-count test pass, so tables
                            // that do not match stay read-only.
                            tb.UpgradeOpen();
                            tb.Cells[0, 0].TextString = MyCommands.MyActivityDetails.Pavadinimas;
                            tb.Cells[1, 0].TextString = apgvad;
                            tb.Cells[3, 1].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                            // \fTimes New Roman|b1; is an MText inline code that sets the font and
                            // turns bold on for the text that follows.
                            tb.Cells[5, 0].TextString = "\\fTimes New Roman|b1;" + m_Ataskaita.AtaskaitaPavadinimas;
                            tb.Cells[7, 1].TextString = m_Ataskaita.UzsakymasPlanoTipas;
                            tb.Cells[8, 1].TextString = m_Ataskaita.AtaskaitaZymuo;
                            tb.Cells[10, 2].TextString = m_Ataskaita.AtaskaitaTIIISNr;
                            fillCount++;
                        }

                        // Uzsakymas
                        if (tableStyle.Name == "SkaiTopas_Uzsakymas" && tb.Rows.Count >= 27)
                        {
                            tb.UpgradeOpen();
                            // A company client gets its name and code line. A private client gets
                            // the person's name from the manager-name field and a line without a
                            // code.
                            if (m_Ataskaita.UzsakovasYraImone)
                            {
                                tb.Cells[0, 0].TextString = m_Ataskaita.UzsakovasPavadinimas;
                                tb.Cells[1, 0].TextString = "kodas: " + m_Ataskaita.UzsakovasKodas + ", adresas: " + m_Ataskaita.UzsakovasAdresas + ", el. paštas: " + m_Ataskaita.UzsakovasElPastas + ", telefonas: " + m_Ataskaita.UzsakovasTelefonas;
                            }
                            else
                            {
                                tb.Cells[0, 0].TextString = m_Ataskaita.UzsakovasVadovoVardasPavarde;
                                tb.Cells[1, 0].TextString = "adresas: " + m_Ataskaita.UzsakovasAdresas + ", el. paštas: " + m_Ataskaita.UzsakovasElPastas + ", telefonas: " + m_Ataskaita.UzsakovasTelefonas;
                            }

                            // Sets the text height of the contact line to 2.0 drawing units.
                            tb.Cells[1, 0].TextHeight = 2.0;
                            // When the contractor is a company, the genitive name is followed by
                            // the manager position. An individual gets the name alone.
                            if (MyCommands.MyActivityDetails.YraImone)
                            {
                                tb.Cells[3, 0].TextString = MyCommands.MyActivityDetails.PavadinimasKilmininkas + " " + MyCommands.MyActivityDetails.VadovoPareigosNaudininkas;
                            }
                            else
                            {
                                tb.Cells[3, 0].TextString = MyCommands.MyActivityDetails.PavadinimasKilmininkas;
                            }

                            // The order date is a DateTime in the model and is printed in the
                            // current culture's short date format.
                            tb.Cells[7, 0].TextString = m_Ataskaita.UzsakymasData.ToShortDateString();
                            tb.Cells[8, 0].TextString = m_Ataskaita.UzsakovasSudarymoVieta;
                            tb.Cells[11, 1].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;
                            tb.Cells[12, 1].TextString = m_Ataskaita.UzsakymasObjektoAdresas;
                            tb.Cells[13, 1].TextString = m_Ataskaita.UzsakymasPlanoTipas;
                            tb.Cells[14, 1].TextString = m_Ataskaita.UzsakymasKitaInformacija;
                            // Uses the multi-line accuracy text, or a dash when any of the three
                            // values is empty.
                            tb.Cells[16, 1].TextString = hvKPKl;
                            tb.Cells[17, 1].TextString = m_Ataskaita.UzsakymasObjektaiDidesniuTiklsumu;
                            tb.Cells[18, 1].TextString = m_Ataskaita.UzsakymasTeritorija;
                            tb.Cells[20, 1].TextString = m_Ataskaita.UzsakymasVamzdziai;
                            tb.Cells[21, 1].TextString = m_Ataskaita.UzsakymasSlegis;
                            tb.Cells[22, 1].TextString = m_Ataskaita.UzsakymasProfiliai;
                            tb.Cells[23, 1].TextString = m_Ataskaita.UzsakymasRangovas;
                            tb.Cells[24, 1].TextString = m_Ataskaita.UzsakymasTinklaiKitiReikalavimai;
                            // Twenty-five spaces that separate the position from the name on the
                            // client signature line.
                            string zymes = "                         ";
                            if (m_Ataskaita.UzsakovasYraImone)
                            {
                                // A company signature line reads name, position, the gap, then the
                                // manager's name. A private client gets only the person's name.
                                tb.Cells[26, 0].TextString = m_Ataskaita.UzsakovasPavadinimas + " " + m_Ataskaita.UzsakovasVadovoPareigos + zymes + m_Ataskaita.UzsakovasVadovoVardasPavarde;
                            }
                            else
                            {
                                tb.Cells[26, 0].TextString = m_Ataskaita.UzsakovasVadovoVardasPavarde;
                            }
                            fillCount++;
                        }

                        // Aiskinamasis supaprastintas variantas
                        if (tableStyle.Name == "SkaiTopas_Aiskinamasis3")
                        {
                            // Upgraded before the row checks, so a matching table with fewer than
                            // 14 rows is opened for write but not changed.
                            tb.UpgradeOpen();
                            // The first group needs at least 14 rows and is the only part of this
                            // table that adds to the count.
                            if (tb.Rows.Count >= 14)
                            {
                                tb.Cells[1, 1].TextString = m_Ataskaita.AtaskaitaMatavimuDataLaikas;
                                tb.Cells[3, 1].TextString = MyCommands.MyActivityDetails.Pavadinimas + ", " + apgvad;
                                tb.Cells[5, 1].TextString = duomSpecial;
                                tb.Cells[7, 1].TextString = m_Ataskaita.AtaskaitaPanaudotiPunktai;
                                tb.Cells[9, 1].TextString = MyCommands.MyActivityDetails.GeodeziniaiInstrumentai;
                                string pasiektasKl = "–";
                                // The achieved accuracy stays a dash unless both achieved values
                                // are non-empty.
                                if (m_Ataskaita.AtaskaitaPasiektasHVKP95.Length > 0 && m_Ataskaita.AtaskaitaPasiektasVVKP95.Length > 0)
                                {
                                    pasiektasKl = "horizontalios padėties – " + m_Ataskaita.AtaskaitaPasiektasHVKP95 + ", vertikalios padėties – " + m_Ataskaita.AtaskaitaPasiektasVVKP95;
                                }
                                tb.Cells[11, 1].TextString = pasiektasKl;
                                tb.Cells[13, 1].TextString = m_Ataskaita.UzsakovasTikrasisUzsakovas;
                                fillCount++;
                            }
                            // Rows 15 to 21 are filled only when the table has 22 or more rows. A
                            // table with 14 to 21 rows receives just the first group.
                            if (tb.Rows.Count >= 22)
                            {
                                tb.Cells[15, 1].TextString = vvKPKl;
                                tb.Cells[17, 1].TextString = m_Ataskaita.UzsakymasObjektaiDidesniuTiklsumu;
                                tb.Cells[19, 1].TextString = m_Ataskaita.AtaskaitaStatybosLeidimoNr;
                                tb.Cells[21, 1].TextString = m_Ataskaita.AtaskaitaKitaTopoParengimoInfo;
                            }
                        }

                        // 'Aiskinamojo' ir 'Planas' informacijos - viso: 2
                        if (tableStyle.Name == "SkaiTopas_AiskinamojoLentele" || tableStyle.Name == "SkaiTopas_GeoPagrindoLentele")
                        {
                            // Both table styles receive the same header and signature cells.
                            // Neither adds to the count.
                            if (tb.Rows.Count >= 4)
                            {
                                string textObjektas = "\\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.Pavadinimas;
                                string textObjTIIIS = " Objektas: " + m_Ataskaita.UzsakymasObjektoPavadinimas + "\\P TIIIS prašymo Nr.: " + m_Ataskaita.AtaskaitaTIIISNr + "\\P Plano tipas: " + m_Ataskaita.UzsakymasPlanoTipas; //\\P - perkelt i nauja line, tik su MText
                                tb.UpgradeOpen();
                                tb.Cells[0, 0].TextString = textObjektas;
                                tb.Cells[1, 4].TextString = textObjTIIIS;
                                // Signature cells use the first specialist's qualification number
                                // and name, or a dash when there are no specialists.
                                tb.Cells[2, 0].TextString = signKvalPaz;
                                tb.Cells[2, 1].TextString = signVardasPav;
                                // The report date is printed in the current culture's short date
                                // format.
                                tb.Cells[2, 3].TextString = m_Ataskaita.AtaskaitaData.ToShortDateString();
                            }
                        }

                        if (tableStyle.Name == "SkaiTopas_GeoPagrindas" && tb.Rows.Count >= 4)
                        {
                            // Fills the geodetic-base description and the coordinate text produced
                            // by IkeltGPkoordinates_Click. This table does not add to the count.
                            tb.UpgradeOpen();
                            tb.Cells[1, 1].TextString = m_Ataskaita.AtaskaitaIrengtasGeodezinisPagrindas;
                            tb.Cells[3, 1].TextString = m_Ataskaita.AtaskaitaGeodezinioPagrindoKoordinates;
                        }

                        // Plano informacija
                        if (tableStyle.Name == "SkaiTopas_PlanoPavadinimas" && tb.Rows.Count >= 1)
                        {
                            // Plan title table. It does not add to the count.
                            tb.UpgradeOpen();
                            // The scale denominator is Ltscale times 1000, so an Ltscale of 0.5
                            // gives 500 before AsString(0) turns it into text.
                            tb.Cells[0, 0].TextString = "\\fTimes New Roman|b1;" + m_Ataskaita.AtaskaitaPlanoPavadinimas + " M 1:" + (m_acCurDb.Ltscale * 1000).AsString(0);
                        }
                        // Isorine informacija
                        if (tableStyle.Name == "SkaiTopas_PlanoLentele" && tb.Rows.Count >= 8)
                        {
                            // Plan sheet table. It needs at least 8 rows because the last row
                            // written here is row 7.
                            tb.UpgradeOpen();

                            tb.Cells[0, 2].TextString = m_Ataskaita.AtaskaitaTIIISNr;

                            tb.Cells[1, 2].TextString = m_Ataskaita.UzsakymasObjektoPavadinimas;

                            tb.Cells[2, 2].TextString = m_Ataskaita.UzsakymasPlanoTipas;

                            // Contractor name and code in bold Times New Roman, using the same
                            // inline MText code as the title table.
                            tb.Cells[3, 0].TextString = "\\fTimes New Roman|b1;" + MyCommands.MyActivityDetails.Pavadinimas + ", " + MyCommands.MyActivityDetails.Kodas;

                            // Achieved accuracy values are printed even when empty, unlike the
                            // explanatory table, which prints a dash instead.
                            tb.Cells[4, 4].TextString = "horizontalios padėties: " + m_Ataskaita.AtaskaitaPasiektasHVKP95;

                            tb.Cells[4, 6].TextString = "vertikalios padėties: " + m_Ataskaita.AtaskaitaPasiektasVVKP95;

                            tb.Cells[6, 0].TextString = signKvalPaz;

                            tb.Cells[6, 1].TextString = signVardasPav;

                            tb.Cells[6, 3].TextString = m_Ataskaita.AtaskaitaData.ToShortDateString();

                            // A private client appears as "Privatus asmuo" rather than by name.
                            if (m_Ataskaita.UzsakovasYraImone)
                            {
                                tb.Cells[7, 1].TextString = m_Ataskaita.UzsakovasPavadinimas;
                            }
                            else
                            {
                                tb.Cells[7, 1].TextString = "Privatus asmuo";
                            }

                            tb.Cells[7, 5].TextString = m_Ataskaita.UzsakymasRangovas;
                            fillCount++;
                        }
                    }

                }
            }

            // Reports only the tables counted above, not every table that was written.
            System.Windows.MessageBox.Show("Maketai sėkmingai užpildyti (" + fillCount.ToString() + " vnt.)", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Collects survey-point blocks from model space and writes their number and coordinates
        /// into tbAtaskaitaGeodezinioPagrindoKoordinates. Numeric point numbers come first in
        /// numeric order, followed by all other numbers in string order.
        /// </summary>
        private void IkeltGPkoordinates_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            BlockTable blockTable = m_acTrans.GetObject(m_acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
            BlockTableRecord modelSpace = (BlockTableRecord)m_acTrans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
            List<GeodezinioPagrindoTaskas_StringNumber> koordinates = new List<GeodezinioPagrindoTaskas_StringNumber>();
            List<GeodezinioPagrindoTaskas_IntNumber> koordinatesInt = new List<GeodezinioPagrindoTaskas_IntNumber>();
            string str = "";

            // Only block references directly in model space are examined, not those nested inside
            // other blocks or placed in paper space.
            foreach (ObjectId oid in modelSpace)
            {
                if (oid.ObjectClass.DxfName == "INSERT")
                {
                    BlockReference br = (BlockReference)m_acTrans.GetObject(oid, OpenMode.ForRead);

                    // Only blocks whose OriginName is one of these four names are treated as
                    // geodetic base points.
                    if (br.OriginName() == "1108" || br.OriginName() == "1107" || br.OriginName() == "1202" || br.OriginName() == "1203")
                    {
                        Dictionary<string, string> attribs = br.GetAllAttribRefValues(m_acTrans);
                        string numberStr = "";
                        string alt = "";

                        if (attribs.ContainsKey("Numeris"))
                        {
                            numberStr = attribs["Numeris"];
                        }

                        if (attribs.ContainsKey("Altitude"))
                        {
                            alt = attribs["Altitude"];
                        }

                        // A block is used only when it has both a non-empty Numeris and a
                        // non-empty Altitude attribute.
                        if (numberStr.Length > 0 && alt.Length > 0)
                        {
                            // Numeric numbers are kept as integers so that they sort by value.
                            if (numberStr.IsNumeric())
                            {
                                bool isNumber;
                                // Position.Y is passed ahead of Position.X, both converted with
                                // AsString(2). The out flag isNumber is not read afterwards.
                                GeodezinioPagrindoTaskas_IntNumber taskas = new GeodezinioPagrindoTaskas_IntNumber(numberStr.ToMyInteger(out isNumber), br.Position.Y.AsString(2), br.Position.X.AsString(2), alt);
                                koordinatesInt.Add(taskas);
                            }
                            else
                            {
                                GeodezinioPagrindoTaskas_StringNumber taskas = new GeodezinioPagrindoTaskas_StringNumber(numberStr, br.Position.Y.AsString(2), br.Position.X.AsString(2), alt);
                                koordinates.Add(taskas);
                            }
                        }
                    }
                }
            }

            // Integer sort gives 2 before 10, which a string sort would reverse.
            koordinatesInt.Sort((GeodezinioPagrindoTaskas_IntNumber p, GeodezinioPagrindoTaskas_IntNumber g) => { return p.Numeris.CompareTo(g.Numeris); });
            // Non-numeric numbers use string comparison, so "A10" comes before "A2".
            koordinates.Sort((GeodezinioPagrindoTaskas_StringNumber p, GeodezinioPagrindoTaskas_StringNumber g) => { return p.Numeris.CompareTo(g.Numeris); });

            List<GeodezinioPagrindoTaskas_StringNumber> allkoordinates = new List<GeodezinioPagrindoTaskas_StringNumber>();

            foreach (var item in koordinatesInt)
            {
                // Integer points are converted back to text so that both groups can be joined,
                // with the integer group placed first.
                allkoordinates.Add(new GeodezinioPagrindoTaskas_StringNumber(item.Numeris.ToString(), item.X, item.Y, item.H));
            }

            allkoordinates.AddRange(koordinates);

            int allcount = allkoordinates.Count;
            // When no point qualifies, the text box keeps its previous content.
            if (allcount > 0)
            {
                for (int i = 0; i < allcount; i++)
                {
                    // Each point is rendered as "Nr. n X=.. Y=.. H=..", and points are joined with
                    // ", ".
                    string s1 = "Nr. " + allkoordinates[i].Numeris +
                               " X=" + allkoordinates[i].X +
                               " Y=" + allkoordinates[i].Y +
                               " H=" + allkoordinates[i].H;

                    if (i == 0)
                        str = s1;
                    else
                        str += ", " + s1;
                }
                tbAtaskaitaGeodezinioPagrindoKoordinates.Text = str;
            }
            modelSpace.Dispose();
            blockTable.Dispose();
        }

        private void IkeltMatavimuDataLaika_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the editor of the active document, which is assumed to be the document whose
            // database this dialog edits.
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // StartUserInteraction lets the user pick in the drawing while this window is open,
            // and disposing it ends that interaction.
            using (ed.StartUserInteraction(this))
            {
                // Set filters for Insert
                TypedValue[] filterlist = new TypedValue[1];
                // Group code 0 is the entity type, so the first prompt accepts only block
                // references.
                filterlist.SetValue(new TypedValue(0, "INSERT"), 0);
                SelectionFilter selectFilter = new SelectionFilter(filterlist);
                PromptSelectionOptions pickBlockOptions = new PromptSelectionOptions();
                pickBlockOptions.MessageForAdding = "\nParink matavimo taško bloką jo pavadinimo identifikavimui: ";
                pickBlockOptions.SingleOnly = true; // Cia nesvarbu, nes yra Enter - pasirinktu obj skaicius yra 0
                // The first pick only serves to learn which block name to filter on in the second
                // selection.
                PromptSelectionResult pickBlockResult = ed.GetSelection(pickBlockOptions, selectFilter);

                if (pickBlockResult.Status == PromptStatus.OK)
                {
                    // Value[0] is the single picked reference. Its OriginName becomes the block
                    // name filter.
                    string name = ((BlockReference)m_acTrans.GetObject(pickBlockResult.Value[0].ObjectId, OpenMode.ForRead)).OriginName();

                    // Set filters for INSERT with name = name (good trick)
                    TypedValue[] filterlist_Data = new TypedValue[4];
                    filterlist_Data.SetValue(new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "<AND"), 0);
                    filterlist_Data.SetValue(new TypedValue(0, "Insert"), 1);
                    // Group code 2 is the block name for an INSERT, so the second selection
                    // accepts only references of the picked block.
                    filterlist_Data.SetValue(new TypedValue(2, name), 2);
                    filterlist_Data.SetValue(new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator, "AND>"), 3);

                    // Submit the selection filter
                    SelectionFilter selectFilter_Data = new SelectionFilter(filterlist_Data);
                    PromptSelectionOptions pointBlocksOptions = new PromptSelectionOptions();
                    pointBlocksOptions.MessageForAdding = "\nParink matavimų taškų blokus datos ir laiko ataskaitai (įvesk \"ALL\" visiems): ";
                    // Typing ALL at this prompt selects every matching reference in the drawing.
                    PromptSelectionResult pointBlocksResult = ed.GetSelection(pointBlocksOptions, selectFilter_Data);

                    if (pointBlocksResult.Status == PromptStatus.OK)
                    {
                        List<DateTime> alldates = new List<DateTime>();
                        // Index i pairs DATA with LAIKAS and DATE with TIME. A block carrying both
                        // pairs can add two timestamps.
                        List<string> labelsDate = new List<string> { "DATA", "DATE" };
                        List<string> labelsTime = new List<string> { "LAIKAS", "TIME" };

                        foreach (SelectedObject slobj in pointBlocksResult.Value)
                        {
                            Dictionary<string, string> attribs = (((BlockReference)m_acTrans.GetObject(slobj.ObjectId, OpenMode.ForRead)).GetAllAttribRefValues(m_acTrans));

                            for (int i = 0; i < 2; i++)
                            {
                                DateTime dtparsed;
                                // The date and time are joined with a space and parsed in the
                                // current culture. Pairs that fail to parse are skipped silently.
                                if (attribs.ContainsKey(labelsDate[i]) && attribs.ContainsKey(labelsTime[i]) && DateTime.TryParse(attribs[labelsDate[i]] + " " + attribs[labelsTime[i]], out dtparsed))
                                {
                                    alldates.Add(dtparsed);
                                }
                            }
                        }

                        // Keys in yyyy-MM-dd form sort as text in calendar order, so the sorted
                        // dictionary lists days from first to last.
                        var sorteddates = new SortedDictionary<string, List<DateTime>>();

                        foreach (DateTime item in alldates)
                        {
                            string str1 = item.ToString("yyyy-MM-dd");
                            if (sorteddates.ContainsKey(str1))
                            {
                                sorteddates[str1].Add(item);
                            }
                            else
                            {
                                sorteddates.Add(str1, new List<DateTime> { item });
                            }
                        }

                        string str = "";

                        int dayCount = 0;
                        foreach (var day in sorteddates.Keys)
                        {
                            // Within a day, readings are ordered by time of day. The range runs
                            // from the earliest reading to the latest.
                            List<DateTime> oneday = sorteddates[day].OrderBy(x => x.TimeOfDay).ToList();
                            dayCount++;
                            string from = oneday[0].ToString("HH:mm");
                            // With a single reading the range has the same start and end, for
                            // example 09:15–09:15.
                            string to = from;
                            if (oneday.Count > 1)
                            {
                                to = oneday[oneday.Count - 1].ToString("HH:mm");
                            }
                            if (dayCount == 1)
                            {
                                // Two readings at 09:15 and 11:40 on one day give "day,
                                // 09:15–11:40", and further days are appended after "; ".
                                str = day + ", " + from + "–" + to;
                            }
                            else
                            {
                                str += "; " + day + ", " + from + "–" + to;
                            }
                        }

                        // When no timestamps were found, the text box keeps its previous content.
                        if (str.Length > 0)
                        {
                            tbAtaskaitaMatavimuDataLaikas.Text = str;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the saved position every time the window is activated, not only on first show,
        /// so a move made while the window is active lasts until the next deactivation saves it.
        /// </summary>
        private void Window_Activated(object sender, System.EventArgs e)
        {
            Left = Properties.Settings.Default.DlgAtaskaita_Left;
            Top = Properties.Settings.Default.DlgAtaskaita_Top;
        }

        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            // Stores the position in Properties.Settings.Default whenever the window loses
            // activation. Window_Activated reads these values back.
            Properties.Settings.Default.DlgAtaskaita_Left = Left;
            Properties.Settings.Default.DlgAtaskaita_Top = Top; ;
        }
    }
}
