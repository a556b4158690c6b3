/*
 * Plain data holder with Numeris, X, Y and H all kept as strings, set either through the
 * constructor or through the properties.
 */
namespace SkaiTopas
{
    public class GeodezinioPagrindoTaskas_StringNumber
    {
        public GeodezinioPagrindoTaskas_StringNumber() { }

        public GeodezinioPagrindoTaskas_StringNumber(string numeris, string x, string y, string h)
        {
            Numeris = numeris;
            X = x;
            Y = y;
            H = h;
        }

        public string Numeris { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string H { get; set; }
    }
}
