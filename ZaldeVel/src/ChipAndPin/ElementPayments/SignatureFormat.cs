/*
 * Signature encodings: point lists in either byte order, or three-byte ASCII.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
	public enum SignatureFormat
	{
		PointsLittleEndian = 0,
		PointsBigEndian = 1,
		Ascii3Byte = 2
	}
}
