namespace Meltazo
{
    public struct stEnumPresetData
    {
        // Preset id associated with the preset name when found. Info Only
        public int index;

        // Preset info.
        public stPresetInfo presetInfo;
    }
}
