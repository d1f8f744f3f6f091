/*
 * Static helpers for a WinForms application: INI access, console and process launching, file and
 * directory work, ping and network information, shutdown, screen scaling, and a wait that keeps
 * the message loop running. Most methods do not throw. They return a bool and pass an error text
 * through an out string, and some call Win32 wrappers on EM_API. The only shared state is the
 * CTRL_FONT property. WaitForComplete pumps the calling thread's messages itself, so UI code can
 * wait on a handle without freezing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;

using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Security.Principal;

using System.Windows.Forms;
using System.Drawing;
using System.Security.Cryptography;
using System.Threading;

namespace MinoLix
{
    public class EM_Common
    {
        #region Common Constant

        /// <summary>
        /// Base value for application-defined window messages.
        /// </summary>
        public const int WM_USER = 0x400;

        private static Font m_Font;
        /// <summary>
        /// A font shared by every caller in the process. It stays null until something assigns it.
        /// </summary>
        public static Font CTRL_FONT
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        #endregion Common Constant
        /// <summary>
        /// One entry per active adapter returned by GetMacAddress. LocalIP stays null if the
        /// adapter has no IPv4 address.
        /// </summary>
        public struct LOCAL_NETWORK_INFORMATION
        {
            public string LocalIP;
            public string MACAddr;
        }

        /// <summary>
        /// Mirrors the Win32 COPYDATASTRUCT used with WM_COPYDATA. cbData is the byte count at
        /// lpData. The field order must stay as it is for marshalling.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Units for ProcGetFileSize. SIZE_UNIT_BYTE has no case of its own and falls through to
        /// the default branch, which gives the raw byte count.
        /// </summary>
        public enum FILE_SIZE_UNIT
        {
            SIZE_UNIT_BYTE = 0
            , SIZE_UNIT_KILO = 1
            , SIZE_UNIT_MEGA = 2
            , SIZE_UNIT_GIGA = 3
            , SIZE_UNIT_TERA = 4
        }

        #region WaitForComplete (프로세서에 영향을 덜 끼치는 Sleep 함수)
        
        /// <summary>
        /// Passed to PeekMessage so each message is taken off the queue before it is dispatched.
        /// Without it, WaitForComplete would keep peeking the same message.
        /// </summary>
        private const uint PM_REMOVE = 0x0001;

        public enum WaitReturn
        {
            Complete = 0x000 // Complete
            , Timeout = 0x001 // Timeout
        }

        #endregion WaitForComplete

        #region Property

        /// <summary>
        /// Returns the folder of the running executable, not the current working directory. The
        /// setter ignores any value it is given.
        /// </summary>
        public static string CurPath
        {
            get
            {
                return System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            }
            set{}
        }
        #endregion

        #region .INI 파일 Control

        public static string GetIniValue(string Section, string Key, string Default, string INIFile)
        {
            // The buffer holds 255 characters, so longer INI values come back cut off.
            System.Text.StringBuilder str = new System.Text.StringBuilder(255);
            MinoLix.EM_API.GetPrivateProfileString(Section, Key, Default, str, 255, INIFile);
            // An entry that exists but is empty also falls back to Default, so callers never get
            // an empty string unless Default is empty.
            if (string.IsNullOrEmpty(str.ToString()))
            {
                str.Clear();
                str.Append(Default);
            }
            return str.ToString();
        }

        public static void SetIniValue(string Section, string Key, string Value, string INIFile)
        {
            // The return value of the API is discarded, so a failed write is not reported.
            MinoLix.EM_API.WritePrivateProfileString(Section, Key, Value, INIFile);
        }

        #endregion

        #region CMD (콘솔) 명령실행, 파일실행 (2015-05-28)

        /// <summary>
        /// Starts the program with all three streams redirected. It writes strParaParameter as one
        /// input line and then parses the echoed output. Returns true with the sliced output, or
        /// false with the error stream or exception text.
        /// </summary>
        public static bool ExcuteCmd(string strParaExecName, string strParaParameter, out string strParaRet)
        {
            strParaRet = "";
            bool RetBool = false;
            string strRet;
            strRet = "";
            ProcessStartInfo PI;
            PI = new ProcessStartInfo();
            Process p = null;
            
            try
            {
                p = new Process();
                PI.FileName = strParaExecName;
                PI.CreateNoWindow = true;
                PI.UseShellExecute = false;
                PI.RedirectStandardOutput = true;
                PI.RedirectStandardInput = true;
                PI.RedirectStandardError = true;

                p.StartInfo = PI;
                p.Start();

                // Closing stdin after the single line signals end of input, so a shell such as cmd
                // runs the command and exits instead of waiting for more.
                p.StandardInput.Write(strParaParameter + System.Environment.NewLine);
                p.StandardInput.Close();

                // The error stream is drained alongside, so a full error pipe cannot stop the output.
                System.Threading.Tasks.Task<string> taskError = p.StandardError.ReadToEndAsync();
                // ReadToEnd blocks until the process closes its standard output, normally when it
                // exits.
                strParaRet = p.StandardOutput.ReadToEnd();
                // Skips past the echoed command and the two-character Windows newline. Example:
                // for output "X>echo hi\r\nhi\r\n\r\nX>" with parameter "echo hi", nBegin is
                // 2+7+2=11, the last newline is at 15, and the slice is "hi\r\n".
                int nBegin = strParaRet.IndexOf(strParaParameter) + strParaParameter.Length + 2;
                strRet = strParaRet.Substring(nBegin, strParaRet.LastIndexOf(System.Environment.NewLine) - nBegin);
                if (string.IsNullOrEmpty(strRet))
                {
                    // When the slice is empty, the error text gathered in the background becomes
                    // the result, and the method still returns false.
                    strParaRet = taskError.Result;
                }
                else
                {
                    RetBool = true;
                    strParaRet = strRet;
                }
                // Waits for full exit only after both streams have been drained.
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                strParaRet = ex.Message;
            }
            finally
            {
                // The process object is released on every path, including when parsing throws.
                if (p != null)
                {
                    p.Close();
                    p.Dispose();
                }
            }

            return RetBool;
        }

        /// <summary>
        /// 실행파일을 Paramter로 넘기는 타입으로 실행
        /// </summary>
        /// <param name="strParaExecFileFullPath"></param>
        /// <param name="strParaParameter"></param>
        /// <param name="strParaRet"></param>
        /// <returns></returns>
        public static bool ExcuteProcess(string strParaExecFileFullPath, string strParaParameter, out string strParaRet)
        {
            // Starts the file with its own folder as the working directory and does not wait for
            // it. A true result only means the start succeeded.
            strParaRet = "";
            bool RetBool;
            RetBool = false;

            try
            {
                string strFilePath = System.IO.Path.GetDirectoryName(strParaExecFileFullPath);
                ProcessStartInfo si = new ProcessStartInfo();

                si.WorkingDirectory = strFilePath;
                si.FileName = strParaExecFileFullPath;
                // The whole parameter is wrapped in one pair of quotes, so a value with spaces
                // such as C:\My File reaches the program as a single argument.
                si.Arguments = "\"" + strParaParameter + "\"";

                Process proc = Process.Start(si);
                // Process.Start can return null. The handle is dropped at once because the
                // launched program keeps running on its own.
                proc?.Dispose();
                RetBool = true;
            }
            catch (Exception ex)
            {
                RetBool = false;
                strParaRet = ex.Message;
            }
            return RetBool;
        }

        /// <summary>
        /// Same as the string overload, but each list item becomes its own quoted argument. A null
        /// list starts the program with no arguments.
        /// </summary>
        public static bool ExcuteProcess(string strParaExecFileFullPath, List<string> lstParaParameter, out string strParaRet)
        {
            strParaRet = "";
            bool RetBool;
            RetBool = false;

            try
            {
                string strFilePath = System.IO.Path.GetDirectoryName(strParaExecFileFullPath);
                ProcessStartInfo si = new ProcessStartInfo();

                si.WorkingDirectory = strFilePath;
                si.FileName = strParaExecFileFullPath;

                if (lstParaParameter != null)
                {
                    string ArgList = "";
                    for (int i = 0; i < lstParaParameter.Count; i++)
                    {
                        // Every item is quoted and placed after a space. For ["a","b c"] the
                        // result is ` "a" "b c"`, with a leading space that the target's argument
                        // parser ignores.
                        ArgList = string.Format("{0} \"{1}\"", ArgList, lstParaParameter[i]);
                    }

                    si.Arguments = ArgList;
                }

                Process proc = Process.Start(si);
                proc?.Dispose();
                RetBool = true;
            }
            catch (Exception ex)
            {
                RetBool = false;
                strParaRet = ex.Message;
            }
            return RetBool;
        }

        #endregion CMD (콘솔) 명령실행, 파일실행

        #region Writefile (2015-05-28)

        /// <summary>
        /// 파일쓰기
        /// </summary>
        /// <param name="strParaFilePath"></param>
        /// <param name="strParaFileName"></param>
        /// <param name="strParaText"></param>
        /// <param name="enc"></param>
        /// <param name="strParaRet"></param>
        /// <param name="bParaAppend"></param>
        /// <returns></returns>
        public static bool WriteFile(string strParaFilePath, string strParaFileName, string strParaText,
                                     Encoding enc, out string strParaRet, bool bParaAppend = true)
        {
            // Writes strParaText plus a newline to strParaFilePath\strParaFileName. It appends by
            // default and overwrites when bParaAppend is false.
            strParaRet = "";
            bool RetBool;
            RetBool = false;
            StreamWriter sw = null;

            try
            {
                // CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(strParaFilePath)) Directory.CreateDirectory(strParaFilePath);
                sw = new StreamWriter(string.Format(@"{0}\{1}", strParaFilePath, strParaFileName), bParaAppend, enc); // Append settings
                sw.WriteLine(strParaText);
                sw.Close();
                sw.Dispose();
                RetBool = true;
            }
            catch (Exception ex)
            {
                RetBool = false;
                // The full exception text, including the stack trace, is returned rather than only
                // the message.
                strParaRet = ex.ToString();
            }
            finally
            {
                // Releases the writer when the write throws. After a successful write it has
                // already been closed, and closing it again has no effect.
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                    sw = null;
                }
            }
            return RetBool;
        }

        #endregion WriteFile

        #region HashCode

        /// <summary>
        /// MD5 HASH CODE 추출 
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MD5HashFunc(string str)
        {
            // Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hex characters. "x2" pads
            // each byte to two digits, so 0x0A becomes "0a". Null input throws.
            StringBuilder sb = new StringBuilder();
            byte[] encbytes = Encoding.UTF8.GetBytes(str);
            byte[] hash = new MD5CryptoServiceProvider().ComputeHash(encbytes);
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        #endregion

        #region Recursive Call Function 

        /// <summary>
        /// 지정된 폼 하위에 깊이를 계산하지않고 전체 컨트롤 리스트를 가져온다.
        /// </summary>
        /// <param name="containerControl"></param>
        /// <returns></returns>
        public static Control[] GetAllControlsUsingRecursive(Control containerControl)
        {
            // Lists the controls in depth-first pre-order: each child comes directly before its
            // own descendants. The container itself is not included. For Form→{Panel→{Button},
            // Label} the result is Panel, Button, Label.
            List<Control> controlList = new List<Control>();
            foreach (Control childControl in containerControl.Controls)
            {
                controlList.Add(childControl);

                // if a control contains child controls, append them
                if (childControl.Controls.Count > 0)
                {
                    controlList.AddRange(GetAllControlsUsingRecursive(childControl));
                }
            }
            return controlList.ToArray();
        }

        #endregion

        #region Check Ping (2015-05-28)

        /// <summary>
        /// 네트워크 핑 테스트체크
        /// </summary>
        /// <param name="strParaIPAddr"></param>
        /// <param name="strParaOutputMsg"></param>
        /// <param name="nParaTimeOut"></param>
        /// <returns></returns>
        public static bool ProcCheckNetworkPing(string strParaIPAddr, out string strParaOutputMsg, int nParaTimeOut = 3)
        {
            // Pings once, with the timeout given in seconds: the default 3 becomes 3000 ms. Text
            // that is not a valid IP address returns false with an empty message, because no name
            // lookup is done.
            strParaOutputMsg = "";
            bool RetBool;
            RetBool = false;

            try
            {
                IPAddress addr;

                if (IPAddress.TryParse(strParaIPAddr, out addr))
                {
                    Ping pingSender;
                    PingOptions option;

                    pingSender = new Ping();
                    option = new PingOptions();
                    option.DontFragment = true;

                    // Sends a 32-byte zero payload with DontFragment set.
                    PingReply pResult = pingSender.Send(addr, nParaTimeOut * 1000, new byte[32], option);
                    pingSender.Dispose();

                    if (pResult.Status == IPStatus.Success)
                    {
                        RetBool = true;
                    }
                    else
                    {
                        // On a non-success reply, the IPStatus name, such as TimedOut, becomes the
                        // message.
                        strParaOutputMsg = pResult.Status.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                strParaOutputMsg = ex.ToString();
            }
            return RetBool;
        }

        #endregion Check Ping

        #region File Information (2015-05-29)

        /// <summary>
        /// 파일버전 추출
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static string ProcGetFileVer(string strPath)
        {
            // Only the empty string is short-circuited. LoadFrom loads the assembly into the
            // current process, and any exception, such as a file that is not a .NET assembly,
            // reaches the caller.
            string strRet = "";
            if (strPath == "") return strRet;

            System.Reflection.Assembly Asb = System.Reflection.Assembly.LoadFrom(strPath);
            strRet = Asb.GetName().Version.ToString();

            return strRet;
        }

        /// <summary>
        /// 실행파일의 버전 추출
        /// </summary>
        /// <returns></returns>
        public static string ProcGetAppVer()
        {
            // GetExecutingAssembly is the assembly that holds this class, so this is the library's
            // version, not necessarily the host executable's.
            System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}.{2}.{3}", ver.Major.ToString(), ver.Minor.ToString(), ver.Build.ToString(), ver.Revision.ToString());
        }

        /// <summary>
        /// 실행파일 이름 추출
        /// </summary>
        /// <param name="assObj"></param>
        /// <returns></returns>
        public static string ProcGetAppName(System.Reflection.Assembly assObj)
        {
            // Returns the simple assembly name, without extension or version.
            return assObj.GetName().Name;
        }

        /// <summary>
        /// 파일 이름존재 검사
        /// </summary>
        /// <param name="strParaFileName"></param>
        /// <param name="strParaSeparator"></param>
        /// <param name="strParaChangeFileName"></param>
        public static void BoolExistFile(string strParaFileName, string strParaSeparator, out string strParaChangeFileName)
        {
            if (string.IsNullOrEmpty(strParaSeparator)) strParaSeparator = "_";
            int i = 1;
            string strChgName = strParaFileName;
            strParaChangeFileName = strChgName;
            while (System.IO.File.Exists(strChgName))
            {
                // Each candidate is built from the original name, not from the previous candidate,
                // so suffixes never stack into a_1_2.
                strChgName = string.Format("{0}\\{1}{2}{3}{4}", System.IO.Path.GetDirectoryName(strParaFileName), //Path
                                                              System.IO.Path.GetFileNameWithoutExtension(strParaFileName), //OnlyFileName
                                                              strParaSeparator, // Separator
                                                              i.ToString(), // Num
                                                              System.IO.Path.GetExtension(strParaFileName) );  // Extension
                i++;
            }
            strParaChangeFileName = strChgName;
        }

        #endregion File Information

        #region Windows Shutdown, Restart (2015-06-18)

        /// <summary>
        /// Asks Windows to shut down or restart the local machine, named by its loopback UNC name,
        /// after nParaTimeOut seconds. A non-zero API result means the request was accepted.
        /// </summary>
        public static bool ShutdownSystem(string strParaMessage, int nParaTimeOut, bool bParaForceAppsClosed, bool bParaReboot, out string strParaRetMsg)
        {
            strParaRetMsg = "";
            bool RetBool = false;
            try
            {
                int nRet = EM_API.InitiateSystemShutdown(@"\\127.0.0.1", strParaMessage, nParaTimeOut, bParaForceAppsClosed, bParaReboot);
                if (nRet != 0)
                {
                    RetBool = true;
                }
                else
                {
                    // A zero result is thrown so that it reaches the caller through the same catch
                    // and message path as other failures.
                    throw new Exception(string.Format("InitiateSystemShutdown Faile. Return Code : {0}", nRet));
                }
            }
            catch (Exception ex)
            {
                strParaRetMsg = ex.ToString();
                RetBool = false;
            }
            return RetBool;
        }

        /// <summary>
        /// Runs shutdown.exe instead of the API. Reboot with force and 30 gives the arguments "/r
        /// /f /t 30". A true result only means the process was launched, not that the shutdown was
        /// accepted.
        /// </summary>
        public static bool ShutdownSystemCmd(int nParaTimeOut, bool bParaForceAppsClosed, bool bParaReboot, out string strParaRetMsg)
        {
            strParaRetMsg = "";
            bool RetBool = false;
            StringBuilder strParams = null;
            try
            {
                strParams = new StringBuilder();

                if (bParaReboot)
                    strParams.Append("/r ");
                else
                    strParams.Append("/s ");

                if (bParaForceAppsClosed) strParams.Append("/f ");
                
                strParams.Append("/t ");
                strParams.Append(nParaTimeOut.ToString());

                Process.Start("shutdown", strParams.ToString());
                RetBool = true;
            }
            catch (Exception ex)
            {
                strParaRetMsg = ex.ToString();
                RetBool = false;
            }
            finally
            {
                if (strParams != null)
                {
                    strParams.Clear();
                    strParams = null;
                }
            }
            return RetBool;
        }
        #endregion Windows Shutdown, Restart
        #region Get Drive Seize (2015-06-23)

        /// <summary>
        /// Reports drive sizes in whole GiB, truncated by integer division. Used is total minus
        /// free after truncation: 500,107,862,016 total and 100,000,000,000 free give 465, 93 and
        /// 372.
        /// </summary>
        public static bool ProcGetDriveSize(string DriveStr, out long TotalSize, out long FreeSize, out long UsedSize, out string strOutPutMsg)
        {
            bool RetBool = false;
            strOutPutMsg = "";
            TotalSize = 0;
            FreeSize = 0;
            UsedSize = 0;
            try
            {
                // Accepts a letter such as "C" or a root such as "C:\". An invalid name throws,
                // and the catch reports it.
                DriveInfo drv = new DriveInfo(DriveStr);
                if (drv.IsReady)
                {
                    TotalSize = drv.TotalSize / 1024 / 1024 / 1024; // GB
                    // TotalFreeSpace counts all free space on the volume and ignores per-user
                    // quotas.
                    FreeSize = drv.TotalFreeSpace / 1024 / 1024 / 1024; // GB
                    UsedSize = TotalSize - FreeSize;
                    RetBool = true;
                }
                else
                {
                    // A drive that is not ready, such as an empty optical drive, is reported
                    // through the exception path with all sizes left at 0.
                    throw new Exception(string.Format("drv.IsReady is False. Drive : {0}", DriveStr));
                }

                drv = null;
            }
            catch (Exception ex)
            {
                RetBool = false;
                strOutPutMsg = ex.ToString();
            }

            return RetBool;
        }

        #endregion Get Drive Seize

        #region Read file to byte[] (2015-06-24)

        /// <summary>
        /// Reads the whole file into an array sized to its length. It returns null with the
        /// exception text on failure, and an empty array for an empty file.
        /// </summary>
        public static byte[] FileReadByte(string strParaFilePath, out string strOutPutMsg)
        {
            strOutPutMsg = "";
            byte[] bbRet = null;
            try
            {
                using (System.IO.FileStream streams = new System.IO.FileStream(strParaFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    bbRet = new byte[streams.Length];
                    streams.Read(bbRet, 0, bbRet.Length);
                    streams.Close();
                    streams.Dispose();
                }
            }
            catch (Exception ex)
            {
                strOutPutMsg = ex.ToString();
            }
            return bbRet;
        }

        /// <summary>
        /// Returns the size as text with at most two decimals and no trailing zeros, using the
        /// current culture. 1,572,864 bytes gives "1.5" in MEGA and "1536" in KILO. A missing file
        /// returns "0" whatever the unit.
        /// </summary>
        public static string ProcGetFileSize(string strPath, FILE_SIZE_UNIT Unit = FILE_SIZE_UNIT.SIZE_UNIT_MEGA)
        {
            if (!System.IO.File.Exists(strPath)) return "0";

            System.IO.FileInfo fi = new System.IO.FileInfo(strPath);
            double dbSize = fi.Length;
            string strRet = "0";
            switch (Unit)
            {
                case FILE_SIZE_UNIT.SIZE_UNIT_KILO:
                    strRet = string.Format("{0:0.##}", dbSize / 1024);
                    break;
                case FILE_SIZE_UNIT.SIZE_UNIT_MEGA:
                    strRet = string.Format("{0:0.##}", dbSize / (1024 * 1024));
                    break;
                case FILE_SIZE_UNIT.SIZE_UNIT_GIGA:
                    strRet = string.Format("{0:0.##}", dbSize / (1024 * 1024 * 1024));
                    break;
                case FILE_SIZE_UNIT.SIZE_UNIT_TERA:
                    // The long literal keeps the product from overflowing int: 1024^4 is
                    // 1,099,511,627,776. The GIGA product, 1,073,741,824, still fits in int.
                    strRet = string.Format("{0:0.##}", dbSize / (1024L * 1024 * 1024 * 1024));
                    break;
                default:
                    strRet = dbSize.ToString();
                    break;
            }
            return strRet;
        }

        #endregion

        #region Get file or directory size
        /// <summary>
        /// Sums file lengths in bytes. Nothing is caught, so an inaccessible folder throws to the
        /// caller.
        /// </summary>
        public static long DirectorySize(string path, bool includeSubDir)
        {
            return DirectorySize(new DirectoryInfo(path), includeSubDir);
        }

        public static long DirectorySize(DirectoryInfo dInfo, bool includeSubDir)
        {
            long totalSize = dInfo.EnumerateFiles().Sum(file => file.Length);

            if (includeSubDir)
            {
                // Each subdirectory is summed recursively, including its own subdirectories.
                totalSize += dInfo.EnumerateDirectories().Sum(dir => DirectorySize(dir, true));
            }
            return totalSize;
        }

        #endregion Get file or directory size

        #region Directory Delete with Files

        /// <summary>
        /// Deletes a folder and everything in it. A folder that does not exist counts as success.
        /// </summary>
        public static bool DeleteDirectory(string strFilePath, out string strOutPutMsg)
        {
            strOutPutMsg = "";
            bool RetBool = false;
            try
            {
                if (System.IO.Directory.Exists(strFilePath))
                {
                    foreach (string srcFile in Directory.GetFiles(strFilePath, "*.*", System.IO.SearchOption.AllDirectories))
                    {
                        // Attributes are reset first because a recursive Directory.Delete fails on
                        // read-only files.
                        File.SetAttributes(srcFile, FileAttributes.Normal);
                    }

                    System.IO.Directory.Delete(strFilePath, true);
                }

                RetBool = true;
            }
            catch (Exception ex)
            {
                strOutPutMsg = ex.ToString();
                RetBool = false;
            }
            return RetBool;
        }

        #endregion Directory Delete with Files

        #region Copy Directory & Files

        /// <summary>
        /// Copies a tree recursively, with the files of each level first and then its subfolders.
        /// Target files that already exist are skipped, not overwritten. Folders are created only
        /// when a file is copied into them, so source folders without files produce no target
        /// folders.
        /// </summary>
        public static bool CopyDirectoryAllFiles(string strParaSrcPath, string strParaDestPath, out string strOutPutMsg)
        {
            strOutPutMsg = "";
            bool RetBool = false;
            try
            {
                string[] AllFileArr = Directory.GetFiles(strParaSrcPath, "*", System.IO.SearchOption.TopDirectoryOnly); // 최상위폴더의 파일만 검색한다.
                if (AllFileArr.Length != 0)
                {
                    string strSrcFilePath = "";
                    for (int i = 0; i < AllFileArr.Length; i++)
                    {
                        string strTagFile = "";
                        strSrcFilePath = AllFileArr[i];
                        strTagFile = string.Format(@"{0}\{1}", strParaDestPath, System.IO.Path.GetFileName(strSrcFilePath)); // 대상파일 이름
                        if (!File.Exists(strTagFile))
                        {
                            if (!Directory.Exists(Path.GetDirectoryName(strTagFile)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(strTagFile));
                            }
                            File.Copy(strSrcFilePath, strTagFile);
                        }
                    }
                }

                // 파일을 모두 처리했으면.
                string[] AllDirArr = Directory.GetDirectories(strParaSrcPath, "*", System.IO.SearchOption.TopDirectoryOnly); // 최상위폴더의 하위 폴더만 검색한다.
                if (AllDirArr.Length != 0)
                {
                    string strSrcDirPath = "";
                    string strTagDir = "";
                    for (int dirIdx = 0; dirIdx < AllDirArr.Length; dirIdx++)
                    {
                        strSrcDirPath = AllDirArr[dirIdx];
                        strTagDir = string.Format(@"{0}\{1}", strParaDestPath, System.IO.Path.GetFileName(strSrcDirPath));
                        // The first failure in a subtree stops the copy. Files already copied stay
                        // in place, and the nested error text is wrapped again at each level
                        // above.
                        if (!CopyDirectoryAllFiles(strSrcDirPath, strTagDir, out strOutPutMsg)) 
                            throw new Exception(strOutPutMsg);
                    }
                }

                RetBool = true;
            }
            catch (Exception ex)
            {
                strOutPutMsg = ex.ToString();
                RetBool = false;
            }
            return RetBool;
        }

        #endregion

        #region HEX to Decimal (Big Endian => Little Endian)

        /// <summary>
        /// ushort 값의 바이트 순서를 바꿔 16진수 문자열로 변환, 2015-07-25
        /// </summary>
        /// <param name="nor"></param>
        /// <returns></returns>
        public static string ToHexString(UInt16 nor)
        {
            // On a little-endian machine, swapping the bytes and then reading them in memory order
            // prints the value in normal order. 0x1234 is swapped to 0x3412, whose bytes are 12
            // 34, giving "1234".
            byte[] hex = BitConverter.GetBytes(BigToLittle(nor));
            string tmp = "";
            for (int i = 0; i < hex.Length; i++)
            {
                tmp += hex[i].ToString("X2");
            }
            return tmp.ToUpper();
        }

        /// <summary>
        /// 빅엔디안을 리틀엔디안으로 변환시키는 함수(Hi-Lo을 Lo-Hi로 변경)
        /// </summary>
        /// <param name="bigNumber"></param>
        public static UInt16 BigToLittle(UInt16 bigNumber)
        {
            // Always swaps the two bytes, whatever the machine's byte order: 0x1234 becomes
            // 0x3412. Calling it twice gives back the original.
            byte[] big = BitConverter.GetBytes(bigNumber);
            Array.Reverse(big);
            return BitConverter.ToUInt16(big, 0);
        }

        #endregion

        #region Ping 검색 thread safe version (2014-07-12)

        /// <summary>
        /// 네트워크 핑 테스트체크
        /// </summary>
        /// <param name="paraIPAddr"></param>
        /// <param name="nTimeOut"></param>
        /// <returns></returns>
        public static int NetworkPing(IPAddress paraIPAddr, int nTimeOut = 3 * 1000)
        {
            // Returns the IPStatus of one ping as an int, where 0 is Success, or -1 when Send
            // throws. The timeout is in milliseconds. Each call creates and disposes its own Ping.
            int nRet = -1;
            Ping pingSender = null;
            try
            {
                pingSender = new Ping();
                nRet = (int)pingSender.Send(paraIPAddr, nTimeOut).Status;
            }
            catch (Exception)
            {
                nRet = -1;
            }
            finally
            {
                if (pingSender != null)
                {
                    pingSender.Dispose();
                    pingSender = null;
                }
            }
            return nRet;
        }

        #endregion

        #region ConnectRemoteServer (2015-08-20)

        /// <summary>
        /// 원격서버 "구성원공유 이름="의료원 에 접속
        /// </summary>
        /// <param name="strParaServerIP"></param>
        /// <param name="strParaLoginID"></param>
        /// <param name="strParaLoginPW"></param>
        /// <returns></returns>
        public static int ConnectRemoteServer(string strParaServerIP, string strParaLoginID, string strParaLoginPW)
        {
            // Opens a connection to \\IP with the given credentials and no local drive letter. It
            // returns the API's result code, where 0 means success.
            int nRet = -1;
            int nBuffer = 64;
            uint nResult = 0;
            uint Flags = 0;
            // "구성원공유 이름= 에 접로 할때 혅요한 정보 - START
            EM_API.NETRESOURCE nr = new EM_API.NETRESOURCE();
            nr.dwType = 0x00000001;
            nr.lpLocalName = null;
            nr.lpRemoteName = string.Format(@"\\{0}", strParaServerIP);
            nr.lpProvider = null;
            // "구성원공유 이름= 에 접로 할때 혅요한 정보 - END
            StringBuilder sbConn = new StringBuilder(nBuffer);
            // The password comes before the user id to match the order of the API's parameters, so
            // the two must not be swapped. nBuffer gives the size of sbConn to the API.
            nRet = EM_API.WNetUseConnection(IntPtr.Zero, ref nr, strParaLoginPW, strParaLoginID, Flags, sbConn, ref nBuffer, out nResult);

            // 1219 가 나오면 함수를 다시 호출해서 응답을 받아야 한다.
            return nRet;
        }

        /// <summary>
        /// 원격서버 "구성원공유 이름="의료원 연결 해제
        /// </summary>
        /// <param name="strParaServerIP"></param>
        /// <returns></returns>
        public static int DisConnectRemoteServer(string strParaServerIP)
        {
            // The remote name must be built in the same \\IP form used by ConnectRemoteServer for
            // the cancel to match that connection.
            int nRet = EM_API.WNetCancelConnection2A(string.Format(@"\\{0}", strParaServerIP), 0x00000001, 0);
            // 2 : Invalid
            // 0 : OK
            return nRet;
        }

        #endregion WNetUseConnection

        public static string StripFileName(string name)
        {
            // Replaces each of the nine characters \ / : * ? " < > | with an underscore.
            // "a/b:c.txt" becomes "a_b_c.txt".
            return Regex.Replace(name, @"[\\/:*?""<>|]", "_");
        }

        #region GetMacAddress

        /// <summary>
        /// Collects only Ethernet and Wi-Fi adapters that are up. The MAC comes as hex digits
        /// without separators. Any exception ends the scan silently, and the adapters gathered so
        /// far are returned.
        /// </summary>
        public static List<LOCAL_NETWORK_INFORMATION> GetMacAddress()
        {
            List<LOCAL_NETWORK_INFORMATION> macAddresses = new List<LOCAL_NETWORK_INFORMATION>();

            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in nics)
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        if (adapter.OperationalStatus == OperationalStatus.Up)
                        {
                            LOCAL_NETWORK_INFORMATION strAdapter = new LOCAL_NETWORK_INFORMATION();
                            strAdapter.MACAddr = adapter.GetPhysicalAddress().ToString();
                            foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                            {
                                if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    // If an adapter has several IPv4 addresses, the last one
                                    // listed is kept.
                                    strAdapter.LocalIP = ip.Address.ToString();
                                }
                            }
                            macAddresses.Add(strAdapter);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return macAddresses;
        }

        #endregion

        #region GetWindowScreenScaling

        /// <summary>
        /// Computes scaling as physical desktop height divided by logical height, rounded to two
        /// decimals. 2160/1440 gives 1.5, returned as 150 when percentage is true.
        /// </summary>
        public static double GetWindowsScreenScalingFactor(IntPtr hWnd, bool percentage = true)
        {
            //Create Graphics object from the current windows handle
            Graphics g = Graphics.FromHwnd(hWnd);

            //Get Handle for the Device context
            IntPtr desktop = g.GetHdc();
            int LogicalScreenHeight = EM_API.GetDeviceCaps(desktop, (int)EM_API.DeviceCap.VERTRES);

            double ScreenScalingFactor = Math.Round((double)EM_API.GetDeviceCaps(desktop, (int)EM_API.DeviceCap.DESKTOPVERTRES) / LogicalScreenHeight, 2);
            if (percentage)
            {
                ScreenScalingFactor = ScreenScalingFactor * 100.0;
            }
            //Release device context
            g.ReleaseHdc(desktop);
            g.Dispose();
            return ScreenScalingFactor;
        }

        #endregion

        #region GetDisplayResolution

        /// <summary>
        /// Scales the primary screen's logical bounds by the factor. At 1.5, 2560×1440 becomes
        /// 3840×2160, with fractions truncated.
        /// </summary>
        public static Size GetDisplayResolution(IntPtr hWnd)
        {
            double scaleFactor = GetWindowsScreenScalingFactor(hWnd, false);
            double width = Screen.PrimaryScreen.Bounds.Width * scaleFactor;
            double height = Screen.PrimaryScreen.Bounds.Height * scaleFactor;
            return new Size((int)width, (int)height);
        }

        #endregion

        #region WaitForComplete Function

        /// <summary>
        /// WaitForComplete Function, Thread를 Halt시키지 않고 UI도 사용할 수 있는 Thread 접근제한 Lock 멈춤 함수 
        /// 2015-08-12
        /// </summary>
        /// <param name="mill"></param>
        /// <param name="wh"></param>
        /// <returns></returns>
        public static WaitReturn WaitForComplete(double mill, WaitHandle wh)
        {
            // Waits up to mill milliseconds for wh. It returns Complete as soon as wh is signalled
            // and Timeout once the deadline passes.
            TimeSpan SettedTicks;
            DateTime WaitDate = DateTime.Now;

            WaitDate = WaitDate.AddMilliseconds(mill);

            SettedTicks = new TimeSpan(WaitDate.Ticks);

            EM_API.MSG msg = new EM_API.MSG();
            // A null window handle makes PeekMessage take messages for any window of the calling
            // thread.
            System.Runtime.InteropServices.HandleRef NullRef = new System.Runtime.InteropServices.HandleRef(null, IntPtr.Zero);

            do
            {
                // At most one message is handled per pass. That keeps the UI responsive when this
                // runs on the UI thread.
                if (EM_API.PeekMessage(out msg, NullRef, 0, 0, PM_REMOVE))
                {
                    EM_API.TranslateMessage(ref msg);
                    EM_API.DispatchMessage(ref msg);
                }
                // A one-tick (100 ns) wait makes this practically a poll, so the loop alternates
                // quickly between messages and the handle.
                if (wh.WaitOne(new TimeSpan(1), false))
                {
                    return WaitReturn.Complete;
                }

                // The loop runs while the deadline is not earlier than now. Even mill = 0 gets one
                // pass, with one message and one check of the handle.
                WaitDate = DateTime.Now;
            }
            while (SettedTicks.CompareTo(new TimeSpan(WaitDate.Ticks)) >= 0);

            return WaitReturn.Timeout;
        }

        #endregion Wait For Complete

        #region Set Double Buffered

        public static void SetDoubleBuffered(System.Windows.Forms.Control c)
        {
            // In a terminal server session the control is left unchanged.
            if (System.Windows.Forms.SystemInformation.TerminalServerSession)
                return;

            // DoubleBuffered is protected on Control, so reflection is the only way to set it from
            // outside the control's class.
            System.Reflection.PropertyInfo aProp = typeof(System.Windows.Forms.Control).GetProperty(@"DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            
            aProp.SetValue(c, true, null);
        }

        #endregion Set Double Buffered

        #region Point Distance
        /// <summary>
        /// Returns the straight-line distance. (0,0) to (3,4) gives √(9+16) = 5. Taking the
        /// absolute values first does not change the squares.
        /// </summary>
        public static double GetPointDistance(double x1, double y1, double x2, double y2)
        {
            double xlength = x2 - x1;
            if (xlength < 0) xlength *= -1;

            double ylength = y2 - y1;
            if (ylength < 0) ylength *= -1;

            return Math.Sqrt(Math.Pow(xlength, 2) + Math.Pow(ylength, 2));
        }
        #endregion Point Distance
    }
}
