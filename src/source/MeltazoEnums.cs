/*
 * Identifiers shared across the program: control and feature ids, speaker mask bits, and small
 * option sets passed to and from the device as plain integers. Members without an explicit value
 * are numbered from zero in declaration order, so inserting a member renumbers every member after
 * it.
 */
namespace Meltazo
{
    public enum MeltazoGroupID
    {
        SpeakerHeadphone,
        MicrophoneLineIn
    }

    /// <summary>
    /// After Invalid the members take 1, 2, 3 and so on in order, so SpkEnumMultiplexOutputs is 1
    /// and PitchShiftFactor is the last value; adding new ids at the end keeps every existing value
    /// unchanged.
    /// </summary>
    public enum MeltazoControlID
    {
        Invalid = 0,

        // Speaker / Headphone
        SpkEnumMultiplexOutputs,
        SpkMultiplexOutput,
        SpkEnumSpkConfig,
        SpkConfig,
        SpkPhysicalSpkConfig,
        SpkSizeSpkConfig,
        SpkSwfMgtEnable,
        SpkSwfMgtFreqValue,
        SpkSwfBoostEnable,
        SpkDirectMode,
        SpkStereoDirectMode,
        SpkSPDIFInPassThrough,
        SpkSPDIFOutPassThrough,
        SpkHRTFMode,
        SpkHighPowerAmplifier,
        SpkEnumSpeakersOutputTarget,
        SpkSpeakersOutputTarget,
        SpkHpLoadSettings,
        SpkRetainHpLoadSettings,
        SpkEnumSpeakerEQ,
        SpkEQ,

        // Mixer
        MixerEnumMultiplexInputs,
        MixerMultiplexInput,
        MixerEnumDirectMonitorSource,
        MixerDirectMonitorMic1Level,
        MixerDirectMonitorMic2Level,
        MixerDirectMonitorMasterMicEnable,
        MixerDirectMonitorLineIn1Enable,

        // Microphone / Line-in
        MicrophoneConfigEnumSource,
        MicrophoneConfigEnumType,
        MicrophoneConfigMic1Type,
        MicrophoneConfigMic2Type,
        MicrophoneMasterMute,
        MicVIPSourceSelect,
        MicSmrtVolEnable,
        MicSmrtVolValue,
        Mic2SmrtVolEnable,
        Mic2SmrtVolValue,
        MicVoiceFXEnumPreset,
        MicVoiceFXEnable,
        MicVoiceFXActivePreset,
        MicVoiceFXSavePreset,
        MicVoiceFXRemovePreset,
        Mic2VoiceFXEnumPreset,
        Mic2VoiceFXEnable,
        Mic2VoiceFXActivePreset,
        Mic2VoiceFXSavePreset,
        Mic2VoiceFXRemovePreset,
        MicEQEnumPreset,
        MicEQEnable,
        MicEQActivePreset,
        MicEQSavePreset,
        MicEQRemovePreset,
        Mic2EQEnumPreset,
        Mic2EQEnable,
        Mic2EQActivePreset,
        Mic2EQSavePreset,
        Mic2EQRemovePreset,
        MicReverbEnumPreset,
        MicReverbEnable,
        MicReverbActivePreset,
        MicReverbSavePreset,
        MicReverbRemovePreset,
        PitchShiftFactor
    }

    // Same values as the driver SDK's CTSoundCore._etFeature
    public enum eMeltazoFeatureID
    {
        /// <summary>
        /// The implicit numbering runs from Invalid 0 through MultiplexInput 8 to VIP 17, so this
        /// order has to match the driver's feature values member for member.
        /// </summary>
        Invalid = 0,
        MultiplexOutput,
        SpeakerConfig,
        BassManagement,
        PlaybackMode,
        SpeakersOutputTarget,
        HeadphoneLoad,
        SpeakerEnhancement,
        MultiplexInput,
        MonitoringVolume,
        MicLineMicConfig,
        Microphone,
        SmartVolume,
        VoiceFX,
        MicEQ,
        Reverb,
        PitchShift,
        VIP
    }

