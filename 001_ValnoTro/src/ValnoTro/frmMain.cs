/*
 * Runs a small scanner window that connects to a scanner through m_Scanner, shows each received
 * image as a thumbnail, and hands checked images to whoever handles AcquireImageCallback. Loading
 * the form fills the SDK callback table and starts a one-shot timer that initializes the SDK. A
 * second timer then polls once a second until a ready status marks the scanner connected or the
 * configured timeout passes. The SDK callbacks run on the scanner's thread, so they reach controls
 * through marshalling helpers or post private messages that WndProc handles on the UI thread. The
 * flags m_bReceivingImage and m_bScannerGetImageList, together with m_ScannertStatus, link the
 * status callback, the buttons and CtrlEnable.
 */
namespace ValnoTro
{
    using DevExpress.Data;
    using DevExpress.Skins;
    using DevExpress.UserSkins;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGauges.Base;
    using DevExpress.XtraGauges.Core.Base;
    using DevExpress.XtraGauges.Core.Model;
    using MinoLix;
    using SCANNER_ZENROTIA;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Gives its owner AcquireImageCallback, SCAN_IMAGE_COUNT and SCAN_IMAGE, a destructive read.
    /// MAIN_WINDOW_HANDLE must be set before Load runs if the form should be placed on the owner's
    /// screen.
    /// </summary>
    public class frmMain : XtraForm
    {
        /// <summary>
        /// Private messages start just past WM_USER so they do not collide with system messages.
        /// Callbacks post them with EM_API.PostMessage, and WndProc consumes them on the UI thread.
        /// </summary>
        private const int WM_SCAN_PROGRESS = EM_Common.WM_USER + 1;
        private const int WM_SCANNER_DISCONNECTED = EM_Common.WM_USER + 2;
        private const int WM_GET_IMAGE_LIST = EM_Common.WM_USER + 3;
        private const int WM_IMAGE_ACQUIRE = EM_Common.WM_USER + 4;
        private string m_strLogCSName = "frmMain";
        private Scanner_ZENROTIA_EXPLICIT m_Scanner = new Scanner_ZENROTIA_EXPLICIT();
        /// <summary>
        /// Callback table passed to the SDK. frmMain_Load fills its delegates, and
        /// Scanner_Initialize copies it into unmanaged memory, so it must be filled before the
        /// connection timer fires.
        /// </summary>
        private Scanner_ZENROTIA_EXPLICIT.CALLBACK_SET2 m_ScannerCBSet2;
        /// <summary>
        /// Last status reported by OnScanner_StatusEvent. The Setting and List buttons act only
        /// when it is ss_ready and the scanner is marked connected.
        /// </summary>
        private Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS m_ScannertStatus;
        private bool m_bScannerInitialize;
        /// <summary>
        /// True from an ss_transfer status until the image callback finishes, or until the scanner
        /// errors or drops. While it is set, status text is not overwritten and CtrlEnable disables
        /// the image group.
        /// </summary>
        private bool m_bReceivingImage;
        /// <summary>
        /// Counts ticks of the timeout timer while waiting for the first ready status. It is
        /// compared against ProgramInfo.ScannerTimeout.
        /// </summary>
        private int m_nScannerTimeout;
        /// <summary>
        /// Set while an image list request is pending, so an ss_transfer status during the list
        /// download is not taken for an image transfer.
        /// </summary>
        private bool m_bScannerGetImageList;
        /// <summary>
        /// List dialog created on each List click. The list callbacks fill its table, and WndProc
        /// shows it modally.
        /// </summary>
        private frmScannerImageList m_frmScannerImageList;
        /// <summary>
        /// Owner window handle. When it is zero, Load places the form on the primary screen instead
        /// of the owner's screen.
        /// </summary>
        private IntPtr m_MainHandle = IntPtr.Zero;
        private IContainer components;
        private System.Windows.Forms.Timer Tmr_ScannerConnection;
        private System.Windows.Forms.Timer Tmr_ScannerConnTimeout;
        private SimpleButton Btn_Setting;
        private SimpleButton Btn_ScanList;
        private SimpleButton Btn_Acquire;
        private PanelControl Pan_DockMainFill_Bottom;
        private PanelControl Pan_DockMain_Fill;
        private PanelControl Pan_DockMainFill_Top;
        private FlowLayoutPanel Flp_MainMenu;
        private SimpleButton Btn_Exit;
        private PanelControl Pan_MainDockFill_Fill;
        private ProgressBarControl Pbc_Scanner;
        private LabelControl Lbl_ProgressScanner;
        private PanelControl Pan_MainDockFillFill_Top;
        private GroupControl Grp_Image;
        private FlowLayoutPanel Flp_ScanImage;
        private XtraScrollableControl Xsc_ScanImage;
        private DevExpress.XtraGauges.Win.GaugeControl Ggc_ScannerStatus;
        private DevExpress.XtraGauges.Win.Gauges.State.StateIndicatorGauge Gsi_ScannerStatus;
        private DevExpress.XtraGauges.Win.Gauges.State.StateIndicatorComponent Gsc_ScannerStatus;
        private System.Windows.Forms.Timer Tmr_AcquireImage;

        /// <summary>
        /// Raised only when at least one thumbnail is checked. Each SCAN_IMAGE read then removes
        /// thumbnails and returns one checked image.
        /// </summary>
        public event EventHandler AcquireImageCallback;

        public frmMain()
        {
            // Skins and default fonts are set before InitializeComponent, so the controls it
            // creates are built after they are in place.
            CurrencyDataController.DisableThreadingProblemsDetection = true;
            SkinManager.EnableFormSkins();
            BonusSkins.Register();
            SkinManager.Default.RegisterAssembly(typeof(SkinZenrotia).Assembly);
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle("Skin_Zenrotia");
            
            // On an expired imaging kernel, the constructor only shows the message and returns
            // before the engine starts and before InitializeComponent runs.
            if (EM_LeadTools.KernelExpired)
            {
                XtraMessageBox.Show("Failed to get required information.");
                return;
            }

            // The engine is unlocked and started here, and it is shut down again in
            // frmMain_FormClosed.
            EM_LeadTools.Unlock(false);
            EM_LeadTools.EngineStartup();

            SetBasicFont("Noto Sans SemBd", 9f);
            InitializeComponent();
        }

