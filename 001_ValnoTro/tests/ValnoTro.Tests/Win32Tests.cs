using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MinoLix;
using Xunit;

namespace ValnoTro.Tests
{
    /// <summary>The Windows calls the driver makes, as it makes them.</summary>
    public class Win32Tests
    {
        private sealed class MessageForm : Form
        {
            public int Received;

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == EM_Common.WM_USER + 7)
                {
                    Received++;
                }
                base.WndProc(ref m);
            }
        }

        [Fact]
        public void APostedMessageReachesTheWindowProcedureFromAnotherThread()
        {
            using (MessageForm form = new MessageForm())
            {
                IntPtr handle = form.Handle;
                bool posted = false;
                Thread worker = new Thread(() => posted = EM_API.PostMessage(handle, EM_Common.WM_USER + 7, 0, 0));
                worker.Start();
                Assert.True(Ui.PumpUntil(() => form.Received == 1, 5000));
                Assert.True(worker.Join(1000) && posted);
            }
        }

        [Fact]
        public void IniValuesAreReadAndWrittenWithDefaultsForAMissingFileOrKey()
        {
            using (DataFolder data = new DataFolder())
            {
                string ini = "VSP\\Twain.INI";
                File.Delete(Path.Combine(data.Root, "VSP", "Twain.INI"));
                Assert.Equal("5", EM_Common.GetIniValue("SCANNER", "TIMEOUT", "5", ini));
                EM_Common.SetIniValue("SCANNER", "TIMEOUT", "30", ini);
                EM_Common.SetIniValue("SCANNER", "NAME", "Plate", ini);
                EM_Common.SetIniValue("Log", "Level", "2", ini);
                EM_Common.SetIniValue("SCANNER", "TIMEOUT", "40", ini);
                Assert.Equal("40", EM_Common.GetIniValue("scanner", "timeout", "5", ini));
                Assert.Equal("Plate", EM_Common.GetIniValue("SCANNER", "NAME", "", ini));
                Assert.Equal("2", EM_Common.GetIniValue("Log", "Level", "0", ini));
                Assert.Equal("none", EM_Common.GetIniValue("Log", "Missing", "none", ini));
                Assert.Equal("[SCANNER]\nTIMEOUT=40\nNAME=Plate\n[Log]\nLevel=2\n", File.ReadAllText(Path.Combine(data.Root, "VSP", "Twain.INI")));
            }
        }

        [Fact]
        public void LoadConfigurationFallsBackToItsDefaultsForMissingOrBadValues()
        {
            using (DataFolder data = new DataFolder())
            {
                File.WriteAllText(Path.Combine(data.Root, "VSP", "Twain.INI"), "[Log]\nLevel=high\n[SCANNER]\nTIMEOUT=25\n");
                new frmMain().Dispose();
                gMain.LoadConfiguration();
                Assert.Equal(gMain.EMLOG_LEVEL.CRI, gMain.ProgramInfo.LogLevel);
                Assert.Equal(gMain.TWAIN_ACQUIRE_WINDOW_TYPE.WINDOW_KEEP, gMain.ProgramInfo.Twain_AcquireType);
                Assert.Equal(25, gMain.ProgramInfo.ScannerTimeout);
            }
        }
    }
}
