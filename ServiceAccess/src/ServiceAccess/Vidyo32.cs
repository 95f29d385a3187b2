using System;
using System.Runtime.InteropServices;

namespace ServiceAccess
{
    /// <summary>
    /// P/Invoke declarations of the video engine library: functions, callback, enums and structs.
    /// Names that callers spell several ways are alias members of one value.
    /// </summary>
    public static partial class Vidyo32
    {
        public const string DllName = "VidyoClientDll";
        public const int MAX_URI_LEN = 256;
        public const int MAX_DEVICES = 8;
        public const int MAX_SHARES = 8;
        public const int MAX_APPS = 16;
        public const int MAX_DESKTOPS = 4;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VidyoClientOutEventCallback(VidyoClientOutEvent actionType, IntPtr param, uint paramSize, IntPtr data);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte VidyoClientInitialize(VidyoClientOutEventCallback callback, IntPtr data, IntPtr logParams);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int VidyoClientStart(VidyoClientOutEventCallback callback, IntPtr data, IntPtr logParams,
            IntPtr parentWindow, IntPtr videoRect, IntPtr reserved, IntPtr profileParams, bool hideVideo);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void VidyoClientStop();

        /// <summary>Returns 1 when the engine accepted the event.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte VidyoClientSendEvent(VidyoClientInEvent inEvent, IntPtr param, int paramSize);

        /// <summary>Returns 0 when the request was served; the engine fills the struct at param.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint VidyoClientSendRequest(VidyoClientRequest request, IntPtr param, int paramSize);

        internal static string[] Names(MAX_URI_LENAsString[] list, uint count)
        {
            int n = list == null ? 0 : (int)Math.Min(count, (uint)list.Length);
            string[] names = new string[n];
            for (int i = 0; i < n; i++) names[i] = list[i].ToString();
            return names;
        }
    }
}
