// Stand-in for the USB sound device and its driver SDK (CTSoundCore), which cannot be had here.
// It models one device with every feature the speaker and karaoke pages show: parameters addressed by
// feature and parameter number, each with a range, a default and a stored value; enumerations; named
// presets; the speaker EQ presets of the headphone configuration; usage profiles. It stores what it is
// told, answers from what it stores and notifies every stored change.
using System.Collections.Generic;

namespace CTSoundCore
{
    public delegate void CTParamChangedNotify(_etFeature AFeature, uint AParam);

    public class CTSoundDevice
    {
        class CTParam
        {
            public double Min, Max, Default, Step, Value;
        }

        class CTUsageProfile
        {
            public uint MainID, SubID;
            public double[] Defaults, Values;   // one value for each of ProfileParams
        }

        // Speaker masks: bits 0-11 the speakers, bits 12-23 the optional speakers, bit 31 headphones
        const uint HeadphoneConfig = 0x80000003;
        static readonly uint[] SpeakerConfigs = { HeadphoneConfig, 0x3, 0x30033, 0x3C03F, 0x63C63F, 0x3C63F };
        static readonly string[] HeadphoneEQPresets = { "Default", "Other", "Studio Monitor" };
        static readonly uint[] MultiplexOutputs = { 0, 1 };             // 0 headphones, 1 speakers
        static readonly uint[] MultiplexInputs = { 0, 1 };              // 0 microphone, 1 line-in
        static readonly uint[] SpeakersOutputTargets = { 1, 2, 3 };     // line out, amplifier out, both
        static readonly uint[] MicrophoneConfigTypes =
        {
            (uint)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Vocal,
            (uint)(_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Vocal | _etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Instrument)
        };

        // The settings a usage profile keeps: reverb, mic 1 voice FX, smart volume and EQ, pitch shift,
        // monitoring of the master mic and of line-in 1, mic 2 type
        static readonly KeyValuePair<_etFeature, uint>[] ProfileParams =
        {
            new KeyValuePair<_etFeature, uint>(_etFeature.CTFEATURE_Reverb, 1),
            new KeyValuePair<_etFeature, uint>(_etFeature.CTFEATURE_VoiceFX, 1),
            new KeyValuePair<_etFeature, uint>(_etFeature.CTFEATURE_SmartVolume, 0),
            new KeyValuePair<_etFeature, uint>(_etFeature.CTFEATURE_MicEQ, 1),
            new KeyValuePair<_etFeature, uint>(_etFeature.CTFEATURE_PitchShift, 0),
            new KeyValuePair<_etFeature, uint>(_etFeature.CTFEATURE_MonitoringVolume, 3),
            new KeyValuePair<_etFeature, uint>(_etFeature.CTFEATURE_MonitoringVolume, 4),
            new KeyValuePair<_etFeature, uint>(_etFeature.CTFEATURE_MicLineMicConfig, 3)
        };

        readonly Dictionary<_etFeature, Dictionary<uint, CTParam>> Features = new Dictionary<_etFeature, Dictionary<uint, CTParam>>();
        readonly Dictionary<_etFeature, string[]> Presets = new Dictionary<_etFeature, string[]>();
        readonly Dictionary<uint, uint> SpeakerEQPreset = new Dictionary<uint, uint>();
        readonly List<CTUsageProfile> UsageProfiles = new List<CTUsageProfile>();

        public uint ActiveUsageProfile { get; private set; }

        public event CTParamChangedNotify ParamChanged;

