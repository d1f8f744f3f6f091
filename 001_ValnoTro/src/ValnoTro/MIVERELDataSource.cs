using ValnoTro.Capabilities;
using Saraff.Twain.DS;
using Saraff.Twain.DS.BitmapSource;
using Saraff.Twain.DS.Capabilities;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;

namespace ValnoTro
{
    /// <summary>
    /// TWAIN-источник данных для захвата образов со сканера.
    /// </summary>
    [Guid("9D171477-A70C-4CB0-B223-4C941677D7E5")]
    [DevicePropertiesAttribute(16f, 9f, 96f, 96f)]
    [PlanarChunkyAttribute(new TwPC[] { TwPC.Chunky }, DefaultValue = TwPC.Chunky)]
    [PixelFlavorAttribute(new TwPF[] { TwPF.Chocolate })]
    [PixelTypeAttribute(new TwPixelType[] { TwPixelType.RGB }, DefaultValue = TwPixelType.RGB)]
    [XferMechAttribute(File = true)]
    [MemXferBufferSizeAttribute(65536u)]
    [ImageFileFormatAttribute(new TwFF[] { TwFF.Bmp, TwFF.Tiff, TwFF.Jfif })]
    [CapabilityAttribute(typeof(DeviceOnlineDataSourceCapability))]
    [CapabilityAttribute(typeof(XResolutionDataSourceCapability))]
    [CapabilityAttribute(typeof(YResolutionDataSourceCapability))]
    [CapabilityAttribute(typeof(BitDepthDataSourceCapability))]
    [CapabilityAttribute(typeof(FeederXferCountDataSourceCapability))]


    public sealed class MIVERELDataSource : BitmapDataSource
    {
        #region variable declaration

        // 자기 자신 Class 이름
        private string m_strLogCSName = "MIVERELDataSource";

        // 메인창 폼 개체
        private frmMain m_frmMain;

        // EX.COMMON 메인 강제 종료 관련
        private Thread m_ThreadMain;

        // EX.COMMON 메인 강제 종료 관련 플래그
        private bool m_bThreadMain = false;
                
        #endregion

        #region Override Method

        /// <summary>
        /// Override Twain OnEnableDS, DriverSource 열렸을때 호출 됩니다.
        /// </summary>
        /// <param name="showUI">UI를 보여 줄지 말지</param>
        /// <param name="modalUI"></param>
        /// <param name="hwnd"></param>
        protected override void OnEnableDS(bool showUI, bool modalUI, IntPtr hwnd)
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "OnEnableDS", string.Format("OnEnableDS Start. SHOW UI : {0} MODAL UI : {1}", showUI.ToString(), modalUI.ToString()), gMain.EMLOG_LEVEL.DBG);

                gMain.LoadConfiguration();

                gMain.WriteLog(m_strLogCSName, "OnEnableDS", "Load Configuration end.", gMain.EMLOG_LEVEL.DBG);

                // The form is created through the data source Factory rather than with new, so it
                // is built the way the TWAIN library expects; a failure here is logged and handed
                // to the host, and the source is not enabled.
                m_frmMain = this.Factory.CreateInstance<frmMain>();
                m_frmMain.MAIN_WINDOW_HANDLE = hwnd;
                // Closing the window from the user side must ask the host to close the source;
                // without this the host would wait on an open source after the form is gone.
                m_frmMain.FormClosed += (object sender, FormClosedEventArgs e) =>
                {
                    this.OnCloseDSReq();
                };

                // Each acquire request from the form raises the transfer-ready message so the host
                // starts pulling images through Acquire.
                m_frmMain.AcquireImageCallback += (object sender, EventArgs e) =>
                {
                    this.OnXferReady();
                };

