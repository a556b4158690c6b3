/*
 * Checks that activity details saved through the save dialog become the file the next start opens.
 * The name, the company flag and the specialists must come back in order, and a file that does not
 * parse as JSON must change nothing. A second test checks the dative form of a manager's post and
 * the copying of the name, code, e-mail and phone into a buyer record. The first test changes the
 * shared ActivityDetails_CurrentDataFile setting and writes into a temporary folder, so it puts
 * the setting back and deletes the folder in finally, whether the asserts pass or fail.
 */
using System.IO;
using System.Linq;
using SkaiTopas.Properties;
using Xunit;

namespace SkaiTopas.Tests
{
    // The surveyor's activity details as Initialize opens them and Dlg_ActivityDetails saves and hands them on.
    public class ActivityDetailsTests
    {
        [Fact]
        public void SavedAndOpenedAgain_AsTheNextStartOpensThem()
        {
            string dir = KeldTests.NewFolder();
            // The setting is shared by every test and by later runs, so its value is kept here and
            // written back in finally.
            string remembered = Settings.Default.ActivityDetails_CurrentDataFile;
            try
            {
                // As Initialize: the setting's default value names no file, so the defaults stay.
                var details = new ActivityDetails();
                details.InitializeDefaultSpecialistai();
                // Open is given the remembered setting; with its default value no file is read, so
                // the one default specialist stays and GetFileName returns null.
                details.Open(remembered);
                Assert.Equal("Vardenis Pavardenis", details.Specialistai.Single().VardasPavarde);
                Assert.Null(details.GetFileName());

                details.Pavadinimas = "UAB „Matininkai“";
                details.YraImone = false;
                details.Specialistai.Add(new Specialistas { Pareigos = "geodezininkas", VardasPavarde = "Jonas Jonaitis", KvalPazNr = "12345" });
                // The first save asks for the file.
                string file = Path.Combine(dir, "veikla.json");
                // Queues the answer the Save dialog will get, so Save writes to this path without
                // waiting for a user; the assert below shows the save also stores the path in the
                // setting.
                KeldTests.AnswerDialogs(("Save", file));
                details.Save();
                Assert.Equal(file, Settings.Default.ActivityDetails_CurrentDataFile);

                var next = new ActivityDetails();
                next.InitializeDefaultSpecialistai();
                // The default specialist is made first and the file is opened after it, as at a
                // start; the saved list, which held the default plus the added one, comes back in
                // that order.
                next.Open(Settings.Default.ActivityDetails_CurrentDataFile);
                Assert.Equal(("UAB „Matininkai“", false, "veikla.json"), (next.Pavadinimas, next.YraImone, next.GetFileName()));
                Assert.Equal(new[] { "Vardenis Pavardenis", "Jonas Jonaitis" }, next.Specialistai.Select(s => s.VardasPavarde));
                Assert.Equal("12345", next.Specialistai[1].KvalPazNr);

                // A file that is no JSON changes nothing.
                string bad = Path.Combine(dir, "blogas.json");
                // Plain text that is not JSON: after Open the previous name and file name must
                // remain, so a failed read neither clears fields nor switches the current file.
                File.WriteAllText(bad, "Pavadinimas: X");
                next.Open(bad);
                Assert.Equal(("UAB „Matininkai“", "veikla.json"), (next.Pavadinimas, next.GetFileName()));
            }
            finally
            {
                Settings.Default.ActivityDetails_CurrentDataFile = remembered;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ManagersDativeAndBuyerData_AsTheDialogFillsThem()
        {
            var details = new ActivityDetails { Pavadinimas = "UAB „Matininkai“", Kodas = "300000000", ElPastas = "info@matininkai.lt", Telefonas = "+37060000000" };
            // A feminine post gets its dative form, while a post the method does not handle gives
            // null rather than the input unchanged.
            Assert.Equal("direktorei", details.GetVadovoPareigosNaudininkas("direktorė"));
            Assert.Null(details.GetVadovoPareigosNaudininkas("savininkas"));

            var buyer = new JalveBex.BuyerData();
            // SetBuyerData takes the buyer by ref, and the asserts read the caller's own variable
            // after the call.
            details.SetBuyerData(ref buyer);
            Assert.Equal(("UAB „Matininkai“", "300000000", "info@matininkai.lt", "+37060000000"), (buyer.Pavadinimas, buyer.Kodas, buyer.ElPastas, buyer.Telefonas));
        }
    }
}