        public CTSoundDevice()
        {
            // An enumeration parameter holds its number of items
            // Speakers / headphones: 0 enumeration, 1 output
            AddParam(_etFeature.CTFEATURE_MultiplexOutput, 0, 0, MultiplexOutputs.Length, MultiplexOutputs.Length);
            AddParam(_etFeature.CTFEATURE_MultiplexOutput, 1, 0, 1, 1);
            // Speaker configuration: 0 enumeration, 1 configuration, 2 physical speakers, 3 full-range speakers
            AddParam(_etFeature.CTFEATURE_SpeakerConfig, 0, 0, SpeakerConfigs.Length, SpeakerConfigs.Length);
            AddParam(_etFeature.CTFEATURE_SpeakerConfig, 1, 0, uint.MaxValue, 0x3C03F);
            AddParam(_etFeature.CTFEATURE_SpeakerConfig, 2, 0, 0xFFF, 0x3F);
            AddParam(_etFeature.CTFEATURE_SpeakerConfig, 3, 0, 0xFFF, 0xB);
            // Bass management: 0 on, 1 crossover frequency (Hz), 2 boost
            AddParam(_etFeature.CTFEATURE_BassManagement, 0, 0, 1, 1);
            AddParam(_etFeature.CTFEATURE_BassManagement, 1, 50, 250, 80, 10);
            AddParam(_etFeature.CTFEATURE_BassManagement, 2, 0, 1, 0);
            // Playback modes: 0 direct, 1 stereo direct, 2 S/PDIF in and 3 out pass-through, 4 HRTF, 5 high-power amplifier
            for (uint i = 0; i <= 5; i++)
                AddParam(_etFeature.CTFEATURE_PlaybackMode, i, 0, 1, 0);
            // Speakers output target: 0 enumeration, 1 target
            AddParam(_etFeature.CTFEATURE_SpeakersOutputTarget, 0, 0, SpeakersOutputTargets.Length, SpeakersOutputTargets.Length);
            AddParam(_etFeature.CTFEATURE_SpeakersOutputTarget, 1, 1, 3, 3);
            // Headphone load: 0 load (0 32 ohms, 1 600 ohms), 1 retain the high gain
            AddParam(_etFeature.CTFEATURE_HeadphoneLoad, 0, 0, 1, 0);
            AddParam(_etFeature.CTFEATURE_HeadphoneLoad, 1, 0, 1, 0);
            // Speaker EQ of the headphone configuration: 0 enumeration, 1 preset
            AddParam(_etFeature.CTFEATURE_SpeakerEnhancement, 0, 0, HeadphoneEQPresets.Length, HeadphoneEQPresets.Length);
            AddParam(_etFeature.CTFEATURE_SpeakerEnhancement, 1, 0, HeadphoneEQPresets.Length - 1, 0);
            // Multiplex input: 0 enumeration, 1 input
            AddParam(_etFeature.CTFEATURE_MultiplexInput, 0, 0, MultiplexInputs.Length, MultiplexInputs.Length);
            AddParam(_etFeature.CTFEATURE_MultiplexInput, 1, 0, 1, 0);
            // Direct monitoring: 0 enumeration of sources, 1 mic 1 and 2 mic 2 level, 3 master mic and 4 line-in 1 on
            AddParam(_etFeature.CTFEATURE_MonitoringVolume, 0, 0, 4, 4);
            AddParam(_etFeature.CTFEATURE_MonitoringVolume, 1, 0, 100, 50);
            AddParam(_etFeature.CTFEATURE_MonitoringVolume, 2, 0, 100, 50);
            AddParam(_etFeature.CTFEATURE_MonitoringVolume, 3, 0, 1, 0);
            AddParam(_etFeature.CTFEATURE_MonitoringVolume, 4, 0, 1, 0);
            // Microphone configuration: 0 enumeration of sources, 1 of types, 2 mic 1 and 3 mic 2 type
            AddParam(_etFeature.CTFEATURE_MicLineMicConfig, 0, 0, 2, 2);
            AddParam(_etFeature.CTFEATURE_MicLineMicConfig, 1, 0, 2, 2);
            AddParam(_etFeature.CTFEATURE_MicLineMicConfig, 2, 1, 2, 1);
            AddParam(_etFeature.CTFEATURE_MicLineMicConfig, 3, 1, 2, 1);
            // Microphone: 0 master mute
            AddParam(_etFeature.CTFEATURE_Microphone, 0, 0, 1, 0);
            // Smart volume: 0 mic 1 on, 1 mic 1 level, 2 mic 2 on, 3 mic 2 level
            for (uint i = 0; i <= 2; i += 2)
            {
                AddParam(_etFeature.CTFEATURE_SmartVolume, i, 0, 1, 0);
                AddParam(_etFeature.CTFEATURE_SmartVolume, i + 1, 0, 100, 50);
            }
            // Presets: 0 enumeration, 1 on, 2 active preset for mic 1; 5, 6, 7 for mic 2 (the reverb is shared)
            AddPresets(_etFeature.CTFEATURE_VoiceFX, new string[] { "Robot", "Chipmunk", "Deep Voice", "Alien" }, true);
            AddPresets(_etFeature.CTFEATURE_MicEQ, new string[] { "Flat", "Warm", "Bright" }, true);
            AddPresets(_etFeature.CTFEATURE_Reverb, new string[] { "Hall", "Room", "Stadium" }, false);
            // Pitch shift: 0 semitones
            AddParam(_etFeature.CTFEATURE_PitchShift, 0, -12, 12, 0);

            // Usage profiles, main 66: 1 Karaoke, 2 Chat, 3 Broadcast, 4 Recording
            AddUsageProfile(1, new double[] { 1, 0, 0, 0, 0, 1, 0, 1 });
            AddUsageProfile(2, new double[] { 0, 0, 1, 1, 0, 0, 0, 1 });
            AddUsageProfile(3, new double[] { 0, 0, 1, 1, 0, 1, 0, 1 });
            AddUsageProfile(4, new double[] { 0, 0, 0, 0, 0, 1, 1, 2 });
            ApplyUsageProfile();
        }

