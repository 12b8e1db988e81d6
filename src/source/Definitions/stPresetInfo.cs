using System.Runtime.InteropServices;

namespace Meltazo
{
    public struct stPresetInfo
    {
        // Preset type (Effects, EQ, etc.)
        public etPresetType presetType;

        // Preset id associated with the preset name when found.  Info Only
        public int presetId;

        // Preset Name. Case sensitive NULL terminated.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] presetName;
    }
}
