/*
 * Plain data holder pairing an integer Numeris with X, Y and H kept as strings, set either through
 * the constructor or through the properties.
 */
namespace SkaiTopas
{
    public class GeodezinioPagrindoTaskas_IntNumber
    {
        public GeodezinioPagrindoTaskas_IntNumber() { }

        public GeodezinioPagrindoTaskas_IntNumber(int numeris, string x, string y, string h)
        {
            Numeris = numeris;
            X = x;
            Y = y;
            H = h;
        }

        public int Numeris { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string H { get; set; }
    }
}
