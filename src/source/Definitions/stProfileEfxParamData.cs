/*
 * Pairs an index with a value readable two ways.
 */
using System.Runtime.InteropServices;

namespace Meltazo
{
    [StructLayout(LayoutKind.Explicit)]
    public struct stProfileEfxParamData
    {
        [FieldOffset(0)]
        public int index;
        /// <summary>
        /// Shares offset 4 with ProfileEfx.
        /// </summary>
        [FieldOffset(4)]
        public bool bIsValid;
        [FieldOffset(4)]
        public uint ProfileEfx;
    }
}
