// Stand-in for LEADTOOLS: the kernel state and licence, the codec engine, a 16-bit grey image in
// memory and its conversion to a displayable bitmap. The kernel reports itself expired, and every
// unlock is refused, until a test's own call sets KernelExpired otherwise.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Leadtools
{
    public class RasterException : Exception
    {
        public RasterException(string message) : base(message) { }
    }

    public static class RasterSupport
    {
        public static bool KernelExpired { get; internal set; } = true;

        /// <summary>Unlocks the toolkit with a licence file and its developer key.</summary>
        public static void SetLicense(string licenseFilePath, string developerKey)
        {
            if (KernelExpired)
            {
                throw new RasterException("The LEADTOOLS kernel has expired; the licence is refused.");
            }
        }
    }

    public enum RasterMemoryFlags { User }

    public enum RasterByteOrder { Gray }

    public enum RasterViewPerspective { TopLeft }

    public struct RasterColor { }

    /// <summary>A grey image of 16 bits a pixel, held in memory.</summary>
    public class RasterImage : IDisposable
    {
        /// <summary>Takes width*height little-endian 16-bit grey pixels from the user's memory.</summary>
        public RasterImage(RasterMemoryFlags flags, int width, int height, int bitsPerPixel, RasterByteOrder order,
                           RasterViewPerspective viewPerspective, RasterColor[] palette, IntPtr userData, long userDataLength)
        {
            if (bitsPerPixel != 16 || width <= 0 || height <= 0 || userData == IntPtr.Zero || userDataLength < (long)width * height * 2)
            {
                throw new RasterException("Invalid parameter passed.");
            }
            short[] data = new short[width * height];
            Marshal.Copy(userData, data, 0, data.Length);
            Pixels = new ushort[data.Length];
            Buffer.BlockCopy(data, 0, Pixels, 0, data.Length * 2);
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
        internal ushort[] Pixels { get; private set; }

        public void Dispose()
        {
            Pixels = null;
        }
    }
}

namespace Leadtools.Codecs
{
    public static class RasterCodecs
    {
        /// <summary>Starts the codec engine; the stand-in has no codec libraries to load.</summary>
        public static void Startup() { }

        public static void Shutdown() { }
    }
}

namespace Leadtools.Drawing
{
    public enum ConvertToImageOptions { None }

    public static class RasterImageConverter
    {
        /// <summary>A 24-bit grey bitmap that maps the image's own range of values onto 0..255.</summary>
        public static Image ConvertToImage(RasterImage image, ConvertToImageOptions options)
        {
            ushort[] pixels = image.Pixels ?? throw new ObjectDisposedException(nameof(RasterImage));
            int min = ushort.MaxValue, max = 0;
            foreach (ushort value in pixels)
            {
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }
            int range = Math.Max(max - min, 1);
            Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[data.Stride];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    byte grey = (byte)((pixels[y * image.Width + x] - min) * 255 / range);
                    row[3 * x] = row[3 * x + 1] = row[3 * x + 2] = grey;
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }
    }
}
