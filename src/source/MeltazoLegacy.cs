/*
 * Native entry points of the audio-endpoint library, with the structures, result codes and
 * callback signatures they exchange. Every import uses the Cdecl convention and UTF-16 strings,
 * and returns a CTAUDENDPOINTRESULT that callers compare with Success. Output strings come back in
 * char arrays supplied by the caller, with the capacity passed alongside. Mic-boost and monitoring
 * handles are opened first and then passed to the get, set and register calls. Callbacks are
 * registered with a managed delegate and a user value, and each registration hands back a handle
 * through its last argument.
 */
using System;
using System.Runtime.InteropServices;

namespace Meltazo
{
    /// <summary>
    /// P/Invoke declarations for the driver's audio-endpoint library (CTAudEndpoint)
    /// </summary>
    public static class MeltazoLegacy
    {
        /// <summary>
        /// This is the library name without an extension; the loader looks for it on the first call
        /// into any import, and if the library cannot be loaded that call throws
        /// DllNotFoundException.
        /// </summary>
        private const string CTAudEndpointDll = "CTAudEndpoint";

        /// <summary>
        /// Buffer size (in characters) for the strings the library hands out
        /// </summary>
        public const int CTAUDENDPOINT_MAXSTRINGCHARS = 260;

        // stSpeakerWhiteNoiseTestControls.bControl
        public const byte CTSPEAKERTEST_Stop = 0;
        public const byte CTSPEAKERTEST_Start = 1;
        /// <summary>
        /// With Query, the library fills the controls structure with the test's progress instead of
        /// starting or stopping the test.
        /// </summary>
        public const byte CTSPEAKERTEST_Query = 2;

        public enum CTAUDENDPOINTRESULT
        {
            /// <summary>
            /// Only Success (0) means the call did its work; callers such as GetEndpointID treat
            /// every other value as a failure and fall back to an empty result.
            /// </summary>
            CTAUDENDPOINTRESULT_Success = 0,
            CTAUDENDPOINTRESULT_Failure = 1,
            CTAUDENDPOINTRESULT_InvalidParameter = 2,
            CTAUDENDPOINTRESULT_NotFound = 3,
            CTAUDENDPOINTRESULT_NotSupported = 4
        }

        public enum CTPARTSUBTYPE
        {
            /// <summary>
            /// This tells a control-change callback which part changed, and the same value is
            /// passed when registering for monitoring changes.
            /// </summary>
            CTPARTSUBTYPE_VolumeOfAudioEndpoint = 1,
            CTPARTSUBTYPE_MonitoringVolume = 2
        }

        public enum CTENDPOINTKIND
        {
            /// <summary>
            /// Passed to CTGetAdapterEndpointID to choose which of the adapter's endpoints is
            /// returned.
            /// </summary>
            CTENDPOINTKIND_Playback = 0,
            CTENDPOINTKIND_Microphone = 1,
            CTENDPOINTKIND_LineIn = 2
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTHANDLECOLLECTION
        {
            /// <summary>
            /// dwCount is the number of handles at pHandleArray; that array is in native memory and
            /// has to be read one IntPtr at a time, since the marshaler does not copy it.
            /// </summary>
            public uint dwCount;
            public IntPtr pHandleArray;
        }

        /// <summary>
        /// Data of the volume callback (volumes in percent)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERVOLUMEPROC_DATA
        {
            /// <summary>
            /// LPWStr makes the marshaler read the id as a pointer to a null-terminated UTF-16
            /// string when the structure is copied out of native memory.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpcwszAudEndpointID;
            public uint uiChannels;
            public IntPtr pflChannelVolumesArray;
            public float flMasterVolume;
            /// <summary>
            /// With the Bool setting, this field is marshaled as a 4-byte Win32 BOOL, so the fields
            /// keep the same offsets as in the native structure.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool fMuted;
        }

        /// <summary>
        /// Data of the control-change callback (mic boost, monitoring)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERCONTROLCHANGEPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpcwszAudEndpointID;
            public CTPARTSUBTYPE subtypePart;
        }

        /// <summary>
        /// The first argument points to a CTREGISTERVOLUMEPROC_DATA. A delegate passed as one of
        /// these callback types must stay referenced for as long as it is registered, because the
        /// garbage collector does not see the native reference.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERVOLUMEPROC(IntPtr pCTRegisterVolumeProcData, int lparamUserData);

        /// <summary>
        /// The first argument points to a CTREGISTERCONTROLCHANGEPROC_DATA, which can be copied out
        /// with Marshal.PtrToStructure.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERCONTROLCHANGEPROC(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData);

        /// <summary>
        /// Default playback endpoint changed; the id (UTF-16) is empty when another sound device became the default
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate CTAUDENDPOINTRESULT PFNCTDEFAULTPLAYBACKENDPOINTCHANGEPROC(IntPtr lpcwszAudEndpointID, IntPtr lparamUserData);

