using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    public struct stProfileName
    {
        public uint index;      //Index into the usage profile enumeration queue
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public char[] ProfileName;   //Profile Name
    }
}
