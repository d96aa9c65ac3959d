// Stand-in for the Gma.QrCodeNet QR library, which is not served here. It holds the members
// quaravan.Core's QrUtility calls: the encoder hands the text to QRCoder, and the renderer draws the
// resulting module matrix with System.Drawing at a fixed image size.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    /// <summary>Square matrix of dark (true) and light modules, without quiet zone.</summary>
    public class BitMatrix
    {
        private readonly bool[,] m_Modules;
        public BitMatrix(bool[,] modules) { m_Modules = modules; }
        public int Width { get { return m_Modules.GetLength(0); } }
        public bool this[int i, int j] { get { return m_Modules[i, j]; } }
    }

    public class QrCode
    {
        public QrCode() { }
        public QrCode(BitMatrix matrix) { Matrix = matrix; }
        public BitMatrix Matrix { get; private set; }
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel m_Level;
        public QrEncoder(ErrorCorrectionLevel level) { m_Level = level; }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            try
            {
                qrCode = Encode(content);
                return true;
            }
            catch (Exception)
            {
                qrCode = new QrCode();
                return false;
            }
        }

        public QrCode Encode(string content)
        {
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), m_Level.ToString())))
            {
                // QRCoder's matrix carries a 4-module quiet zone on each side: cut it off.
                const int quiet = 4;
                int size = data.ModuleMatrix.Count - 2 * quiet;
                var modules = new bool[size, size];
                for (int row = 0; row < size; row++)
                    for (int col = 0; col < size; col++)
                        modules[col, row] = data.ModuleMatrix[row + quiet][col + quiet];
                return new QrCode(new BitMatrix(modules));
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }

    public interface ISizeCalculation
    {
        DrawingSize GetSize(int matrixWidth);
    }

    public class DrawingSize
    {
        public DrawingSize(int moduleSize, int codeWidth, int quietZoneModules)
        {
            ModuleSize = moduleSize; CodeWidth = codeWidth; QuietZoneModules = quietZoneModules;
        }
        public int ModuleSize { get; private set; }
        public int CodeWidth { get; private set; }
        public int QuietZoneModules { get; private set; }
    }

    /// <summary>The image is exactly qrCodeWidth pixels wide; the modules are as large as fit and centred.</summary>
    public class FixedCodeSize : ISizeCalculation
    {
        private readonly int m_QrCodeWidth;
        private readonly QuietZoneModules m_QuietZone;
        public FixedCodeSize(int qrCodeWidth, QuietZoneModules quietZone)
        {
            m_QrCodeWidth = qrCodeWidth; m_QuietZone = quietZone;
        }
        public DrawingSize GetSize(int matrixWidth)
        {
            int modules = matrixWidth + 2 * (int)m_QuietZone;
            return new DrawingSize(Math.Max(1, m_QrCodeWidth / modules), m_QrCodeWidth, (int)m_QuietZone);
        }
    }

    public class GraphicsRenderer
    {
        private readonly ISizeCalculation m_Size;
        private readonly Brush m_Dark;
        private readonly Brush m_Light;
        public GraphicsRenderer(ISizeCalculation sizeCalculator, Brush darkBrush, Brush lightBrush)
        {
            m_Size = sizeCalculator; m_Dark = darkBrush; m_Light = lightBrush;
        }

        public void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream)
        {
            DrawingSize size = m_Size.GetSize(matrix.Width);
            int offset = (size.CodeWidth - matrix.Width * size.ModuleSize) / 2;
            using (var bitmap = new Bitmap(size.CodeWidth, size.CodeWidth))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.FillRectangle(m_Light, 0, 0, size.CodeWidth, size.CodeWidth);
                    for (int i = 0; i < matrix.Width; i++)
                        for (int j = 0; j < matrix.Width; j++)
                            if (matrix[i, j])
                                g.FillRectangle(m_Dark, offset + i * size.ModuleSize, offset + j * size.ModuleSize, size.ModuleSize, size.ModuleSize);
                }
                bitmap.Save(stream, imageFormat);
            }
        }
    }
}
