using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Leadtools;
using Saraff.Twain.DS;
using Saraff.Twain.DS.BitmapSource;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValnoTro.Tests
{
    internal static class Ui
    {
        /// <summary>Processes window messages until done() holds or the time runs out.</summary>
        public static bool PumpUntil(Func<bool> done, int milliseconds = 15000, Action step = null)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                step?.Invoke();
                if (done())
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Runs an action on another thread while this one processes its window messages.</summary>
        public static void FromWorker(Action action)
        {
            Thread worker = new Thread(() => action());
            worker.Start();
            Assert.True(PumpUntil(() => !worker.IsAlive, 10000));
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        /// <summary>Writes a 16-bit binary PGM whose pixel (x, y) is value(x, y).</summary>
        public static void WritePgm(string path, int width, int height, Func<int, int, int> value)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(System.Text.Encoding.ASCII.GetBytes(string.Format("P5\n{0} {1}\n65535\n", width, height)));
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        int v = value(x, y);
                        writer.Write((byte)(v >> 8));
                        writer.Write((byte)v);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The data folder the installer would make ("\VSP", VSP/Twain.INI), as the start command
    /// prepares it ("\VSP" a link to the folder itself), with the scanner's plate folder; the
    /// working folder while it lives. Tests begin behind the LEADTOOLS expiry check.
    /// </summary>
    internal sealed class DataFolder : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "valnotro-" + Guid.NewGuid().ToString("N"));
        public readonly string Plates;

        public DataFolder(int acquireType = 1, int timeout = 10, int level = 3, bool plates = true)
        {
            RasterSupport.KernelExpired = false;
            Plates = Path.Combine(Root, "plates");
            Directory.CreateDirectory(Path.Combine(Root, "VSP"));
            symlink(".", Path.Combine(Root, "\\VSP"));
            if (plates)
            {
                Directory.CreateDirectory(Plates);
            }
            File.WriteAllText(Path.Combine(Root, "VSP", "Twain.INI"), string.Format("[Log]\nLevel={0}\n[BASIC]\nACQUIRE TYPE={1}\n[SCANNER]\nTIMEOUT={2}\n", level, acquireType, timeout));
            Environment.CurrentDirectory = Root;
            Environment.SetEnvironmentVariable("VSP_SCANNER_FOLDER", Plates);
        }

        /// <summary>Puts a plate of that size into the scanner's folder, as a scan does.</summary>
        public string Scan(string name, int width, int height, DateTime? time = null)
        {
            string temp = Path.Combine(Root, name);
            Ui.WritePgm(temp, width, height, (x, y) => (x * 37 + y * 11) % 60000);
            string plate = Path.Combine(Plates, name);
            File.Move(temp, plate);
            if (time.HasValue)
            {
                File.SetLastWriteTime(plate, time.Value);
            }
            return plate;
        }

        /// <summary>What today's daily log holds, at the path the README names.</summary>
        public string Log()
        {
            return File.ReadAllText(Path.Combine(Root, "VSP", "Log\\" + DateTime.Now.ToString("yyyyMMdd") + "\\Twain.txt"));
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int symlink(string target, string path);

        public void Dispose()
        {
            // Late log lines of a closing panel go to the temporary folder, not the checkout.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Does what the TWAIN host example does: loads the source, takes every pending image on
    /// transfer ready, and disables and closes the source on a close request.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        private readonly Queue<TwMSG> m_Messages = new Queue<TwMSG>();
        public readonly BitmapDataSource Source = (BitmapDataSource)DataSource.Load(typeof(MIVERELDataSource).Assembly.Location);
        public readonly List<System.Drawing.Bitmap> Images = new List<System.Drawing.Bitmap>();
        public bool CloseRequested;

        public TestHost(bool enable = true)
        {
            Source.OpenDS(m_Messages.Enqueue);
            if (enable)
            {
                Source.EnableDS(true, false, IntPtr.Zero);
            }
        }

        public frmMain Form => Application.OpenForms.OfType<frmMain>().LastOrDefault();

        public T Control<T>(string name) => Ui.Field<T>(Form, name);

        public bool PumpUntil(Func<bool> done, int milliseconds = 15000) => Ui.PumpUntil(done, milliseconds, HandleMessages);

        /// <summary>Waits until the scanner is connected and ready.</summary>
        public bool WaitReady() => PumpUntil(() => Form != null && Control<Control>("Btn_ScanList").Enabled);

        private void HandleMessages()
        {
            while (m_Messages.Count > 0)
            {
                if (m_Messages.Dequeue() == TwMSG.XferReady)
                {
                    do
                    {
                        Images.Add(Source.ImageNativeXfer());
                    }
                    while (Source.EndXfer() > 0);
                }
                else
                {
                    CloseRequested = true;
                    Close();
                }
            }
        }

        private void Close()
        {
            if (Source.State == DataSourceState.Ready)
            {
                Source.ResetXfers();
            }
            if (Source.State == DataSourceState.Open)
            {
                try { Source.DisableDS(); } catch (DataSourceException) { }
                Source.CloseDS();
            }
        }

        public void Dispose()
        {
            Close();
            Ui.PumpUntil(() => false, 300);
        }
    }
}
