using System;

namespace Sellaro.BelvoTia.Library
{
    public class MeasurementConversions
    {
        public static readonly double InchesToMillimetres = 25.4;
        public static readonly double MillimetresToHundredsOfInch = 100 / InchesToMillimetres;
        public static readonly double PointToMillimetres = 0.352777778;
        public static readonly double PointToHundredsOfInch = PointToMillimetres * MillimetresToHundredsOfInch;
        public static readonly double MillimetresTo72Dpi = 2.834645669291339;

        /// <summary>
        /// Keeps the fraction, but takes whole millimetres only.
        /// </summary>
        public static float ToHundredthsOfInch(int millimeters)
        {
            return (float) (millimeters * MillimetresToHundredsOfInch);
        }

        public static int ToDocumentUnits(double mm)
        {
            return (int) Math.Round(mm * MillimetresToHundredsOfInch);
        }
    }
}
