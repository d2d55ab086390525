/*
 * Groups a QR text value and a Data Matrix text value in one struct.
 */
namespace BravaTro
{
    public struct CodeState
    {
        public string qr;
        public string dataMatrix;
    }
}
