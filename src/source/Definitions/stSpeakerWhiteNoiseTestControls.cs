namespace Meltazo
{
    /// <summary>
    /// Used by the SBX Master App for controlling speaker tests.
    /// </summary>
    public struct stSpeakerWhiteNoiseTestControls
    {
        // Test control to Start, Stop or Query the test status.
        public byte bControl;

        // Requested channel(s) mask for the test.
        public uint dwChannelMask;

        // Duration of the test in seconds.
        public ushort usDurationInSeconds;
    }
}