        /// <summary>
        /// Handles the four private messages. Only messages that match none of them reach
        /// base.WndProc, so the private ones end here.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Posted when an image transfer starts. Any dialog left from a List click is closed
            // and disposed before the status text changes.
            if (m.Msg == WM_SCAN_PROGRESS)
            {
                gMain.WriteLog(m_strLogCSName, "WndProc", "Input WM_SCAN_PROGRESS", gMain.EMLOG_LEVEL.DBG);

                if (null != m_frmScannerImageList)
                {
                    gMain.WriteLog(m_strLogCSName, "WndProc", "WM_SCANNER_DISCONNECTED - m_frmScannerImageList not null.", gMain.EMLOG_LEVEL.DBG);
                    m_frmScannerImageList.Close();
                    m_frmScannerImageList.Dispose();
                    m_frmScannerImageList = null;
                }

                SetScannerDescription("Scan Image...");
            }
            else if (m.Msg == WM_SCANNER_DISCONNECTED)
            {
                gMain.WriteLog(m_strLogCSName, "WndProc", "Input WM_SCANNER_DISCONNECTED", gMain.EMLOG_LEVEL.DBG);
                // Clearing the flag lets a later ss_ready status reconnect through
                // OnScanner_StatusEvent.
                m_Scanner.SCANNER_CONNECTED = false;

                if (null != m_frmScannerImageList)
                {
                    gMain.WriteLog(m_strLogCSName, "WndProc", "WM_SCANNER_DISCONNECTED - m_frmScannerImageList not null.", gMain.EMLOG_LEVEL.DBG);
                    m_frmScannerImageList.Close();
                    m_frmScannerImageList.Dispose();
                    m_frmScannerImageList = null;
                }

                CtrlEnable(false);
            }
            else if (m.Msg == WM_GET_IMAGE_LIST)
            {
                int nImgIndex = -1;
                gMain.WriteLog(m_strLogCSName, "WndProc", "Input WM_GET_IMAGE_LIST", gMain.EMLOG_LEVEL.DBG);

                // Cleared before the modal dialog opens, so from now on ss_transfer statuses count
                // as image transfers again.
                m_bScannerGetImageList = false;
                // ShowDialog blocks until the user closes the list. It runs here on the UI thread
                // because the list callbacks post this message instead of opening the dialog
                // themselves.
                if (m_frmScannerImageList.ShowDialog() == DialogResult.OK)
                {
                    nImgIndex = m_frmScannerImageList.IMAGE_INDEX;
                }

                // Both the default -1 (a cancelled dialog) and 0 are skipped. For example,
                // choosing an entry whose IMAGE_INDEX is 3 calls request_image(3), and the image
                // arrives later through OnScanner_ImageRecvDoneEvent.
                if (nImgIndex > 0)
                {
                    gMain.WriteLog(m_strLogCSName, "WndProc", string.Format("WM_GET_IMAGE_LIST - Image lndex : {0} ", nImgIndex.ToString()), gMain.EMLOG_LEVEL.DBG);

                    // Get received image confirmation (normal)
                    m_Scanner.request_image(nImgIndex);
                }
            }
            else if (m.Msg == WM_IMAGE_ACQUIRE)
            {
                gMain.WriteLog(m_strLogCSName, "WndProc", "WM_IMAGE_ACQUIRE - Acquire Image", gMain.EMLOG_LEVEL.DBG);
                // Starting the timer instead of calling Btn_Acquire_Click directly lets this
                // message return first. The acquire runs on the next tick, after the timer's
                // default 100 ms interval.
                Tmr_AcquireImage.Start();
                gMain.WriteLog(m_strLogCSName, "WndProc", "WM_IMAGE_ACQUIRE - Acquire Image #End", gMain.EMLOG_LEVEL.DBG);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Order matters here. The configuration is loaded before its settings are read, and the
        /// callback table is filled before Tmr_ScannerConnection starts. That timer fires one
        /// second later to initialize the scanner.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            gMain.WriteLog(m_strLogCSName, "frmMain_Load", "From Load.", gMain.EMLOG_LEVEL.DBG);

            gMain.LoadConfiguration();

            // The Acquire button is shown only in MULTIPLE_IMAGE mode. In the WINDOW_CLOSE and
            // WINDOW_KEEP modes, the image callback posts WM_IMAGE_ACQUIRE by itself.
            if(gMain.ProgramInfo.Twain_AcquireType != gMain.TWAIN_ACQUIRE_WINDOW_TYPE.MULTIPLE_IMAGE)
            {
                EM_Control.SetVisible(Btn_Acquire, false);
            }

            // Buttons stay disabled until the first ss_ready status.
            CtrlEnable(false);

            Lbl_ProgressScanner.Appearance.ForeColor = gMain.ProgramInfo.SelectedColor;

            // Places the form in the bottom-right corner of the working area, one pixel in from
            // each edge. For example, a 1920x1040 primary working area and the 400x300 form give
            // Location (1519, 739).
            if (m_MainHandle == IntPtr.Zero)
            {
                Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - Width - 1, Screen.PrimaryScreen.WorkingArea.Height - Height - 1);
            }
            else
            {
                // Screen.FromHandle returns the screen holding the largest part of the owner
                // window. Adding the working area's X and Y keeps the corner right on screens not
                // at the origin.
                Screen MainScreen = Screen.FromHandle(m_MainHandle);
                Location = new Point(MainScreen.WorkingArea.Width + MainScreen.WorkingArea.X - Width - 1, MainScreen.WorkingArea.Height + MainScreen.WorkingArea.Y - Height - 1);
            }
            gMain.WriteLog(m_strLogCSName, "frmMain_Load", string.Format("Location : {0}.", Location.ToString()), gMain.EMLOG_LEVEL.DBG);

            // Each delegate is also held by the m_ScannerCBSet2 field, which lives as long as the
            // form. The two TWAIN entries are left null.
            m_ScannerCBSet2.scanner_status_event = new Scanner_ZENROTIA_EXPLICIT.ON_SCANNER_STATUS_EVENT(this.OnScanner_StatusEvent);
            m_ScannerCBSet2.image_rcv_done_event = new Scanner_ZENROTIA_EXPLICIT.ON_IMAGE_RCV_DONE_EVENT(this.OnScanner_ImageRecvDoneEvent);
            m_ScannerCBSet2.image_list_rcv_done_event = new Scanner_ZENROTIA_EXPLICIT.ON_IMAGE_LIST_RCV_DONE_EVENT(this.OnScanner_ImageListRcvDoneEvent);
            m_ScannerCBSet2.image_list_rcv_with_name_done_event = new Scanner_ZENROTIA_EXPLICIT.ON_IMAGE_LIST_RCV_WITH_NAME_DONE_EVENT(this.OnScanner_ImageListRcvWithNameDoneEvent);
            m_ScannerCBSet2.image_progress_event = new Scanner_ZENROTIA_EXPLICIT.ON_IMAGE_PROGRESS_EVENT(this.OnScanner_ImageProgressEvent);
            m_ScannerCBSet2.twain_scan_event = null;
            m_ScannerCBSet2.twain_cancel_event = null;

            // Sets the process working directory to the VSP folder under the common documents
            // folder, so relative paths opened later resolve against it.
            System.IO.Directory.SetCurrentDirectory(string.Format("{0}\\VSP", System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments)));
            gMain.WriteLog(m_strLogCSName, "frmMain_Load", string.Format("Current Directory : {0}.", System.IO.Directory.GetCurrentDirectory()), gMain.EMLOG_LEVEL.DBG);

