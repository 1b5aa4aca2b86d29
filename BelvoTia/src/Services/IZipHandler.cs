/*
 * Contract for compressing a string to bytes and back again.
 */
namespace BelvoTia.Services
{
    public interface IZipHandler
    {
        byte[] Zip(string uncompressed);
        string Unzip(byte[] compressed);
    }
}
