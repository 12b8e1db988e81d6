namespace Meltazo
{
    public struct stEnumSpeakersOutputTarget
    {
        // Speakers output target (1 line out, 2 amplifier out, 3 both)
        public uint speakerOutputTarget;
    }
}
