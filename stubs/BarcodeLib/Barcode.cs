// Stand-in for BarcodeLib (not served by any registry): the members this program calls, drawn by
// ZXing.Net.
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace BarcodeLib
{
    public enum TYPE
    {
        CODE39,
        CODE128
    }

    public class Barcode
    {
        public bool IncludeLabel { get; set; }

        /// <summary>
        /// Draws the bars of data stretched to width by height pixels, with no quiet zone; the
        /// human-readable text goes under the bars only when IncludeLabel is set.
        /// </summary>
        public Image Encode(TYPE type, string data, int width, int height)
        {
            var writer = new BarcodeWriter
            {
                Format = type == TYPE.CODE39 ? BarcodeFormat.CODE_39 : BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 0, PureBarcode = !IncludeLabel }
            };
            return writer.Write(data);
        }
    }
}
