/*
 * Holds the program's shared static settings and its file logger. LoadConfiguration fills
 * ProgramInfo with paths under the common Documents folder, a colour sampled from the current
 * DevExpress button skin, and INI values for log level, acquire type and scanner timeout. Both
 * WriteLog overloads end in the string overload, which reads ProgramInfo.LogLevel and LogPath.
 * Until LoadConfiguration has run, LogLevel keeps its default of 0 (CRI), so only CRI entries,
 * such as those from the exception overload, pass the filter.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;


namespace ValnoTro
{
    /// <summary>
    /// Every member is static, so all callers in the process share one ProgramInfo and one INI
    /// path.
    /// </summary>
    public class gMain
    {
        #region 프로그램 방식

        /// <summary>
        /// Twain Driver 열림시 창 열기 설정
        /// </summary>
        public enum TWAIN_ACQUIRE_WINDOW_TYPE
        {
            /// <summary>
            /// 창을 닫는다.(다중스캔 불가)
            /// </summary>
            WINDOW_CLOSE = 0,

            /// <summary>
            /// 창을 유지한다.(다중스캔 불가)
            /// </summary>
            WINDOW_KEEP = 1,

            /// <summary>
            /// 다중스캔
            /// </summary>
            MULTIPLE_IMAGE = 2
        }

        #endregion

        #region 로그 방식

        /// <summary>
        /// A lower value is more severe, and a message is written when its level is at or below the
        /// configured one. For example, with COM (2) configured, CRI, MAJ and COM are written and
        /// DBG (3) is dropped.
        /// </summary>
        public enum EMLOG_LEVEL : int
        {
            /// <summary>
            /// 사용자 불편 및 프로그램 중단
            /// </summary>
            CRI = 0,

            /// <summary>
            /// 동작 중 문제 발생(진행 가능)
            /// </summary>
            MAJ,

            /// <summary>
            /// 일반 로그
            /// </summary>
            COM,

            /// <summary>
            /// Debug용 로그
            /// </summary>
            DBG
        }

        #endregion

        #region Member Variable

        private static string m_strLogCSName = "gMain";

        //INI File Path
        private static string m_strINIFilePath = "";

        #endregion

        #region Configuration

        #region Struct

        /// <summary>
        /// ProgramInfo is a struct in a static field, so LoadConfiguration assigns its fields in
        /// place through ProgramInfo.Field.
        /// </summary>
        public struct PROGRAM_INFO
        {
            public EMLOG_LEVEL LogLevel;
            public string LogPath;              //Log File 경로
            public string AppDataPath;          //App 경로
            public int ScannerTimeout;          //Scanner 연결 유지 시간
            public Color SelectedColor;
            public TWAIN_ACQUIRE_WINDOW_TYPE Twain_AcquireType;     //Twain Driver 열림시 창 처리
        }

        #endregion

        #region Property

        /// <summary>
        /// Empty until LoadConfiguration has built the path from AppDataPath.
        /// </summary>
        public static string INI_FILE_PATH
        {
            get
            {
                return m_strINIFilePath;
            }
        }

        #endregion

        /// <summary>
        /// 프로그램 설정 정보
        /// </summary>
        public static PROGRAM_INFO ProgramInfo = new PROGRAM_INFO();

        /// <summary>
        /// 프로그램 설정정보 Load
        /// </summary>
        public static void LoadConfiguration()
        {
            // The int.TryParse calls below set iValue to 0 whenever parsing fails, so each
            // explicit fallback assignment is what restores the intended default.
            int iValue = -1;
            try
            {
                WriteLog(m_strLogCSName, "LoadConfiguration", "Load Configuration start.", gMain.EMLOG_LEVEL.DBG);

                //AppData 경로
                ProgramInfo.AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "VSP");

                WriteLog(m_strLogCSName, "LoadConfiguration", string.Format("App Data Path : {0}", ProgramInfo.AppDataPath), gMain.EMLOG_LEVEL.DBG);

                //Log 경로
                ProgramInfo.LogPath = Path.Combine(ProgramInfo.AppDataPath, "Log");

                WriteLog(m_strLogCSName, "LoadConfiguration", string.Format("Log Path : {0}", ProgramInfo.LogPath), gMain.EMLOG_LEVEL.DBG);

                //INI Path
                m_strINIFilePath = string.Format(@"{0}\Twain.INI", ProgramInfo.AppDataPath);

                WriteLog(m_strLogCSName, "LoadConfiguration", string.Format("INI File Path : {0}", m_strINIFilePath), gMain.EMLOG_LEVEL.DBG);

                // Any exception from here to the pixel read, such as the cast failing, jumps to
                // the catch, so the log level, acquire type and timeout are not read and keep
                // their earlier values.
                DevExpress.Skins.SkinElement skinButton = DevExpress.Skins.CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default)[DevExpress.Skins.CommonSkins.SkinButton];
                Bitmap bitmap = (Bitmap)skinButton.Image.Image;
                int xOfSelectedColor = 4;
                // The sample point sits 4 pixels in and a sixth of the image height plus 4 down.
                // For a 120-pixel-high image that gives GetPixel(4, 24).
                int yOfSelectedColor = bitmap.Height / 6 + 4;
                ProgramInfo.SelectedColor = bitmap.GetPixel(xOfSelectedColor, yOfSelectedColor);
                //Log Level
                iValue = -1;
                // Unparsable text falls back to 0 (CRI). The cast does not check the range, so a
                // value of 7 becomes an undefined level above DBG and lets every message through
                // the filter in WriteLog.
                if (!int.TryParse(MinoLix.EM_Common.GetIniValue("Log", "Level", "0", m_strINIFilePath), out iValue))
                {
                    iValue = 0;
                }

                ProgramInfo.LogLevel = (EMLOG_LEVEL)iValue;

                WriteLog(m_strLogCSName, "LoadConfiguration", string.Format("Log Level : {0}", ProgramInfo.LogLevel.ToString()), gMain.EMLOG_LEVEL.DBG);

                //Acquire Type
                iValue = -1;
                // The fallback 1 is WINDOW_KEEP. Any other integer is cast unchecked as well.
                if (!int.TryParse(MinoLix.EM_Common.GetIniValue("BASIC", "ACQUIRE TYPE", "1", m_strINIFilePath), out iValue))
                {
                    iValue = 1;
                }

                ProgramInfo.Twain_AcquireType = (TWAIN_ACQUIRE_WINDOW_TYPE)iValue;

                WriteLog(m_strLogCSName, "LoadConfiguration", string.Format("Twain Acquire Type : {0}", ProgramInfo.Twain_AcquireType.ToString()), gMain.EMLOG_LEVEL.DBG);

                //Scanner Timeout
                iValue = -1;
                // The fallback of 10 is used when the INI text does not parse.
                if (!int.TryParse(MinoLix.EM_Common.GetIniValue("SCANNER", "TIMEOUT", "10", m_strINIFilePath), out iValue))
                {
                    iValue = 10;
                }

                ProgramInfo.ScannerTimeout = iValue;

                WriteLog(m_strLogCSName, "LoadConfiguration", string.Format("Scanner Timeout : {0}", ProgramInfo.ScannerTimeout.ToString()), gMain.EMLOG_LEVEL.DBG);

            }
            catch (Exception ex)
            {
                WriteLog(m_strLogCSName, "LoadConfiguration", ex);
            }
        }

        #endregion

        #region 로그 기록

        /// <summary>
        /// Exception 파일로그를 기록 합니다.
        /// </summary>
        /// <param name="strCSName">Class Name</param>
        /// <param name="strFuncName">Funtion Name</param>
        /// <param name="exMessage">Exception</param>
        public static void WriteLog(string strCSName, string strFuncName, Exception exMessage)
        {
            // Walks the InnerException chain from the outermost exception inward. For each level
            // it appends a user/process line, the exception type and message, the TWAIN return and
            // condition codes when the exception is a DataSourceException, and the stack trace.
            StringBuilder sbLogMsg = new StringBuilder();

            try
            {
                for (Exception ex = exMessage; ex != null; ex = ex.InnerException)
                {
                    sbLogMsg.AppendLine(string.Format("UserName = {0}; ProcessName = {1}"
                                                    , Environment.UserName
                                                    , System.Diagnostics.Process.GetCurrentProcess().ProcessName));
                    sbLogMsg.AppendLine(string.Format("{0} = {1}", ex.GetType().Name, ex.Message));

                    if (ex is Saraff.Twain.DS.DataSourceException)
                    {
                        Saraff.Twain.DS.DataSourceException exTwain = (Saraff.Twain.DS.DataSourceException)ex;
                        sbLogMsg.AppendLine(string.Format("ReturnCode = {0}; ConditionCode : {1}", exTwain.ReturnCode, exTwain.ConditionCode));
                    }

                    sbLogMsg.AppendLine(string.Format("StackTrace = {0}", ex.StackTrace));
                }

                // The whole chain goes out as a single CRI entry, the most severe level, so it is
                // written at every configured level of 0 or above.
                WriteLog(strCSName, strFuncName, sbLogMsg.ToString(), gMain.EMLOG_LEVEL.CRI);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (sbLogMsg != null)
                {
                    sbLogMsg.Clear();
                    sbLogMsg = null;
                }
            }
        }

        /// <summary>
        /// Default 폴더에 text 파일로그 기록 합니다.
        /// </summary>
        /// <param name="strCSName">Class Name</param>
        /// <param name="strFuncName">Function Name</param>
        /// <param name="strParaLogMsg">Write Message</param>
        /// <param name="LogLevel">Log Level</param>
        public static void WriteLog(string strCSName, string strFuncName, string strParaLogMsg, EMLOG_LEVEL LogLevel = EMLOG_LEVEL.COM)
        {
            // This is the level gate. For example, configured MAJ (1) against a DBG (3) message
            // gives 1 < 3, so the method returns without writing.
            if (ProgramInfo.LogLevel < LogLevel)
            {
                return;
            }

            // Rebuilds LogPath from AppDataPath when it is still empty, in the same way as
            // LoadConfiguration.
            if (string.IsNullOrEmpty(ProgramInfo.LogPath))
            {
                ProgramInfo.LogPath = Path.Combine(ProgramInfo.AppDataPath, "Log");
            }

            // Entries are grouped into one folder per day, named yyyyMMdd under LogPath, each
            // holding Twain.txt. A line looks like "[14:05:09.123] (gMain - LoadConfiguration) Log
            // Level : COM".
            string strFileDir = string.Format(@"{0}\{1}", ProgramInfo.LogPath, DateTime.Now.ToString(@"yyyyMMdd"));
            string strFileName = @"Twain.txt";
            string strRetMsg = "";
            string strLogMsg = string.Format("[{0}] ({1} - {2}) {3}", DateTime.Now.ToString(@"HH:mm:ss.fff"), strCSName, strFuncName, strParaLogMsg);

            // The status text returned in strRetMsg is not examined here.
            MinoLix.EM_Common.WriteFile(strFileDir, strFileName, strLogMsg, Encoding.Default, out strRetMsg, true);
        }

        #endregion
    }
}
