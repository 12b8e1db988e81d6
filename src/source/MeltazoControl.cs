/*
 * Translates the pages' control IDs into device calls. ControlTable gives each MeltazoControlID a
 * group, a device feature and a parameter number, and every get, set and range query looks the ID
 * up there before calling CTSoundDevice with that feature and number. Notifications go the other
 * way: a device parameter change is matched back to its control ID and raised again as
 * MeltazoControlValueChanged. The integer and boolean accessors are built on the double ones. The
 * list methods call the device only after HasMeltazoControlID confirms the control, and they
 * append to a list the caller owns.
 */
using System;
using System.Collections.Generic;
using CTSoundCore;

namespace Meltazo
{
    /// <summary>
    /// The pages' way to the device: each MeltazoControlID addresses a parameter of a device feature
    /// </summary>
    public class MeltazoControl
    {
        /// <summary>
        /// Each table row holds the group used to route updates to pages, the device feature, and
        /// the parameter's number within that feature.
        /// </summary>
        struct MeltazoControlInfo
        {
            public MeltazoGroupID GroupID;
            public eMeltazoFeatureID FeatureID;
            public uint ParamID;

            public MeltazoControlInfo(MeltazoGroupID AGroupID, eMeltazoFeatureID AFeatureID, uint AParamID)
            {
                GroupID = AGroupID;
                FeatureID = AFeatureID;
                ParamID = AParamID;
            }
        }

        /// <summary>
        /// These short aliases keep the rows of ControlTable aligned.
        /// </summary>
        const MeltazoGroupID Spk = MeltazoGroupID.SpeakerHeadphone;
        const MeltazoGroupID Mic = MeltazoGroupID.MicrophoneLineIn;

