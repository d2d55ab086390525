/*
 * Holds the same two code strings plus x and y integers and a validity flag.
 */
namespace BravaTro
{
    public struct CodeStateInAllBarcode
    {
        public string qr;
        public string dataMatrix;
        public int x;
        public int y;
        public bool valid;
    }
}
