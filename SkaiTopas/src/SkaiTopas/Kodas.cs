/*
 * Splits the first cell of a grid row on '/' into a value, a description and a third segment,
 * exposed read-only; missing segments stay empty.
 */
using System;
using System.Windows.Forms;


namespace SkaiTopas
{
    /// <summary>
    /// saugosim kodus
    /// 
    /// </summary>
    public struct Kodas
    {
        private string kod;
        private string kodapr;
        private string tskEO;

        public Kodas(DataGridViewRow KoduSarasoEilute)
        {


            // Cells[0].Value must be non-null; for example, "A/B" gives "A", "B" and "".
            string[] s = KoduSarasoEilute.Cells[0].Value.ToString().Split('/');
            this.kod = s[0];
            // Defaults to "" so segments missing from short input read as empty rather than null.
            this.tskEO = "";
            this.kodapr = "";
            if (s.Length > 1)
            {
                this.kodapr = s[1];
            }
            if (s.Length > 2)
            {
                this.tskEO = s[2];
            }
        }

        public string KodoAprasymas { get => kodapr; }
        public string TaskinisEO { get => tskEO; }
        public string KodoReiksme { get => kod; }
    }


}