        // Adapter and its endpoints
        [DllImport(CTAudEndpointDll, EntryPoint = "CTGetAdapterInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetAdapterInfo([Out] char[] szHardwareID, uint cchHardwareID, [Out] char[] szAdapterName, uint cchAdapterName);

        /// <summary>
        /// cchEndpointID is the capacity of szEndpointID in characters, and the [Out] attribute
        /// makes the filled characters visible in the managed array after the call.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTGetAdapterEndpointID", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetAdapterEndpointID(string AAdapterName, CTENDPOINTKIND AKind, [Out] char[] szEndpointID, uint cchEndpointID);

        // Default playback endpoint of the OS
        [DllImport(CTAudEndpointDll, EntryPoint = "CTGetDefaultPlaybackEndpointID", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetDefaultPlaybackEndpointID([Out] char[] szEndpointID, uint cchEndpointID);

        /// <summary>
        /// phCallback receives the handle of the new registration.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTRegisterDefaultPlaybackEndpointChangeCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTRegisterDefaultPlaybackEndpointChangeCallback(PFNCTDEFAULTPLAYBACKENDPOINTCHANGEPROC AProc, IntPtr lparamUserData, ref IntPtr phCallback);

        // Master volume (percent) and mute
        [DllImport(CTAudEndpointDll, EntryPoint = "CTGetMasterVolumeLevel", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetMasterVolumeLevel(string AEndpointID, ref float pflLevel);

        /// <summary>
        /// The level here is a percentage, as the group comment says, unlike the 0.0-1.0 scalar
        /// that the monitoring calls use.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTSetMasterVolumeLevel", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTSetMasterVolumeLevel(string AEndpointID, float flLevel);

        /// <summary>
        /// A bool without MarshalAs is marshaled as a 4-byte BOOL, which is the platform-invoke
        /// default.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTGetMasterVolumeMute", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetMasterVolumeMute(string AEndpointID, ref bool pbMuted);

        [DllImport(CTAudEndpointDll, EntryPoint = "CTSetMasterVolumeMute", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTSetMasterVolumeMute(string AEndpointID, bool bMuted);

        /// <summary>
        /// The handle written to phCallback is the one that CTUnregisterVolumeCallback takes.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTRegisterVolumeCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTRegisterVolumeCallback(string AEndpointID, PFNCTREGISTERVOLUMEPROC AProc, int lparamUserData, ref IntPtr phCallback);

        [DllImport(CTAudEndpointDll, EntryPoint = "CTUnregisterVolumeCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTUnregisterVolumeCallback(IntPtr hCallback);

        // Mic boost (dB)
        [DllImport(CTAudEndpointDll, EntryPoint = "CTOpenMicBoostControl", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTOpenMicBoostControl(string AEndpointID, ref IntPtr phMicBoost);

        /// <summary>
        /// This returns the boost range in dB and its step; for example, min 0, max 30 and step 10
        /// would allow 0, 10, 20 and 30.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTGetMicBoostInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetMicBoostInfo(IntPtr hMicBoost, ref float pflMin, ref float pflMax, ref float pflStep);

        [DllImport(CTAudEndpointDll, EntryPoint = "CTGetMicBoostValue", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetMicBoostValue(IntPtr hMicBoost, ref float pflValue);

        /// <summary>
        /// hMicBoost comes from CTOpenMicBoostControl for the same endpoint.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTSetMicBoostValue", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTSetMicBoostValue(IntPtr hMicBoost, float flValue);

        [DllImport(CTAudEndpointDll, EntryPoint = "CTRegisterMicBoostControlChangeCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTRegisterMicBoostControlChangeCallback(IntPtr hMicBoost, PFNCTREGISTERCONTROLCHANGEPROC AProc, IntPtr lparamUserData, ref IntPtr phCallback);

        [DllImport(CTAudEndpointDll, EntryPoint = "CTUnregisterMicBoostControlChangeCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTUnregisterMicBoostControlChangeCallback(IntPtr hCallback);

        // Monitoring controls of the playback endpoint (level scalar 0.0-1.0)
        [DllImport(CTAudEndpointDll, EntryPoint = "CTOpenMonitoringControl", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTOpenMonitoringControl(string AEndpointID, uint dwFlags, ref CTHANDLECOLLECTION pCollection);

        /// <summary>
        /// Closes a monitoring control handle
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(IntPtr hMonitoring);

        /// <summary>
        /// bScalar selects the 0.0-1.0 scalar form named in the group comment above.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTGetHighestVolumeLevelOfMonitoringControl", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetHighestVolumeLevelOfMonitoringControl(IntPtr hMonitoring, bool bScalar, ref float pflLevel);

        /// <summary>
        /// The Guid is passed by reference, so the library receives a pointer to its 16 bytes.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTSetVolumeLevelUniformOfMonitoringControl", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTSetVolumeLevelUniformOfMonitoringControl(IntPtr hMonitoring, bool bScalar, float flLevel, ref Guid pguidEventContext);

        /// <summary>
        /// subtypePart selects which part's changes reach AProc, and the same value comes back in
        /// the callback data.
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTRegisterMonitoringControlChangeCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTRegisterMonitoringControlChangeCallback(IntPtr hMonitoring, CTPARTSUBTYPE subtypePart, PFNCTREGISTERCONTROLCHANGEPROC AProc, IntPtr lparamUserData, ref IntPtr phCallback);

        [DllImport(CTAudEndpointDll, EntryPoint = "CTUnregisterMonitoringControlChangeCallback", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTUnregisterMonitoringControlChangeCallback(IntPtr hCallback);

        /// <summary>
        /// White-noise speaker test: bControl CTSPEAKERTEST_Stop/Start/Query; a query returns the channels still playing and the seconds left
        /// </summary>
        [DllImport(CTAudEndpointDll, EntryPoint = "CTSpeakerWhiteNoiseTest", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTSpeakerWhiteNoiseTest(string AEndpointID, ref stSpeakerWhiteNoiseTestControls AControls);
    }
}
