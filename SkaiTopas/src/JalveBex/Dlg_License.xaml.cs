/*
 * Shows the license request code and buyer details taken from the license object passed to the
 * constructor. The user can save or copy the request code, send a subscription order built from
 * the buyer fields, or load a subscription code from a text file. The license object is kept in a
 * field, and the subscribe and order handlers call back into it.
 */
using Microsoft.Win32;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System;

namespace JalveBex
{
    /// <summary>
    /// Interaction logic for Dlg_License.xaml
    /// </summary>
    public partial class Dlg_License : Window
    {

        /// <summary>
        /// Set once in the constructor and used only to build the default file name when the
        /// request code is saved.
        /// </summary>
        string mvar_appName;
        /// <summary>
        /// Kept so that the subscribe and send-order handlers can call `Subscribe` and
        /// `SendSubscriptionOrder` on the same license instance.
        /// </summary>
        Dravirio_License mvar_myLicense;

        public Dlg_License(Dravirio_License myLicense)
        {
            InitializeComponent();

            RCode.Text = myLicense.GetRequestCode();
            Message3dPartyApp.Text = myLicense.Message3PartApp;
            mvar_appName = myLicense.AppName;

            // Buyer fields are only pre-filled here; edits in these boxes reach the license only
            // through the order form sent in Btn_RCsend_Click.
            Rpirkejas.Text = myLicense.Buyer.Pavadinimas;
            Rpirkejoadresas.Text = myLicense.Buyer.Adresas;
            Rpirkejokodas.Text = myLicense.Buyer.Kodas;
            Rpirkejopastas.Text = myLicense.Buyer.ElPastas;
            
            RpirkejopastasSaskaitai.Text = myLicense.Buyer.ElPastasSaskaitai;
            Rpirkejotelefonas.Text = myLicense.Buyer.Telefonas;

            mvar_myLicense = myLicense;
            useCommand.Content = "Automatiškai užkraunami aktyvūs veiklos duomenys, kad juos pakeisti naudok komandą „" + myLicense.ActivityDetailsCommandName + "“";
        }

        private void Btn_RCsave_Click(object sender, EventArgs e)
        {
            // An empty request code opens no dialog and saves nothing.
            if (RCode.Text.Length > 0)
            {
                // The default name is machine name, app name, "_RequestCode_" and today's date in
                // the current culture's short format, for example "PC1_App_RequestCode_" followed
                // by that date.
                string sfc = System.Environment.MachineName.ToString() + "_" + mvar_appName + "_RequestCode_" + DateTime.Today.ToShortDateString();

                var saveFileDialog = new SaveFileDialog
                {
                    InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                    Filter = "Tekstinis failas (*.txt)|*.txt",
                    RestoreDirectory = true,
                    FileName = sfc,
                    Title = "Išsaugoti užklausos kodą",
                    CheckFileExists = false
                };

                // `ShowDialog` returns `bool?`, so only an explicit true writes; `WriteAllText`
                // replaces any existing file of that name.
                if (saveFileDialog.ShowDialog() == true)
                { File.WriteAllText(saveFileDialog.FileName, RCode.Text); };
            }
        }

        private void Btn_SCopen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            dlg.Filter = "txt files (*.txt)|*.txt";
            dlg.RestoreDirectory = true;
            dlg.CheckFileExists = true;
            dlg.Title = "Atverti prenumeratos kodą";

            if (dlg.ShowDialog() == true)
            {
                // The whole file text replaces `SCode`; nothing is applied until Subscribe is
                // clicked.
                using (var streamReader = new StreamReader(dlg.OpenFile()))
                {
                    var content = streamReader.ReadToEnd();
                    SCode.Text = content;
                }
            }
        }

        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Btn_Subscribe_Click(object sender, EventArgs e)
        {
            // With an empty code the dialog stays open; otherwise the license receives the code
            // and the dialog closes.
            if (SCode.Text.Length > 0) { mvar_myLicense.Subscribe(SCode.Text); Close(); }
        }

        private void Btn_RCsend_Click(object sender, EventArgs e)
        {
            // Only name, address and email are required; code, invoice email, phone and
            // subscription may be empty strings.
            if (Rpirkejas.Text.Length == 0 || Rpirkejoadresas.Text.Length == 0 || Rpirkejopastas.Text.Length == 0)
            {
                MessageBox.Show("Užpildykite pirkėjo pavadinimą, adresą, el. paštą!", "Klaida", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The request code is read again from the license rather than from the text box, so
            // edits to `RCode` are not sent.
            FormUrlEncodedContent content = new(
                new KeyValuePair<string, string>[]
                {
                    new("buyer", Rpirkejas.Text),
                    new("buyeraddress", Rpirkejoadresas.Text),
                    new("buyercode", Rpirkejokodas.Text),
                    new("monthlysubscription", Rprenumerata.Text),
                    new("buyeremail", Rpirkejopastas.Text),
                    new("buyerinvoiceemail", RpirkejopastasSaskaitai.Text),
                    new("buyerphone", Rpirkejotelefonas.Text),
                    new("requestcode", mvar_myLicense.GetRequestCode()),
                    new("appname", mvar_myLicense.AppName)
                }
            );

            // The dialog stays open after the order is handed to the license.
            mvar_myLicense.SendSubscriptionOrder(content);
        }

        private void Btn_RCcopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(RCode.Text);
        }


    }
}
