/*
 * Holds an RGBA pixel buffer that callers fill pixel by pixel, then encodes it as PNG into a fresh
 * stream on each GetStream call.
 */
using System.IO;
using StbImageWriteSharp;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// 可编辑图片, 按像素写入后输出PNG流
    /// </summary>
    public class EditableImage
    {
        private int _width;
        private int _height;
        private byte[] _buffer;

        public EditableImage(int width, int height)
        {
            _width = width;
            _height = height;
            _buffer = new byte[width * height * 4];
        }

        public void SetPixel(int x, int y, byte red, byte green, byte blue, byte alpha)
        {
            // Rows lie one after another, four bytes per pixel: in a 10-pixel-wide image, (3, 2)
            // starts at (2*10+3)*4 = 92, and an x past the width spills into the next row.
            int _start = (y * _width + x) * 4;
            _buffer[_start] = red;
            _buffer[_start + 1] = green;
            _buffer[_start + 2] = blue;
            _buffer[_start + 3] = alpha;
        }

        public Stream GetStream()
        {
            MemoryStream _stream = new MemoryStream();
            new ImageWriter().WritePng(_buffer, _width, _height, ColorComponents.RedGreenBlueAlpha, _stream);
            // Rewound so the caller reads the PNG from its first byte.
            _stream.Seek(0, SeekOrigin.Begin);
            return _stream;
        }
    }
}
