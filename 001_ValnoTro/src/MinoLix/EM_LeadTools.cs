using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Leadtools;
using Leadtools.Codecs;
using Leadtools.Drawing;

namespace MinoLix
{
    /// <summary>
    /// LEADTOOLS wrapper: the kernel check, the unlock, the codec engine's start and stop, raw
    /// 16-bit grey images and their conversion to System.Drawing images.
    /// </summary>
    public class EM_LeadTools
    {
        private static bool m_bEngineStarted = false;

        public static bool KernelExpired
        {
            get { return RasterSupport.KernelExpired; }
        }

        /// <summary>
        /// Unlocks LEADTOOLS with the licence file LEADTOOLS.LIC beside the program and its key
        /// file LEADTOOLS.LIC.KEY. Returns false, showing why when asked, if the unlock is refused.
        /// </summary>
        public static bool Unlock(bool bParaShowMessage)
        {
            string strLicenseFile = Path.Combine(EM_Common.CurPath, "LEADTOOLS.LIC");
            try
            {
                RasterSupport.SetLicense(strLicenseFile, File.ReadAllText(strLicenseFile + ".KEY"));
                return true;
            }
            catch (Exception ex)
            {
                if (bParaShowMessage)
                {
                    MessageBox.Show(ex.Message);
                }
                return false;
            }
        }

        public static void EngineStartup()
        {
            RasterCodecs.Startup();
            m_bEngineStarted = true;
        }

        public static void EngineShutdown()
        {
            if (m_bEngineStarted)
            {
                RasterCodecs.Shutdown();
                m_bEngineStarted = false;
            }
        }

        /// <summary>
        /// Loads width*height little-endian grey pixels of nParaBitsPerPixel bits from the scanner's
        /// buffer. nParaResolution is the scan mode (SR 0, HR 1), whose pixels come alike. Returns
        /// null, with the reason in strParaOutMsg, on failure.
        /// </summary>
        public static RasterImage CodecLoadImage(IntPtr pParaImageData, int nParaWidth, int nParaHeight, int nParaResolution, int nParaBitsPerPixel, out string strParaOutMsg)
        {
            strParaOutMsg = "";
            try
            {
                if (!m_bEngineStarted)
                {
                    throw new Exception("LEADTOOLS engine is not started.");
                }
                if (pParaImageData == IntPtr.Zero)
                {
                    throw new Exception("Image data is null.");
                }
                if (nParaWidth <= 0 || nParaHeight <= 0)
                {
                    throw new Exception(string.Format("Image size is 0. Width : {0} Height : {1}", nParaWidth, nParaHeight));
                }

                long lDataLength = (long)nParaWidth * nParaHeight * ((nParaBitsPerPixel + 7) / 8);
                return new RasterImage(RasterMemoryFlags.User, nParaWidth, nParaHeight, nParaBitsPerPixel, RasterByteOrder.Gray,
                                       RasterViewPerspective.TopLeft, null, pParaImageData, lDataLength);
            }
            catch (Exception ex)
            {
                strParaOutMsg = ex.Message;
                return null;
            }
        }

        public static Image RasterImageToImage(RasterImage imgPara)
        {
            return RasterImageConverter.ConvertToImage(imgPara, ConvertToImageOptions.None);
        }
    }
}
