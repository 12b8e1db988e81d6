using System;

namespace Meltazo
{
    public struct stProfileEffectsDetail
    {
        // Index into the profile enumeration queue
        public uint ProfileIndex;
        // Stores the number of effect params set (eg 2 on Windows) (out)
        public uint NumEffectsParam;
        // Array of effect parameters to be set (of size NumEffectsParam), should be allocated by the caller
        public IntPtr EffectsParamDetail;
    }
}
