/*
 * Holds a code string, a table name and a string-to-string dictionary; both constructors start the
 * name empty and the dictionary new and empty, never null.
 */
using System.Collections.Generic;

namespace SkaiTopas {
	public class GM_data {
		public GM_data() {
			Gkodas = "";
			ODtableName = "";
			Data = new Dictionary<string, string>();
		}

		public GM_data(string gkodas) {
			Gkodas = gkodas;
			ODtableName = "";
			Data = new Dictionary<string, string>();
		}

		public string Gkodas { get; set; }
		public string ODtableName { get; set; }
		public Dictionary<string, string> Data { get; set; }
	}
}
