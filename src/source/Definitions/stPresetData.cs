namespace Meltazo
{
    public struct stPresetData
    {
        // Next free preset id that allows the caller to save a preset to. Set it to -1 if want to get next free preset id, Next free id gets written here when trying to fetch next free preset id	
        public uint presetId;
    }
}
