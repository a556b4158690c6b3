/*
 * Edits the shared activity details object `MyCommands.MyActivityDetails` through data bindings
 * and lets the user save it, open another file or save under a new name. The window title shows
 * the current file name. Before any save, each control's value is pushed into the bound object, so
 * the save sees the user's edits. After every open or save, buyer data is rebuilt from the details
 * and assigned to the application license.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace SkaiTopas.Dialogs.ActivityDetails
{
    /// <summary>
    /// Interaction logic for Dlg_ActivityDetails.xaml
    /// </summary>
    public partial class Dlg_ActivityDetails : Window
    {

        public Dlg_ActivityDetails()
        {
            InitializeComponent();
            // The logo is loaded from the assembly named by `MyCommands.MyAssemblyName` and stored
            // under the resource key "Logo" for the XAML to use.
            BitmapImage logo = new BitmapImage(new System.Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;
            // The bindings target the shared object itself, so the pushed edits change it
            // directly.
            DataContext = MyCommands.MyActivityDetails;
            this.Title = "Veiklos duomenys (" + MyCommands.MyActivityDetails.GetFileName() + ")";
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Must run before `Save`; otherwise the saved data would not include values still held
            // only in the controls.
            UpdateSource();
            MyCommands.MyActivityDetails.Save();
            ChangeBuyerData();
            Close();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // The title and the license buyer are refreshed after opening, because the loaded file
            // replaces the data shown.
            MyCommands.MyActivityDetails.Open();
            this.Title = "Veiklos duomenys (" + MyCommands.MyActivityDetails.GetFileName() + ")";
            ChangeBuyerData();
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            UpdateSource();
            MyCommands.MyActivityDetails.SaveAs();
            this.Title = "Veiklos duomenys (" + MyCommands.MyActivityDetails.GetFileName() + ")";
            ChangeBuyerData();
        }

        private void CbVadovoPareigos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sender is assumed to be a ComboBox; a null or non-string selection leaves the
            // text box unchanged.
            string? s = (sender as ComboBox)!.SelectedItem as string;
            if (s != null)
            {
                string? str = MyCommands.MyActivityDetails.GetVadovoPareigosNaudininkas(s);
                // If the lookup returns null, any text already in the box is kept.
                if (str != null) { tbVadovoPareigosNaudininkas.Text = str; }
            }
        }

        private void ChangeBuyerData()
        {
            // A new BuyerData is filled through `ref` and then assigned to the license, so the
            // license dialog shows the latest saved details.
            JalveBex.BuyerData buyer = new();
            MyCommands.MyActivityDetails.SetBuyerData(ref buyer);
            MyCommands.AppLicense.Buyer = buyer;
        }

        private void UpdateSource()
        {
            // Each listed control needs a binding on the named property, because the returned
            // expression is used without a null check.
            tbPavadinimas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbPavadinimasKilmininkas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            cbVadovoPareigos.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
            tbVadovoPareigosNaudininkas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbVadovoVardasPavarde.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbVadovoVardasPavardeNaudininkas.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            tbKodas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbAdresas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbElPastas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbElPastasSaskaitai.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbTelefonas.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbBankoSaskaita.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbSudarymoVieta.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            chbYraImone.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateSource();

            // The grid's items source is pushed along with the text fields.
            dgSpecialistai.GetBindingExpression(DataGrid.ItemsSourceProperty).UpdateSource();
            tbGeodeziniaiInstrumentai.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }
    }
}