                m_frmMain.Show();
                  
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "OnEnableDS", ex);
                throw;
            }

            // The base call runs only when setup succeeded, so the host never waits on a source
            // that has no window.
            base.OnEnableDS(showUI, modalUI, hwnd);
        }

        /// <summary>
        /// Override Twain OnDisableDS, DriverSource 닫을때 호출 됩니다.
        /// </summary>
        /// <param name="hwnd"></param>
        protected override void OnDisableDS(IntPtr hwnd)
        {
            try
            {
                // Clearing the flag first stops Thread_Main from polling a source that is being
                // disabled.
                m_bThreadMain = false;

                gMain.WriteLog(m_strLogCSName, "OnDisableDS", "OnDisableDS Start.", gMain.EMLOG_LEVEL.DBG);

                if (m_frmMain != null)
                {
                    gMain.WriteLog(m_strLogCSName, "OnDisableDS", "Main form not null.", gMain.EMLOG_LEVEL.DBG);

                    m_frmMain.Close();
                }

                // Cleared after Close so later OnXferReady or Acquire calls see no form and report
                // zero pending transfers or a null image.
                m_frmMain = null;
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "OnDisableDS", ex);
            }


            base.OnDisableDS(hwnd);
        }

        /// <summary>
        /// Override OnCloseDSReq OnDisableDS 보다 먼저 발생 합니다.
        /// </summary>
        protected override void OnCloseDSReq()
        {
            gMain.WriteLog(m_strLogCSName, "OnCloseDSReq", "OnCloseDSReq Start.", gMain.EMLOG_LEVEL.DBG);

            // Clearing the flag here ends any running close thread before the host disables the
            // source.
            m_bThreadMain = false;

            base.OnCloseDSReq();
        }
        
        /// <summary>
        /// Override OnXferReady, 언제 호출 되는지 모름,대부분 아래 함수들이 호출될때 같이 호출 됩니다. SetTransferMode(TwSX) or EnableDS or (SetImageFileXferFormat)
        /// </summary>
        protected override void OnXferReady()
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "OnXferReady", "OnXferReady Start.", gMain.EMLOG_LEVEL.DBG);

                //스캔된 이미지 개수만큼 설정 해줘야함
                if (m_frmMain != null)
                {
                    gMain.WriteLog(m_strLogCSName, "OnXferReady", "m_frmMain not null.", gMain.EMLOG_LEVEL.DBG);

                    // PendingXfers tells the host how many images remain; the cast to ushort keeps
                    // only the low 16 bits, so a count above 65535 would wrap.
                    XferEnvironment.PendingXfers = (ushort)m_frmMain.SCAN_IMAGE_COUNT;
                }
                else
                {
                    // With no form there is nothing to send, so zero pending transfers ends the
                    // transfer loop for the host.
                    XferEnvironment.PendingXfers = 0;
                }

                gMain.WriteLog(m_strLogCSName, "OnXferReady", string.Format("PendingXfers Count : {0}", XferEnvironment.PendingXfers.ToString()), gMain.EMLOG_LEVEL.DBG);

            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "OnXferReady", ex);
            }

            base.OnXferReady();
        }

        /// <summary>
        /// Override OnEndXfer Transfer된 Image 의 전송이 모두 종료된후 발생합니다. 예를들어 PendingXfers 값이 5일때 Transfer 이 5일때 5번 Acquire가 발생하면 OnEndXfer가 발생 합니다.
        /// </summary>
        protected override void OnEndXfer()
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "OnEndXfer", string.Format("OnEndXfer Start. Acquire Type : {0} Thread Main : {1} Main Form : {2} ",
                                                                        gMain.ProgramInfo.Twain_AcquireType.ToString(),
                                                                        m_bThreadMain.ToString(),
                                                                        m_frmMain == null ? "Main Form is Null" : string.Format("Main Form is not null. IMAGE COUNT : {0}", m_frmMain.SCAN_IMAGE_COUNT.ToString())), gMain.EMLOG_LEVEL.DBG);

                // A close thread is started only when the window is not meant to stay open, none
                // is already running, and every scanned image has been sent; for example after 3
                // scans the count must fall to 0 first.
                if (gMain.ProgramInfo.Twain_AcquireType != gMain.TWAIN_ACQUIRE_WINDOW_TYPE.WINDOW_KEEP && m_bThreadMain == false && m_frmMain != null && m_frmMain.SCAN_IMAGE_COUNT == 0)
                {
                    m_ThreadMain = new Thread(new ThreadStart(Thread_Main));
                    // The flag is set before Start so a second OnEndXfer arriving meanwhile cannot
                    // start another thread.
                    m_bThreadMain = true;
                    m_ThreadMain.Start();
                }
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "OnEndXfer", ex);
            }

            base.OnEndXfer();
        }

        /// <summary>
        /// Override Acquire Dll Call에 의해 Image가 형성되면 해당 메서드로 넘어 옵니다.
        /// </summary>
        /// <returns> Bitmap 비트맵 개체 이미지를 Twain에 Transfer를 수행함</returns>
        protected override Bitmap Acquire()
        {

            gMain.WriteLog(m_strLogCSName, "Acquire", string.Format("Acquire. Main Form : {0} CNT : {1}", m_frmMain == null ? "Main Form is Null" : "Main Form is Not Null:", XferEnvironment.PendingXfers.ToString()), gMain.EMLOG_LEVEL.DBG);

            if (m_frmMain == null)
            {
                // With no form, null is returned as the image.
                return null;
            }

            return m_frmMain.SCAN_IMAGE;
        }

        #endregion

        #region Thread Method

        /// <summary>
        /// EX.COMMON 프로그램 에서 강제 종료 될 경우 MIVEREL의 DriverSource가 닫히지 않아 발생하는 문제점 수정 메서드.
        /// </summary>
        private void Thread_Main()
        {
            try
            {
                // Polls every 100 ms until the source is back in the Open state or the flag is
                // cleared by close or disable, then closes the form, which in turn raises the
                // close request.
                while (m_bThreadMain == true)
                {
                    gMain.WriteLog(m_strLogCSName, "Thread_Main", string.Format("DataSourceState State : {0}", State.ToString()), gMain.EMLOG_LEVEL.DBG);

                    if (State == DataSourceState.Open)
                    {
                        break;
                    }

                    Thread.Sleep(100);
                }

                gMain.WriteLog(m_strLogCSName, "Thread_Main", "Close Main form.", gMain.EMLOG_LEVEL.DBG);

                if (m_frmMain != null)
                {
                    // Form.Close runs on the form's own UI thread, not on this worker thread.
                    m_frmMain.Invoke(new MethodInvoker(m_frmMain.Close));
                }
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "Thread_Main", ex);
            }
        }

        #endregion
    }
}
