/*
 * Holds a count and an unmanaged pointer to a command array.
 */
using System;

namespace Meltazo
{
    public struct stMiscellaneousMultipleCommands
    {
        public uint dwReserved;
        public uint dwCount;
        public IntPtr ptMiscellaneousSingleCommandArray;
    }
}