        void AddParam(_etFeature AFeature, uint AParam, double AMin, double AMax, double ADefault, double AStep = 1)
        {
            if (!Features.ContainsKey(AFeature))
                Features[AFeature] = new Dictionary<uint, CTParam>();
            Features[AFeature][AParam] = new CTParam { Min = AMin, Max = AMax, Default = ADefault, Step = AStep, Value = ADefault };
        }

        void AddPresets(_etFeature AFeature, string[] APresetNames, bool ATwoMics)
        {
            Presets[AFeature] = APresetNames;
            for (uint nFirst = 0; nFirst <= (ATwoMics ? 5u : 0u); nFirst += 5)
            {
                AddParam(AFeature, nFirst, 0, APresetNames.Length, APresetNames.Length);
                AddParam(AFeature, nFirst + 1, 0, 1, 0);
                AddParam(AFeature, nFirst + 2, 0, APresetNames.Length - 1, 0);
            }
        }

        void AddUsageProfile(uint ASubID, double[] AValues)
        {
            UsageProfiles.Add(new CTUsageProfile { MainID = 66, SubID = ASubID, Defaults = AValues, Values = (double[])AValues.Clone() });
        }

        CTParam FindParam(_etFeature AFeature, uint AParam)
        {
            Dictionary<uint, CTParam> Params;
            CTParam Param;
            if (Features.TryGetValue(AFeature, out Params) && Params.TryGetValue(AParam, out Param))
                return Param;
            return null;
        }

        void Notify(_etFeature AFeature, uint AParam)
        {
            if (ParamChanged != null)
                ParamChanged(AFeature, AParam);
        }

        public bool HasFeature(_etFeature AFeature)
        {
            return Features.ContainsKey(AFeature);
        }

        public bool GetParamInfo(_etFeature AFeature, uint AParam, out double AMin, out double AMax, out double ADefault, out double AStep)
        {
            CTParam Param = FindParam(AFeature, AParam);
            AMin = AMax = ADefault = AStep = 0;
            if (Param == null)
                return false;
            AMin = Param.Min;
            AMax = Param.Max;
            ADefault = Param.Default;
            AStep = Param.Step;
            return true;
        }

        public bool GetParamValue(_etFeature AFeature, uint AParam, out double AValue)
        {
            CTParam Param = FindParam(AFeature, AParam);
            AValue = (Param != null) ? Param.Value : 0;
            return Param != null;
        }

        public bool SetParamValue(_etFeature AFeature, uint AParam, double AValue)
        {
            CTParam Param = FindParam(AFeature, AParam);
            if (Param == null || AValue < Param.Min || AValue > Param.Max)
                return false;

            Param.Value = AValue;
            // A customizable setting is kept in the active usage profile
            int nSetting = System.Array.IndexOf(ProfileParams, new KeyValuePair<_etFeature, uint>(AFeature, AParam));
            if (nSetting >= 0)
                UsageProfiles[(int)ActiveUsageProfile].Values[nSetting] = AValue;
            Notify(AFeature, AParam);
            return true;
        }

        public List<_stEnumMultiplexOutputsItemsData> EnumMultiplexOutputs()
        {
            List<_stEnumMultiplexOutputsItemsData> List = new List<_stEnumMultiplexOutputsItemsData>();
            foreach (uint dwItem in MultiplexOutputs)
                List.Add(new _stEnumMultiplexOutputsItemsData { dwItem = dwItem });
            return List;
        }

        public List<_stEnumMultiplexInputItemsData> EnumMultiplexInputs()
        {
            List<_stEnumMultiplexInputItemsData> List = new List<_stEnumMultiplexInputItemsData>();
            foreach (uint dwItem in MultiplexInputs)
                List.Add(new _stEnumMultiplexInputItemsData { dwItem = dwItem });
            return List;
        }

        public List<_stEnumSpeakerConfigData> EnumSpeakerConfigs()
        {
            List<_stEnumSpeakerConfigData> List = new List<_stEnumSpeakerConfigData>();
            foreach (uint speakerMask in SpeakerConfigs)
                List.Add(new _stEnumSpeakerConfigData { speakerMask = speakerMask });
            return List;
        }