    // Speaker mask bits: bits 0-11 the speakers of a configuration, bits 12-23 its optional (physical) speakers,
    // bit 31 a headphone configuration
    public enum etSpkID : uint
    {
        /// <summary>
        /// The uint base lets the headphone flag in bit 31 fit without a sign bit; combined members
        /// are ORs of single bits, e.g. SideLeft_SideRight 0x600 = SideLeft 0x200 | SideRight
        /// 0x400.
        /// </summary>
        eSBXSpkID_Invalid = 0,
        eSBXSpkID_FrontLeft = 0x1,
        eSBXSpkID_FrontRight = 0x2,
        eSBXSpkID_FrontLeft_FrontRight = 0x3,
        eSBXSpkID_Center = 0x4,
        eSBXSpkID_SubWoofer = 0x8,
        eSBXSpkID_RearLeft = 0x10,
        eSBXSpkID_RearRight = 0x20,
        eSBXSpkID_RearLeft_RearRight = 0x30,
        eSBXSpkID_SideLeft = 0x200,
        eSBXSpkID_SideRight = 0x400,
        eSBXSpkID_SideLeft_SideRight = 0x600,
        /// <summary>
        /// This shares the value 0x3 with FrontLeft_FrontRight, so converting 0x3 back to a name
        /// may give either member.
        /// </summary>
        eSBXSpkID_All_2_0_Speaker = 0x3,
        /// <summary>
        /// The low 12 bits 0x63F hold the front pair, center, subwoofer, rear pair and side pair;
        /// the optional bits 0x3C000 mark only center, subwoofer and rear as physical, so the side
        /// speakers are left out.
        /// </summary>
        eSBXSpkID_All_Pseudo71 = 0x3C63F,     // 7.1 on the speakers of 5.1
        /// <summary>
        /// This differs from All_Pseudo71 only by 0x600000, which is the side pair 0x600 shifted
        /// into the optional bits, so every speaker of the 7.1 set is physical.
        /// </summary>
        eSBXSpkID_All = 0x63C63F              // 7.1
    }

    public enum etMultiplexOutputs
    {
        eMultiplexOutput_FrontPanel_Headphone = 0,
        eMultiplexOutput_BackPanel_Speakers = 1
    }

    public enum etMultiplexInputs
    {
        eMultiplexInputs_BackPanel_Mic1 = 0,
        eMultiplexInputs_BackPanel_LineIn = 1,
        /// <summary>
        /// Default is 2, one past the two back-panel inputs, so it can be told apart from either
        /// input.
        /// </summary>
        eMultiplexInputs_Default = 2
    }

    public enum etSpeakerEq
    {
        eSpeakerEq_Default = 0,
        eSpeakerEq_Other = 1
    }

    public enum etEnumHeadphoneLoadSelect
    {
        eEnumHeadphoneLoadSelect_32Ohms = 0,
        eEnumHeadphoneLoadSelect_600Ohms = 1
    }

    public enum etPresetType
    {
        ePresetType_Effects = 0,
        ePresetType_EQ = 1
    }

    public enum etVIPInputSource
    {
        eVIPInputSource_Microphone = 0,
        eVIPInputSource_LineIn = 1
    }

    public enum MicrophoneID
    {
        Mic1,
        Mic2
    }

    public enum MeltazoProductID
    {
        Unknown,
        Standard,
        Apollo8,
        ESeries,
        GSeries
    }

    public enum SpeakerTestStatusID
    {
        SpeakerTestEnable,
        SpeakerTestDisable,
        SpeakerTestReady,
        SpeakerTestStarted,
        SpeakerTestEnded
    }

    public enum MeltazoHWProfileStatusID
    {
        ProfileLoadStarted,
        ProfileSelectedChanged,
        ProfileLoadCompleted
    }
}