        /// <summary>
        /// Each pair of feature and parameter number appears in exactly one row, which lets
        /// OnDeviceParamChanged map a notification back to a single ID. An enumeration row and its
        /// value row share a feature: for example, SpkEnumSpkConfig is SpeakerConfig parameter 0
        /// and SpkConfig is parameter 1. The mic 2 rows of VoiceFX and MicEQ use parameters 5 to 9,
        /// mirroring the 0 to 4 used by mic 1. An ID missing from this table fails every get, set
        /// and list call.
        /// </summary>
        static readonly Dictionary<MeltazoControlID, MeltazoControlInfo> ControlTable = new Dictionary<MeltazoControlID, MeltazoControlInfo>
        {
            { MeltazoControlID.SpkEnumMultiplexOutputs,           new MeltazoControlInfo(Spk, eMeltazoFeatureID.MultiplexOutput, 0) },
            { MeltazoControlID.SpkMultiplexOutput,                new MeltazoControlInfo(Spk, eMeltazoFeatureID.MultiplexOutput, 1) },
            { MeltazoControlID.SpkEnumSpkConfig,                  new MeltazoControlInfo(Spk, eMeltazoFeatureID.SpeakerConfig, 0) },
            { MeltazoControlID.SpkConfig,                         new MeltazoControlInfo(Spk, eMeltazoFeatureID.SpeakerConfig, 1) },
            { MeltazoControlID.SpkPhysicalSpkConfig,              new MeltazoControlInfo(Spk, eMeltazoFeatureID.SpeakerConfig, 2) },
            { MeltazoControlID.SpkSizeSpkConfig,                  new MeltazoControlInfo(Spk, eMeltazoFeatureID.SpeakerConfig, 3) },
            { MeltazoControlID.SpkSwfMgtEnable,                   new MeltazoControlInfo(Spk, eMeltazoFeatureID.BassManagement, 0) },
            { MeltazoControlID.SpkSwfMgtFreqValue,                new MeltazoControlInfo(Spk, eMeltazoFeatureID.BassManagement, 1) },
            { MeltazoControlID.SpkSwfBoostEnable,                 new MeltazoControlInfo(Spk, eMeltazoFeatureID.BassManagement, 2) },
            { MeltazoControlID.SpkDirectMode,                     new MeltazoControlInfo(Spk, eMeltazoFeatureID.PlaybackMode, 0) },
            { MeltazoControlID.SpkStereoDirectMode,               new MeltazoControlInfo(Spk, eMeltazoFeatureID.PlaybackMode, 1) },
            { MeltazoControlID.SpkSPDIFInPassThrough,             new MeltazoControlInfo(Spk, eMeltazoFeatureID.PlaybackMode, 2) },
            { MeltazoControlID.SpkSPDIFOutPassThrough,            new MeltazoControlInfo(Spk, eMeltazoFeatureID.PlaybackMode, 3) },
            { MeltazoControlID.SpkHRTFMode,                       new MeltazoControlInfo(Spk, eMeltazoFeatureID.PlaybackMode, 4) },
            { MeltazoControlID.SpkHighPowerAmplifier,             new MeltazoControlInfo(Spk, eMeltazoFeatureID.PlaybackMode, 5) },
            { MeltazoControlID.SpkEnumSpeakersOutputTarget,       new MeltazoControlInfo(Spk, eMeltazoFeatureID.SpeakersOutputTarget, 0) },
            { MeltazoControlID.SpkSpeakersOutputTarget,           new MeltazoControlInfo(Spk, eMeltazoFeatureID.SpeakersOutputTarget, 1) },
            { MeltazoControlID.SpkHpLoadSettings,                 new MeltazoControlInfo(Spk, eMeltazoFeatureID.HeadphoneLoad, 0) },
            { MeltazoControlID.SpkRetainHpLoadSettings,           new MeltazoControlInfo(Spk, eMeltazoFeatureID.HeadphoneLoad, 1) },
            { MeltazoControlID.SpkEnumSpeakerEQ,                  new MeltazoControlInfo(Spk, eMeltazoFeatureID.SpeakerEnhancement, 0) },
            { MeltazoControlID.SpkEQ,                             new MeltazoControlInfo(Spk, eMeltazoFeatureID.SpeakerEnhancement, 1) },
            { MeltazoControlID.MixerEnumMultiplexInputs,          new MeltazoControlInfo(Mic, eMeltazoFeatureID.MultiplexInput, 0) },
            { MeltazoControlID.MixerMultiplexInput,               new MeltazoControlInfo(Mic, eMeltazoFeatureID.MultiplexInput, 1) },
            { MeltazoControlID.MixerEnumDirectMonitorSource,      new MeltazoControlInfo(Mic, eMeltazoFeatureID.MonitoringVolume, 0) },
            { MeltazoControlID.MixerDirectMonitorMic1Level,       new MeltazoControlInfo(Mic, eMeltazoFeatureID.MonitoringVolume, 1) },
            { MeltazoControlID.MixerDirectMonitorMic2Level,       new MeltazoControlInfo(Mic, eMeltazoFeatureID.MonitoringVolume, 2) },
            { MeltazoControlID.MixerDirectMonitorMasterMicEnable, new MeltazoControlInfo(Mic, eMeltazoFeatureID.MonitoringVolume, 3) },
            { MeltazoControlID.MixerDirectMonitorLineIn1Enable,   new MeltazoControlInfo(Mic, eMeltazoFeatureID.MonitoringVolume, 4) },
            { MeltazoControlID.MicrophoneConfigEnumSource,        new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicLineMicConfig, 0) },
            { MeltazoControlID.MicrophoneConfigEnumType,          new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicLineMicConfig, 1) },
            { MeltazoControlID.MicrophoneConfigMic1Type,          new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicLineMicConfig, 2) },
            { MeltazoControlID.MicrophoneConfigMic2Type,          new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicLineMicConfig, 3) },
            { MeltazoControlID.MicrophoneMasterMute,              new MeltazoControlInfo(Mic, eMeltazoFeatureID.Microphone, 0) },
            { MeltazoControlID.MicVIPSourceSelect,                new MeltazoControlInfo(Mic, eMeltazoFeatureID.VIP, 0) },
            { MeltazoControlID.MicSmrtVolEnable,                  new MeltazoControlInfo(Mic, eMeltazoFeatureID.SmartVolume, 0) },
            { MeltazoControlID.MicSmrtVolValue,                   new MeltazoControlInfo(Mic, eMeltazoFeatureID.SmartVolume, 1) },
            { MeltazoControlID.Mic2SmrtVolEnable,                 new MeltazoControlInfo(Mic, eMeltazoFeatureID.SmartVolume, 2) },
            { MeltazoControlID.Mic2SmrtVolValue,                  new MeltazoControlInfo(Mic, eMeltazoFeatureID.SmartVolume, 3) },
            { MeltazoControlID.MicVoiceFXEnumPreset,              new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 0) },
            { MeltazoControlID.MicVoiceFXEnable,                  new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 1) },
            { MeltazoControlID.MicVoiceFXActivePreset,            new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 2) },
            { MeltazoControlID.MicVoiceFXSavePreset,              new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 3) },
            { MeltazoControlID.MicVoiceFXRemovePreset,            new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 4) },
            { MeltazoControlID.Mic2VoiceFXEnumPreset,             new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 5) },
            { MeltazoControlID.Mic2VoiceFXEnable,                 new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 6) },
            { MeltazoControlID.Mic2VoiceFXActivePreset,           new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 7) },
            { MeltazoControlID.Mic2VoiceFXSavePreset,             new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 8) },
            { MeltazoControlID.Mic2VoiceFXRemovePreset,           new MeltazoControlInfo(Mic, eMeltazoFeatureID.VoiceFX, 9) },
            { MeltazoControlID.MicEQEnumPreset,                   new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 0) },
            { MeltazoControlID.MicEQEnable,                       new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 1) },
            { MeltazoControlID.MicEQActivePreset,                 new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 2) },
            { MeltazoControlID.MicEQSavePreset,                   new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 3) },
            { MeltazoControlID.MicEQRemovePreset,                 new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 4) },
            { MeltazoControlID.Mic2EQEnumPreset,                  new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 5) },
            { MeltazoControlID.Mic2EQEnable,                      new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 6) },
            { MeltazoControlID.Mic2EQActivePreset,                new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 7) },
            { MeltazoControlID.Mic2EQSavePreset,                  new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 8) },
            { MeltazoControlID.Mic2EQRemovePreset,                new MeltazoControlInfo(Mic, eMeltazoFeatureID.MicEQ, 9) },
            { MeltazoControlID.MicReverbEnumPreset,               new MeltazoControlInfo(Mic, eMeltazoFeatureID.Reverb, 0) },
            { MeltazoControlID.MicReverbEnable,                   new MeltazoControlInfo(Mic, eMeltazoFeatureID.Reverb, 1) },
            { MeltazoControlID.MicReverbActivePreset,             new MeltazoControlInfo(Mic, eMeltazoFeatureID.Reverb, 2) },
            { MeltazoControlID.MicReverbSavePreset,               new MeltazoControlInfo(Mic, eMeltazoFeatureID.Reverb, 3) },
            { MeltazoControlID.MicReverbRemovePreset,             new MeltazoControlInfo(Mic, eMeltazoFeatureID.Reverb, 4) },
            { MeltazoControlID.PitchShiftFactor,                  new MeltazoControlInfo(Mic, eMeltazoFeatureID.PitchShift, 0) }
        };

        /// <summary>
        /// This is the device passed to the constructor; every call in this class goes to it.
        /// </summary>
        CTSoundDevice Device;

        /// <summary>
        /// Raised for every value change the device reports, the changes made through this control included
        /// </summary>
        public event MeltazoControlValueChangedNotify MeltazoControlValueChanged;

        /// <summary>
        /// Subscribing here sends each device ParamChanged to OnDeviceParamChanged while the device
        /// holds this handler.
        /// </summary>
        public MeltazoControl(CTSoundDevice ADevice)
        {
            Device = ADevice;
            Device.ParamChanged += new CTParamChangedNotify(OnDeviceParamChanged);
        }

        /// <summary>
        /// Scans the table for the row whose feature and parameter number match. The feature cast
        /// compares by numeric value, so eMeltazoFeatureID and _etFeature must give their members
        /// the same numbers. For example, a change to CTFEATURE_SmartVolume parameter 3 raises
        /// Mic2SmrtVolValue. The scan stops at the first match; a pair with no row raises nothing
        /// and is only logged.
        /// </summary>
        void OnDeviceParamChanged(_etFeature AFeature, uint AParam)
        {
            foreach (KeyValuePair<MeltazoControlID, MeltazoControlInfo> Control in ControlTable)
            {
                if ((_etFeature)Control.Value.FeatureID == AFeature && Control.Value.ParamID == AParam)
                {
                    if (MeltazoControlValueChanged != null)
                        MeltazoControlValueChanged(Control.Key);
                    return;
                }
            }
            Util.PrintDebug("MeltazoControl: no control for feature " + AFeature + " parameter " + AParam);
        }

        /// <summary>
        /// An ID not in the table leaves Info at its default, so the result is the zero value of
        /// MeltazoGroupID rather than an error.
        /// </summary>
        public static MeltazoGroupID GetGroupID(MeltazoControlID AID)
        {
            MeltazoControlInfo Info;
            ControlTable.TryGetValue(AID, out Info);
            return Info.GroupID;
        }

        /// <summary>
        /// Returns true only when the ID is in the table and the device answers GetParamInfo for
        /// its feature and parameter; the range values themselves are discarded. The list and
        /// speaker EQ methods below use this as their gate.
        /// </summary>
        public bool HasMeltazoControlID(MeltazoControlID AID)
        {
            double fDefault, fMin, fMax, fTolerance;
            uint nFlags;
            return GetParamInfoRange(AID, out fDefault, out fMin, out fMax, out fTolerance, out nFlags);
        }

        /// <summary>
        /// Gives the same answer as HasMeltazoControlID.
        /// </summary>
        public bool ValidateParamInfo(MeltazoControlID AID)
        {
            return HasMeltazoControlID(AID);
        }

        /// <summary>
        /// Asks the device about the whole feature directly, without going through ControlTable.
        /// </summary>
        public bool ValidateFeature(_etFeature AFeature)
        {
            return Device.HasFeature(AFeature);
        }

        /// <summary>
        /// All outputs start at 0, so an ID missing from the table fails with every value at 0.
        /// Device.GetParamInfo takes its outputs in the order min, max, default, tolerance, unlike
        /// this method's default-first order. AToleranceValue receives the device's fourth value.
        /// </summary>
        public bool GetParamInfoRange(MeltazoControlID AID, out double ADefaultValue, out double AMinValue, out double AMaxValue, out double AToleranceValue, out uint AFlags)
        {
            MeltazoControlInfo Info;
            AFlags = 0;
            ADefaultValue = AMinValue = AMaxValue = AToleranceValue = 0;
            return ControlTable.TryGetValue(AID, out Info)
                && Device.GetParamInfo((_etFeature)Info.FeatureID, Info.ParamID, out AMinValue, out AMaxValue, out ADefaultValue, out AToleranceValue);
        }

        /// <summary>
        /// AValue is 0 when the ID is missing; otherwise it is whatever the device writes.
        /// </summary>
        public bool GetParamDouble(MeltazoControlID AID, out double AValue)
        {
            MeltazoControlInfo Info;
            AValue = 0;
            return ControlTable.TryGetValue(AID, out Info) && Device.GetParamValue((_etFeature)Info.FeatureID, Info.ParamID, out AValue);
        }

        public bool SetParamDouble(MeltazoControlID AID, double AValue)
        {
            MeltazoControlInfo Info;
            return ControlTable.TryGetValue(AID, out Info) && Device.SetParamValue((_etFeature)Info.FeatureID, Info.ParamID, AValue);
        }

        /// <summary>
        /// The cast truncates toward zero, so 2.9 reads as 2. A negative or too-large double gives
        /// an unspecified result in C#'s default unchecked context, so signed parameters are better
        /// read with GetParamDouble.
        /// </summary>
        public bool GetParamInt(MeltazoControlID AID, out uint AValue)
        {
            double fValue;
            bool bResult = GetParamDouble(AID, out fValue);
            AValue = (uint)fValue;
            return bResult;
        }

        /// <summary>
        /// A uint converts to double exactly, so the device receives the same number.
        /// </summary>
        public bool SetParamInt(MeltazoControlID AID, uint AValue)
        {
            return SetParamDouble(AID, AValue);
        }

        /// <summary>
        /// Any non-zero value, 0.5 included, reads as true. On failure the value is still
        /// converted, so a 0 gives false.
        /// </summary>
        public bool GetParamBool(MeltazoControlID AID, out bool AValue)
        {
            double fValue;
            bool bResult = GetParamDouble(AID, out fValue);
            AValue = (fValue != 0);
            return bResult;
        }

        /// <summary>
        /// True is sent as 1 and false as 0.
        /// </summary>
        public bool SetParamBool(MeltazoControlID AID, bool AValue)
        {
            return SetParamDouble(AID, AValue ? 1 : 0);
        }

        /// <summary>
        /// The list is appended to, not cleared, and the result says whether it holds any item
        /// afterwards. A caller passing a list with one leftover entry gets true even when the
        /// control is missing. The device enumeration is called only when HasMeltazoControlID
        /// passes.
        /// </summary>
        public bool GetMultiplexInputsList(MeltazoControlID AID, List<_stEnumMultiplexInputItemsData> AList)
        {
            if (HasMeltazoControlID(AID))
                AList.AddRange(Device.EnumMultiplexInputs());
            return AList.Count > 0;
        }

        /// <summary>
        /// Follows the same append-and-count rule as GetMultiplexInputsList, over the device's
        /// outputs.
        /// </summary>
        public bool GetMultiplexOutputsList(MeltazoControlID AID, List<_stEnumMultiplexOutputsItemsData> AList)
        {
            if (HasMeltazoControlID(AID))
                AList.AddRange(Device.EnumMultiplexOutputs());
            return AList.Count > 0;
        }

        /// <summary>
        /// Uses a fresh list, so old items cannot skew the count. The output is found by comparing
        /// each item's dwItem with the enum's numeric value, and a missing control gives false.
        /// </summary>
        public bool HasMultiplexOutputs(MeltazoControlID AID, etMultiplexOutputs AOutput)
        {
            List<_stEnumMultiplexOutputsItemsData> MultiplexOutputsList = new List<_stEnumMultiplexOutputsItemsData>();
            GetMultiplexOutputsList(AID, MultiplexOutputsList);
            return MultiplexOutputsList.Exists(Output => Output.dwItem == (uint)AOutput);
        }

        /// <summary>
        /// Appends the device's speaker configurations; the result is true when the list is not
        /// empty afterwards.
        /// </summary>
        public bool GetSpkConfigList(MeltazoControlID AID, List<_stEnumSpeakerConfigData> AList)
        {
            if (HasMeltazoControlID(AID))
                AList.AddRange(Device.EnumSpeakerConfigs());
            return AList.Count > 0;
        }

        /// <summary>
        /// The device reports targets as plain numbers, and each one is wrapped in an
        /// stEnumSpeakersOutputTarget.
        /// </summary>
        public bool GetSpkOutputTargetList(MeltazoControlID AID, List<stEnumSpeakersOutputTarget> AList)
        {
            if (HasMeltazoControlID(AID))
            {
                foreach (uint nTarget in Device.EnumSpeakersOutputTargets())
                    AList.Add(new stEnumSpeakersOutputTarget { speakerOutputTarget = nTarget });
            }
            return AList.Count > 0;
        }

        /// <summary>
        /// ASpeakerConfig goes to the device unchanged, so the presets listed are those the device
        /// has for that configuration; AID only gates the call.
        /// </summary>
        public bool GetSpeakerEQList(MeltazoControlID AID, uint ASpeakerConfig, List<_stEnumSpeakerEnhancementPresetV2> AList)
        {
            if (HasMeltazoControlID(AID))
                AList.AddRange(Device.EnumSpeakerEnhancementPresets(ASpeakerConfig));
            return AList.Count > 0;
        }

        /// <summary>
        /// When the control is missing, the &amp;&amp; stops before the device call and
        /// ASpeakerEQIndex keeps the caller's value. Otherwise the device's out argument overwrites
        /// it, even if the device then returns false.
        /// </summary>
        public bool GetCurrentSpeakerEQ(MeltazoControlID AID, uint ASpeakerConfig, ref uint ASpeakerEQIndex)
        {
            return HasMeltazoControlID(AID) && Device.GetSpeakerEnhancementPreset(ASpeakerConfig, out ASpeakerEQIndex);
        }

        /// <summary>
        /// Gated the same way: when the control is missing, the result is false and the device is
        /// not called.
        /// </summary>
        public bool SetCurrentSpeakerEQ(MeltazoControlID AID, uint ASpeakerConfig, uint ASpeakerEQIndex)
        {
            return HasMeltazoControlID(AID) && Device.SetSpeakerEnhancementPreset(ASpeakerConfig, ASpeakerEQIndex);
        }

        /// <summary>
        /// Follows the append-and-count rule, over the device's microphone sources.
        /// </summary>
        public bool GetMicrophoneConfigSourceList(MeltazoControlID AID, List<_stMicrophoneConfigSourceInfo> AList)
        {
            if (HasMeltazoControlID(AID))
                AList.AddRange(Device.EnumMicrophoneConfigSources());
            return AList.Count > 0;
        }

        /// <summary>
        /// As in GetCurrentSpeakerEQ, ATypeBitmask keeps its incoming value only when the control
        /// is missing.
        /// </summary>
        public bool GetMicrophoneConfigTypeBitmask(MeltazoControlID AID, _etMicrophoneConfigSource ASource, ref uint ATypeBitmask)
        {
            return HasMeltazoControlID(AID) && Device.GetMicrophoneConfigTypes(ASource, out ATypeBitmask);
        }

        /// <summary>
        /// Follows the append-and-count rule, over the direct monitoring sources.
        /// </summary>
        public bool GetDirectMonitorInputSourceList(MeltazoControlID AID, List<_stDirectMonitorInputSourceInfo> AList)
        {
            if (HasMeltazoControlID(AID))
                AList.AddRange(Device.EnumDirectMonitorInputSources());
            return AList.Count > 0;
        }

        /// <summary>
        /// The presets of an ...EnumPreset control, in the order of their index
        /// </summary>
        public bool GetPresetList(MeltazoControlID AID, List<stEnumPresetData> AList)
        {
            // The lookup after HasMeltazoControlID only fetches the row, since a control that
            // passes the check is already in the table.
            MeltazoControlInfo Info;
            if (HasMeltazoControlID(AID) && ControlTable.TryGetValue(AID, out Info))
            {
                // Presets are listed by feature, so the mic 1 and mic 2 enumeration IDs of one
                // feature, such as MicEQEnumPreset and Mic2EQEnumPreset, get the same names.
                List<string> PresetNames = Device.EnumPresets((_etFeature)Info.FeatureID);
                for (int i = 0; i < PresetNames.Count; i++)
                {
                    stEnumPresetData Preset = new stEnumPresetData();
                    // Both index and presetId are the name's position in the device list, counting
                    // from 0.
                    Preset.index = i;
                    Preset.presetInfo.presetId = i;
                    // The 64 bytes start zeroed and at most 63 are written, so the name always
                    // ends in a null byte; an empty name leaves all 64 bytes at zero.
                    Preset.presetInfo.presetName = new byte[64];
                    int nCharsUsed, nBytesUsed;
                    bool bCompleted;
                    // As many whole characters as fit in 63 bytes, the last byte stays the terminating null
                    System.Text.Encoding.UTF8.GetEncoder().Convert(PresetNames[i].ToCharArray(), 0, PresetNames[i].Length, Preset.presetInfo.presetName, 0, 63, true, out nCharsUsed, out nBytesUsed, out bCompleted);
                    // A name that was cut short, such as a 70-character ASCII name kept to its
                    // first 63 characters, is added all the same; bCompleted is not consulted.
                    AList.Add(Preset);
                }
            }
            // Follows the same append-and-count rule as the other list methods.
            return AList.Count > 0;
        }

        /// <summary>
        /// This is a plain integer read: nothing ties AID to an ...ActivePreset control, so any
        /// control ID works here.
        /// </summary>
        public bool GetActivePreset(MeltazoControlID AID, out uint AIndex)
        {
            return GetParamInt(AID, out AIndex);
        }

        /// <summary>
        /// This is a plain integer write through SetParamInt; this method itself does not compare
        /// the index with the preset list.
        /// </summary>
        public bool SetActivePreset(MeltazoControlID AID, uint AIndex)
        {
            return SetParamInt(AID, AIndex);
        }
    }
}
