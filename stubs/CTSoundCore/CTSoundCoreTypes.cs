// Stand-in for the sound device's driver SDK (CTSoundCore): the types its API exchanges.
// The real SDK cannot be had; these hold only the members the control panel uses.
namespace CTSoundCore
{
    public enum _etFeature
    {
        CTFEATURE_Invalid = 0,
        CTFEATURE_MultiplexOutput,
        CTFEATURE_SpeakerConfig,
        CTFEATURE_BassManagement,
        CTFEATURE_PlaybackMode,
        CTFEATURE_SpeakersOutputTarget,
        CTFEATURE_HeadphoneLoad,
        CTFEATURE_SpeakerEnhancement,
        CTFEATURE_MultiplexInput,
        CTFEATURE_MonitoringVolume,
        CTFEATURE_MicLineMicConfig,
        CTFEATURE_Microphone,
        CTFEATURE_SmartVolume,
        CTFEATURE_VoiceFX,
        CTFEATURE_MicEQ,
        CTFEATURE_Reverb,
        CTFEATURE_PitchShift,
        CTFEATURE_VIP
    }

    public enum _etMicrophoneConfigSource
    {
        CTMICROPHONECONFIGSOURCE_Mic1 = 0,
        CTMICROPHONECONFIGSOURCE_Mic2 = 1
    }

    // Bits of a microphone's supported types
    public enum _etMicrophoneConfigType
    {
        CTMICROPHONECONFIGTYPE_Vocal = 0x1,
        CTMICROPHONECONFIGTYPE_Instrument = 0x2
    }

    public enum _etDirectMonitorInputSource
    {
        CTDIRECTMONITORINPUTSOURCE_Mic1,
        CTDIRECTMONITORINPUTSOURCE_Mic2,
        CTDIRECTMONITORINPUTSOURCE_MasterMic,
        CTDIRECTMONITORINPUTSOURCE_LineIn1
    }

    public struct _stEnumMultiplexInputItemsData
    {
        public uint dwItem;
    }

    public struct _stEnumMultiplexOutputsItemsData
    {
        public uint dwItem;
    }

    public struct _stEnumSpeakerConfigData
    {
        public uint speakerMask;
    }

    public struct _stSpeakerEnhancementPreset
    {
        // Speaker configuration the preset belongs to
        public uint speakerConfig;
        // Index of the preset in that configuration's list
        public uint index;
    }

    public struct _stEnumSpeakerEnhancementPresetV2
    {
        public _stSpeakerEnhancementPreset SEPreset;
        public uint presetId;
        // Null-terminated
        public char[] displayName;
        // Null-terminated path of the preset's picture, empty when it has none
        public char[] imageFile;
    }

    public struct _stMicrophoneConfigSourceInfo
    {
        public _etMicrophoneConfigSource source;
    }

    public struct _stDirectMonitorInputSourceInfo
    {
        public _etDirectMonitorInputSource source;
    }
}
