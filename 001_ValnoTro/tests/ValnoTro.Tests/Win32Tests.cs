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
    }
}