            Lbl_ProgressScanner.Font = new System.Drawing.Font(DevExpress.Utils.AppearanceObject.DefaultFont.FontFamily, 12, System.Drawing.FontStyle.Bold);
            // The bar runs from 0 to 100, and each progress event's pct value is shown against
            // this maximum.
            SetScannerProgressMaxValue(100);
            // This one-shot timer triggers Scanner_Initialize one second after the form loads.
            Tmr_ScannerConnection.Start();
        }

        /// <summary>
        /// Tears down in order: imaging engine, then any list dialog, then queued messages are
        /// pumped, then the SDK is closed and its library freed.
        /// </summary>
        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            gMain.WriteLog(m_strLogCSName, "frmMain_FormClosed", "Form close!", gMain.EMLOG_LEVEL.DBG);

            EM_LeadTools.EngineShutdown();

            if (null != m_frmScannerImageList)
            {
                gMain.WriteLog(m_strLogCSName, "frmMain_FormClosed", "m_frmScannerImageList not null.", gMain.EMLOG_LEVEL.DBG);
                m_frmScannerImageList.Close();
                m_frmScannerImageList.Dispose();
                m_frmScannerImageList = null;
            }

            // Processes messages already in the queue, such as ones posted by callbacks, before
            // the SDK is closed.
            System.Windows.Forms.Application.DoEvents();

            if (null != m_Scanner) // CLOSE SCANNER
            {
                gMain.WriteLog(m_strLogCSName, "frmMain_FormClosed", "Scanner is not null.", gMain.EMLOG_LEVEL.DBG);

                // close_scanner_sdk() 함수 : 스캐너 SDK를 닫을 때 호출한다. 
                m_Scanner.close_scanner_sdk();
                m_Scanner.SCANNER_CONNECTED = false;

                gMain.WriteLog(m_strLogCSName, "frmMain_FormClosed", "Scanner FreeDLL.", gMain.EMLOG_LEVEL.DBG);
                string strOutMdg = "";
                // A failed FreeDLL is only logged, and closing goes on.
                if (!m_Scanner.FreeDLL(out strOutMdg)) // Dll 해제
                {
                    gMain.WriteLog(m_strLogCSName, "frmMain_FormClosed", string.Format("Scanner FreeDLL Fail. Message : {0}", strOutMdg), gMain.EMLOG_LEVEL.DBG);
                }
                gMain.WriteLog(m_strLogCSName, "frmMain_FormClosed", "Scanner FreeDLL End.", gMain.EMLOG_LEVEL.DBG);
            }
        }

        private void Btn_Exit_Click(object sender, EventArgs e)
        {
            gMain.WriteLog(m_strLogCSName, "Btn_Exit_Click", "Exit Button Click.", gMain.EMLOG_LEVEL.COM);
            Close();
        }

        /// <summary>
        /// Opens the SDK option dialog only when the scanner is connected and ready. Otherwise the
        /// exception thrown below is caught and logged, so the click shows nothing to the user.
        /// </summary>
        private void Btn_Setting_Click(object sender, EventArgs e)
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "Btn_Setting_Click", "Setting Button Click.", gMain.EMLOG_LEVEL.DBG);
                if (m_Scanner.SCANNER_CONNECTED && m_ScannertStatus == Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS.ss_ready)
                {
                    m_Scanner.show_option_dlg(1);
                }
                else
                {
                    throw new Exception(string.Format("Scannert Status Error. Connection : {0} Status : {1}", m_Scanner.SCANNER_CONNECTED.ToString(), m_ScannertStatus.ToString()));
                }
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "Btn_ScannerSetting_Click", string.Format("Btn_ScannerSetting_Click Exception - {0} ", ex.ToString()), gMain.EMLOG_LEVEL.CRI);
            }
        }

        private void Btn_ScanList_Click(object sender, EventArgs e)
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "Btn_ScanList_Click", "Scanner List Button Click.", gMain.EMLOG_LEVEL.DBG);

                if (m_Scanner.SCANNER_CONNECTED && m_ScannertStatus == Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS.ss_ready)
                {
                    // The previous list form is replaced before the request, since its list
                    // callback may arrive on the scanner's thread at once. The list callbacks fill
                    // DT_IMAGE_LIST only while this form exists and is not disposed.
                    if (null != m_frmScannerImageList)
                    {
                        if (!m_frmScannerImageList.IsDisposed)
                        {
                            m_frmScannerImageList.Close();
                            m_frmScannerImageList.Dispose();
                            m_frmScannerImageList = null;
                        }
                    }

                    m_frmScannerImageList = new frmScannerImageList(this);

                    // Set before the request because the list download reports ss_transfer, and
                    // OnScanner_StatusEvent must not treat that as an image scan.
                    m_bScannerGetImageList = true;
                    // 스캐너에서 이미지의 리스트들을 받아올 때 호출. 해당 스캐너에서 이미지를 전부 받아올 때 까지 호출해야함.
                    if (m_Scanner.request_image_list_with_name() == 0) // image list 요청함. 여기서 말하는 이미지는 JPG 이미지가 아닌, 스캔해서 스캐너 내부에 저장된 CX 이미지를 말함.
                    {
                        // A return of 0 means the request failed. The flag is cleared so that
                        // later transfers count as images again.
                        m_bScannerGetImageList = false;
                        throw new Exception("Scanner Image list fail. Return : 0");
                    }
                }
                else
                {
                    throw new Exception(string.Format("Scannert Status Error. Connection : {0} Status : {1}", m_Scanner.SCANNER_CONNECTED.ToString(), m_ScannertStatus.ToString()));
                }
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "Btn_ScannerGetImagelist_Click", string.Format("Btn_ScannerGetImagelist_Click Exception - {0} ", ex.ToString()), gMain.EMLOG_LEVEL.CRI);
            }
        }

        /// <summary>
        /// Compares SCAN_IMAGE_COUNT, the number of checked thumbnails, rather than the total that
        /// is logged. With 4 thumbnails and none checked, no event is raised.
        /// </summary>
        private void Btn_Acquire_Click(object sender, EventArgs e)
        {
            gMain.WriteLog(m_strLogCSName, "Btn_Acquire_Click", string.Format("Acquire Button Click. Image Count : {0}", Flp_ScanImage.Controls.Count.ToString()), gMain.EMLOG_LEVEL.DBG);
            if (SCAN_IMAGE_COUNT > 0)
            {
                OnAcquireImageRequred(EventArgs.Empty);
            }
            gMain.WriteLog(m_strLogCSName, "Btn_Acquire_Click", "Acquire Button Click. ###END", gMain.EMLOG_LEVEL.DBG);
        }

        /// <summary>
        /// Each tick adds one to m_nScannerTimeout and restarts the timer until the scanner
        /// connects or times out. With ScannerTimeout 10, ticks 1 to 11 raise the counter to 11.
        /// Tick 12 sees 10 &lt; 11 and closes the SDK, so the wait lasts about twelve seconds.
        /// </summary>
        private void Tmr_ScannerConnTimeout_Tick(object sender, EventArgs e)
        {
            // Stopping first makes every tick one-shot. Only the still-waiting branch restarts the
            // timer, so a connection or a timeout ends the polling.
            Tmr_ScannerConnTimeout.Stop();
            try
            {
                gMain.WriteLog(m_strLogCSName, "Tmr_ScannerConnTimeout_Tick", string.Format("Timer ScannerConnTimeout Start. Connected : {0}", m_Scanner.SCANNER_CONNECTED.ToString()), gMain.EMLOG_LEVEL.DBG);

                // Scanner Connected
                if (!m_Scanner.SCANNER_CONNECTED)
                {
                    if (gMain.ProgramInfo.ScannerTimeout < m_nScannerTimeout)
                    {
                        gMain.WriteLog(m_strLogCSName, "Tmr_ScannerConnTimeout_Tick", string.Format("Scanner Connection Timeout. - {0}Sec ", gMain.ProgramInfo.ScannerTimeout.ToString()), gMain.EMLOG_LEVEL.CRI);

                        if (null != m_Scanner)
                        {
                            m_Scanner.close_scanner_sdk();
                        }

                        // Clears the stored IP after the SDK is closed on timeout.
                        m_Scanner.SCANNER_CONNECTED_IP = "";
                        SetScannerDescription("Scanner Connection timeout.");
                    }
                    else
                    {
                        m_nScannerTimeout++;

                        Tmr_ScannerConnTimeout.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "Tmr_ScannerConnTimeout_Tick", ex);
            }
        }

        /// <summary>
        /// Runs once, because the timer is stopped here and this handler never restarts it. On
        /// success, the wait for a connection moves to Tmr_ScannerConnTimeout, and the connected
        /// flag itself is set by the first ss_ready status.
        /// </summary>
        private void Tmr_ScannerConnection_Tick(object sender, EventArgs e)
        {
            Tmr_ScannerConnection.Stop();
            string strOutMsg = "";

            try
            {
                gMain.WriteLog(m_strLogCSName, "Tmr_ScannerConnection_Tick", "Timer ScannerConnection Start. ", gMain.EMLOG_LEVEL.DBG);

                SetScannerDescription("Initializing..");
                // Scanner Initialize
                if (Scanner_Initialize(out strOutMsg))
                {
                    gMain.WriteLog(m_strLogCSName, "Tmr_ScannerConnection_Tick", "Scanner Initialize Success", gMain.EMLOG_LEVEL.COM);
                    SetScannerDescription("initialization successful.");
                    m_bScannerInitialize = true;
                    SetScannerDescription("Scanner Connecting..");
                    Tmr_ScannerConnTimeout.Start();
                }
                else
                {
                    gMain.WriteLog(m_strLogCSName, "Tmr_ScannerConnection_Tick", string.Format("Scanner Initialize Fail. MSG : {0}", strOutMsg), gMain.EMLOG_LEVEL.CRI);
                    SetScannerDescription("initialization failed.");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stopped first, so each WM_IMAGE_ACQUIRE gives exactly one acquire. Btn_Acquire_Click
        /// does not read its arguments, so nulls are passed.
        /// </summary>
        private void Tmr_AcquireImage_Tick(object sender, EventArgs e)
        {
            Tmr_AcquireImage.Stop();
            gMain.WriteLog(m_strLogCSName, "Tmr_AcquireImage_Tick", "Acquire Image Timer start.", gMain.EMLOG_LEVEL.DBG);
            Btn_Acquire_Click(null, null);
            gMain.WriteLog(m_strLogCSName, "Tmr_AcquireImage_Tick", "Acquire Image Timer end.", gMain.EMLOG_LEVEL.DBG);
        }

        /// <summary>
        /// Raises AcquireImageCallback on the calling thread, which is the UI thread for both the
        /// button and the timer path. With no subscriber, the request is only logged.
        /// </summary>
        private void OnAcquireImageRequred(EventArgs e)
        {
            gMain.WriteLog(m_strLogCSName, "OnAcquireImageRequred", string.Format("OnAcquireImageRequred Start - {0}", AcquireImageCallback == null ? "Acquire Image Callback is null" : "Acquire Image Callback is not null"), gMain.EMLOG_LEVEL.DBG);
            if (AcquireImageCallback != null)
            {
                AcquireImageCallback(this, e);
            }
            else
            {
                gMain.WriteLog(m_strLogCSName, "OnAcquireImageRequred", "Acquire Image Callback is null", gMain.EMLOG_LEVEL.CRI);
            }
        }

        /// <summary>
        /// Called from the image callback. The panel add and the scroll go through the Invoke-based
        /// helpers, and the thumbnail keeps the bitmap it is given.
        /// </summary>
        private void AddImage(Bitmap paraImage)
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "AddImage", "Add Image start", gMain.EMLOG_LEVEL.DBG);

                ucThumbnail thumb = new ucThumbnail(this);
                thumb.SCAN_IMAGE = paraImage;

                // When a thumbnail's window handle is destroyed, for example when SCAN_IMAGE
                // disposes it, ucThumb_Destroyed calls its Close.
                thumb.HandleDestroyed += new EventHandler(ucThumb_Destroyed);
                FlowLayoutPanelAddCtrl(thumb);

                // Scrolls to the far end so the newest thumbnail, added last, is in view.
                ScrollValue(Xsc_ScanImage.HorizontalScroll.Maximum);

                // Refreshes the group title so it counts the new thumbnail.
                ChangeScanImageChecked();

                gMain.WriteLog(m_strLogCSName, "AddImage", string.Format("Scan Image Count : {0}", Flp_ScanImage.Controls.Count.ToString()), gMain.EMLOG_LEVEL.DBG);
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "AddImage", string.Format("Btn_ScannerGetImagelist_Click Exception - {0} ", ex.ToString()), gMain.EMLOG_LEVEL.CRI);
            }
        }

        /// <summary>
        /// Creates the temp folder under AppDataPath if it is missing, copies the callback table to
        /// unmanaged memory, loads the library and opens the SDK with the form's handle and that
        /// folder. It returns true once open_scanner_sdk2 has been called. Any exception becomes
        /// false, with its message in strParaOutputMsg.
        /// </summary>
        public bool Scanner_Initialize(out string strParaOutputMsg)
        {
            gMain.WriteLog(m_strLogCSName, "Scanner_Initialize", "Scanner_Initialize Start", gMain.EMLOG_LEVEL.DBG);
            strParaOutputMsg = "";
            bool bReturn = false;
            string strOutMsg = "";

            try
            {
                string strImageTempPath = string.Format("{0}\\Temp", gMain.ProgramInfo.AppDataPath);
                if(!System.IO.Directory.Exists(strImageTempPath))
                {
                    System.IO.Directory.CreateDirectory(strImageTempPath);
                }
                gMain.WriteLog(m_strLogCSName, "Scanner_Initialize", string.Format("Scanner Initialize path : {0}", strImageTempPath), gMain.EMLOG_LEVEL.DBG);
                // Callback structure를 HGlobal에 붙임
                IntPtr smarshal = Marshal.AllocHGlobal(Marshal.SizeOf(m_ScannerCBSet2));
                // set2 에 있는 콜백함수 모음들은 인스턴스에 저장되기 때문에, 스캐너를 close 하기 전 까지 해제되면 안된다. 특히 scanner_initialize()이후.
                // 이벤트 핸들러가 GC 수집 대상이 되면 access denied 에러가 발생함
                Marshal.StructureToPtr(m_ScannerCBSet2, smarshal, false);

                // A load failure throws with the library's message, which the catch passes back to
                // the caller.
                if(!m_Scanner.LoadDLL(out strOutMsg))
                {
                    throw new Exception(strOutMsg);
                }
                m_Scanner.open_scanner_sdk2(this.Handle, smarshal, strImageTempPath);
                bReturn = true;

            }
            catch (Exception ex)
            {
                bReturn = false;
                gMain.WriteLog(m_strLogCSName, "Scanner_Initialize", string.Format("Scanner_Initialize Exception - {0} ", ex.ToString()), gMain.EMLOG_LEVEL.CRI);
                strParaOutputMsg = ex.Message;
            }

            return bReturn;
        }

        /// <summary>
        /// Called by the SDK on each status change. Many branches change the connected flag and the
        /// controls, so this method drives the connection life cycle.
        /// </summary>
        public void OnScanner_StatusEvent(Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS scanner_status)
        {
            gMain.WriteLog(m_strLogCSName, "OnScanner_StatusEvent", string.Format("SCANNER STATUS - {0} ", scanner_status.ToString()), gMain.EMLOG_LEVEL.DBG);

            try
            {
                // While an image is being received, the status text is left to the progress and
                // image handlers.
                if (!m_bReceivingImage)
                {
                    SetScannerDescription(scanner_status.ToDescription());
                }

                // Stored before the branches, so the buttons check the newest status even when no
                // branch below matches.
                m_ScannertStatus = scanner_status;

                // Only the first ss_ready after startup or a disconnect sets the connected flag
                // and enables the buttons. Later ready statuses just update m_ScannertStatus. The
                // timeout timer sees the flag on its next tick and stops polling.
                if (scanner_status == Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS.ss_ready && !m_Scanner.SCANNER_CONNECTED)
                {
                    SetScannerDescription("Ready");
                    m_Scanner.SCANNER_CONNECTED = true;
                    CtrlEnable(true);
                }
                else if (scanner_status == Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS.ss_waiting)
                {
                    // ss_waiting counts as a disconnect only once the scanner has been connected.
                    // Before the first ready it is ignored, so the timeout timer keeps waiting.
                    if (m_Scanner.SCANNER_CONNECTED)
                    {
                        m_bReceivingImage = false;
                        EM_API.PostMessage(this.Handle, WM_SCANNER_DISCONNECTED, 0, 0);
                        SetScannerDescription("Scanner disconnected");
                        gMain.WriteLog(m_strLogCSName, "OnScanner_StatusEvent", "Scanner disconnected.(waiting)", gMain.EMLOG_LEVEL.CRI);
                        CtrlEnable(false);
                    }
                }
                else if (scanner_status == Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS.ss_scan)
                {

                }
                else if (scanner_status == Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS.ss_transfer)
                {
                    // During a list request, ss_transfer belongs to the list download, so the
                    // image-receiving state is not entered.
                    if (!m_bScannerGetImageList)
                    {
                        m_bReceivingImage = true;
                        EM_API.PostMessage(this.Handle, WM_SCAN_PROGRESS, 0, 0);
                        gMain.WriteLog(m_strLogCSName, "OnScanner_StatusEvent", "ss_transfer - Scanner image", gMain.EMLOG_LEVEL.DBG);
                        CtrlEnable(false);
                    }
                }
                else if (scanner_status == Scanner_ZENROTIA_EXPLICIT.SCANNER_STATUS.ss_error)
                {
                    // An error drops the connection at once. Unlike ss_waiting, no message is
                    // posted, so any open list dialog stays open.
                    m_bReceivingImage = false;
                    m_Scanner.SCANNER_CONNECTED = false;
                    CtrlEnable(false);
                    SetScannerDescription("Scanner disconnected");
                    gMain.WriteLog(m_strLogCSName, "OnScanner_StatusEvent", "Scanner disconnected.", gMain.EMLOG_LEVEL.CRI);
                }
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "OnScanner_StatusEvent", ex);
            }
        }

        /// <summary>
        /// Copies the image struct from the SDK pointer, decodes its data into a raster image and
        /// adds a converted bitmap as a thumbnail. Whatever the outcome, the finally block ends the
        /// receiving state.
        /// </summary>
        public void OnScanner_ImageRecvDoneEvent(IntPtr miverel_image)
        {
            gMain.WriteLog(m_strLogCSName, "OnScanner_ImageRecvDoneEvent", "Image received", gMain.EMLOG_LEVEL.DBG);

            Scanner_ZENROTIA_EXPLICIT.MIVEREL_IMAGE receivedImage = (Scanner_ZENROTIA_EXPLICIT.MIVEREL_IMAGE)Marshal.PtrToStructure(miverel_image, typeof(Scanner_ZENROTIA_EXPLICIT.MIVEREL_IMAGE));
            string strOutMsg = "";
            Leadtools.RasterImage imgSource = null;


            try
            {
                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageRecvDoneEvent", string.Format("Image info. Width : {0} Height : {1} IP Size : {2} Resolution : {3} ", receivedImage.width.ToString(), receivedImage.height.ToString(), receivedImage.ip.ToDescription(), receivedImage.image_resolution.ToDescription()), gMain.EMLOG_LEVEL.DBG);
                SetScannerDescription("Load Image..");

                // Decodes the image data using the struct's width, height and resolution value. A
                // null result throws, so the catch logs strOutMsg and the finally still resets the
                // state.
                imgSource = EM_LeadTools.CodecLoadImage(receivedImage.image_data, receivedImage.width, receivedImage.height, (int)receivedImage.image_resolution, 16, out strOutMsg);

                // Image load fail
                if (null == imgSource)
                {
                    throw new Exception(string.Format("Image Load Fail - {0}", strOutMsg));
                }

                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageRecvDoneEvent", "Add Image Start.", gMain.EMLOG_LEVEL.DBG);
                // The thumbnail keeps a clone, since imgSource is disposed in the finally block
                // whatever happens, and the converted image here.
                using (Image imgConverted = EM_LeadTools.RasterImageToImage(imgSource))
                {
                    AddImage((Bitmap)imgConverted.Clone());
                }
                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageRecvDoneEvent", "Add Image End.", gMain.EMLOG_LEVEL.DBG);
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageRecvDoneEvent", string.Format("OnScanner_ImageRecvDoneEvent Exception - {0}", ex.ToString()), gMain.EMLOG_LEVEL.CRI);
            }
            finally
            {
                m_bReceivingImage = false;
                if (null != imgSource)
                {
                    imgSource.Dispose();
                    imgSource = null;
                }

                // The receiving flag is cleared, the progress bar reset and the controls
                // re-enabled even when loading failed.
                SetScannerProgressValue("0");
                // In the two window modes, each received image triggers an acquire through the
                // posted message. In MULTIPLE_IMAGE mode, the user presses Acquire instead.
                if (gMain.ProgramInfo.Twain_AcquireType == gMain.TWAIN_ACQUIRE_WINDOW_TYPE.WINDOW_CLOSE ||
                    gMain.ProgramInfo.Twain_AcquireType == gMain.TWAIN_ACQUIRE_WINDOW_TYPE.WINDOW_KEEP)
                {
                    SetScannerDescription("Image Acquire");
                    gMain.WriteLog(m_strLogCSName, "OnScanner_ImageRecvDoneEvent", "Image Acquire..", gMain.EMLOG_LEVEL.DBG);
                    // 여기서 바로 Acquire 해버리면 Scanner Thread 에서 EM Thread 에 접근하므로 Dead Lock 에 빠질 수 있다.
                    EM_API.PostMessage(this.Handle, WM_IMAGE_ACQUIRE, 0, 0);
                }
                // m_bReceivingImage was cleared above, so this enables the image group and sets
                // the gauge to state 3.
                CtrlEnable(true);
            }
        }

        /// <summary>
        /// Turns the SDK's slot arrays into rows of the open list dialog's table, then posts
        /// WM_GET_IMAGE_LIST so WndProc shows the dialog.
        /// </summary>
        public void OnScanner_ImageListRcvDoneEvent(IntPtr image_list)
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageListRcvDoneEvent", "OnScanner_ImageListRcvDoneEvent Start.", gMain.EMLOG_LEVEL.DBG);

                // Slots are read only into the dialog created by the last List click, while that
                // dialog is still alive.
                if (null != m_frmScannerImageList)
                {
                    if (!m_frmScannerImageList.IsDisposed)
                    {
                        gMain.WriteLog(m_strLogCSName, "OnScanner_ImageListRcvWithNameDoneEvent", "m_frmScannerImageList is not null.", gMain.EMLOG_LEVEL.DBG);
                        Scanner_ZENROTIA_EXPLICIT.IMAGE_LIST imgList = (Scanner_ZENROTIA_EXPLICIT.IMAGE_LIST)Marshal.PtrToStructure(image_list, typeof(Scanner_ZENROTIA_EXPLICIT.IMAGE_LIST));
                        // MAX_IMAGE_SIZE bounds the slot arrays. Each slot is read in its own try,
                        // so one bad slot is logged and the loop moves on.
                        for (int index = 0; index < (int)Scanner_ZENROTIA_EXPLICIT.CONSTANTS.MAX_IMAGE_SIZE; index++)
                        {
                            try
                            {
                                DataRow drNew = m_frmScannerImageList.DT_IMAGE_LIST.NewRow();
                                string strPatientName = imgList.name[index].name;     // NOTE : Image Save - PatientName

                                drNew["INDEX"] = "";
                                drNew["NUMBER"] = (index + 1).ToString();
                                drNew["PATIENT_NAME"] = strPatientName;
                                // image_date is an OLE Automation date, counted in days from 30
                                // December 1899, and FromOADate converts it for display. The row
                                // is built before the date check, but an undated slot breaks out
                                // before it is inserted.
                                drNew["IMAGE_DATE"] = DateTime.FromOADate(imgList.image_date[index]).ToString("yyyy-MM-dd HH:mm:ss");
                                drNew["IMAGE_MODE"] = imgList.image_mode[index].ToDescription();
                                drNew["IP_SIZE"] = imgList.ip_size[index].ToDescription();
                                // 시간이 0 이면 최근 스캐닝 한번도 하지 않은 것.
                                if (imgList.image_date[index] <= 0)
                                {
                                    // Dates below zero also end the list, and no slot after the
                                    // first empty one is read.
                                    break;
                                }

                                // Example with cur_image_num 3 and dated slots 0 to 5. Slots 0, 1
                                // and 2 each go to the top, giving rows 2,1,0. Slots 3, 4 and 5
                                // each go in at position 3, giving 2,1,0,5,4,3. NUMBER still shows
                                // each slot index plus one.
                                if (index < imgList.cur_image_num)
                                {
                                    m_frmScannerImageList.DT_IMAGE_LIST.Rows.InsertAt(drNew, 0);
                                }
                                else
                                {
                                    m_frmScannerImageList.DT_IMAGE_LIST.Rows.InsertAt(drNew, (int)imgList.cur_image_num);
                                }
                            }
                            catch (Exception ex)
                            {
                                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageListRcvDoneEvent", string.Format("OnScanner_ImageListRcvDoneEvent Exception - {0}", ex.ToString()), gMain.EMLOG_LEVEL.CRI);
                            }
                        }
                    }
                }

                // 이벤트 핸들러 안에서 Leadtools 를 그리면(modal popup) 스캐너 내부에서 Lock이 걸리게 됨.                
                EM_API.PostMessage(this.Handle, WM_GET_IMAGE_LIST, 0, 0);
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageListRcvDoneEvent", ex);
            }
        }

        /// <summary>
        /// Works like OnScanner_ImageListRcvDoneEvent, except that the INDEX column is left unset
        /// on each row.
        /// </summary>
        public void OnScanner_ImageListRcvWithNameDoneEvent(IntPtr image_list)
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageListRcvWithNameDoneEvent", "OnScanner_ImageListRcvWithNameDoneEvent Start.", gMain.EMLOG_LEVEL.DBG);

                if (null != m_frmScannerImageList)
                {
                    if (!m_frmScannerImageList.IsDisposed)
                    {
                        gMain.WriteLog(m_strLogCSName, "OnScanner_ImageListRcvWithNameDoneEvent", "m_frmScannerImageList is not null.", gMain.EMLOG_LEVEL.DBG);
                        Scanner_ZENROTIA_EXPLICIT.IMAGE_LIST imgList = (Scanner_ZENROTIA_EXPLICIT.IMAGE_LIST)Marshal.PtrToStructure(image_list, typeof(Scanner_ZENROTIA_EXPLICIT.IMAGE_LIST));

                        // As in the other list handler, the first slot with no date ends the list,
                        // and both runs of slots come out in descending slot order.
                        for (int index = 0; index < (int)Scanner_ZENROTIA_EXPLICIT.CONSTANTS.MAX_IMAGE_SIZE; index++)
                        {
                            try
                            {
                                DataRow drNew = m_frmScannerImageList.DT_IMAGE_LIST.NewRow();
                                string strPatientName = imgList.name[index].name;

                                drNew["NUMBER"] = (index + 1).ToString();
                                drNew["PATIENT_NAME"] = strPatientName;
                                drNew["IMAGE_DATE"] = DateTime.FromOADate(imgList.image_date[index]).ToString("yyyy-MM-dd HH:mm:ss");
                                drNew["IMAGE_MODE"] = imgList.image_mode[index].ToDescription();
                                drNew["IP_SIZE"] = imgList.ip_size[index].ToDescription();
                                if (imgList.image_date[index] <= 0)
                                {
                                    break;
                                }

                                if (index < imgList.cur_image_num)
                                {
                                    m_frmScannerImageList.DT_IMAGE_LIST.Rows.InsertAt(drNew, 0);
                                }
                                else
                                {
                                    m_frmScannerImageList.DT_IMAGE_LIST.Rows.InsertAt(drNew, (int)imgList.cur_image_num);
                                }
                            }
                            catch (Exception ex)
                            {
                                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageListRcvWithNameDoneEvent", string.Format("OnScanner_ImageListRcvWithNameDoneEvent Exception - {0}", ex.ToString()), gMain.EMLOG_LEVEL.CRI);
                            }
                        }
                    }
                }

                // 이벤트 핸들러 안에서 Leadtools 를 그리면(modal popup) 스캐너 내부에서 Lock이 걸리게 됨.                
                EM_API.PostMessage(this.Handle, WM_GET_IMAGE_LIST, 0, 0);
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "OnScanner_ImageListRcvWithNameDoneEvent", ex);
            }
        }


        /// <summary>
        /// Each report rewrites the label and passes pct to the bar as text. After an image
        /// arrives, the image handler resets the bar to "0".
        /// </summary>
        public void OnScanner_ImageProgressEvent(int pct)
        {
            SetScannerDescription("Receiving Image..");
            SetScannerProgressValue(pct.ToString());
        }

        private void SetScannerDescription(string strParaText)
        {
            gMain.WriteLog(m_strLogCSName, "SetScannerDescription", string.Format("Description : {0}", strParaText), gMain.EMLOG_LEVEL.DBG);
            EM_Control.SetText(Lbl_ProgressScanner, strParaText);
        }

        /// <summary>
        /// The value goes through EM_Control.SetText as a string, so callers pass numbers already
        /// converted, as in "0" or pct.ToString().
        /// </summary>
        private void SetScannerProgressValue(string strParaValue)
        {
            gMain.WriteLog(m_strLogCSName, "SetScannerProgressValue", string.Format("Image progress : {0}", strParaValue), gMain.EMLOG_LEVEL.DBG);
            EM_Control.SetText(Pbc_Scanner, strParaValue);
        }

        /// <summary>
        /// Logs the new maximum, then sets it through the Invoke-aware Progress_SetMaximum.
        /// </summary>
        private void SetScannerProgressMaxValue(int nParaValue)
        {
            gMain.WriteLog(m_strLogCSName, "SetScannerProgressMaxValue", string.Format("Progress Max Value : {0}", nParaValue.ToString()), gMain.EMLOG_LEVEL.DBG);
            Progress_SetMaximum(nParaValue);
        }

        /// <summary>
        /// Replaces the library-wide default fonts and the bar fonts, each with its own Font
        /// instance. The constructor calls it before InitializeComponent so the new controls start
        /// after these defaults are set.
        /// </summary>
        private void SetBasicFont(string strParaFamilyName, float fParaSize)
        {
            gMain.WriteLog(m_strLogCSName, "SetBasicFont", string.Format("Default Font  :{0} Size : {1}", strParaFamilyName, fParaSize.ToString()), gMain.EMLOG_LEVEL.DBG);
            DevExpress.Utils.AppearanceObject.DefaultFont = new System.Drawing.Font(strParaFamilyName, fParaSize);
            DevExpress.Utils.ToolTipController.DefaultController.Appearance.Font = new System.Drawing.Font(strParaFamilyName, fParaSize);
            DevExpress.XtraBars.BarAndDockingController.Default.AppearancesBar.ItemsFont = new System.Drawing.Font(strParaFamilyName, fParaSize);
            DevExpress.XtraBars.BarAndDockingController.Default.AppearancesBar.MainMenu.Font = new System.Drawing.Font(strParaFamilyName, fParaSize);
            DevExpress.XtraBars.BarAndDockingController.Default.AppearancesBar.Bar.Font = new System.Drawing.Font(strParaFamilyName, fParaSize);
            DevExpress.XtraBars.BarAndDockingController.Default.AppearancesBar.BarAppearance.Hovered.Font = new System.Drawing.Font(strParaFamilyName, fParaSize);
            DevExpress.XtraBars.BarAndDockingController.Default.AppearancesBar.BarAppearance.Normal.Font = new System.Drawing.Font(strParaFamilyName, fParaSize);
            DevExpress.XtraBars.BarAndDockingController.Default.AppearancesBar.BarAppearance.Pressed.Font = new System.Drawing.Font(strParaFamilyName, fParaSize);
        }

        /// <summary>
        /// The buttons follow the connection state, and the image group is disabled only while an
        /// image is being received. StateIndex picks one of the four indicator states built in
        /// InitializeComponent: 3 when connected, 2 while receiving, otherwise 1. State 0 appears
        /// only before the first call.
        /// </summary>
        private void CtrlEnable(bool bScannerConn)
        {
            gMain.WriteLog(m_strLogCSName, "CtrlEnable", string.Format("Scanner Connection State : {0}", bScannerConn.ToString()), gMain.EMLOG_LEVEL.DBG);
            EM_Control.SetEnable(Btn_Acquire, bScannerConn);
            EM_Control.SetEnable(Btn_ScanList, bScannerConn);
            EM_Control.SetEnable(Btn_Setting, bScannerConn);
            EM_Control.SetEnable(Grp_Image, !m_bReceivingImage);
            Gsc_ScannerStatus.StateIndex = bScannerConn ? 3 : (m_bReceivingImage ? 2 : 1);
        }

    
        /// <summary>
        /// Casts every child to ucThumbnail, so the panel must hold only thumbnails. For example, 5
        /// thumbnails with 2 checked give the title "Scan Image : 2 / 5".
        /// </summary>
        public void ChangeScanImageChecked()
        {
            int nCheckCount = 0;

            for (int i = 0; i < Flp_ScanImage.Controls.Count; i++)
            {
                if (((ucThumbnail)Flp_ScanImage.Controls[i]).ACQUIRE_IMAGE)
                {
                    nCheckCount++;
                }
            }

            EM_Control.SetText(Grp_Image, string.Format("Scan Image : {0} / {1}", nCheckCount.ToString(), Flp_ScanImage.Controls.Count.ToString()));
        }

        /// <summary>
        /// Counts checked thumbnails on each read. Btn_Acquire_Click uses it to decide whether to
        /// raise the acquire event.
        /// </summary>
        public int SCAN_IMAGE_COUNT
        {
            get
            {
                int nImgCnt = 0;

                for (int i = 0; i < Flp_ScanImage.Controls.Count; i++)
                {
                    if (((ucThumbnail)Flp_ScanImage.Controls[i]).ACQUIRE_IMAGE)
                    {
                        nImgCnt++;
                    }
                }

                return nImgCnt;
            }
        }

        /// <summary>
        /// Each read removes thumbnails from the front and disposes them until it reaches the first
        /// checked one with an image, whose bitmap is cloned and returned. Unchecked ones before it
        /// are discarded too. For example, [A unchecked, B checked, C checked] gives a clone of B
        /// and leaves [C]. The next read gives C, and a third read gives null.
        /// </summary>
        public Bitmap SCAN_IMAGE
        {
            get
            {
                Bitmap bmResult = null;

                gMain.WriteLog(m_strLogCSName, "SCAN_IMAGE", string.Format("IMAGE COUNT : {0}", Flp_ScanImage.Controls.Count.ToString()), gMain.EMLOG_LEVEL.DBG);

                if (Flp_ScanImage.Controls.Count > 0)
                {
                    try
                    {
                        while(Flp_ScanImage.Controls.Count > 0)
                        {
                            ucThumbnail ucThumb = (ucThumbnail)Flp_ScanImage.Controls[0];
                            Flp_ScanImage.Controls.Remove(ucThumb);

                            if (ucThumb.ACQUIRE_IMAGE)
                            {
                                if (null != ucThumb.SCAN_IMAGE)
                                {
                                    // Cloned before the thumbnail is disposed, so the returned
                                    // bitmap is separate from the thumbnail's own image.
                                    bmResult = (Bitmap)ucThumb.SCAN_IMAGE.Clone();
                                    ucThumb.Dispose();
                                    ucThumb = null;
                                    break;
                                }
                            }

                            ucThumb.Dispose();
                            ucThumb = null;
                        }

                        ChangeScanImageChecked();
                    }
                    catch (Exception ex)
                    {
                        gMain.WriteLog(m_strLogCSName, "SCAN_IMAGE", ex);
                    }
                }

                return bmResult;
            }
        }

        /// <summary>
        /// Runs when a thumbnail's handle is destroyed and calls that thumbnail's Close.
        /// </summary>
        private void ucThumb_Destroyed(object sender, EventArgs e)
        {
            try
            {
                gMain.WriteLog(m_strLogCSName, "ucThumb_Destroyed", "Destroyed thumbnail.", gMain.EMLOG_LEVEL.DBG);
                ((ucThumbnail)sender).Close();
            }
            catch (Exception ex)
            {
                gMain.WriteLog(m_strLogCSName, "ucThumb_Destroyed", ex);
            }
        }

        private delegate void DelegateSetMaximum(int nParaValue);
        /// <summary>
        /// If the caller is not on the control's thread, it calls itself through Invoke on the UI
        /// thread. Invoke waits until the UI thread has run the call.
        /// </summary>
        private void Progress_SetMaximum(int nParaValue)
        {
            if (Pbc_Scanner.InvokeRequired)
            {
                Pbc_Scanner.Invoke(new DelegateSetMaximum(Progress_SetMaximum), new object[] { nParaValue });
            }
            else
            {
                Pbc_Scanner.Properties.Maximum = nParaValue;
            }
        }

        private delegate void DelegateFlowLayoutPanelAddCtrl(Control ctrlItem);
        /// <summary>
        /// When called off the UI thread, Invoke blocks the caller until the UI thread has added
        /// the control. The panel is widened to fit every thumbnail. For example, 3 thumbnails 120
        /// pixels wide give a width of (120 + 6) * 3 = 378.
        /// </summary>
        public void FlowLayoutPanelAddCtrl(Control ctrlItem)
        {
            if (Flp_ScanImage.InvokeRequired)
            {
                DelegateFlowLayoutPanelAddCtrl ctrlDelegate = new DelegateFlowLayoutPanelAddCtrl(FlowLayoutPanelAddCtrl);
                this.Invoke(ctrlDelegate, new object[] { ctrlItem });
            }
            else
            {
                Flp_ScanImage.Controls.Add(ctrlItem);
                Flp_ScanImage.Width = (ctrlItem.Width + 6) * Flp_ScanImage.Controls.Count; // 6 is Margin.left + Margin.Right
                Xsc_ScanImage.VerticalScroll.Value = Xsc_ScanImage.VerticalScroll.Maximum;
                Flp_ScanImage.Update();
            }
        }

        private delegate void DelegateScrollValue(int nParaValue);
        /// <summary>
        /// Sets the horizontal scroll position, switching to the UI thread through a blocking
        /// Invoke when needed.
        /// </summary>
        public void ScrollValue(int nParaValue)
        {
            if (Xsc_ScanImage.InvokeRequired)
            {
                DelegateScrollValue data_delegate = new DelegateScrollValue(ScrollValue);
                this.Invoke(data_delegate,new object[] { nParaValue});
            }
            else
            {
                Xsc_ScanImage.HorizontalScroll.Value = nParaValue;
            }
        }

        /// <summary>
        /// Set-only. Load reads it to choose the screen, so it has to be assigned before the form
        /// is shown.
        /// </summary>
        public IntPtr MAIN_WINDOW_HANDLE
        {
            set
            {
                m_MainHandle = value;
            }
        }

        /// <summary>
        /// components owns the three timers, so disposing it stops and frees them with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The two connection timers tick every 1000 ms, while Tmr_AcquireImage
        /// keeps its default interval. The buttons start disabled, and the indicator gets four
        /// states named State1 to State4. The form is borderless, topmost and placed manually, with
        /// a 400x300 client area.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            IndicatorState indicatorState1 = new IndicatorState();
            IndicatorState indicatorState2 = new IndicatorState();
            IndicatorState indicatorState3 = new IndicatorState();
            IndicatorState indicatorState4 = new IndicatorState();
            Tmr_ScannerConnection = new System.Windows.Forms.Timer(components);
            Tmr_ScannerConnTimeout = new System.Windows.Forms.Timer(components);
            Btn_Setting = new SimpleButton();
            Btn_ScanList = new SimpleButton();
            Btn_Acquire = new SimpleButton();
            Pan_DockMainFill_Bottom = new PanelControl();
            Pan_DockMain_Fill = new PanelControl();
            Pan_MainDockFill_Fill = new PanelControl();
            Grp_Image = new GroupControl();
            Xsc_ScanImage = new XtraScrollableControl();
            Flp_ScanImage = new FlowLayoutPanel();
            Pbc_Scanner = new ProgressBarControl();
            Pan_MainDockFillFill_Top = new PanelControl();
            Lbl_ProgressScanner = new LabelControl();
            Ggc_ScannerStatus = new DevExpress.XtraGauges.Win.GaugeControl();
            Gsi_ScannerStatus = new DevExpress.XtraGauges.Win.Gauges.State.StateIndicatorGauge();
            Gsc_ScannerStatus = new DevExpress.XtraGauges.Win.Gauges.State.StateIndicatorComponent();
            Pan_DockMainFill_Top = new PanelControl();
            Flp_MainMenu = new FlowLayoutPanel();
            Btn_Exit = new SimpleButton();
            Tmr_AcquireImage = new System.Windows.Forms.Timer(components);
            ((ISupportInitialize)Pan_DockMainFill_Bottom).BeginInit();
            Pan_DockMainFill_Bottom.SuspendLayout();
            ((ISupportInitialize)Pan_DockMain_Fill).BeginInit();
            Pan_DockMain_Fill.SuspendLayout();
            ((ISupportInitialize)Pan_MainDockFill_Fill).BeginInit();
            Pan_MainDockFill_Fill.SuspendLayout();
            ((ISupportInitialize)Grp_Image).BeginInit();
            Grp_Image.SuspendLayout();
            Xsc_ScanImage.SuspendLayout();
            ((ISupportInitialize)Pbc_Scanner.Properties).BeginInit();
            ((ISupportInitialize)Pan_MainDockFillFill_Top).BeginInit();
            Pan_MainDockFillFill_Top.SuspendLayout();
            ((ISupportInitialize)Gsi_ScannerStatus).BeginInit();
            ((ISupportInitialize)Gsc_ScannerStatus).BeginInit();
            ((ISupportInitialize)Pan_DockMainFill_Top).BeginInit();
            Pan_DockMainFill_Top.SuspendLayout();
            Flp_MainMenu.SuspendLayout();
            SuspendLayout();
            // 
            // Tmr_ScannerConnection
            // 
            Tmr_ScannerConnection.Interval = 1000;
            Tmr_ScannerConnection.Tick += new EventHandler(Tmr_ScannerConnection_Tick);
            // 
            // Tmr_ScannerConnTimeout
            // 
            Tmr_ScannerConnTimeout.Interval = 1000;
            Tmr_ScannerConnTimeout.Tick += new EventHandler(Tmr_ScannerConnTimeout_Tick);
            // 
            // Btn_Setting
            // 
            Btn_Setting.Enabled = false;
            Btn_Setting.Image = ValnoTro.Properties.Resources.Setting_20;
            Btn_Setting.ImageLocation = ImageLocation.MiddleCenter;
            Btn_Setting.Location = new Point(8, 3);
            Btn_Setting.Name = "Btn_Setting";
            Btn_Setting.ShowFocusRectangle = DefaultBoolean.False;
            Btn_Setting.Size = new Size(20, 20);
            Btn_Setting.TabIndex = 0;
            Btn_Setting.Text = "Setting";
            Btn_Setting.Click += new EventHandler(Btn_Setting_Click);
            // 
            // Btn_ScanList
            // 
            Btn_ScanList.Enabled = false;
            Btn_ScanList.Image = ValnoTro.Properties.Resources.ImageList;
            Btn_ScanList.ImageLocation = ImageLocation.MiddleCenter;
            Btn_ScanList.Location = new Point(3, 3);
            Btn_ScanList.Name = "Btn_ScanList";
            Btn_ScanList.ShowFocusRectangle = DefaultBoolean.False;
            Btn_ScanList.Size = new Size(50, 50);
            Btn_ScanList.TabIndex = 1;
            Btn_ScanList.Text = "List";
            Btn_ScanList.ToolTip = "Scanner Image List";
            Btn_ScanList.Click += new EventHandler(Btn_ScanList_Click);
            // 
            // Btn_Acquire
            // 
            Btn_Acquire.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            Btn_Acquire.Enabled = false;
            Btn_Acquire.Image = ValnoTro.Properties.Resources.Save_50;
            Btn_Acquire.ImageLocation = ImageLocation.MiddleCenter;
            Btn_Acquire.Location = new Point(343, 3);
            Btn_Acquire.Name = "Btn_Acquire";
            Btn_Acquire.ShowFocusRectangle = DefaultBoolean.False;
            Btn_Acquire.Size = new Size(50, 50);
            Btn_Acquire.TabIndex = 2;
            Btn_Acquire.Text = "Acquire";
            Btn_Acquire.ToolTip = "Send to Viewer";
            Btn_Acquire.Click += new EventHandler(Btn_Acquire_Click);
            // 
            // Pan_DockMainFill_Bottom
            // 
            Pan_DockMainFill_Bottom.Controls.Add(Btn_Acquire);
            Pan_DockMainFill_Bottom.Controls.Add(Btn_ScanList);
            Pan_DockMainFill_Bottom.Dock = DockStyle.Bottom;
            Pan_DockMainFill_Bottom.Location = new Point(2, 216);
            Pan_DockMainFill_Bottom.Name = "Pan_DockMainFill_Bottom";
            Pan_DockMainFill_Bottom.Size = new Size(396, 56);
            Pan_DockMainFill_Bottom.TabIndex = 3;
            // 
            // Pan_DockMain_Fill
            // 
            Pan_DockMain_Fill.Controls.Add(Pan_MainDockFill_Fill);
            Pan_DockMain_Fill.Controls.Add(Pan_DockMainFill_Bottom);
            Pan_DockMain_Fill.Dock = DockStyle.Fill;
            Pan_DockMain_Fill.Location = new Point(0, 26);
            Pan_DockMain_Fill.Name = "Pan_DockMain_Fill";
            Pan_DockMain_Fill.Size = new Size(400, 274);
            Pan_DockMain_Fill.TabIndex = 4;
            // 
            // Pan_MainDockFill_Fill
            // 
            Pan_MainDockFill_Fill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            Pan_MainDockFill_Fill.Controls.Add(Grp_Image);
            Pan_MainDockFill_Fill.Controls.Add(Pbc_Scanner);
            Pan_MainDockFill_Fill.Controls.Add(Pan_MainDockFillFill_Top);
            Pan_MainDockFill_Fill.Dock = DockStyle.Fill;
            Pan_MainDockFill_Fill.Location = new Point(2, 2);
            Pan_MainDockFill_Fill.Name = "Pan_MainDockFill_Fill";
            Pan_MainDockFill_Fill.Size = new Size(396, 214);
            Pan_MainDockFill_Fill.TabIndex = 1;
            // 
            // Grp_Image
            // 
            Grp_Image.Controls.Add(Xsc_ScanImage);
            Grp_Image.Dock = DockStyle.Fill;
            Grp_Image.Location = new Point(0, 64);
            Grp_Image.Name = "Grp_Image";
            Grp_Image.Size = new Size(396, 150);
            Grp_Image.TabIndex = 3;
            Grp_Image.Text = "Scan Image - 0";
            // 
            // Xsc_ScanImage
            // 
            Xsc_ScanImage.Controls.Add(Flp_ScanImage);
            Xsc_ScanImage.Dock = DockStyle.Fill;
            Xsc_ScanImage.Location = new Point(2, 22);
            Xsc_ScanImage.Name = "Xsc_ScanImage";
            Xsc_ScanImage.Size = new Size(392, 126);
            Xsc_ScanImage.TabIndex = 1;
            // 
            // Flp_ScanImage
            // 
            Flp_ScanImage.Dock = DockStyle.Left;
            Flp_ScanImage.FlowDirection = FlowDirection.TopDown;
            Flp_ScanImage.Location = new Point(0, 0);
            Flp_ScanImage.Name = "Flp_ScanImage";
            Flp_ScanImage.Size = new Size(384, 126);
            Flp_ScanImage.TabIndex = 0;
            // 
            // Pbc_Scanner
            // 
            Pbc_Scanner.Dock = DockStyle.Top;
            Pbc_Scanner.Location = new Point(0, 34);
            Pbc_Scanner.Name = "Pbc_Scanner";
            Pbc_Scanner.Properties.ShowTitle = true;
            Pbc_Scanner.Size = new Size(396, 30);
            Pbc_Scanner.TabIndex = 8;
            // 
            // Pan_MainDockFillFill_Top
            // 
            Pan_MainDockFillFill_Top.Controls.Add(Lbl_ProgressScanner);
            Pan_MainDockFillFill_Top.Controls.Add(Ggc_ScannerStatus);
            Pan_MainDockFillFill_Top.Dock = DockStyle.Top;
            Pan_MainDockFillFill_Top.Location = new Point(0, 0);
            Pan_MainDockFillFill_Top.Name = "Pan_MainDockFillFill_Top";
            Pan_MainDockFillFill_Top.Size = new Size(396, 34);
            Pan_MainDockFillFill_Top.TabIndex = 10;
            // 
            // Lbl_ProgressScanner
            // 
            Lbl_ProgressScanner.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
            Lbl_ProgressScanner.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            Lbl_ProgressScanner.AutoSizeMode = LabelAutoSizeMode.None;
            Lbl_ProgressScanner.Dock = DockStyle.Fill;
            Lbl_ProgressScanner.Location = new Point(34, 2);
            Lbl_ProgressScanner.Name = "Lbl_ProgressScanner";
            Lbl_ProgressScanner.Size = new Size(360, 30);
            Lbl_ProgressScanner.TabIndex = 9;
            // 
            // Ggc_ScannerStatus
            // 
            Ggc_ScannerStatus.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            Ggc_ScannerStatus.Dock = DockStyle.Left;
            Ggc_ScannerStatus.Gauges.AddRange(new IGauge[] { Gsi_ScannerStatus });
            Ggc_ScannerStatus.Location = new Point(2, 2);
            Ggc_ScannerStatus.Name = "Ggc_ScannerStatus";
            Ggc_ScannerStatus.Size = new Size(32, 30);
            Ggc_ScannerStatus.TabIndex = 34;
            // 
            // Gsi_ScannerStatus
            // 
            Gsi_ScannerStatus.Bounds = new Rectangle(6, 6, 20, 20);
            Gsi_ScannerStatus.Indicators.AddRange(new DevExpress.XtraGauges.Win.Gauges.State.StateIndicatorComponent[] { Gsc_ScannerStatus });
            Gsi_ScannerStatus.Name = "Gsi_ScannerStatus";
            // 
            // Gsc_ScannerStatus
            // 
            Gsc_ScannerStatus.Center = new PointF2D(124F, 124F);
            Gsc_ScannerStatus.Name = "Gsc_ScannerStatus";
            Gsc_ScannerStatus.Size = new SizeF(200F, 200F);
            Gsc_ScannerStatus.StateIndex = 0;
            indicatorState1.Name = "State1";
            indicatorState1.ShapeType = StateIndicatorShapeType.ElectricLight1;
            indicatorState2.Name = "State2";
            indicatorState2.ShapeType = StateIndicatorShapeType.ElectricLight2;
            indicatorState3.Name = "State3";
            indicatorState3.ShapeType = StateIndicatorShapeType.ElectricLight3;
            indicatorState4.Name = "State4";
            indicatorState4.ShapeType = StateIndicatorShapeType.ElectricLight4;
            Gsc_ScannerStatus.States.AddRange(new IIndicatorState[] { indicatorState1, indicatorState2, indicatorState3, indicatorState4 });
            // 
            // Pan_DockMainFill_Top
            // 
            Pan_DockMainFill_Top.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            Pan_DockMainFill_Top.Controls.Add(Flp_MainMenu);
            Pan_DockMainFill_Top.Dock = DockStyle.Top;
            Pan_DockMainFill_Top.Location = new Point(0, 0);
            Pan_DockMainFill_Top.Name = "Pan_DockMainFill_Top";
            Pan_DockMainFill_Top.Size = new Size(400, 26);
            Pan_DockMainFill_Top.TabIndex = 12;
            // 
            // Flp_MainMenu
            // 
            Flp_MainMenu.Controls.Add(Btn_Exit);
            Flp_MainMenu.Controls.Add(Btn_Setting);
            Flp_MainMenu.Dock = DockStyle.Right;
            Flp_MainMenu.Location = new Point(343, 0);
            Flp_MainMenu.Name = "Flp_MainMenu";
            Flp_MainMenu.RightToLeft = RightToLeft.Yes;
            Flp_MainMenu.Size = new Size(57, 26);
            Flp_MainMenu.TabIndex = 2;
            // 
            // Btn_Exit
            // 
            Btn_Exit.AllowFocus = false;
            Btn_Exit.Image = ValnoTro.Properties.Resources.Exit_20;
            Btn_Exit.ImageLocation = ImageLocation.MiddleCenter;
            Btn_Exit.Location = new Point(34, 3);
            Btn_Exit.Name = "Btn_Exit";
            Btn_Exit.ShowFocusRectangle = DefaultBoolean.False;
            Btn_Exit.Size = new Size(20, 20);
            Btn_Exit.TabIndex = 3;
            Btn_Exit.Text = "Exit";
            Btn_Exit.Click += new EventHandler(Btn_Exit_Click);
            // 
            // Tmr_AcquireImage
            // 
            Tmr_AcquireImage.Tick += new EventHandler(Tmr_AcquireImage_Tick);
            // 
            // frmMain
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(400, 300);
            Controls.Add(Pan_DockMain_Fill);
            Controls.Add(Pan_DockMainFill_Top);
            FormBorderStyle = FormBorderStyle.None;
            Name = "frmMain";
            StartPosition = FormStartPosition.Manual;
            Text = "MIVEREL Twain";
            TopMost = true;
            FormClosed += new FormClosedEventHandler(frmMain_FormClosed);
            Load += new EventHandler(frmMain_Load);
            ((ISupportInitialize)Pan_DockMainFill_Bottom).EndInit();
            Pan_DockMainFill_Bottom.ResumeLayout(false);
            ((ISupportInitialize)Pan_DockMain_Fill).EndInit();
            Pan_DockMain_Fill.ResumeLayout(false);
            ((ISupportInitialize)Pan_MainDockFill_Fill).EndInit();
            Pan_MainDockFill_Fill.ResumeLayout(false);
            ((ISupportInitialize)Grp_Image).EndInit();
            Grp_Image.ResumeLayout(false);
            Xsc_ScanImage.ResumeLayout(false);
            ((ISupportInitialize)Pbc_Scanner.Properties).EndInit();
            ((ISupportInitialize)Pan_MainDockFillFill_Top).EndInit();
            Pan_MainDockFillFill_Top.ResumeLayout(false);
            ((ISupportInitialize)Gsi_ScannerStatus).EndInit();
            ((ISupportInitialize)Gsc_ScannerStatus).EndInit();
            ((ISupportInitialize)Pan_DockMainFill_Top).EndInit();
            Pan_DockMainFill_Top.ResumeLayout(false);
            Flp_MainMenu.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
