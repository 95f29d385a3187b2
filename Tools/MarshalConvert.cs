using System;
using System.Runtime.InteropServices;

namespace Tools
{
    /// <summary>
    /// Copies instances to and from unmanaged memory (CoTaskMem, freed by the caller).
    /// </summary>
    public static class MarshalConvert
    {
        /// <summary>
        /// WM_COPYDATA payload: lpData is an ANSI string of cbData bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        public static IntPtr InstanceToPtr(object obj, out int size, bool deleteOld)
        {
            size = Marshal.SizeOf(obj);
            IntPtr ptr = Marshal.AllocCoTaskMem(size);
            // cleared first: fields the marshaller leaves unwritten (null arrays) read back as zeros,
            // and deleteOld then finds nothing to free
            Marshal.Copy(new byte[size], 0, ptr, size);
            Marshal.StructureToPtr(obj, ptr, deleteOld);
            return ptr;
        }

        public static IntPtr InstanceToPtr(object obj, out int size)
        {
            return InstanceToPtr(obj, out size, false);
        }

        public static Tuple<IntPtr, int> InstanceToPtr(object obj)
        {
            IntPtr ptr = InstanceToPtr(obj, out int size);
            return Tuple.Create(ptr, size);
        }

        public static T PtrToInstance<T>(IntPtr ptr)
        {
            return (T)Marshal.PtrToStructure(ptr, typeof(T));
        }
    }
}
