/*
 * Describes one VIP input source by index, kind and fixed-size UTF-16 name and ID.
 */
using System.Runtime.InteropServices;

namespace Meltazo 
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct stVIPInputSourceInfo
    {
        public int index;
        public etVIPInputSource source;

        /// <summary>
        /// Inline 32-character buffer in the unmanaged layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] DeviceName;

        // Used to uniquely identify the VIP input source
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public char[] deviceId;
    }
}
