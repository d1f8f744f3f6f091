/*
 * Drives the scanner driver end to end through its TWAIN data source. Each test builds a
 * DataFolder with settings such as acquire type, timeout and log level, opens the source through a
 * TestHost, pumps until a condition holds, and then checks the main form's controls, the images
 * the host received and the log. Deleting the folder at data.Plates counts as a disconnect, and
 * data.Scan makes an image arrive. Modal dialogs are found and driven from a WinForms timer,
 * because the timer's ticks run inside the dialog's own message loop while the test thread waits
 * on the dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraGauges.Win.Gauges.State;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Leadtools;
using MinoLix;
using Saraff.Twain.DS;
using Xunit;

namespace ValnoTro.Tests
{
    /// <summary>The driver's jobs, run through the data source as the TWAIN host example joins it.</summary>
    public class DataSourceJobTests
    {
        [Fact]
        public void ExpiredKernelStopsThePanelWithItsMessage()
        {
            using (new DataFolder())
            {
                // KernelExpired is static and shared by every test, so it is set back to false
                // once the form has been built.
                RasterSupport.KernelExpired = true;
                string shown = null;
                // This is the Forms timer, so its ticks run on the UI thread inside the message
                // box's modal loop while the frmMain constructor is still blocked.
                Timer closer = new Timer { Interval = 200 };
                closer.Tick += (sender, e) =>
                {
                    // The first open form that is not frmMain is taken as the message box.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is frmMain));
                    if (box != null)
                    {
                        // The text is the box's visible control texts followed by its private
                        // msgbox_text field. When that field is absent, the null-conditional gives
                        // null and the concatenation adds nothing.
                        shown = string.Join(" ", EM_Common.GetAllControlsUsingRecursive(box).Select(c => c.Text)) + box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(box);
                        // Closing the box lets the frmMain constructor return, so the using block
                        // can go on.
                        box.Close();
                    }
                };
                closer.Start();
                using (frmMain form = new frmMain())
                {
                    closer.Stop();
                    Assert.Contains("Failed to get required information.", shown);
                    // Once the failure message has been shown, the form ends up with no controls
                    // at all.
                    Assert.Empty(form.Controls.Cast<Control>());
                }
                RasterSupport.KernelExpired = false;
            }
        }

        [Fact]
        public void OpenReadsCapabilitiesAndEnableShowsTheSkinnedPanelAtTheBottomRight()
        {
            // Acquire type 2, timeout 7 and level 1 come back as MULTIPLE_IMAGE, ScannerTimeout 7
            // and EMLOG_LEVEL.MAJ, as the checks after EnableDS show.
            using (new DataFolder(acquireType: 2, timeout: 7, level: 1))
            using (TestHost host = new TestHost(enable: false))
            {
                // These capabilities are read while the source is open but not yet enabled. An
                // XferCount of -1 is the TWAIN value for any number of transfers.
                Assert.Equal(true, host.Source.GetCapability(TwCap.DeviceOnline));
                Assert.Equal(96f, host.Source.GetCapability(TwCap.XResolution));
                Assert.Equal(96f, host.Source.GetCapability(TwCap.YResolution));
                Assert.Equal(24, host.Source.GetCapability(TwCap.BitDepth));
                Assert.Equal(-1, host.Source.GetCapability(TwCap.XferCount));

                host.Source.EnableDS(true, false, IntPtr.Zero);
                Assert.True(host.PumpUntil(() => host.Form != null && host.Form.Visible));

                Assert.Equal(gMain.EMLOG_LEVEL.MAJ, gMain.ProgramInfo.LogLevel);
                Assert.Equal(gMain.TWAIN_ACQUIRE_WINDOW_TYPE.MULTIPLE_IMAGE, gMain.ProgramInfo.Twain_AcquireType);
                Assert.Equal(7, gMain.ProgramInfo.ScannerTimeout);
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                // The form's top-left corner is the working area size minus 400 by 300, minus one
                // more; a 1920×1040 working area gives (1519, 739).
                Assert.Equal(new Point(area.Width - 400 - 1, area.Height - 300 - 1), host.Form.Location);
                // The colours are compared as ARGB values, so a named colour and an unnamed colour
                // with the same channels still match.
                Assert.Equal(Color.FromArgb(0x5B, 0x9B, 0xD5).ToArgb(), gMain.ProgramInfo.SelectedColor.ToArgb());
                Assert.Equal(gMain.ProgramInfo.SelectedColor, host.Control<LabelControl>("Lbl_ProgressScanner").Appearance.ForeColor);
            }
        }

        [Fact]
        public void StatusAndLampFollowTheScannerAndTheButtonsGoOffOnDisconnect()
        {
            using (DataFolder data = new DataFolder())
            using (TestHost host = new TestHost())
            {
                // The lamp is looked up only after the form exists. If the form never appears,
                // lamp stays null and the next assertion fails.
                StateIndicatorComponent lamp = host.PumpUntil(() => host.Form != null) ? host.Control<StateIndicatorComponent>("Gsc_ScannerStatus") : null;
                Assert.True(host.WaitReady() && host.PumpUntil(() => lamp.StateIndex == 3));
                Assert.Equal("Ready", host.Control<LabelControl>("Lbl_ProgressScanner").Text);
                Assert.True(host.Control<SimpleButton>("Btn_Setting").Enabled);

                // The assertion waits for all three effects together, because the buttons, the
                // lamp and the log line each change at their own time.
                Directory.Delete(data.Plates, true);
                // The scanner's thread logs the disconnect after it has posted the message that turns the buttons off.
                Assert.True(host.PumpUntil(() => !host.Control<SimpleButton>("Btn_ScanList").Enabled && lamp.StateIndex == 1 && data.Log().Contains("Scanner disconnected.(waiting)")));

                // Recreating the folder must bring the scanner back to ready without reopening the
                // source.
                Directory.CreateDirectory(data.Plates);
                Assert.True(host.WaitReady());
            }
        }

        [Fact]
        public void NoConnectionWithinTimeoutClosesTheSdk()
        {
            // With plates: false the scanner never appears, so the one-second timeout is what
            // decides the outcome.
            using (DataFolder data = new DataFolder(timeout: 1, plates: false))
            using (TestHost host = new TestHost())
            {
                Assert.True(host.PumpUntil(() => host.Form != null && host.Control<LabelControl>("Lbl_ProgressScanner").Text == "Scanner Connection timeout."));
                // Creating the folder after the timeout must not re-enable Btn_ScanList within a
                // second, which shows the SDK stayed closed.
                Directory.CreateDirectory(data.Plates);
                Assert.False(host.PumpUntil(() => host.Control<SimpleButton>("Btn_ScanList").Enabled, 1000));
            }
        }

        [Fact]
        public void AScanBecomesAThumbnailAndReachesTheHost()
        {
            // Under acquire type 1 an image goes to the host on its own and the form stays
            // visible, as the last assertions check.
            using (DataFolder data = new DataFolder(acquireType: 1))
            using (TestHost host = new TestHost())
            {
                Assert.True(host.WaitReady());
                data.Scan("plate1.pgm", 320, 240);
                Assert.True(host.PumpUntil(() => host.Images.Count == 1));
                Assert.Equal(new Size(320, 240), host.Images[0].Size);
                Assert.Contains("Receiving Image..", data.Log());
                // The counter reads 0 / 0 because the automatic transfer leaves no thumbnail
                // behind.
                Assert.Equal("Scan Image : 0 / 0", host.Control<GroupControl>("Grp_Image").Text);
                Assert.True(host.Form.Visible);
            }
        }

        [Fact]
        public void TheListShowsTheScannersImagesNewestFirstAndADoubleClickReceivesOne()
        {
            using (DataFolder data = new DataFolder())
            {
                // The two files are dated two hours and one hour back, which sets the newest-first
                // order the list must show.
                data.Scan("older.pgm", 200, 100, DateTime.Now.AddHours(-2));
                data.Scan("newer.pgm", 150, 120, DateTime.Now.AddHours(-1));
                using (TestHost host = new TestHost())
                {
                    Assert.True(host.WaitReady());
                    string[] names = null;
                    int rows = 0;
                    // The list dialog is modal, so the checks run from this timer. It stops at the
                    // first tick that finds the list visible, so the double-click is done only
                    // once.
                    Timer dialog = new Timer { Interval = 300 };
                    dialog.Tick += (sender, e) =>
                    {
                        frmScannerImageList list = Application.OpenForms.OfType<frmScannerImageList>().FirstOrDefault(f => f.Visible);
                        if (list == null)
                        {
                            return;
                        }
                        dialog.Stop();
                        GridControl grid = Ui.Field<GridControl>(list, "Grc_ImageList");
                        GridView view = (GridView)grid.MainView;
                        // The PATIENT_NAME column holds the file name without its extension.
                        names = Enumerable.Range(0, 2).Select(i => (string)view.GetDataRow(i)["PATIENT_NAME"]).ToArray();
                        rows = view.DataRowCount;
                        // With the newest row first, row 1 is the older 200×100 image, and that is
                        // the image the host must receive.
                        view.FocusedRowHandle = 1;
                        // The cursor is set on the second data row at x 100. With a 13-pixel font,
                        // y is 13·2 + 14 + 6 + 3 = 49 in grid coordinates.
                        Cursor.Position = grid.PointToScreen(new Point(100, grid.Font.Height * 2 + 14 + grid.Font.Height / 2 + 3));
                        Ui.Call(grid, "OnDoubleClick", EventArgs.Empty);
                    };
                    dialog.Start();
                    // PerformClick opens the list modally and returns only once the timer's
                    // double-click has closed it.
                    host.Control<SimpleButton>("Btn_ScanList").PerformClick();
                    Assert.True(host.PumpUntil(() => host.Images.Count == 1));
                    Assert.Equal(new[] { "newer", "older" }, names);
                    // Only the scanner's stored images are listed, not its empty slots.
                    Assert.Equal(2, rows);
                    Assert.Equal(new Size(200, 100), host.Images[0].Size);
                }
            }
        }

        [Fact]
        public void SeveralImagesReachTheHostInOrderAndUncheckedOnesAreDropped()
        {
            using (DataFolder data = new DataFolder(acquireType: 2))
            using (TestHost host = new TestHost())
            {
                Assert.True(host.WaitReady());
                Assert.True(host.Control<SimpleButton>("Btn_Acquire").Visible);
                FlowLayoutPanel thumbnails = host.Control<FlowLayoutPanel>("Flp_ScanImage");
                foreach (int width in new[] { 110, 120, 130 })
                {
                    // Widths 110, 120 and 130 are chosen so that (width − 100) / 10 gives the
                    // expected thumbnail count after each scan: 1, 2, 3.
                    data.Scan(width + ".pgm", width, 90);
                    Assert.True(host.PumpUntil(() => thumbnails.Controls.Count == (width - 100) / 10 && host.Control<SimpleButton>("Btn_Acquire").Enabled));
                }
                Assert.Equal("Scan Image : 3 / 3", host.Control<GroupControl>("Grp_Image").Text);
                // Unchecking the middle thumbnail drops only the numerator of the counter, from 3
                // / 3 to 2 / 3.
                Ui.Field<CheckEdit>(thumbnails.Controls[1], "Chk_Acquire").Checked = false;
                Assert.Equal("Scan Image : 2 / 3", host.Control<GroupControl>("Grp_Image").Text);

                host.Control<SimpleButton>("Btn_Acquire").PerformClick();
                Assert.True(host.PumpUntil(() => host.Images.Count == 2));
                // Only the checked images are sent, in scan order; the 120-wide one is left out.
                Assert.Equal(new[] { 110, 130 }, host.Images.Select(i => i.Width));
                Assert.Empty(thumbnails.Controls.Cast<Control>());
                // In multiple-image mode, acquiring clears the thumbnails but does not ask the
                // host to close.
                Assert.False(host.CloseRequested);
            }
        }

        [Theory]
        [InlineData(gMain.TWAIN_ACQUIRE_WINDOW_TYPE.WINDOW_CLOSE)]
        [InlineData(gMain.TWAIN_ACQUIRE_WINDOW_TYPE.WINDOW_KEEP)]
        [InlineData(gMain.TWAIN_ACQUIRE_WINDOW_TYPE.MULTIPLE_IMAGE)]
        public void AcquireTypeDecidesTheAcquireButtonTheAutomaticTransferAndTheSelfClose(gMain.TWAIN_ACQUIRE_WINDOW_TYPE type)
        {
            using (DataFolder data = new DataFolder(acquireType: (int)type))
            using (TestHost host = new TestHost())
            {
                Assert.True(host.WaitReady());
                Assert.Equal(type == gMain.TWAIN_ACQUIRE_WINDOW_TYPE.MULTIPLE_IMAGE, host.Control<SimpleButton>("Btn_Acquire").Visible);
                data.Scan("plate.pgm", 64, 48);
                // The negative cases wait for the full 5000 and 2000 ms, which makes this theory
                // slow by design.
                bool automatic = host.PumpUntil(() => host.Images.Count == 1, 5000);
                Assert.Equal(type != gMain.TWAIN_ACQUIRE_WINDOW_TYPE.MULTIPLE_IMAGE, automatic);
                bool closed = host.PumpUntil(() => host.CloseRequested, 2000);
                Assert.Equal(type == gMain.TWAIN_ACQUIRE_WINDOW_TYPE.WINDOW_CLOSE, closed);
                // The source is closed exactly when the host was asked to close, which in this
                // theory happens only for WINDOW_CLOSE.
                Assert.Equal(closed, host.Source.State == DataSourceState.Closed);
            }
        }

        [Fact]
        public void SettingOpensTheScannerOptionsOnlyWhenConnectedAndReady()
        {
            using (DataFolder data = new DataFolder(plates: false))
            using (TestHost host = new TestHost())
            {
                Assert.True(host.PumpUntil(() => host.Form != null));
                // The handler is called directly by name, without going through the button, while
                // no scanner is connected. It logs an exception instead of opening the options.
                Ui.Call(host.Form, "Btn_Setting_Click", null, EventArgs.Empty);
                Assert.Contains("Btn_ScannerSetting_Click Exception", data.Log());

                Directory.CreateDirectory(data.Plates);
                Assert.True(host.WaitReady());
                // Exception lines are counted before and after, so the earlier failure is not
                // taken for a new one.
                int before = data.Log().Split('\n').Count(l => l.Contains("Btn_ScannerSetting_Click Exception"));
                host.Control<SimpleButton>("Btn_Setting").PerformClick();
                Assert.Equal(before, data.Log().Split('\n').Count(l => l.Contains("Btn_ScannerSetting_Click Exception")));
            }
        }

        [Fact]
        public void ExitAsksTheHostToCloseAndStopsTheEngineAndTheSdk()
        {
            using (DataFolder data = new DataFolder())
            using (TestHost host = new TestHost())
            {
                Assert.True(host.WaitReady());
                frmMain form = host.Form;
                host.Control<SimpleButton>("Btn_Exit").PerformClick();
                // The engine and SDK checks are only meaningful once the host has been asked to
                // close and the source is closed.
                Assert.True(host.PumpUntil(() => host.CloseRequested && host.Source.State == DataSourceState.Closed));
                Assert.True(form.IsDisposed);
                // A load attempt after exit fails with a reason containing "not started", which
                // shows the LEADTOOLS engine was shut down.
                Assert.Null(EM_LeadTools.CodecLoadImage(new IntPtr(1), 1, 1, 0, 16, out string reason));
                Assert.Contains("not started", reason);
                Assert.Contains("Scanner FreeDLL End.", data.Log());
            }
        }

        [Fact]
        public void OneDailyLogFromTheFirstSettingsOnKeepsOnlyTheConfiguredLevels()
        {
            using (DataFolder data = new DataFolder(level: 1))
            {
                // A first start: the data source reads its settings while DevExpress's default skin is active.
                UserLookAndFeel.Default.SetSkinStyle("DevExpress Style");
                using (TestHost host = new TestHost())
                {
                    Assert.True(host.PumpUntil(() => host.Form != null && host.Form.Visible));
                    // At level 1 a MAJ message and an exception are written and a COM message is
                    // dropped; the log must also hold no NullReferenceException from that first
                    // start.
                    gMain.WriteLog("Test", "Log", "major message", gMain.EMLOG_LEVEL.MAJ);
                    gMain.WriteLog("Test", "Log", "common message", gMain.EMLOG_LEVEL.COM);
                    gMain.WriteLog("Test", "Log", new InvalidOperationException("critical failure"));

                    string log = data.Log();
                    Assert.DoesNotContain("NullReferenceException", log);
                    Assert.Contains("(Test - Log) major message", log);
                    Assert.Contains("InvalidOperationException = critical failure", log);
                    Assert.DoesNotContain("common message", log);
                }
            }
        }
    }
}
