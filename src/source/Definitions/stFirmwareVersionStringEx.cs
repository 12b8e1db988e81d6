using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct stFirmwareVersionStringEx
    {
        // Vendor ID for a device type
        public uint dwVendorID;

        // Product ID for a device type
        public uint dwProductID;

        // Device's version string
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szFirmwareVersionString;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szDeviceDisplayName;

        // Device Serial Number String
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public char[] szSerialNumberString;
    }
}
