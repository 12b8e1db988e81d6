using System.Runtime.InteropServices;

namespace Meltazo
{
    /// <summary>
    /// Used by the SBX Master App Crystal Talk Line Control. This struct provides information about a device jack/connection on an Audio Device.
    /// </summary>
    struct stJackInfo
    {
        // Jack ID
        public uint jack;

        // Capabilities that this jack has
        public uint jackCaps;

        //Current jack configuration
        public uint jackConfig;

        /// <summary>
        /// Name of the jack (e.g. speaker, headset, manufacturer etc.). This item is read-only. The value for this item is specified in INF file during installation of an audio device
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] DeviceName;

        /// <summary>
        /// Extended jack config. Only valid if e_JackCapellaAdditionalConfigurations capability is set.
        /// </summary>
        public uint jackConfigEx;
    }
}
