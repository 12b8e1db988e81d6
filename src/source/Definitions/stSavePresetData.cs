using System.Runtime.InteropServices;

namespace Meltazo
{
    public struct stSavePresetData
    {
        // Preset Name. Case sensitive NULL terminated.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] presetName;
    }
}
