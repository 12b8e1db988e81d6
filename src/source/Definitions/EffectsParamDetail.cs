using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    public struct stEffectsParamDetail
    {
        // Index identifying the profile effect that this effect parameter
        // applies to
        public byte ProfileEffectID;
        // Sub Index of this effect parameter
        public byte ProfileEffectParamID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ParamValue;
        // Stores the data type of value contained in ParamValue
        public uint ParamType;
    }
}