        public List<uint> EnumSpeakersOutputTargets()
        {
            return new List<uint>(SpeakersOutputTargets);
        }

        // The speaker EQ presets of a configuration; only the headphone configuration has them
        public List<_stEnumSpeakerEnhancementPresetV2> EnumSpeakerEnhancementPresets(uint ASpeakerConfig)
        {
            List<_stEnumSpeakerEnhancementPresetV2> List = new List<_stEnumSpeakerEnhancementPresetV2>();
            if (ASpeakerConfig == HeadphoneConfig)
            {
                for (uint i = 0; i < HeadphoneEQPresets.Length; i++)
                {
                    _stEnumSpeakerEnhancementPresetV2 Preset = new _stEnumSpeakerEnhancementPresetV2();
                    Preset.SEPreset.speakerConfig = ASpeakerConfig;
                    Preset.SEPreset.index = i;
                    Preset.presetId = i;
                    Preset.displayName = (HeadphoneEQPresets[i] + "\0").ToCharArray();
                    Preset.imageFile = new char[] { '\0' };
                    List.Add(Preset);
                }
            }
            return List;
        }

        public bool GetSpeakerEnhancementPreset(uint ASpeakerConfig, out uint AIndex)
        {
            if (!SpeakerEQPreset.TryGetValue(ASpeakerConfig, out AIndex))
                AIndex = 0;
            return ASpeakerConfig == HeadphoneConfig;
        }

        public bool SetSpeakerEnhancementPreset(uint ASpeakerConfig, uint AIndex)
        {
            if (ASpeakerConfig != HeadphoneConfig || AIndex >= HeadphoneEQPresets.Length)
                return false;

            SpeakerEQPreset[ASpeakerConfig] = AIndex;
            Notify(_etFeature.CTFEATURE_SpeakerEnhancement, 1);
            return true;
        }

        public List<_stMicrophoneConfigSourceInfo> EnumMicrophoneConfigSources()
        {
            List<_stMicrophoneConfigSourceInfo> List = new List<_stMicrophoneConfigSourceInfo>();
            for (int i = 0; i < MicrophoneConfigTypes.Length; i++)
                List.Add(new _stMicrophoneConfigSourceInfo { source = (_etMicrophoneConfigSource)i });
            return List;
        }

        public bool GetMicrophoneConfigTypes(_etMicrophoneConfigSource ASource, out uint ATypeBitmask)
        {
            bool bFound = (uint)ASource < MicrophoneConfigTypes.Length;
            ATypeBitmask = bFound ? MicrophoneConfigTypes[(int)ASource] : 0;
            return bFound;
        }

        public List<_stDirectMonitorInputSourceInfo> EnumDirectMonitorInputSources()
        {
            List<_stDirectMonitorInputSourceInfo> List = new List<_stDirectMonitorInputSourceInfo>();
            for (_etDirectMonitorInputSource ASource = _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_Mic1; ASource <= _etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_LineIn1; ASource++)
                List.Add(new _stDirectMonitorInputSourceInfo { source = ASource });
            return List;
        }

        public List<string> EnumPresets(_etFeature AFeature)
        {
            string[] PresetNames;
            return Presets.TryGetValue(AFeature, out PresetNames) ? new List<string>(PresetNames) : new List<string>();
        }

        public int UsageProfileCount
        {
            get { return UsageProfiles.Count; }
        }

        public bool GetUsageProfile(uint AIndex, out uint AMainID, out uint ASubID)
        {
            bool bFound = AIndex < UsageProfiles.Count;
            AMainID = bFound ? UsageProfiles[(int)AIndex].MainID : 0;
            ASubID = bFound ? UsageProfiles[(int)AIndex].SubID : 0;
            return bFound;
        }

        // Makes a usage profile active and applies its settings
        public bool SelectUsageProfile(uint AIndex)
        {
            if (AIndex >= UsageProfiles.Count)
                return false;

            ActiveUsageProfile = AIndex;
            ApplyUsageProfile();
            return true;
        }

        // Restores the active usage profile's default settings
        public void ResetUsageProfile()
        {
            CTUsageProfile Profile = UsageProfiles[(int)ActiveUsageProfile];
            Profile.Values = (double[])Profile.Defaults.Clone();
            ApplyUsageProfile();
        }

        void ApplyUsageProfile()
        {
            double[] Values = UsageProfiles[(int)ActiveUsageProfile].Values;
            for (int i = 0; i < ProfileParams.Length; i++)
                SetParamValue(ProfileParams[i].Key, ProfileParams[i].Value, Values[i]);
        }
    }
}
