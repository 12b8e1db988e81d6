using System;

namespace Meltazo
{
    public struct stEnumDeviceConfigurationData
    {
        // Index into the enumeration queue
        public int index;

        // Current device jack usage configuration
        public uint jackUsageConfig;
    }
}
