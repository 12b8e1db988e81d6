using System;

namespace Meltazo
{
    /// <summary>
    /// Used when generating the VT1728 Passthrough Usage Profile details XML.
    /// </summary>
    public struct stVT1728I2CPassthroughProfileDetails
    {
        public uint dwIndex;
        public uint dwCount;
        public IntPtr ptMiscellaneousSingleCommandArray;
    }
}
