// A TWAIN application's part and no more: it loads the source, prints its capabilities, enables it
// with its UI, on transfer ready takes every pending image and saves it as a PNG into the folder
// named on its command line, and on a close request disables and closes the source and exits.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Saraff.Twain.DS;
using Saraff.Twain.DS.BitmapSource;

namespace TwainHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: TwainHost.exe OUTPUT_FOLDER");
                return 2;
            }
            string output = Directory.CreateDirectory(args[0]).FullName;
            WindowsFormsSynchronizationContext context = new WindowsFormsSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(context);

            BitmapDataSource source = (BitmapDataSource)DataSource.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValnoTro.dll"));
            // The source's messages are handled from the application's own message loop.
            source.OpenDS(message => context.Post(_ => OnMessage(source, message, output), null));
            foreach (TwCap capability in Enum.GetValues(typeof(TwCap)))
            {
                Console.WriteLine("{0} = {1}", capability, source.GetCapability(capability));
            }
            source.EnableDS(true, false, IntPtr.Zero);
            Application.Run();
            return 0;
        }

        private static void OnMessage(BitmapDataSource source, TwMSG message, string output)
        {
            if (message == TwMSG.XferReady)
            {
                do
                {
                    try
                    {
                        using (Bitmap image = source.ImageNativeXfer())
                        {
                            string file = Path.Combine(output, string.Format("scan_{0:yyyyMMdd_HHmmss_fff}.png", DateTime.Now));
                            image.Save(file, ImageFormat.Png);
                            Console.WriteLine("saved {0} ({1} x {2})", file, image.Width, image.Height);
                        }
                    }
                    catch (DataSourceException ex)
                    {
                        Console.Error.WriteLine(ex.Message);
                    }
                }
                while (source.EndXfer() > 0);
            }
            else if (message == TwMSG.CloseDSReq && source.State != DataSourceState.Closed)
            {
                if (source.State == DataSourceState.Ready)
                {
                    source.ResetXfers();
                }
                source.DisableDS();
                source.CloseDS();
                Application.ExitThread();
            }
        }
    }
}
