using System;

namespace Meltazo
{
    public struct stMiscellaneousSingleCommand
    {
        // Type of the following parameter value EffectsCommandTypes enum
        public uint paramType;

        // Source identifier like an endpoint ID index
        public uint paramSrcID;

        // Value to be set of read from miscellaneous command service
        public float flValue;
    }
}
