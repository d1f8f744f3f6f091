/*
 * Declares the Win32 functions and structures the program calls through P/Invoke: reading and
 * writing INI keys, asking Windows to shut down or restart, opening and dropping network share
 * connections, reading device capabilities, and peeking, translating, dispatching and posting
 * window messages. The class holds no state. Each method maps straight to one exported function,
 * and the structs use sequential layout so the marshaller passes their fields in the order the
 * native code expects.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MinoLix
{
    /// <summary>
    /// Win32 declarations used by EM_Common and frmMain: INI files, shutdown, network shares,
    /// device capabilities and window messages.
    /// </summary>
    public class EM_API
    {
        #region kernel32 - INI File

        /// <summary>
        /// The value is copied into lpReturnedString, up to nSize characters, so the StringBuilder
        /// needs at least that capacity; lpDefault is returned when the key is absent.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        #endregion

        #region advapi32 - Shutdown

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int InitiateSystemShutdown(string lpMachineName, string lpMessage, int dwTimeout, bool bForceAppsClosed, bool bRebootAfterShutdown);

        #endregion

        #region mpr - Network Share

        /// <summary>
        /// Field order and types must match the native NETRESOURCE, because the layout is
        /// sequential; reordering or retyping a field shifts every field after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        /// <summary>
        /// lpBufferSize is passed by reference: it goes in as the capacity of lpAccessName and
        /// comes back as the size the function used or needs.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Auto)]
        public static extern int WNetUseConnection(IntPtr hwndOwner, ref NETRESOURCE lpNetResource, string lpPassword, string lpUserID, uint dwFlags, StringBuilder lpAccessName, ref int lpBufferSize, out uint lpResult);

        /// <summary>
        /// The explicit A suffix names the ANSI export, which is why this declaration uses
        /// CharSet.Ansi and not Auto.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Ansi)]
        public static extern int WNetCancelConnection2A(string lpName, int dwFlags, int fForce);

        #endregion

        #region gdi32 - Device Caps

        /// <summary>
        /// Each value is passed to GetDeviceCaps as nIndex after a cast to int.
        /// </summary>
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117
        }

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        #endregion

        #region user32 - Message

        /// <summary>
        /// The cursor point is split into pt_x and pt_y so the struct keeps the same size and order
        /// as the native MSG with its embedded POINT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int pt_x;
            public int pt_y;
        }

        /// <summary>
        /// wRemoveMsg decides whether the peeked message is also taken off the queue.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PeekMessage(out MSG lpMsg, HandleRef hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

        [DllImport("user32.dll")]
        public static extern bool TranslateMessage(ref MSG lpMsg);

        [DllImport("user32.dll")]
        public static extern IntPtr DispatchMessage(ref MSG lpMsg);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        #endregion
    }
}
