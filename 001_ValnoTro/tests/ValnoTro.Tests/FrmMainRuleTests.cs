using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGauges.Win.Gauges.State;
using SCANNER_ZENROTIA;
using Xunit;
using Scanner = SCANNER_ZENROTIA.Scanner_ZENROTIA_EXPLICIT;

namespace ValnoTro.Tests
{
    /// <summary>The rules of the panel that the jobs rest on, driven through frmMain's scanner handlers.</summary>
    public class FrmMainRuleTests
    {
        /// <summary>A panel behind the expiry check, with the settings its Load would read.</summary>
        private static frmMain NewPanel()
        {
            frmMain form = new frmMain();
            gMain.LoadConfiguration();
            return form;
        }

        private static void ReceiveImage(frmMain form, int width, int height)
        {
            IntPtr pixels = Marshal.AllocHGlobal(width * height * 2);
            IntPtr image = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Scanner.MIVEREL_IMAGE)));
            Marshal.Copy(new byte[width * height * 2], 0, pixels, width * height * 2);
            Marshal.StructureToPtr(new Scanner.MIVEREL_IMAGE { width = width, height = height, image_data = pixels }, image, false);
            form.OnScanner_ImageRecvDoneEvent(image);
            Marshal.FreeHGlobal(image);
            Marshal.FreeHGlobal(pixels);
        }

        [Fact]
        public void StatusEventsSetTheButtonsTheLampAndTheConnection()
        {
            using (new DataFolder())
            using (frmMain form = NewPanel())
            {
                IntPtr handle = form.Handle;
                Scanner scanner = Ui.Field<Scanner>(form, "m_Scanner");
                StateIndicatorComponent lamp = Ui.Field<StateIndicatorComponent>(form, "Gsc_ScannerStatus");
                SimpleButton list = Ui.Field<SimpleButton>(form, "Btn_ScanList");
                LabelControl status = Ui.Field<LabelControl>(form, "Lbl_ProgressScanner");

                form.OnScanner_StatusEvent(Scanner.SCANNER_STATUS.ss_ready);
                Assert.True(scanner.SCANNER_CONNECTED && list.Enabled && lamp.StateIndex == 3 && status.Text == "Ready");

                Ui.SetField(form, "m_bScannerGetImageList", true);
                form.OnScanner_StatusEvent(Scanner.SCANNER_STATUS.ss_transfer);
                Assert.True(list.Enabled && lamp.StateIndex == 3);

                Ui.SetField(form, "m_bScannerGetImageList", false);
                form.OnScanner_StatusEvent(Scanner.SCANNER_STATUS.ss_transfer);
                Assert.True(!list.Enabled && lamp.StateIndex == 2 && !Ui.Field<GroupControl>(form, "Grp_Image").Enabled);
                form.OnScanner_StatusEvent(Scanner.SCANNER_STATUS.ss_scan);
                Assert.Equal("Transfer", status.Text);

                form.OnScanner_StatusEvent(Scanner.SCANNER_STATUS.ss_waiting);
                Assert.Equal("Scanner disconnected", status.Text);
                Assert.True(!list.Enabled && lamp.StateIndex == 1);
                Assert.True(Ui.PumpUntil(() => !scanner.SCANNER_CONNECTED, 5000));

                form.OnScanner_StatusEvent(Scanner.SCANNER_STATUS.ss_ready);
                Assert.True(list.Enabled && lamp.StateIndex == 3);

                form.OnScanner_StatusEvent(Scanner.SCANNER_STATUS.ss_error);
                Assert.True(!scanner.SCANNER_CONNECTED && !list.Enabled && lamp.StateIndex == 1 && status.Text == "Scanner disconnected");
            }
        }

        [Fact]
        public void ScanImageDrainsTheCheckedThumbnailsInOrder()
        {
            using (new DataFolder())
            using (frmMain form = NewPanel())
            {
                gMain.ProgramInfo.Twain_AcquireType = gMain.TWAIN_ACQUIRE_WINDOW_TYPE.MULTIPLE_IMAGE;
                foreach (int width in new[] { 10, 20, 30 })
                {
                    ReceiveImage(form, width, 5);
                }
                FlowLayoutPanel thumbnails = Ui.Field<FlowLayoutPanel>(form, "Flp_ScanImage");
                Ui.Field<CheckEdit>(thumbnails.Controls[0], "Chk_Acquire").Checked = false;
                Assert.Equal(2, form.SCAN_IMAGE_COUNT);

                Assert.Equal(20, form.SCAN_IMAGE.Width);
                Assert.Equal(1, thumbnails.Controls.Count);
                Assert.Equal(30, form.SCAN_IMAGE.Width);
                Assert.Null(form.SCAN_IMAGE);
                Assert.Equal("Scan Image : 0 / 0", Ui.Field<GroupControl>(form, "Grp_Image").Text);
            }
        }

        [Fact]
        public void AReceivedImageListPutsTheRecentSlotsFirstInDescendingOrder()
        {
            using (new DataFolder())
            using (frmMain form = NewPanel())
            {
                frmScannerImageList dialog = new frmScannerImageList(form);
                Ui.SetField(form, "m_frmScannerImageList", dialog);
                Scanner.IMAGE_LIST list = new Scanner.IMAGE_LIST
                {
                    cur_image_num = 3,
                    image_date = new double[500],
                    image_mode = new Scanner.IMAGE_RESOLUTION[500],
                    name = Enumerable.Range(0, 500).Select(i => new Scanner.PAT_NAME { name = "slot" + i }).ToArray(),
                    name_index = new uint[500],
                    ip_size = new Scanner.IP_SIZE[500],
                };
                for (int i = 0; i < 6; i++)
                {
                    list.image_date[i] = DateTime.Today.AddMinutes(i).ToOADate();
                }
                IntPtr native = Marshal.AllocHGlobal(Marshal.SizeOf(list));
                Marshal.StructureToPtr(list, native, false);
                form.OnScanner_ImageListRcvDoneEvent(native);
                Marshal.FreeHGlobal(native);

                Assert.Equal(new[] { "3", "2", "1", "6", "5", "4" }, dialog.DT_IMAGE_LIST.Rows.Cast<DataRow>().Select(r => (string)r["NUMBER"]));
                Assert.Equal("slot2", dialog.DT_IMAGE_LIST.Rows[0]["PATIENT_NAME"]);
                dialog.Dispose();
            }
        }
    }
}
