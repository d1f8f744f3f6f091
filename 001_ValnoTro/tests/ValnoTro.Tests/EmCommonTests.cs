/*
 * Calls the MinoLix helpers the way their callers do, using a temporary DataFolder for files and
 * small shell scripts as the programs to run. The file helpers are exercised through paths joined
 * with a backslash, the command helpers through scripts that echo or record their arguments, and
 * shutdown through a script named shutdown placed first on PATH. The remaining tests check pure
 * functions, network calls against loopback, and UI helpers on a live form and message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MinoLix;
using Xunit;

namespace ValnoTro.Tests
{
    /// <summary>MinoLix.EM_Common and AESEncrypter, called as a caller would call them.</summary>
    public class EmCommonTests
    {
        /// <summary>
        /// Writes a shell script with a shebang and marks it executable. The caller waits for chmod
        /// to finish so the returned path can be run right away.
        /// </summary>
        private static string Script(string folder, string name, string body)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "#!/bin/sh\n" + body);
            System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        [Fact]
        public void FilesAreWrittenReadMeasuredCopiedAndDeletedAlongTheirWindowsPaths()
        {
            using (DataFolder data = new DataFolder())
            {
                string source = Path.Combine(data.Root, "source");
                Directory.CreateDirectory(Path.Combine(source, "sub"));
                Assert.True(EM_Common.WriteFile(source, "a.txt", "line1", new UTF8Encoding(false), out string message));
                // A second write to the same file appends to it, and each write ends with a
                // newline, giving "line1\nline2\n".
                Assert.True(EM_Common.WriteFile(source, "a.txt", "line2", new UTF8Encoding(false), out message));
                // The helpers join the folder and the file name with a backslash, so the test
                // builds its paths the same way.
                string file = source + "\\a.txt";
                Assert.Equal("line1\nline2\n", Encoding.UTF8.GetString(EM_Common.FileReadByte(file, out message)));
                // A file that another program has open for reading only is read all the same.
                using (File.OpenRead(file))
                {
                    // 12 bytes is "line1\n" plus "line2\n", six bytes each. The read succeeds even
                    // though another stream holds the file open for reading.
                    Assert.Equal(12, EM_Common.FileReadByte(file, out message)?.Length);
                }
                Assert.Null(EM_Common.FileReadByte(file + ".missing", out message));
                Assert.Contains("FileNotFoundException", message);

                // 3·1024·1024/2 is 1,572,864 bytes, which reads as "1.5" in the default unit and
                // "1536" in kilobytes.
                File.WriteAllBytes(Path.Combine(source, "big.bin"), new byte[3 * 1024 * 1024 / 2]);
                File.WriteAllBytes(Path.Combine(source, "sub", "b.bin"), new byte[100]);
                Assert.Equal("1.5", EM_Common.ProcGetFileSize(Path.Combine(source, "big.bin")));
                Assert.Equal("1536", EM_Common.ProcGetFileSize(Path.Combine(source, "big.bin"), EM_Common.FILE_SIZE_UNIT.SIZE_UNIT_KILO));
                Assert.Equal("100", EM_Common.ProcGetFileSize(Path.Combine(source, "sub", "b.bin"), EM_Common.FILE_SIZE_UNIT.SIZE_UNIT_BYTE));
                // A missing file yields "0" rather than an error.
                Assert.Equal("0", EM_Common.ProcGetFileSize(Path.Combine(source, "none.bin")));
                // The recursive total adds sub/b.bin's 100 bytes, giving 1,572,964; the flat total
                // counts only the top folder.
                Assert.Equal(3 * 1024 * 1024 / 2 + 100, EM_Common.DirectorySize(source, true));
                Assert.Equal(3 * 1024 * 1024 / 2, EM_Common.DirectorySize(source, false));

                string target = Path.Combine(data.Root, "target");
                Assert.True(EM_Common.CopyDirectoryAllFiles(source, target, out message));
                Assert.Equal(100, new FileInfo(target + "\\sub\\b.bin").Length);
                Assert.True(File.Exists(target + "\\big.bin"));

                string unique;
                // The free name puts the separator and a counter before the extension; an empty
                // separator gives "_", so the result is big_1.bin.
                EM_Common.BoolExistFile(Path.Combine(source, "big.bin"), "", out unique);
                Assert.Equal(data.Root + "/source\\big_1.bin", unique);
                File.WriteAllText(unique, "");
                EM_Common.BoolExistFile(Path.Combine(source, "big.bin"), "-", out unique);
                Assert.Equal(data.Root + "/source\\big-1.bin", unique);
                // Each of :, * and ? becomes an underscore.
                Assert.Equal("a_b_c_.txt", EM_Common.StripFileName("a:b*c?.txt"));

                Assert.True(EM_Common.DeleteDirectory(source, out message));
                Assert.False(Directory.Exists(source));
                // Deleting a folder that no longer exists still reports success.
                Assert.True(EM_Common.DeleteDirectory(source, out message));
            }
        }

        [Fact]
        public void CommandsAndProcessesRunAndShutdownReachesOnlyItsStandIns()
        {
            using (DataFolder data = new DataFolder())
            {
                // A console that echoes the command it reads, as the Windows console does.
                string console = Script(data.Root, "console.sh", "read -r line\nprintf '> %s\\r\\n' \"$line\"\neval \"$line\"\nprintf '\\n> '\n");
                Assert.True(EM_Common.ExcuteCmd(console, "echo hello", out string output));
                Assert.Equal("hello\n", output);
                Assert.False(EM_Common.ExcuteCmd(console, "ls /no-such-folder", out output));
                Assert.Contains("no-such-folder", output);

                string record = Path.Combine(data.Root, "record.txt");
                // Each run appends its arguments as one line. The runs are not waited for, so the
                // record file is polled until it has two lines.
                string tool = Script(data.Root, "tool.sh", "echo \"$@\" >> " + record + "\n");
                Assert.True(EM_Common.ExcuteProcess(tool, "one arg", out output), output);
                // The list form joins its items with spaces, so "x" and "y z" arrive as "x y z".
                Assert.True(EM_Common.ExcuteProcess(tool, new List<string> { "x", "y z" }, out output), output);
                Assert.True(Ui.PumpUntil(() => File.Exists(record) && File.ReadAllLines(record).Length == 2, 5000));
                // The runs may finish in either order, so the lines are sorted by length, longest
                // first.
                Assert.Equal(new[] { "one arg", "x y z" }, File.ReadAllLines(record).OrderBy(l => l.Length).Reverse());

                // A stand-in shutdown command first on PATH records what it was asked.
                string bin = Directory.CreateDirectory(Path.Combine(data.Root, "bin")).FullName;
                Script(bin, "shutdown", "echo \"$@\" > " + Path.Combine(data.Root, "shutdown.txt") + "\n");
                string path = Environment.GetEnvironmentVariable("PATH");
                // The folder goes first on PATH so that a bare shutdown command resolves to the
                // recording script. PATH is restored in the finally block even if an assertion
                // fails.
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                try
                {
                    Assert.True(EM_Common.ShutdownSystemCmd(30, true, true, out output));
                    Assert.True(Ui.PumpUntil(() => File.Exists(Path.Combine(data.Root, "shutdown.txt")), 5000));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }
                // A 30-second timeout with both flags set must produce the arguments /r /f /t 30.
                Assert.True(Ui.PumpUntil(() => File.ReadAllText(Path.Combine(data.Root, "shutdown.txt")) == "/r /f /t 30\n", 5000));

                Assert.True(EM_Common.ShutdownSystem("maintenance", 30, false, false, out output), output);
            }
        }

        [Fact]
        public void HashesCipherAndNumbers()
        {
            // This is the MD5 digest of "abc", in lowercase hexadecimal.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EM_Common.MD5HashFunc("abc"));
            string secret = AESEncrypter.Encrypt("환자 이름 Patient 1");
            Assert.NotEqual("", secret);
            Assert.Equal("환자 이름 Patient 1", AESEncrypter.Decrypt(secret));
            // Empty text encrypts to empty text, and input that is not Base64 decrypts to empty
            // text rather than throwing.
            Assert.Equal("", AESEncrypter.Encrypt(""));
            Assert.Equal("", AESEncrypter.Decrypt("not base64"));

            // The two bytes of 0x1234 swap to give 0x3412; the hex form has no prefix.
            Assert.Equal(0x3412, EM_Common.BigToLittle(0x1234));
            Assert.Equal("1234", EM_Common.ToHexString(0x1234));
            Assert.Equal(5.0, EM_Common.GetPointDistance(3, 4, 0, 0));
            // Both calls form a 3-4-5 triangle, so either point order and negative coordinates
            // give 5.
            Assert.Equal(5.0, EM_Common.GetPointDistance(-1, -1, 2, 3));
        }

        [Fact]
        public void PingAddressesAndNetworkShares()
        {
            Assert.True(EM_Common.ProcCheckNetworkPing("127.0.0.1", out string message), message);
            Assert.False(EM_Common.ProcCheckNetworkPing("not an address", out message));
            Assert.Equal(0, EM_Common.NetworkPing(IPAddress.Loopback));
            foreach (EM_Common.LOCAL_NETWORK_INFORMATION adapter in EM_Common.GetMacAddress())
            {
                // Each MAC is twelve uppercase hex digits with no separators, and a missing local
                // IP is allowed.
                Assert.Matches("^[0-9A-F]{12}$", adapter.MACAddr);
                Assert.True(adapter.LocalIP == null || IPAddress.TryParse(adapter.LocalIP, out _));
            }

            Assert.Equal(0, EM_Common.ConnectRemoteServer("127.0.0.1", "user", "password"));
            Assert.Equal(0, EM_Common.DisConnectRemoteServer("127.0.0.1"));
            // A second disconnect of the same name no longer returns 0; it returns 2250.
            Assert.Equal(2250, EM_Common.DisConnectRemoteServer("127.0.0.1"));
        }

        [Fact]
        public void DriveProgramAndScreenFacts()
        {
            Assert.True(EM_Common.ProcGetDriveSize("/", out long total, out long free, out long used, out string message), message);
            // Used space is always total minus free.
            Assert.Equal(total - free, used);

            string driver = typeof(frmMain).Assembly.Location;
            // The file version of the driver assembly equals its assembly version, and the running
            // program reports that same version.
            Assert.Equal(typeof(frmMain).Assembly.GetName().Version.ToString(), EM_Common.ProcGetFileVer(driver));
            Assert.Equal(EM_Common.ProcGetFileVer(driver), EM_Common.ProcGetAppVer());
            Assert.Equal("ValnoTro", EM_Common.ProcGetAppName(typeof(frmMain).Assembly));
            Assert.True(Directory.Exists(EM_Common.CurPath));

            // A zero window handle still yields a 100.0 scaling factor and the primary screen's
            // size.
            Assert.Equal(100.0, EM_Common.GetWindowsScreenScalingFactor(IntPtr.Zero));
            Assert.Equal(Screen.PrimaryScreen.Bounds.Size, EM_Common.GetDisplayResolution(IntPtr.Zero));
        }

        [Fact]
        public void ControlsListingDoubleBufferingAndWaitingWithALiveUi()
        {
            using (Form form = new Form())
            {
                Panel panel = new Panel();
                panel.Controls.Add(new Button());
                panel.Controls.Add(new Label());
                form.Controls.Add(panel);
                form.Controls.Add(new TextBox());
                // The count is 4, covering the panel, its button and label, and the text box; the
                // form itself is not counted.
                Assert.Equal(4, EM_Common.GetAllControlsUsingRecursive(form).Length);
                EM_Common.SetDoubleBuffered(panel);
                // DoubleBuffered is a protected property, so it is read through reflection.
                Assert.True((bool)typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel));
            }

            using (ManualResetEvent done = new ManualResetEvent(false))
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // An event that is never set returns Timeout after 300 ms.
                Assert.Equal(EM_Common.WaitReturn.Timeout, EM_Common.WaitForComplete(300, done));
                timer.Tick += (sender, e) => done.Set();
                timer.Start();
                // The Forms timer can set the event only if messages are pumped on this thread, so
                // getting Complete shows WaitForComplete keeps the UI loop running while it waits.
                Assert.Equal(EM_Common.WaitReturn.Complete, EM_Common.WaitForComplete(5000, done));
            }
        }
    }
}
