/*
 * Tests for MeltazoControl over a CTSoundDevice. Values set through the typed setters must read
 * back unchanged, raise one change notification and belong to the expected group. Controls and
 * features the device lacks, out-of-range values and bad indexes must be refused without a
 * notification. Other tests check the device's ranges and enumeration lists, speaker EQ tied to
 * one speaker configuration, and presets kept per microphone. xUnit builds a new instance of the
 * class per test, so each test starts with a fresh control and an empty Changed list.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using CTSoundCore;
using Meltazo;
using Xunit;

public class MeltazoControlTests
{
    MeltazoControl MalCtrl = new MeltazoControl(new CTSoundDevice());
    List<MeltazoControlID> Changed = new List<MeltazoControlID>();

    public MeltazoControlTests()
    {
        // Subscribed before any test body runs, so every notification from a set is recorded.
        MalCtrl.MeltazoControlValueChanged += AID => Changed.Add(AID);
    }

    // Sets a value the way the page does ('i' int, 'b' bool, 'd' double), reads it back the same way
    void SetAndReadBack(MeltazoControlID AID, char AKind, double AValue)
    {
        if (AKind == 'i')
        {
            uint nValue;
            // The double is cast to uint. This holds 0x80000003 exactly, because a double
            // represents that integer without loss.
            Assert.True(MalCtrl.SetParamInt(AID, (uint)AValue));
            Assert.True(MalCtrl.GetParamInt(AID, out nValue));
            Assert.Equal((uint)AValue, nValue);
        }
        else if (AKind == 'b')
        {
            bool bValue;
            Assert.True(MalCtrl.SetParamBool(AID, AValue != 0));
            Assert.True(MalCtrl.GetParamBool(AID, out bValue));
            Assert.Equal(AValue != 0, bValue);
        }
        else
        {
            double fValue;
            Assert.True(MalCtrl.SetParamDouble(AID, AValue));
            Assert.True(MalCtrl.GetParamDouble(AID, out fValue));
            // Exact equality is fine here, since the stored double is returned unchanged.
            Assert.Equal(AValue, fValue);
        }
        // A fresh instance starts with an empty list, so exactly one notification carrying this ID
        // shows that the set fired once.
        Assert.Equal(new[] { AID }, Changed);
    }

    [Theory]
    [InlineData(MeltazoControlID.SpkMultiplexOutput, 'i', 0)]              // speakers / headphones
    [InlineData(MeltazoControlID.SpkConfig, 'i', 0x80000003)]               // speaker configuration
    [InlineData(MeltazoControlID.SpkPhysicalSpkConfig, 'i', 0xB)]           // optional speakers
    [InlineData(MeltazoControlID.SpkSizeSpkConfig, 'i', 0x3F)]              // full-range speakers
    [InlineData(MeltazoControlID.SpkSwfMgtEnable, 'b', 0)]                  // bass management
    [InlineData(MeltazoControlID.SpkSwfMgtFreqValue, 'd', 120)]
    [InlineData(MeltazoControlID.SpkSwfBoostEnable, 'b', 1)]
    [InlineData(MeltazoControlID.SpkDirectMode, 'i', 1)]
    [InlineData(MeltazoControlID.SpkStereoDirectMode, 'i', 1)]
    [InlineData(MeltazoControlID.SpkSPDIFInPassThrough, 'i', 1)]
    [InlineData(MeltazoControlID.SpkSPDIFOutPassThrough, 'i', 1)]
    [InlineData(MeltazoControlID.SpkHRTFMode, 'i', 1)]
    [InlineData(MeltazoControlID.SpkHighPowerAmplifier, 'i', 1)]
    [InlineData(MeltazoControlID.SpkHpLoadSettings, 'i', 1)]                // headphone gain
    [InlineData(MeltazoControlID.SpkRetainHpLoadSettings, 'b', 1)]
    [InlineData(MeltazoControlID.SpkSpeakersOutputTarget, 'i', 2)]          // output target
    public void SpeakerPageJobSetsReadsBackAndNotifies(MeltazoControlID AID, char AKind, double AValue)
    {
        SetAndReadBack(AID, AKind, AValue);
        // Each speaker-page control belongs to the SpeakerHeadphone group.
        Assert.Equal(MeltazoGroupID.SpeakerHeadphone, MeltazoControl.GetGroupID(AID));
    }

    [Theory]
    [InlineData(MeltazoControlID.MicrophoneMasterMute, 'b', 1)]
    [InlineData(MeltazoControlID.MicrophoneConfigMic2Type, 'i', 2)]        // mic 2 as instrument
    [InlineData(MeltazoControlID.MixerDirectMonitorMic1Level, 'd', 75)]    // monitoring levels
    [InlineData(MeltazoControlID.MixerDirectMonitorLineIn1Enable, 'i', 1)] // listen checkboxes
    [InlineData(MeltazoControlID.MicEQEnable, 'b', 1)]
    [InlineData(MeltazoControlID.Mic2SmrtVolValue, 'd', 30)]
    [InlineData(MeltazoControlID.Mic2VoiceFXEnable, 'b', 1)]
    [InlineData(MeltazoControlID.MicReverbEnable, 'b', 0)]
    [InlineData(MeltazoControlID.PitchShiftFactor, 'd', -5)]
    [InlineData(MeltazoControlID.MixerMultiplexInput, 'i', 1)]             // select-input dialog
    public void KaraokePageJobSetsReadsBackAndNotifies(MeltazoControlID AID, char AKind, double AValue)
    {
        SetAndReadBack(AID, AKind, AValue);
        // Each karaoke-page control belongs to the MicrophoneLineIn group.
        Assert.Equal(MeltazoGroupID.MicrophoneLineIn, MeltazoControl.GetGroupID(AID));
    }

    [Fact]
    public void ControlTheDeviceLacksAndOutOfRangeValuesAreRefused()
    {
        uint nValue;
        // A control the device lacks fails the existence check, validation, get and set. A feature
        // the device lacks, here VIP, fails validation while MicLineMicConfig passes.
        Assert.False(MalCtrl.HasMeltazoControlID(MeltazoControlID.MicReverbSavePreset));
        Assert.False(MalCtrl.ValidateParamInfo(MeltazoControlID.MicReverbSavePreset));
        Assert.False(MalCtrl.GetParamInt(MeltazoControlID.MicVIPSourceSelect, out nValue));
        Assert.False(MalCtrl.SetParamInt(MeltazoControlID.MicVIPSourceSelect, 1));
        Assert.False(MalCtrl.ValidateFeature((_etFeature)eMeltazoFeatureID.VIP));
        Assert.True(MalCtrl.ValidateFeature((_etFeature)eMeltazoFeatureID.MicLineMicConfig));
        Assert.False(MalCtrl.GetMultiplexInputsList(MeltazoControlID.MicVIPSourceSelect, new List<_stEnumMultiplexInputItemsData>()));

        double fValue;
        // 1000 lies above the range 50 to 250, so it is refused. The value stays at its default of
        // 80, and Changed stays empty.
        Assert.False(MalCtrl.SetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, 1000));
        Assert.True(MalCtrl.GetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, out fValue));
        Assert.Equal(80, fValue);
        Assert.Empty(Changed);
    }

    [Fact]
    public void ParamInfoRangeGivesTheDeviceRange()
    {
        double fDefault, fMin, fMax, fStep;
        uint nFlags;
        Assert.True(MalCtrl.GetParamInfoRange(MeltazoControlID.SpkSwfMgtFreqValue, out fDefault, out fMin, out fMax, out fStep, out nFlags));
        // The device range is default 80, minimum 50, maximum 250 and step 10. The Invalid ID
        // yields false.
        Assert.Equal(new double[] { 80, 50, 250, 10 }, new double[] { fDefault, fMin, fMax, fStep });
        Assert.False(MalCtrl.GetParamInfoRange(MeltazoControlID.Invalid, out fDefault, out fMin, out fMax, out fStep, out nFlags));
    }

    [Fact]
    public void ListGettersEnumerateTheDevice()
    {
        List<_stEnumMultiplexInputItemsData> Inputs = new List<_stEnumMultiplexInputItemsData>();
        Assert.True(MalCtrl.GetMultiplexInputsList(MeltazoControlID.MixerEnumMultiplexInputs, Inputs));
        Assert.Equal(new uint[] { 0, 1 }, Inputs.ConvertAll(Input => Input.dwItem));

        List<_stEnumMultiplexOutputsItemsData> Outputs = new List<_stEnumMultiplexOutputsItemsData>();
        Assert.True(MalCtrl.GetMultiplexOutputsList(MeltazoControlID.SpkEnumMultiplexOutputs, Outputs));
        Assert.Equal(new uint[] { 0, 1 }, Outputs.ConvertAll(Output => Output.dwItem));
        // The front-panel headphone is one of the listed outputs. A control without outputs
        // answers false.
        Assert.True(MalCtrl.HasMultiplexOutputs(MeltazoControlID.SpkEnumMultiplexOutputs, etMultiplexOutputs.eMultiplexOutput_FrontPanel_Headphone));
        Assert.False(MalCtrl.HasMultiplexOutputs(MeltazoControlID.MicVIPSourceSelect, etMultiplexOutputs.eMultiplexOutput_FrontPanel_Headphone));

        List<_stEnumSpeakerConfigData> Configs = new List<_stEnumSpeakerConfigData>();
        Assert.True(MalCtrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, Configs));
        List<uint> Masks = Configs.ConvertAll(Config => Config.speakerMask);
        Assert.Contains(0x80000003u, Masks);
        Assert.Contains((uint)etSpkID.eSBXSpkID_All_Pseudo71, Masks);
        Assert.Contains((uint)etSpkID.eSBXSpkID_All, Masks);
        uint nCurrent;
        Assert.True(MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out nCurrent));
        // The current SpkConfig value must be one of the enumerated masks.
        Assert.Contains(nCurrent, Masks);

        List<stEnumSpeakersOutputTarget> Targets = new List<stEnumSpeakersOutputTarget>();
        Assert.True(MalCtrl.GetSpkOutputTargetList(MeltazoControlID.SpkEnumSpeakersOutputTarget, Targets));
        // The output-target list has three entries with targets 1, 2 and 3.
        Assert.Equal(new uint[] { 1, 2, 3 }, Targets.ConvertAll(Target => Target.speakerOutputTarget));

        List<_stMicrophoneConfigSourceInfo> Sources = new List<_stMicrophoneConfigSourceInfo>();
        Assert.True(MalCtrl.GetMicrophoneConfigSourceList(MeltazoControlID.MicrophoneConfigEnumSource, Sources));
        Assert.Equal(2, Sources.Count);
        uint nMic1Types = 0, nMic2Types = 0;
        Assert.True(MalCtrl.GetMicrophoneConfigTypeBitmask(MeltazoControlID.MicrophoneConfigEnumType, _etMicrophoneConfigSource.CTMICROPHONECONFIGSOURCE_Mic1, ref nMic1Types));
        Assert.True(MalCtrl.GetMicrophoneConfigTypeBitmask(MeltazoControlID.MicrophoneConfigEnumType, _etMicrophoneConfigSource.CTMICROPHONECONFIGSOURCE_Mic2, ref nMic2Types));
        Assert.Equal((uint)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Vocal, nMic1Types);
        // Type bitmasks are reported per source. Mic1 reports exactly the vocal type, while Mic2
        // reports 3.
        Assert.Equal(3u, nMic2Types);

        List<_stDirectMonitorInputSourceInfo> Monitors = new List<_stDirectMonitorInputSourceInfo>();
        Assert.True(MalCtrl.GetDirectMonitorInputSourceList(MeltazoControlID.MixerEnumDirectMonitorSource, Monitors));
        Assert.Contains(Monitors, Monitor => Monitor.source == _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_LineIn1);
    }

    [Fact]
    public void SpeakerEQBelongsToTheHeadphoneConfiguration()
    {
        const uint nHeadphones = 0x80000003;
        List<_stEnumSpeakerEnhancementPresetV2> Presets = new List<_stEnumSpeakerEnhancementPresetV2>();
        // Asking for the EQ list with configuration 0x3C03F is refused, so the list exists only
        // for nHeadphones.
        Assert.False(MalCtrl.GetSpeakerEQList(MeltazoControlID.SpkEnumSpeakerEQ, 0x3C03F, Presets));
        Assert.True(MalCtrl.GetSpeakerEQList(MeltazoControlID.SpkEnumSpeakerEQ, nHeadphones, Presets));
        // Preset 2 carries the nHeadphones configuration and is named Studio Monitor.
        Assert.Equal(nHeadphones, Presets[2].SEPreset.speakerConfig);
        Assert.Equal("Studio Monitor", Util.ConvertToString(Presets[2].displayName));

        // Starting at 9 makes the test see the getter overwrite nPreset with 0.
        uint nPreset = 9;
        Assert.True(MalCtrl.GetCurrentSpeakerEQ(MeltazoControlID.SpkEQ, nHeadphones, ref nPreset));
        Assert.Equal(0u, nPreset);
        // Setting the index taken from preset 2 reads back as 2 and raises one SpkEQ notification.
        Assert.True(MalCtrl.SetCurrentSpeakerEQ(MeltazoControlID.SpkEQ, nHeadphones, Presets[2].SEPreset.index));
        Assert.True(MalCtrl.GetCurrentSpeakerEQ(MeltazoControlID.SpkEQ, nHeadphones, ref nPreset));
        Assert.Equal(2u, nPreset);
        Assert.Equal(new[] { MeltazoControlID.SpkEQ }, Changed);
        // Index 3 is refused for nHeadphones, and index 0 is refused for the other configuration.
        Assert.False(MalCtrl.SetCurrentSpeakerEQ(MeltazoControlID.SpkEQ, nHeadphones, 3));
        Assert.False(MalCtrl.SetCurrentSpeakerEQ(MeltazoControlID.SpkEQ, 0x3C03F, 0));
    }

    [Fact]
    public void PresetsAreListedAndMadeActivePerMicrophone()
    {
        List<stEnumPresetData> Presets = new List<stEnumPresetData>();
        Assert.True(MalCtrl.GetPresetList(MeltazoControlID.Mic2VoiceFXEnumPreset, Presets));
        // Indexes run from 0, so the last preset's index equals Count minus one.
        Assert.Equal(Presets.Count - 1, Presets[Presets.Count - 1].index);
        // Preset names are UTF-8 bytes padded with NUL, so the padding is trimmed before
        // comparing.
        Assert.Equal("Chipmunk", Encoding.UTF8.GetString(Presets[1].presetInfo.presetName).TrimEnd('\0'));
        // MicReverbSavePreset is not a list control, so listing through it fails.
        Assert.False(MalCtrl.GetPresetList(MeltazoControlID.MicReverbSavePreset, new List<stEnumPresetData>()));

        // A name whose UTF-8 form is longer than the 64-byte field is cut at a whole character
        CTSoundDevice LongNameDevice = new CTSoundDevice();
        // Reads the private Presets dictionary of a second device by reflection. The reverb names
        // are replaced before a MeltazoControl lists them.
        Dictionary<_etFeature, string[]> DevicePresets = (Dictionary<_etFeature, string[]>)typeof(CTSoundDevice)
            .GetField("Presets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LongNameDevice);
        // Each é takes 2 bytes in UTF-8, so 40 of them need 80 bytes.
        DevicePresets[_etFeature.CTFEATURE_Reverb] = new string[] { new string('é', 40) };
        Presets.Clear();
        Assert.True(new MeltazoControl(LongNameDevice).GetPresetList(MeltazoControlID.MicReverbEnumPreset, Presets));
        // 31 characters make 62 bytes. The name does not fill all 64 bytes, and no é is split in
        // half.
        Assert.Equal(new string('é', 31), Encoding.UTF8.GetString(Presets[0].presetInfo.presetName).TrimEnd('\0'));

        uint nActive, nOther;
        // The active preset is kept per microphone. Setting Mic2 to 1 leaves the other microphone
        // at 0.
        Assert.True(MalCtrl.SetActivePreset(MeltazoControlID.Mic2VoiceFXActivePreset, 1));
        Assert.True(MalCtrl.GetActivePreset(MeltazoControlID.Mic2VoiceFXActivePreset, out nActive));
        Assert.True(MalCtrl.GetActivePreset(MeltazoControlID.MicVoiceFXActivePreset, out nOther));
        Assert.Equal(new uint[] { 1, 0 }, new uint[] { nActive, nOther });
        // Presets now holds the one long-name entry, so Count + 5 = 6 is out of range and refused.
        Assert.False(MalCtrl.SetActivePreset(MeltazoControlID.MicReverbActivePreset, (uint)Presets.Count + 5));
        // Only the successful set on Mic2 raised a notification.
        Assert.Equal(new[] { MeltazoControlID.Mic2VoiceFXActivePreset }, Changed);
    }
}
