/*
 * Loads the native scanner SDK library at runtime and exposes its exported functions as instance
 * methods. It also declares the interop structs, enums and callback delegate types those functions
 * exchange. LoadDLL must run first: it binds each export name to a private delegate field through
 * GetProcAddress and Marshal.GetDelegateForFunctionPointer, and if anything in that sequence
 * throws, it unloads the library through FreeDLL. The public wrapper methods then forward straight
 * to those fields. FreeDLL clears every field and releases the module handle. The two connection
 * properties are plain storage that only callers set.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace SCANNER_ZENROTIA
{
    /// <summary>
    /// Holds one module handle and 22 delegate fields bound to its exports. Every wrapper except
    /// close_scanner_sdk calls its field without a null check, so LoadDLL must have returned true
    /// before any of them is used.
    /// </summary>
    public class Scanner_ZENROTIA_EXPLICIT
    {
        // Enum Variable
        public enum CONSTANTS
        {
            /// <summary>
            /// Used as a marshaling SizeConst. PAT_NAME reserves 50 characters inline for the name.
            /// </summary>
            MAX_NAME_SIZE = 50,
            /// <summary>
            /// Used as the SizeConst of every array in IMAGE_LIST, so each array has room for 500
            /// entries whatever cur_image_num says.
            /// </summary>
            MAX_IMAGE_SIZE = 500,
        }

        /// <summary>
        /// With Pack = 1 and ByValTStr, the name is stored inline as a fixed 50-character buffer.
        /// Under the default ANSI charset that is 50 bytes. The marshaler writes at most 49
        /// characters plus a terminator, so longer strings are truncated.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PAT_NAME
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)CONSTANTS.MAX_NAME_SIZE)]
            public string name;
        }; // Patient Name

        /// <summary>
        /// Declared with a byte base type so that each value takes exactly one byte in the
        /// IMAGE_LIST array and in MIVEREL_IMAGE. The Description attributes carry display text,
        /// and nothing in this class reads them.
        /// </summary>
        public enum IMAGE_RESOLUTION : byte
        {
            [Description("SR")]
            eir_SR = 0,
            [Description("HR")]
            eir_HR = 1
        }

        /// <summary>
        /// An sbyte base type lets eis_None be -1 while each entry still takes one byte in native
        /// arrays.
        /// </summary>
        public enum IP_SIZE : sbyte
        {
            [Description("None")]
            eis_None = -1,
            [Description("Size1")]
            eis_IP0 = 0,
            [Description("Size2")]
            eis_IP1 = 1,
            [Description("Size3")]
            eis_IP2 = 2,
            [Description("Size4")]
            eis_IP3 = 3,
        }

        /// <summary>
        /// Has no StructLayout attribute, so it uses the default sequential layout and packing. The
        /// count field says how many of the 500 slots in each array are filled. The list callbacks
        /// deliver it as an IntPtr, so it has to be copied out with Marshal.PtrToStructure before
        /// these arrays can be read.
        /// </summary>
        public struct IMAGE_LIST
        {
            public UInt32 cur_image_num;	// Current Num of Image in List
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CONSTANTS.MAX_IMAGE_SIZE)]
            public double[] image_date;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CONSTANTS.MAX_IMAGE_SIZE)]
            public IMAGE_RESOLUTION[] image_mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CONSTANTS.MAX_IMAGE_SIZE)]
            public PAT_NAME[] name;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CONSTANTS.MAX_IMAGE_SIZE)]
            public uint[] name_index;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CONSTANTS.MAX_IMAGE_SIZE)]
            public IP_SIZE[] ip_size;
        };

        /// <summary>
        /// Uses the default sequential layout. offset is at byte 0, the two one-byte enums are at
        /// bytes 2 and 3, width is at 4 and height at 8. The image_data pointer follows at 12 on a
        /// 32-bit process or 16 on a 64-bit one, padded to pointer alignment. image_data is an
        /// unmanaged pointer, and this class does not copy the pixels it points to.
        /// </summary>
        public struct MIVEREL_IMAGE
        {
            public UInt16 offset;
            public IP_SIZE ip;
            public IMAGE_RESOLUTION image_resolution;
            public int width;
            public int height;
            public System.IntPtr image_data;
        }

        /// <summary>
        /// An int-sized status returned by get_scanner_status and passed to
        /// ON_SCANNER_STATUS_EVENT. Values run from 0 to 7.
        /// </summary>
        public enum SCANNER_STATUS
        {
            [Description("Disconnected")]
            ss_disconnected = 0,
            [Description("Waiting")]
            ss_waiting = 1,
            [Description("Ready")]
            ss_ready = 2,
            [Description("Scan")]
            ss_scan = 3,
            [Description("Transfer")]
            ss_transfer = 4,
            [Description("Busy")]
            ss_busy = 5,
            [Description("System")]
            ss_system= 6,
            [Description("Error")]
            ss_error = 7,
        }
        /// <summary>
        /// Marshaled as a SafeArray whose elements are raw pointers. Each IntPtr is left for the
        /// caller to interpret.
        /// </summary>
        public struct torvariaDevices 
        {
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VECTOR)]
            public IntPtr[] Datas;
        }


        /// <summary>
        /// With Pack = 1 the fields add up to 512 bytes: 4+20+4+4+4+6+2+51+1+4+412. No padding is
        /// inserted, so status sits at byte offset 96. name and udi are sbyte arrays, so turning
        /// them into text is left to the caller.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct SCANNER_INFO
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] struct_ver;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public sbyte[] name;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] fw_ver;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] fpga_ver;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] ip_addr;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] mac_addr;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] rserved1;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 51)]
            public sbyte[] udi;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public sbyte[] rserved2;

            /// <summary>
            /// A raw int at offset 96, not typed as SCANNER_STATUS. Its meaning is left to the
            /// caller.
            /// </summary>
            public int status;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 412)]
            public byte[] bytes;
        }

        /// <summary>
        /// Sleep and None use 2147483646 and 2147483647, well away from the 0 to 6 range of the
        /// other states. Like the enum's other members they take 4 bytes when embedded in
        /// TORVARIA_N2N_DEVICE.
        /// </summary>
        public enum SCANNER_STATE2
        {
            [Description("Disconnected")]
            ss2_disconnected = 0,
            [Description("Warmup")]
            ss2_warmup = 1,
            [Description("Ready")]
            ss2_ready = 2,
            [Description("Scan")]
            ss2_scan = 3,
            [Description("Transfer")]
            ss2_transfer = 4,
            [Description("Busy")]
            ss2_busy = 5,
            [Description("System")]
            ss2_system = 6,
            [Description("Sleep")]
            ss2_sleep = int.MaxValue - 1,
            [Description("None")]
            ss2_none = int.MaxValue,
        }

        /// <summary>
        /// Uses the default layout and ANSI charset, so the char array marshals as 12 single-byte
        /// characters. The struct then takes 24 bytes: name at 0, device_ipaddr at 12, host_ipaddr
        /// at 16 and state at 20.
        /// </summary>
        public struct TORVARIA_N2N_DEVICE
        {
            //char[12]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public char[] name;

            //unsigned char[4]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] device_ipaddr;

            //unsigned char[4]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] host_ipaddr;

            //TORVARIA_N2n_Device_State
            public SCANNER_STATE2 state;

        }


        // Callback
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_IMAGE_LIST_RCV_DONE_EVENT(System.IntPtr image_list);
        /// <summary>
        /// Every callback delegate type is Cdecl, so the native side calls it with the C calling
        /// convention. The managed delegate instances must stay referenced for as long as native
        /// code may call them, because the garbage collector can reclaim a delegate whose only
        /// remaining reference is its function pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_IMAGE_LIST_RCV_WITH_NAME_DONE_EVENT(System.IntPtr image_list);
        /// <summary>
        /// Receives the progress value as a plain int, with no scaling applied on the managed side.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_IMAGE_PROGRESS_EVENT(int pct);
        /// <summary>
        /// Receives only a pointer. Any struct behind it has to be read with Marshal.PtrToStructure
        /// while the native memory is still valid.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_IMAGE_RCV_DONE_EVENT(System.IntPtr miverel_image);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_SCANNER_STATUS_EVENT(SCANNER_STATUS scanner_status);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_TWAIN_CANCEL_EVENT();
        /// <summary>
        /// file_name is a raw pointer, and decoding the string is left to the handler.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_TWAIN_SCAN_EVENT(System.IntPtr file_name);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_SCANNER_N2N_LIST_EVENT(System.IntPtr devices);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ON_SCANNER_N2N_CONNECT_RESULT(int lResult);


        // Callback Set Structure
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CALLBACK_SET2
        {
            /// <summary>
            /// Field order defines the native table. With Pack = 1 and FunctionPtr marshaling, each
            /// entry is one function pointer, so the seven entries take 28 bytes on 32-bit and 56
            /// on 64-bit. The struct reaches native code as an IntPtr, for example after
            /// Marshal.StructureToPtr into unmanaged memory.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_SCANNER_STATUS_EVENT scanner_status_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_IMAGE_RCV_DONE_EVENT image_rcv_done_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_IMAGE_LIST_RCV_DONE_EVENT image_list_rcv_done_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_IMAGE_LIST_RCV_WITH_NAME_DONE_EVENT image_list_rcv_with_name_done_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_IMAGE_PROGRESS_EVENT image_progress_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_TWAIN_SCAN_EVENT twain_scan_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_TWAIN_CANCEL_EVENT twain_cancel_event;
        }

        // Callback Set Structure
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CALLBACK_SET3
        {
            /// <summary>
            /// The first seven entries repeat CALLBACK_SET2 in the same order, so a CALLBACK_SET3
            /// block starts with the CALLBACK_SET2 layout and then adds the two N2N entries. That
            /// gives nine pointers: 36 bytes on 32-bit, 72 on 64-bit.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_SCANNER_STATUS_EVENT scanner_status_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_IMAGE_RCV_DONE_EVENT image_rcv_done_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_IMAGE_LIST_RCV_DONE_EVENT image_list_rcv_done_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_IMAGE_LIST_RCV_WITH_NAME_DONE_EVENT image_list_rcv_with_name_done_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_IMAGE_PROGRESS_EVENT image_progress_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_TWAIN_SCAN_EVENT twain_scan_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_TWAIN_CANCEL_EVENT twain_cancel_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_SCANNER_N2N_LIST_EVENT on_scanner_n2n_list_event;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public ON_SCANNER_N2N_CONNECT_RESULT on_scanner_n2n_connect_result;
        }


        // DLL Import
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern IntPtr LoadLibrary(string librayName);

        /// <summary>
        /// Export names are plain byte strings, so GetProcAddress is imported with the ANSI
        /// charset. It returns IntPtr.Zero when a name is not exported.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        /// <summary>
        /// Decrements the module's reference count. The library is unloaded only when that count
        /// reaches zero.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool FreeLibrary(IntPtr hModule);


        // Delegate
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void Delegate_open_scanner_sdk2(IntPtr hwnd, IntPtr cb_set2, [MarshalAs(UnmanagedType.LPWStr)] string dir_path);

        /// <summary>
        /// Each private delegate type here mirrors one native export's signature under Cdecl. A
        /// mismatch in parameter types or calling convention would corrupt the call rather than
        /// fail cleanly.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void Delegate_close_scanner_sdk();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_request_image_list();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_request_image_list_with_name();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_request_image(int index);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate SCANNER_STATUS Delegate_get_scanner_status();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_get_scan_progress();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IMAGE_RESOLUTION Delegate_get_resolution();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_show_image_list_dlg(int show);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_show_twain_main_dlg(int show);

        /// <summary>
        /// A bool parameter in a delegate marshals by default as a 4-byte Win32 BOOL, so true
        /// arrives as nonzero.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_set_acquire_after_scan(bool push_image);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_show_option_dlg(int show);

        /// <summary>
        /// The marshaler copies all 512 bytes of the struct in before the call and back out after
        /// it. That copy-back is how the native side fills the caller's SCANNER_INFO.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_get_scanner_information(ref SCANNER_INFO scanner_info);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_delete_all_image_of_scanner();

        /// <summary>
        /// Takes an unmanaged pointer that the caller allocates and owns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_set_patient_name(System.IntPtr patient_name);

        /// <summary>
        /// Both open delegates marshal dir_path as a null-terminated UTF-16 string. Here the native
        /// BOOL result becomes true for any nonzero value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool Delegate_open_scanner_sdk3(IntPtr hwnd, IntPtr cb_set2, [MarshalAs(UnmanagedType.LPWStr)] string dir_path);

        /// <summary>
        /// The string is copied into a temporary null-terminated ANSI buffer for the call only.
        /// Native code sees it as a char pointer that is freed once the call returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_connect_scanner_n2n([MarshalAs(UnmanagedType.LPStr)] string tgtip);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_disconnect_scanner_n2n();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_update_scanner_name([MarshalAs(UnmanagedType.LPStr)] string scnner_name);

        /// <summary>
        /// The three list exports return raw pointers and an int count that this class passes
        /// through without interpreting.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr Delegate_get_scaner_listvector();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr Delegate_get_scaner_list_data();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int Delegate_get_scaner_list_count();


        /// <summary>
        /// Every field is null until LoadDLL binds it and again after FreeDLL. A wrapper called in
        /// that state throws NullReferenceException, except close_scanner_sdk, which checks first.
        /// </summary>
        private Delegate_open_scanner_sdk2 Func_open_scanner_sdk2;
        private Delegate_open_scanner_sdk3 Func_open_scanner_sdk3;
        private Delegate_close_scanner_sdk Func_close_scanner_sdk;
        private Delegate_request_image_list Func_request_image_list;
        private Delegate_request_image_list_with_name Func_request_image_list_with_name;
        private Delegate_request_image Func_request_image;
        private Delegate_get_scanner_status Func_get_scanner_status;
        private Delegate_get_scan_progress Func_get_scan_progress;
        private Delegate_get_resolution Func_get_resolution;
        private Delegate_show_image_list_dlg Func_show_image_list_dlg;
        private Delegate_show_twain_main_dlg Func_show_twain_main_dlg;
        private Delegate_set_acquire_after_scan Func_set_acquire_after_scan;
        private Delegate_show_option_dlg Func_show_option_dlg;
        private Delegate_get_scanner_information Func_get_scanner_information;
        private Delegate_delete_all_image_of_scanner Func_delete_all_image_of_scanner;
        private Delegate_set_patient_name Func_set_patient_name;
        private Delegate_connect_scanner_n2n Func_connect_scanner_n2n;
        private Delegate_disconnect_scanner_n2n Func_disconnect_scanner_n2n;
        private Delegate_update_scanner_name Func_update_scanner_name;
        private Delegate_get_scaner_listvector Func_get_scaner_listvector;
        private Delegate_get_scaner_list_data Func_get_scaner_list_data;
        private Delegate_get_scaner_list_count Func_get_scaner_list_count;

        /// <summary>
        /// IntPtr.Zero means no library is loaded. LoadDLL sets the handle and FreeDLL clears it.
        /// </summary>
        private IntPtr m_hModule = IntPtr.Zero;
        /// <summary>
        /// Only the SCANNER_CONNECTED property changes this flag. Nothing in this class sets it
        /// from SDK results.
        /// </summary>
        private bool m_bScannerConnected = false;
        /// <summary>
        /// Only SCANNER_CONNECTED_IP changes this string.
        /// </summary>
        private string m_strScannerConnectedIPAddr = "";


        #region Virtual Function        
        /// <summary>
        /// Returns true only when the library loads and all 22 exports bind to their fields. On the
        /// first exception it unloads everything through FreeDLL and returns false with the
        /// exception's message.
        /// </summary>
        public bool LoadDLL(out string strOutputMsg)
        {
            strOutputMsg = "";
            bool bResult = false;

            try
            {
                // Only a file name is given, so Windows resolves the library through its standard
                // DLL search order.
                m_hModule = LoadLibrary("vsp_sdk.dll");

                if (m_hModule == IntPtr.Zero)
                {
                    throw new Exception("Load Library Fail.");
                }

                // Reused for each export. Each lookup overwrites it before the delegate is built.
                IntPtr pFunction = IntPtr.Zero;

                // If an export is missing, GetProcAddress returns IntPtr.Zero and
                // Marshal.GetDelegateForFunctionPointer throws. The catch block then turns that
                // into the output message.
                pFunction = GetProcAddress(m_hModule, "open_scanner_sdk2");
                Func_open_scanner_sdk2 = (Delegate_open_scanner_sdk2)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_open_scanner_sdk2));
                if (Func_open_scanner_sdk2 == null)
                {
                    throw new Exception("Func_open_scanner_sdk2 is null");
                }

                pFunction = GetProcAddress(m_hModule, "close_scanner_sdk");
                Func_close_scanner_sdk = (Delegate_close_scanner_sdk)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_close_scanner_sdk));
                if (Func_close_scanner_sdk == null)
                {
                    throw new Exception("Func_close_scanner_sdk is null");
                }

                pFunction = GetProcAddress(m_hModule, "request_image_list");
                Func_request_image_list = (Delegate_request_image_list)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_request_image_list));
                if (Func_request_image_list == null)
                {
                    throw new Exception("Func_request_image_list is null");
                }

                pFunction = GetProcAddress(m_hModule, "request_image_list_with_name");
                Func_request_image_list_with_name = (Delegate_request_image_list_with_name)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_request_image_list_with_name));
                if (Func_request_image_list_with_name == null)
                {
                    throw new Exception("Func_request_image_list_with_name is null");
                }

                pFunction = GetProcAddress(m_hModule, "request_image");
                Func_request_image = (Delegate_request_image)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_request_image));
                if (Func_request_image == null)
                {
                    throw new Exception("Func_request_image is null");
                }

                pFunction = GetProcAddress(m_hModule, "get_scan_progress");
                Func_get_scan_progress = (Delegate_get_scan_progress)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_get_scan_progress));
                if (Func_get_scan_progress == null)
                {
                    throw new Exception("Func_get_scan_progress is null");
                }

                pFunction = GetProcAddress(m_hModule, "get_scanner_status");
                Func_get_scanner_status = (Delegate_get_scanner_status)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_get_scanner_status));
                if (Func_get_scanner_status == null)
                {
                    throw new Exception("Func_get_scanner_status is null");
                }

                pFunction = GetProcAddress(m_hModule, "get_resolution");
                Func_get_resolution = (Delegate_get_resolution)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_get_resolution));
                if (Func_get_resolution == null)
                {
                    throw new Exception("Func_get_resolution is null");
                }

                pFunction = GetProcAddress(m_hModule, "show_option_dlg");
                Func_show_option_dlg = (Delegate_show_option_dlg)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_show_option_dlg));
                if (Func_show_option_dlg == null)
                {
                    throw new Exception("Func_show_option_dlg is null");
                }

                pFunction = GetProcAddress(m_hModule, "show_image_list_dlg");
                Func_show_image_list_dlg = (Delegate_show_image_list_dlg)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_show_image_list_dlg));
                if (Func_show_image_list_dlg == null)
                {
                    throw new Exception("Func_show_image_list_dlg is null");
                }

                pFunction = GetProcAddress(m_hModule, "show_twain_main_dlg");
                Func_show_twain_main_dlg = (Delegate_show_twain_main_dlg)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_show_twain_main_dlg));
                if (Func_show_twain_main_dlg == null)
                {
                    throw new Exception("Func_show_twain_main_dlg is null");
                }

                pFunction = GetProcAddress(m_hModule, "set_acquire_after_scan");
                Func_set_acquire_after_scan = (Delegate_set_acquire_after_scan)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_set_acquire_after_scan));
                if (Func_set_acquire_after_scan == null)
                {
                    throw new Exception("Func_set_acquire_after_scan is null");
                }

                pFunction = GetProcAddress(m_hModule, "get_scanner_information");
                Func_get_scanner_information = (Delegate_get_scanner_information)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_get_scanner_information));
                if (Func_get_scanner_information == null)
                {
                    throw new Exception("Func_get_scanner_information is null");
                }

                pFunction = GetProcAddress(m_hModule, "delete_all_image_of_scanner");
                Func_delete_all_image_of_scanner = (Delegate_delete_all_image_of_scanner)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_delete_all_image_of_scanner));
                if (Func_delete_all_image_of_scanner == null)
                {
                    throw new Exception("Func_delete_all_image_of_scanner is null");
                }

                pFunction = GetProcAddress(m_hModule, "set_patient_name");
                Func_set_patient_name = (Delegate_set_patient_name)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_set_patient_name));
                if (Func_set_patient_name == null)
                {
                    throw new Exception("Func_set_patient_name is null");
                }

                pFunction = GetProcAddress(m_hModule, "connect_scanner_n2n");
                Func_connect_scanner_n2n = (Delegate_connect_scanner_n2n)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_connect_scanner_n2n));
                if (Func_connect_scanner_n2n == null)
                {
                    throw new Exception("Func_connect_scanner_n2n is null");
                }

                pFunction = GetProcAddress(m_hModule, "disconnect_scanner_n2n");
                Func_disconnect_scanner_n2n = (Delegate_disconnect_scanner_n2n)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_disconnect_scanner_n2n));
                if (Func_disconnect_scanner_n2n == null)
                {
                    throw new Exception("Func_disconnect_scanner_n2n is null");
                }

                // Bound after the N2N exports. This order only decides which missing export is
                // reported first.
                pFunction = GetProcAddress(m_hModule, "open_scanner_sdk3");
                Func_open_scanner_sdk3 = (Delegate_open_scanner_sdk3)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_open_scanner_sdk3));
                if (Func_open_scanner_sdk3 == null)
                {
                    throw new Exception("open_scanner_sdk3 is null");
                }

                pFunction = GetProcAddress(m_hModule, "update_scanner_name");
                Func_update_scanner_name = (Delegate_update_scanner_name)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_update_scanner_name));
                if (Func_update_scanner_name == null)
                {
                    throw new Exception("update_scanner_name is null");
                }

                pFunction = GetProcAddress(m_hModule, "get_scaner_listvector");
                Func_get_scaner_listvector = (Delegate_get_scaner_listvector)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_get_scaner_listvector));
                if (Func_get_scaner_listvector == null)
                {
                    throw new Exception("get_scaner_listvector is null");
                }

                pFunction = GetProcAddress(m_hModule, "get_scaner_list_data");
                Func_get_scaner_list_data = (Delegate_get_scaner_list_data)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_get_scaner_list_data));
                if (Func_get_scaner_list_data == null)
                {
                    throw new Exception("get_scaner_list_data is null");
                }

                pFunction = GetProcAddress(m_hModule, "get_scaner_list_count");
                Func_get_scaner_list_count = (Delegate_get_scaner_list_count)Marshal.GetDelegateForFunctionPointer(pFunction, typeof(Delegate_get_scaner_list_count));
                if (Func_get_scaner_list_count == null)
                {
                    throw new Exception("get_scaner_list_count is null");
                }

                // Reached only when every lookup above succeeded.
                bResult = true;
            }
            catch (Exception ex)
            {
                bResult = false;
                // Drops the delegates already bound and releases the module. FreeDLL's own message
                // is discarded because the next lines overwrite strOutputMsg.
                FreeDLL(out strOutputMsg);
                m_hModule = IntPtr.Zero;
                strOutputMsg = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Can be called more than once. With a zero handle it only clears the fields again.
        /// Returns false only if something in the block throws.
        /// </summary>
        public bool FreeDLL(out string strOutputMsg)
        {
            strOutputMsg = "";
            bool bResult = false;

            try
            {
                // The fields are cleared before FreeLibrary, so no delegate is left pointing into
                // a module that may be unloaded. Afterwards the unchecked wrappers throw
                // NullReferenceException instead of calling freed code.
                Func_open_scanner_sdk2 = null;
                Func_close_scanner_sdk = null;
                Func_request_image_list = null;
                Func_request_image_list_with_name = null;
                Func_request_image = null;
                Func_get_scanner_status = null;
                Func_get_scan_progress = null;
                Func_get_resolution = null;
                Func_show_image_list_dlg = null;
                Func_show_twain_main_dlg = null;
                Func_set_acquire_after_scan = null;
                Func_show_option_dlg = null;
                Func_get_scanner_information = null;
                Func_delete_all_image_of_scanner = null;
                Func_set_patient_name = null;
                Func_open_scanner_sdk3 = null;
                Func_connect_scanner_n2n = null;
                Func_disconnect_scanner_n2n = null;
                Func_update_scanner_name = null;
                Func_get_scaner_listvector = null;
                Func_get_scaner_list_data = null;
                Func_get_scaner_list_count = null;

                // Skips FreeLibrary when nothing is loaded, as happens after an earlier FreeDLL
                // call or a LoadLibrary failure.
                if (m_hModule != IntPtr.Zero)
                {
                    // FreeLibrary's result is not checked, so bResult becomes true either way.
                    FreeLibrary(m_hModule);
                }
                m_hModule = IntPtr.Zero;

                bResult = true;
            }
            catch (Exception ex)
            {
                bResult = false;
                strOutputMsg = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Passes the window handle, the callback-table pointer and the directory through
        /// unchanged. The unmanaged block behind cb_set2 and the delegates it refers to must stay
        /// alive while native code may call them.
        /// </summary>
        public void open_scanner_sdk2(IntPtr hwnd, IntPtr cb_set2, string dir_path)
        {
            Func_open_scanner_sdk2(hwnd, cb_set2, dir_path);
        }

        /// <summary>
        /// The only wrapper that checks its delegate, so it does nothing after FreeDLL or a failed
        /// LoadDLL instead of throwing.
        /// </summary>
        public void close_scanner_sdk()
        {
            if (Func_close_scanner_sdk != null)
            {
                Func_close_scanner_sdk();
            }
        }

        public int request_image_list()
        {
            return Func_request_image_list();
        }

        public int request_image_list_with_name()
        {
            return Func_request_image_list_with_name();
        }

        public int request_image(int index)
        {
            return Func_request_image(index);
        }

        public SCANNER_STATUS get_scanner_status()
        {
            return Func_get_scanner_status();
        }

        public int get_scan_progress()
        {
            return Func_get_scan_progress();
        }

        public IMAGE_RESOLUTION get_resolution()
        {
            return Func_get_resolution();
        }

        public int show_image_list_dlg(int show)
        {
            return Func_show_image_list_dlg(show);

        }

        public int show_twain_main_dlg(int show)
        {
            return Func_show_twain_main_dlg(show);

        }

        public int set_acquire_after_scan(bool push_image)
        {
            return Func_set_acquire_after_scan(push_image);
        }

        public int show_option_dlg(int show)
        {
            return Func_show_option_dlg(show);
        }

        /// <summary>
        /// The ref is passed straight through, so the native copy-back lands in the caller's own
        /// variable.
        /// </summary>
        public int get_scanner_information(ref SCANNER_INFO scanner_info)
        {
            return Func_get_scanner_information(ref scanner_info);
        }

        public int delete_all_image_of_scanner()
        {
            return Func_delete_all_image_of_scanner();
        }

        public int set_patient_name(IntPtr patient_name)
        {
            return Func_set_patient_name(patient_name);
        }

        /// <summary>
        /// Returns the native BOOL result converted to bool.
        /// </summary>
        public bool open_scanner_sdk3(IntPtr hwnd, IntPtr cb_set2, string dir_path)
        {
            return Func_open_scanner_sdk3(hwnd, cb_set2, dir_path);
        }

        /// <summary>
        /// Widens the native int result to long, which preserves its sign: for example, -1 from
        /// native code comes back as -1L. disconnect_scanner_n2n and update_scanner_name widen
        /// their results the same way.
        /// </summary>
        public long connect_scanner_n2n(string tgtip)
        {
            return Func_connect_scanner_n2n(tgtip);
        }

        public long disconnect_scanner_n2n()
        {
            return Func_disconnect_scanner_n2n();
        }

        /// <summary>
        /// The name is copied into a temporary ANSI buffer that is valid only during the call.
        /// </summary>
        public long update_scanner_name(string scanner_name)
        {
            return Func_update_scanner_name(scanner_name);
        }

        /// <summary>
        /// Returns the native pointer as is. Reading or releasing what it points to is up to the
        /// caller.
        /// </summary>
        public IntPtr get_scaner_listvector()
        {
            return Func_get_scaner_listvector();
        }

        public IntPtr get_scaner_list_data()
        {
            return Func_get_scaner_list_data();
        }

        /// <summary>
        /// Returns the native int count unchanged.
        /// </summary>
        public int get_scaner_list_count()
        {
            return Func_get_scaner_list_count();
        }


        /// <summary>
        /// Plain storage with no SDK call behind it. It reflects whatever the caller last assigned.
        /// </summary>
        public bool SCANNER_CONNECTED
        {
            get { return m_bScannerConnected; }
            set { m_bScannerConnected = value; }
        }

        /// <summary>
        /// Plain storage, starting as an empty string until a caller assigns an address.
        /// </summary>
        public string SCANNER_CONNECTED_IP
        {
            get { return m_strScannerConnectedIPAddr; }
            set { m_strScannerConnectedIPAddr = value; }
        }
        #endregion
    }
}
