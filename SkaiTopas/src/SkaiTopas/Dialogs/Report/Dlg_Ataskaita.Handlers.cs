/*
 * Click handlers that write fixed sample texts into the report form's controls. The first fills
 * the customer, order and report fields with one sample order. The other two each put a ready-made
 * preparation paragraph into the same text box. They set only control text and check state and
 * read nothing back.
 */
using System.Windows;

namespace SkaiTopas.Dialogs.Report
{
    public partial class Dlg_Ataskaita
    {
        /// <summary>
        /// Fills the form with a sample order, so the expected form of every field can be seen.
        /// Like pasting, it changes only the controls; the report is stored on OK.
        /// </summary>
        private void IkeltiPavyzdi_Click(object sender, RoutedEventArgs e)
        {
            tbUzsakovasPavadinimas.Text = "UAB „Pavyzdys“";
            cbUzsakovasVadovoPareigos.Text = "direktorius";
            tbUzsakovasVadovoVardasPavarde.Text = "Vardenis Pavardenis";
            tbUzsakovasKodas.Text = "123456789";
            tbUzsakovasAdresas.Text = "Gedimino pr. 1, Vilnius";
            tbUzsakovasElPastas.Text = "info@pavyzdys.lt";
            tbUzsakovasTelefonas.Text = "+370 600 00000";
            tbUzsakovasSudarymoVieta.Text = "Vilnius";
            chbUzsakovasYraImone.IsChecked = true;
            tbUzsakymasObjektoPavadinimas.Text = "Gyvenamojo namo statyba";
            tbUzsakymasObjektoAdresas.Text = "Gedimino pr. 1, Vilnius";
            tbUzsakymasKitaInformacija.Text = "Nuotrauka reikalinga statinio projektui parengti";
            tbAtaskaitaTIIISNr.Text = "TIIIS-0000-0000";
            tbAtaskaitaMatavimuDataLaikas.Text = "2024-05-20, 09:00–12:30";
        }

        private void IkeltiKitaParengimoInfoTopo_Click(object sender, RoutedEventArgs e)
        {
            // Assigns rather than appends, so text typed in this box is lost. The network-plan
            // handler below writes the same box, so the last button clicked wins.
            tbAtaskaitaKitaTopoParengimoInfo.Text = "Topografinis planas sudarytas M 1:500, LKS-94 koordinačių ir LAS07 aukščių sistemose. "
                + "Požeminiai inžineriniai tinklai pažymėti pagal vietovėje matomus jų elementus ir turimą medžiagą.";
        }

        private void IkeltiKitaParengimoInfoTinklas_Click(object sender, RoutedEventArgs e)
        {
            // Same scale and coordinate and height systems as the topographic template; only the
            // plan type and the closing sentence differ.
            tbAtaskaitaKitaTopoParengimoInfo.Text = "Inžinerinio tinklo planas sudarytas M 1:500, LKS-94 koordinačių ir LAS07 aukščių sistemose. "
                + "Tiesiamo inžinerinio tinklo geodeziniai matavimai atlikti atviroje tranšėjoje.";
        }
    }
}
