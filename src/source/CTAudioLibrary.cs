/*
 * Wraps the native endpoint library for one audio adapter: on creation it reads the adapter's
 * hardware id and name, resolves its playback and recording endpoint ids and registers for changes
 * of the OS default playback endpoint. Volume, mute and mic-boost calls pass an endpoint id or
 * control handle straight to the native library and turn each result into a bool through
 * Succeeded, which logs failures; getters return 0 or false when a call fails. Mic-boost callback
 * registrations are tracked per control handle so a handle is registered at most once and can be
 * unregistered later.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Meltazo
{
    public delegate void AudioLibAVolumeCallbackHandle(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AData, float[] AflChannelVolumesArray);

    /// <summary>
    /// The device's audio endpoints: ids, master volume and mute (percent), mic boost and their callbacks
    /// </summary>
    public class CTAudioLibrary
    {
        /// <summary>
        /// Event context of the karaoke page's monitoring level changes
        /// </summary>
        public Guid CTKaraokeMicVolGUID = new Guid("3f6c1e52-9a47-4d1b-8e2f-5b7a0c9d4e61");

        /// <summary>
        /// Raised when the OS default playback endpoint changed (on the thread of the change)
        /// </summary>
        public event ActivePlaybackEndpointChangedNotify ActivePlaybackEndpointChanged;

        public string HardwareID { get; private set; }
        public string AdapterName { get; private set; }
        public string PlaybackEndpointID { get; private set; }
        public string RecordingEndpointID { get; private set; }

        // Kept alive for the native library, which calls it for the program's lifetime
        private MeltazoLegacy.PFNCTDEFAULTPLAYBACKENDPOINTCHANGEPROC DefaultPlaybackEndpointChangeProc;
        // Mic-boost control handle -> its callback registration
        private readonly Dictionary<IntPtr, IntPtr> MicBoostCallbackHandles = new Dictionary<IntPtr, IntPtr>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public CTAudioLibrary()
        {
            char[] szHardwareID = new char[MeltazoLegacy.CTAUDENDPOINT_MAXSTRINGCHARS];
            char[] szAdapterName = new char[MeltazoLegacy.CTAUDENDPOINT_MAXSTRINGCHARS];
            // A failed query is only logged; construction goes on with whatever the buffers hold.
            Succeeded(MeltazoLegacy.CSCTGetAdapterInfo(szHardwareID, (uint)szHardwareID.Length, szAdapterName, (uint)szAdapterName.Length), "GetAdapterInfo");
            HardwareID = Util.ConvertToString(szHardwareID);
            AdapterName = Util.ConvertToString(szAdapterName);
            // The endpoint ids are looked up by adapter name, so they depend on the name read just
            // above.
            PlaybackEndpointID = MalLgcyLib.GetEndpointID(AdapterName, MeltazoLegacy.CTENDPOINTKIND.CTENDPOINTKIND_Playback);
            RecordingEndpointID = MalLgcyLib.GetEndpointID(AdapterName, MeltazoLegacy.CTENDPOINTKIND.CTENDPOINTKIND_Microphone);

            IntPtr hCallback = IntPtr.Zero;
            DefaultPlaybackEndpointChangeProc = new MeltazoLegacy.PFNCTDEFAULTPLAYBACKENDPOINTCHANGEPROC(OnDefaultPlaybackEndpointChanged);
            Succeeded(MeltazoLegacy.CSCTRegisterDefaultPlaybackEndpointChangeCallback(DefaultPlaybackEndpointChangeProc, IntPtr.Zero, ref hCallback), "RegisterDefaultPlaybackEndpointChangeCallback");
        }

        /// <summary>
        /// The adapter's playback endpoint while it is the OS default, else ""
        /// </summary>
        public string ActivePlaybackEndpointID
        {
            get
            {
                char[] szEndpointID = new char[MeltazoLegacy.CTAUDENDPOINT_MAXSTRINGCHARS];
                if (!Succeeded(MeltazoLegacy.CSCTGetDefaultPlaybackEndpointID(szEndpointID, (uint)szEndpointID.Length), "GetDefaultPlaybackEndpointID"))
                    return "";
                string szDefaultID = Util.ConvertToString(szEndpointID);
                // Any other default device gives "", as does a failed query, so callers cannot
                // tell the two apart.
                return (szDefaultID == PlaybackEndpointID) ? szDefaultID : "";
            }
        }

        /// <summary>
        /// Returns success to the native library whatever the handlers do; the endpoint id is only
        /// logged, so handlers must look up the new default themselves, for example through
        /// ActivePlaybackEndpointID.
        /// </summary>
        private MeltazoLegacy.CTAUDENDPOINTRESULT OnDefaultPlaybackEndpointChanged(IntPtr lpcwszAudEndpointID, IntPtr lparamUserData)
        {
            Util.PrintDebug("CTAudioLibrary: default playback endpoint is now \"" + Marshal.PtrToStringUni(lpcwszAudEndpointID) + "\"");
            if (ActivePlaybackEndpointChanged != null)
                ActivePlaybackEndpointChanged();
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// Register a master volume callback on an endpoint (the caller keeps AProc alive)
        /// </summary>
        public bool RegisterMasterVolumeCallback(string AEndpointID, MeltazoLegacy.PFNCTREGISTERVOLUMEPROC AProc, ref IntPtr AHandle)
        {
            return Succeeded(MeltazoLegacy.CSCTRegisterVolumeCallback(AEndpointID, AProc, 0, ref AHandle), "RegisterVolumeCallback");
        }

        public bool UnregisterMasterVolumeCallback(IntPtr AHandle)
        {
            return Succeeded(MeltazoLegacy.CSCTUnregisterVolumeCallback(AHandle), "UnregisterVolumeCallback");
        }

        /// <summary>
        /// Master volume in percent (0 on failure)
        /// </summary>
        public float GetMasterVolumeLevel(string AEndpointID)
        {
            // A failed read cannot be told apart from a volume of 0 percent.
            float flLevel = 0;
            return Succeeded(MeltazoLegacy.CSCTGetMasterVolumeLevel(AEndpointID, ref flLevel), "GetMasterVolumeLevel") ? flLevel : 0;
        }

        public bool SetMasterVolumeLevel(string AEndpointID, float ALevel)
        {
            return Succeeded(MeltazoLegacy.CSCTSetMasterVolumeLevel(AEndpointID, ALevel), "SetMasterVolumeLevel");
        }

        public bool GetMasterVolumeMute(string AEndpointID)
        {
            bool bMuted = false;
            // False both when unmuted and when the query fails.
            return Succeeded(MeltazoLegacy.CSCTGetMasterVolumeMute(AEndpointID, ref bMuted), "GetMasterVolumeMute") && bMuted;
        }

        public bool SetMasterVolumeMute(string AEndpointID, bool AMuted)
        {
            return Succeeded(MeltazoLegacy.CSCTSetMasterVolumeMute(AEndpointID, AMuted), "SetMasterVolumeMute");
        }

        /// <summary>
        /// Open the endpoint's mic boost and register its change callback; AHandle is the mic-boost control (false when the endpoint has none)
        /// </summary>
        public bool RegisterMicBoostCallback(string AEndpointID, MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC AProc, ref IntPtr AHandle)
        {
            IntPtr hMicBoost = IntPtr.Zero;
            IntPtr hCallback = IntPtr.Zero;
            if (!Succeeded(MeltazoLegacy.CSCTOpenMicBoostControl(AEndpointID, ref hMicBoost), "OpenMicBoostControl"))
                return false;
            // An existing registration for the same control is removed first, so the control does
            // not carry two callbacks from this class.
            if (MicBoostCallbackHandles.ContainsKey(hMicBoost))
                UnregisterMicBoostCallback(hMicBoost);
            // The control handle doubles as the callback's user data, letting one handler tell
            // controls apart.
            if (!Succeeded(MeltazoLegacy.CSCTRegisterMicBoostControlChangeCallback(hMicBoost, AProc, hMicBoost, ref hCallback), "RegisterMicBoostControlChangeCallback"))
                return false;
            // Indexer assignment overwrites an entry left behind when the earlier unregister
            // failed, where Add would throw.
            MicBoostCallbackHandles[hMicBoost] = hCallback;
            // AHandle is only written on success; on failure the caller's value is left unchanged.
            AHandle = hMicBoost;
            return true;
        }

        public bool UnregisterMicBoostCallback(IntPtr AHandle)
        {
            IntPtr hCallback;
            // False for a handle never registered here or when the native call fails; in the
            // failing case the entry stays in the map.
            if (!MicBoostCallbackHandles.TryGetValue(AHandle, out hCallback) ||
                !Succeeded(MeltazoLegacy.CSCTUnregisterMicBoostControlChangeCallback(hCallback), "UnregisterMicBoostControlChangeCallback"))
                return false;
            // Removed only after the native unregister has succeeded.
            MicBoostCallbackHandles.Remove(AHandle);
            return true;
        }

        /// <summary>
        /// Mic boost range and step in dB
        /// </summary>
        public bool GetMicBoostInfo(IntPtr AHandle, ref float AMinValue, ref float AMaxValue, ref float ASteppingDelta)
        {
            return Succeeded(MeltazoLegacy.CSCTGetMicBoostInfo(AHandle, ref AMinValue, ref AMaxValue, ref ASteppingDelta), "GetMicBoostInfo");
        }

        /// <summary>
        /// Mic boost in dB (0 on failure)
        /// </summary>
        public float GetMicBoostValue(IntPtr AHandle)
        {
            float flValue = 0;
            return Succeeded(MeltazoLegacy.CSCTGetMicBoostValue(AHandle, ref flValue), "GetMicBoostValue") ? flValue : 0;
        }

        public bool SetMicBoostValue(IntPtr AHandle, float AValue)
        {
            return Succeeded(MeltazoLegacy.CSCTSetMicBoostValue(AHandle, AValue), "SetMicBoostValue");
        }

        private static bool Succeeded(MeltazoLegacy.CTAUDENDPOINTRESULT AResult, string AFunction)
        {
            // Every wrapper funnels its result through here, so failures show only in the debug
            // log.
            if (AResult == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                return true;
            Util.PrintDebug("Error: CTAudioLibrary " + AFunction + " " + AResult);
            return false;
        }
    }
}
