/*
 * Splits the first cell of a grid row on slashes into three read-only text parts, with later parts
 * optional.
 */
namespace SkaiTopas;

public struct Kodas {


	private string kod;
	private string kodapr;
	private string tskEO;


	public Kodas(System.Windows.Forms.DataGridViewRow KoduSarasoEilute) {
		string[] eil = KoduSarasoEilute.Cells[0].Value.ToString().Split('/');
		kod = eil[0];
		// Parts missing from the cell stay empty. For example, "A/B" gives kod "A", kodapr "B" and
		// tskEO "", and any parts after the third are ignored.
		kodapr = "";
		tskEO = "";
		if (eil.Length > 1) kodapr = eil[1];
		if (eil.Length > 2) tskEO = eil[2];


	}


	public string KodoAprasymas { get => kodapr; }
	public string TaskinisEO { get => tskEO; }
	public string KodoReiksme { get => kod; }



}
