/*
 * Tests for the audio-endpoint layer, run through one shared CTAudioLibrary plus direct native
 * calls. They cover the endpoint IDs, the default-playback change event, master volume and mute
 * callbacks, the mic boost range, the monitoring controls and the speaker white-noise test, and
 * they check that unknown IDs and handles are refused. Each callback test registers a delegate,
 * changes values inside try, then unregisters in finally. GC.KeepAlive keeps the delegate
 * reachable until unregistration. A last change after that proves no further calls arrive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;
using static Meltazo.MeltazoLegacy;

namespace Meltazo.Tests
{
    // The audio-endpoint layer on the native stand-in (its state is process-wide, hence one class)
    public class AudioEndpointTests
    {
        private const CTAUDENDPOINTRESULT Success = CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        private const CTPARTSUBTYPE MonitoringVolume = CTPARTSUBTYPE.CTPARTSUBTYPE_MonitoringVolume;
        private const string UnknownID = "{0.0.0.00000000}.{00000000-0000-0000-0000-000000000000}";

        // One for the process, as in the program (the native library keeps its callback)
        private static readonly CTAudioLibrary AudioLib = new CTAudioLibrary();
        /// <summary>
        /// Read once when the class is initialised. Every test compares against these two IDs, so
        /// the microphone and playback endpoints must already exist when the library is created.
        /// </summary>
        private static readonly string MicID = AudioLib.RecordingEndpointID, PlaybackID = AudioLib.PlaybackEndpointID;

        // The stand-in's way to change the OS default, as the user does in Windows ("" : another sound device)
        [DllImport("CTAudEndpoint", EntryPoint = "CTSetDefaultPlaybackEndpointID", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetDefaultPlaybackEndpointID(string AEndpointID);

        [Fact]
        public void EndpointIDs_AreTheAdaptersPlaybackMicrophoneAndLineIn()
        {
            // The line-in ID is looked up by adapter name. An adapter name the layer does not know
            // gives an empty string, as the last assertion shows.
            string szLineInID = MalLgcyLib.GetLineInEndpointID(AudioLib.AdapterName);
            // The playback ID and the two capture IDs start with different prefixes. The
            // microphone and line-in share their prefix yet are still distinct endpoints.
            Assert.StartsWith("{0.0.0.00000000}.{", PlaybackID);
            Assert.StartsWith("{0.0.1.00000000}.{", MicID);
            Assert.StartsWith("{0.0.1.00000000}.{", szLineInID);
            Assert.NotEqual(MicID, szLineInID);
            Assert.Equal("", MalLgcyLib.GetLineInEndpointID("Other Sound Card"));
        }

        [Fact]
        public void ActivePlaybackEndpoint_FollowsTheDefaultDeviceWithTheEvent()
        {
            int nChanges = 0;
            // Counts every change event. The handler is removed before the count is checked, so
            // later tests cannot add to it.
            ActivePlaybackEndpointChangedNotify handler = () => nChanges++;
            AudioLib.ActivePlaybackEndpointChanged += handler;
            Ok(CSCTSetDefaultPlaybackEndpointID(""));
            Assert.Equal("", AudioLib.ActivePlaybackEndpointID);
            // Switching back to PlaybackID both produces the second event and leaves the default
            // as the other tests expect it.
            Ok(CSCTSetDefaultPlaybackEndpointID(PlaybackID));
            Assert.Equal(PlaybackID, AudioLib.ActivePlaybackEndpointID);
            AudioLib.ActivePlaybackEndpointChanged -= handler;
            // Two default changes give exactly two events, one per switch.
            Assert.Equal(2, nChanges);
        }

        [Fact]
        public void MasterVolumeAndMute_AreStoredAndReportedToTheCallbackUntilUnregistered()
        {
            var data = new CTREGISTERVOLUMEPROC_DATA();
            float[] aflChannels = null;
            int nCalls = 0;
            // Copies the struct, and uiChannels floats from pflChannelVolumesArray, while still
            // inside the callback. The assertions then work on managed copies.
            PFNCTREGISTERVOLUMEPROC proc = (pData, lUserData) =>
            {
                nCalls++;
                data = Marshal.PtrToStructure<CTREGISTERVOLUMEPROC_DATA>(pData);
                aflChannels = new float[data.uiChannels];
                Marshal.Copy(data.pflChannelVolumesArray, aflChannels, 0, aflChannels.Length);
                return Success;
            };
            IntPtr hCallback = IntPtr.Zero;
            Assert.True(AudioLib.RegisterMasterVolumeCallback(MicID, proc, ref hCallback));
            try
            {
                Assert.True(AudioLib.SetMasterVolumeLevel(MicID, 40));
                Assert.True(AudioLib.SetMasterVolumeMute(MicID, true));
                // Level and mute are read back from storage, independent of the callback.
                Assert.Equal((40f, true), (AudioLib.GetMasterVolumeLevel(MicID), AudioLib.GetMasterVolumeMute(MicID)));
                Assert.Equal((MicID, 40f, true), (data.lpcwszAudEndpointID, data.flMasterVolume, data.fMuted));
                // With the level at 40, each of the two channels reports 40.
                Assert.Equal(new[] { 40f, 40f }, aflChannels);
            }
            finally
            {
                AudioLib.UnregisterMasterVolumeCallback(hCallback);
                GC.KeepAlive(proc);
            }
            // The set still succeeds after unregistration. nCalls stays at 2, one call for the
            // level change and one for the mute change.
            Assert.True(AudioLib.SetMasterVolumeLevel(MicID, 60));
            Assert.Equal(2, nCalls);
        }

        [Fact]
        public void MicBoost_OnTheMicrophoneOnly_HasItsRangeAndCallsBackUntilUnregistered()
        {
            var lstData = new List<(CTREGISTERCONTROLCHANGEPROC_DATA, IntPtr)>();
            PFNCTREGISTERCONTROLCHANGEPROC proc = Recorder(lstData);
            IntPtr hMicBoost = IntPtr.Zero;
            float flMin = -1, flMax = -1, flStep = -1;
            // Registration on the line-in endpoint is refused, so mic boost exists on the
            // microphone only.
            Assert.False(AudioLib.RegisterMicBoostCallback(MalLgcyLib.GetLineInEndpointID(AudioLib.AdapterName), proc, ref hMicBoost));
            Assert.True(AudioLib.RegisterMicBoostCallback(MicID, proc, ref hMicBoost));
            try
            {
                Assert.True(AudioLib.GetMicBoostInfo(hMicBoost, ref flMin, ref flMax, ref flStep));
                // The range is 0 to 30 in steps of 10. The value 20 set below lies inside it.
                Assert.Equal((0f, 30f, 10f), (flMin, flMax, flStep));
                Assert.True(AudioLib.SetMicBoostValue(hMicBoost, 20));
                Assert.Equal(20f, AudioLib.GetMicBoostValue(hMicBoost));
                var (data, _) = Assert.Single(lstData);
                // The boost change is reported with the VolumeOfAudioEndpoint subtype and the
                // microphone's ID.
                Assert.Equal((MicID, CTPARTSUBTYPE.CTPARTSUBTYPE_VolumeOfAudioEndpoint), (data.lpcwszAudEndpointID, data.subtypePart));
            }
            finally
            {
                AudioLib.UnregisterMicBoostCallback(hMicBoost);
                GC.KeepAlive(proc);
            }
            // The handle still accepts a value after its callback is removed. The list keeps its
            // single entry, so no call arrived.
            Assert.True(AudioLib.SetMicBoostValue(hMicBoost, 10));
            Assert.Single(lstData);
        }

        [Fact]
        public void MonitoringControls_StoreTheirLevelAndCallBackWithThePlaybackEndpointUntilUnregistered()
        {
            var lstData = new List<(CTREGISTERCONTROLCHANGEPROC_DATA, IntPtr)>();
            PFNCTREGISTERCONTROLCHANGEPROC proc = Recorder(lstData);
            IntPtr[] ahMon = OpenMonitoringControls();
            IntPtr hCallback = IntPtr.Zero;
            float flLevel = 0;
            // The callback is registered on the second handle only, and that handle is passed as
            // user data. The recorded user data therefore shows which control fired.
            Ok(CSCTRegisterMonitoringControlChangeCallback(ahMon[1], MonitoringVolume, proc, ahMon[1], ref hCallback));
            try
            {
                // Setting the first control gives no recorded call, because only the second handle
                // has a callback.
                Ok(CSCTSetVolumeLevelUniformOfMonitoringControl(ahMon[0], true, 0.75f, ref AudioLib.CTKaraokeMicVolGUID));
                Ok(CSCTSetVolumeLevelUniformOfMonitoringControl(ahMon[1], true, 0.25f, ref AudioLib.CTKaraokeMicVolGUID));
                Ok(CSCTGetHighestVolumeLevelOfMonitoringControl(ahMon[1], true, ref flLevel));
                // The reading is 0.25, not the 0.75 set on the first control, so levels are kept
                // per handle.
                Assert.Equal(0.25f, flLevel);
                var (data, lUserData) = Assert.Single(lstData);
                // The callback carries the playback endpoint's ID, not a handle-specific ID.
                Assert.Equal((PlaybackID, MonitoringVolume, ahMon[1]), (data.lpcwszAudEndpointID, data.subtypePart, lUserData));
            }
            finally
            {
                CSCTUnregisterMonitoringControlChangeCallback(hCallback);
                GC.KeepAlive(proc);
            }
            // This change comes after unregistration, so the list must still hold one entry.
            Ok(CSCTSetVolumeLevelUniformOfMonitoringControl(ahMon[1], true, 0.5f, ref AudioLib.CTKaraokeMicVolGUID));
            Assert.Single(lstData);
        }

        [Fact]
        public void SpeakerWhiteNoiseTest_RunsOnItsChannelsUntilStopped()
        {
            // Starts the test on channel mask 0x2 for 30 seconds.
            WhiteNoiseTest(CTSPEAKERTEST_Start, 0x2, 30);
            var controls = WhiteNoiseTest(CTSPEAKERTEST_Query);
            Assert.Equal(0x2u, controls.dwChannelMask);
            // The query reports 29 or 30, which allows for one second passing between start and
            // query.
            Assert.InRange(controls.usDurationInSeconds, (ushort)29, (ushort)30);
            WhiteNoiseTest(CTSPEAKERTEST_Stop);
            controls = WhiteNoiseTest(CTSPEAKERTEST_Query);
            // After Stop, a query returns a zero mask and a zero duration.
            Assert.Equal((0u, (ushort)0), (controls.dwChannelMask, controls.usDurationInSeconds));
        }

        [Fact]
        public void UnknownEndpointOrHandle_Fails()
        {
            // Every path here must fail: the wrapper's set, open, white-noise test and closing a
            // handle that no open call produced.
            var collection = new CTHANDLECOLLECTION();
            var controls = new stSpeakerWhiteNoiseTestControls { bControl = CTSPEAKERTEST_Query };
            Assert.False(AudioLib.SetMasterVolumeLevel(UnknownID, 50));
            Assert.NotEqual(Success, CSCTOpenMonitoringControl(UnknownID, 0, ref collection));
            Assert.NotEqual(Success, CSCTSpeakerWhiteNoiseTest(UnknownID, ref controls));
            Assert.NotEqual(Success, CSCTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(new IntPtr(1)));
        }

        private static void Ok(CTAUDENDPOINTRESULT AResult) => Assert.Equal(Success, AResult);

        /// <summary>
        /// Copies dwCount handles out of the native handle array. Exactly two must come back, which
        /// the monitoring test relies on when it uses indexes 0 and 1.
        /// </summary>
        private static IntPtr[] OpenMonitoringControls()
        {
            var collection = new CTHANDLECOLLECTION();
            Ok(CSCTOpenMonitoringControl(PlaybackID, 0, ref collection));
            IntPtr[] ahMon = new IntPtr[collection.dwCount];
            Marshal.Copy(collection.pHandleArray, ahMon, 0, ahMon.Length);
            Assert.Equal(2, ahMon.Length);
            return ahMon;
        }

        private static PFNCTREGISTERCONTROLCHANGEPROC Recorder(List<(CTREGISTERCONTROLCHANGEPROC_DATA, IntPtr)> ALst)
        {
            // Each call is stored as a copy of the struct together with the user data. This lets
            // tests count calls and inspect their contents afterwards.
            return (pData, lUserData) => { ALst.Add((Marshal.PtrToStructure<CTREGISTERCONTROLCHANGEPROC_DATA>(pData), lUserData)); return Success; };
        }

        /// <summary>
        /// Mask and duration default to 0 for Query and Stop. The struct is passed by ref and
        /// returned as the native call left it, so a Query returns the current state.
        /// </summary>
        private static stSpeakerWhiteNoiseTestControls WhiteNoiseTest(byte AControl, uint AChannelMask = 0, ushort ADuration = 0)
        {
            var controls = new stSpeakerWhiteNoiseTestControls { bControl = AControl, dwChannelMask = AChannelMask, usDurationInSeconds = ADuration };
            Ok(CSCTSpeakerWhiteNoiseTest(PlaybackID, ref controls));
            return controls;
        }
    }
}
