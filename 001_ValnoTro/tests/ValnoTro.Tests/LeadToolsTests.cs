using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Leadtools;
using MinoLix;
using Xunit;

namespace ValnoTro.Tests
{
    /// <summary>EM_LeadTools behind the expiry check: a scanner buffer becomes a bitmap.</summary>
    public class LeadToolsTests
    {
        [Fact]
        public void ARawSixteenBitBufferBecomesABitmapSpanningItsOwnRange()
        {
            RasterSupport.KernelExpired = false;
            ushort[] pixels = { 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 20000, 50000 };
            IntPtr data = Marshal.AllocHGlobal(pixels.Length * 2);
            Marshal.Copy(Array.ConvertAll(pixels, p => (short)p), 0, data, pixels.Length);
            EM_LeadTools.EngineStartup();
            using (RasterImage raster = EM_LeadTools.CodecLoadImage(data, 4, 3, 0, 16, out string message))
            using (Bitmap bitmap = (Bitmap)EM_LeadTools.RasterImageToImage(raster))
            {
                Assert.Equal("", message);
                Assert.Equal(new Size(4, 3), bitmap.Size);
                Assert.Equal(Color.FromArgb(0, 0, 0), bitmap.GetPixel(0, 0));
                Assert.Equal(Color.FromArgb(255, 255, 255), bitmap.GetPixel(3, 2));
                Assert.InRange(bitmap.GetPixel(2, 2).R, 1, 254);
            }
            Marshal.FreeHGlobal(data);
        }

        [Fact]
        public void LoadingFailsWithItsReasonAndTheUnlockIsRefusedWhileExpired()
        {
            RasterSupport.KernelExpired = false;
            EM_LeadTools.EngineStartup();
            Assert.Null(EM_LeadTools.CodecLoadImage(IntPtr.Zero, 4, 3, 0, 16, out string message));
            Assert.Equal("Image data is null.", message);
            Assert.Null(EM_LeadTools.CodecLoadImage(new IntPtr(1), 0, 3, 0, 16, out message));
            Assert.StartsWith("Image size is 0.", message);
            EM_LeadTools.EngineShutdown();
            Assert.Null(EM_LeadTools.CodecLoadImage(new IntPtr(1), 4, 3, 0, 16, out message));
            Assert.Equal("LEADTOOLS engine is not started.", message);

            RasterSupport.KernelExpired = true;
            Assert.True(EM_LeadTools.KernelExpired);
            Assert.False(EM_LeadTools.Unlock(false));
            RasterSupport.KernelExpired = false;
        }
    }
}
