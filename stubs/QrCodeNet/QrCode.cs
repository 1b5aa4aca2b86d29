// Stand-in for QrCode.Net (Gma.QrCodeNet, not served by any registry): the members this program
// calls. ZXing.Net encodes the QR symbol; the renderer draws its modules with System.Drawing.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Gma.QrCodeNet.Encoding.Windows.Render;
using ZxingEncoder = ZXing.QrCode.Internal.Encoder;
using ZxingLevel = ZXing.QrCode.Internal.ErrorCorrectionLevel;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }

    /// <summary>
    /// The dark (true) and light modules of a symbol, without its quiet zone.
    /// </summary>
    public class BitMatrix
    {
        private readonly bool[,] _modules;

        internal BitMatrix(bool[,] modules)
        {
            _modules = modules;
        }

        public int Width => _modules.GetLength(0);

        public bool this[int x, int y] => _modules[x, y];
    }

    public class QrCode
    {
        internal QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }

        public BitMatrix Matrix { get; }
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel _level;

        public QrEncoder(ErrorCorrectionLevel level)
        {
            _level = level;
        }

        public QrCode Encode(string content)
        {
            var levels = new[] { ZxingLevel.L, ZxingLevel.M, ZxingLevel.Q, ZxingLevel.H };
            var symbol = ZxingEncoder.encode(content, levels[(int)_level]).Matrix;
            var modules = new bool[symbol.Width, symbol.Height];
            for (var x = 0; x < symbol.Width; x++)
                for (var y = 0; y < symbol.Height; y++)
                    modules[x, y] = symbol[x, y] == 1;
            return new QrCode(new BitMatrix(modules));
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules
    {
        Zero = 0,
        Two = 2,
        Four = 4
    }

    /// <summary>
    /// A square image of the given side in pixels, the symbol and its quiet zone filling it.
    /// </summary>
    public class FixedCodeSize
    {
        public FixedCodeSize(int qrCodeWidth, QuietZoneModules quietZoneModules)
        {
            QrCodeWidth = qrCodeWidth;
            QuietZoneModules = quietZoneModules;
        }

        public int QrCodeWidth { get; }

        public QuietZoneModules QuietZoneModules { get; }
    }

    public class GraphicsRenderer
    {
        private readonly FixedCodeSize _size;

        public GraphicsRenderer(FixedCodeSize size)
        {
            _size = size;
        }

        public void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream)
        {
            var quiet = (int)_size.QuietZoneModules;
            var side = _size.QrCodeWidth;
            var moduleSize = (float)side / (matrix.Width + 2 * quiet);
            using (var bitmap = new Bitmap(side, side))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                for (var x = 0; x < matrix.Width; x++)
                    for (var y = 0; y < matrix.Width; y++)
                        if (matrix[x, y])
                            graphics.FillRectangle(Brushes.Black, (x + quiet) * moduleSize, (y + quiet) * moduleSize, moduleSize, moduleSize);
                bitmap.Save(stream, imageFormat);
            }
        }
    }
}
