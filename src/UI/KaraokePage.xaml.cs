/*
 * Shows and edits microphone audio settings in a WPF page: vocal and line-in mic volume and mute,
 * mic boost, monitoring levels, hardware profile modes, mic type selection, and per-mic effects
 * such as voice FX, EQ, smart volume, reverb and pitch shift. Every feature has an Initialize
 * step, which decides visibility and ranges from what the driver reports, and an Update step,
 * which reads current values into the controls. InitializePage runs all of them once, and
 * UpdateFeature later refreshes a single control ID pushed from outside. User changes flow back
 * out through event handlers that write to MalCtrl, AudioLibrary or MeltazoLegacy. The shared
 * bUpdateUI flag is raised while code writes to controls, so those handlers do not echo
 * programmatic values back to the device. Native volume, boost and monitoring callbacks are
 * registered on handles held in fields, reach the UI through Dispatcher.BeginInvoke, and are
 * released in UnloadPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Timers;
using CTSoundCore;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Interaction logic for KaraokePage.xaml
    /// </summary>
    public partial class KaraokePage : MeltazoPage
    {
        /// <summary>
        /// Parameter access by MeltazoControlID. InitializeMicrophoneConfig and
        /// InitializeMicMonitoring check it for null; the other members call it directly.
        /// </summary>
        private MeltazoControl MalCtrl;
        /// <summary>
        /// Supplies the recording and playback endpoint IDs, the adapter name, and the master
        /// volume and mic boost get, set and register calls used by the volume and boost panels.
        /// </summary>
        private CTAudioLibrary AudioLibrary;
        /// <summary>
        /// May be null. Each use is guarded: when it is null the mode panel collapses,
        /// IsRecordingMode returns false, and the mode and restore buttons do nothing.
        /// </summary>
        private MeltazoHWProfile HWProfileMgr;
        /// <summary>
        /// Page cursor captured when a profile load starts; it is put back as the override when the
        /// matching ProfileLoadCompleted arrives.
        /// </summary>
        private Cursor LastCursor;
        /// <summary>
        /// Set once from HWProfileMgr.SupportShowBusyCursor in InitializeKaraokeMode; it decides
        /// whether every later ProfileLoadStarted shows the wait cursor.
        /// </summary>
        private bool ChangeProfileLoadCursor = false;
        /// <summary>
        /// True only between a ProfileLoadStarted that overrode the cursor and the next
        /// ProfileLoadCompleted, so a completion without a matching start leaves the cursor
        /// untouched.
        /// </summary>
        private bool RestoreToLastCursor = false;
        //Indicates if the UI is being update (when changing profile or values)
        private bool bUpdateUI = false;
        //Indicates if this is the first launch
        private bool bFirstLaunch = true;
        //Used to for notify missed update recording devices
        private bool RecordingDevicesNotify = false;
        //The current enpoint IDs (for the vocal mic and instrument mic)
        private string CurrentRecordingEndptID = "{0.0.0.00000000}.{00000000-0000-0000-0000-000000000000}";
        /// <summary>
        /// These two fields track the endpoints whose master-volume callbacks are registered. The
        /// Initialize methods re-register only when the library reports a different ID. The volume
        /// callback and its UI handler compare incoming endpoint IDs against these fields to route
        /// events to row 1 (recording) or row 2 (line-in).
        /// </summary>
        private string CurrentInstrumentMicEndptID = "{0.0.0.00000000}.{00000000-0000-0000-0000-000000000000}";

        //Callbacks and variables to handle volume change
        private MeltazoLegacy.PFNCTREGISTERVOLUMEPROC MicMasterVolumeCallbackProc;
        /// <summary>
        /// The native-callback delegates are created once in the constructor and kept in fields, so
        /// the same instance is passed on every registration and stays reachable while the page
        /// exists. The volume delegate is shared by the vocal and instrument registrations.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC MicControlChangeCallbackProc;
        /// <summary>
        /// IntPtr.Zero means not registered. The Unregister helpers reset a handle to zero only
        /// when the library reports success, so a failed unregister keeps the handle for the next
        /// attempt.
        /// </summary>
        private IntPtr MicMasterVolumeHandle = IntPtr.Zero;//Vocal mic master mute
        private IntPtr InstruMicMasterVolumeHandle = IntPtr.Zero;//Instrumen mic master mute
        /// <summary>
        /// Also passed to GetMicBoostInfo, GetMicBoostValue and SetMicBoostValue;
        /// InitializeMicBoostInfo and UpdateMicBoost do nothing while it is zero.
        /// </summary>
        private IntPtr MicBoostChangeHandle = IntPtr.Zero;//Vocal mic boost

        /// <summary>
        /// Set once CSCTOpenMonitoringControl returns at least two handles. From then on the
        /// monitoring sliders use the OS handles, and UpdateMicMonitoringLevel ignores the
        /// MeltazoControl level IDs. OnMonitoringControlChangeCallback drops events while this is
        /// false.
        /// </summary>
        private bool bOSMicMonitoring = false;
        /// <summary>
        /// The first and second handles of the monitoring collection. Each is also the user-data
        /// value given at callback registration, which is how HandleMonitoringControlChangeCallback
        /// learns which slider to refresh.
        /// </summary>
        private IntPtr OSMic1MonitoringHandle = IntPtr.Zero;
        private IntPtr OSMic2MonitoringHandle = IntPtr.Zero;
        /// <summary>
        /// Registration handles from CSCTRegisterMonitoringControlChangeCallback. They are
        /// unregistered before their monitoring handles are closed.
        /// </summary>
        private IntPtr OSMic1MonitoringCallbackHandle = IntPtr.Zero;
        private IntPtr OSMic2MonitoringCallbackHandle = IntPtr.Zero;
        /// <summary>
        /// Registered twice, once for each OS mic monitoring handle, with the handle itself as user
        /// data.
        /// </summary>
        private MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC MonitoringControlChangeCallbackProc;
        
        //Callback methods after the Meltazo Control values has changed.
        private MeltazoControlValueChangedNotify OnMeltazoControlValueChanged;

        /// <summary>
        /// Default constructor
        /// </summary>
        public KaraokePage(MeltazoControl ACtrl, CTAudioLibrary AudioLib, MeltazoHWProfile AHWProfileMgr)
        {
            // InitializeComponent must run first so that named controls such as ctrlPitchShift
            // exist before their events are subscribed below. No hardware state is read here; that
            // waits for InitializePage.
            InitializeComponent();
            MalCtrl = ACtrl;
            AudioLibrary = AudioLib;
            HWProfileMgr = AHWProfileMgr;
            if (HWProfileMgr != null)
            {
                // Profile status events drive mode-button selection, recording-mode visibility and
                // the busy cursor (see OnMeltazoHWProfileStatusChanged).
                HWProfileMgr.MeltazoHWProfileStatusChanged += new MeltazoHWProfileStatusChangedEventHandler(OnMeltazoHWProfileStatusChanged);
            }
            MicMasterVolumeCallbackProc = new MeltazoLegacy.PFNCTREGISTERVOLUMEPROC(OnMicMasterVolumeCallback);
            MicControlChangeCallbackProc = new MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC(OnMicControlChangeCallback);
            MonitoringControlChangeCallbackProc = new MeltazoLegacy.PFNCTREGISTERCONTROLCHANGEPROC(OnMonitoringControlChangeCallback);
            // The pitch knob reports changes through its own delegate rather than a routed event,
            // and OnPitchShiftValueChanged forwards each value to MalCtrl.
            ctrlPitchShift.PitchShiftValueChanged += new PitchShiftValueChangedNotify(OnPitchShiftValueChanged);
        }

        /// <summary>
        /// Reset this page
        /// </summary>
        public override void ResetPage(bool AUpdateNow)
        {
            // With AUpdateNow true the page is rebuilt immediately. With false, bFirstLaunch is
            // re-armed, so UpdateFeature ignores pushes until the next Loaded event runs
            // InitializePage.
            if (AUpdateNow)
            {
                bFirstLaunch = false;
                InitializePage();
            }
            else
            {
                bFirstLaunch = true;
            }
        }

        /// <summary>
        /// Update the features
        /// </summary>
        public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
        {
            // Until the first initialization the controls hold no device state, so single-control
            // refreshes would be wasted; InitializePage reads every value anyway.
            if (bFirstLaunch)
            {
                Util.PrintDebug("KaraokePage: Do not need to update");
                return;
            }

            // Saving and restoring the previous flag, instead of clearing it, keeps an outer
            // suppression active when this runs inside another update.
            bool lastUpdate = bUpdateUI;
            bUpdateUI = true;
            // Each ID is routed to the narrowest refresh that covers it. IDs with no case here
            // only reach the OnMeltazoControlValueChanged notification below.
            switch (AID)
            {
                case MeltazoControlID.MixerDirectMonitorLineIn1Enable:
                case MeltazoControlID.MixerDirectMonitorMasterMicEnable:
                    UpdateMicMonitoringEnable(AID);
                    break;

                case MeltazoControlID.MixerDirectMonitorMic1Level:
                case MeltazoControlID.MixerDirectMonitorMic2Level:
                    UpdateMicMonitoringLevel(AID);
                    break;

                case MeltazoControlID.PitchShiftFactor:
                    UpdatePitchShift();
                    break;

                case MeltazoControlID.MicrophoneMasterMute:
                    UpdateMicMasterMute();
                    break;

                // A change to the source or type enumeration rebuilds the combo box items before
                // selecting, because the set of offered types may have changed.
                case MeltazoControlID.MicrophoneConfigEnumSource:
                case MeltazoControlID.MicrophoneConfigEnumType:
                    InitializeMicrophoneConfig();
                    UpdateMicrophoneConfig();
                    break;

                case MeltazoControlID.MicrophoneConfigMic1Type:
                    UpdateMicrophoneConfig1();
                    break;

                case MeltazoControlID.MicrophoneConfigMic2Type:
                    UpdateMicrophoneConfig2();
                    break;

                // Voice FX & Enable Updates
                case MeltazoControlID.MicVoiceFXEnable:
                // Enable and active-preset IDs map one-to-one onto cases in UpdateMicVoiceFXID, so
                // AID is passed unchanged.
                case MeltazoControlID.MicVoiceFXActivePreset:
                    UpdateMicVoiceFXID(AID);
                    break;

                // Enum Controls, updates active preset as well
                case MeltazoControlID.MicVoiceFXEnumPreset:
                // Enumerating, saving and removing all change the preset list, so they share the
                // EnumPreset refresh, which rebuilds the combo box and then reselects the active
                // preset.
                case MeltazoControlID.MicVoiceFXSavePreset:
                case MeltazoControlID.MicVoiceFXRemovePreset:
                    UpdateMicVoiceFXID(MeltazoControlID.MicVoiceFXEnumPreset);
                    break;

                case MeltazoControlID.Mic2VoiceFXEnable:
                case MeltazoControlID.Mic2VoiceFXActivePreset:
                    UpdateMicVoiceFXID(AID);
                    break;

                case MeltazoControlID.Mic2VoiceFXEnumPreset:
                case MeltazoControlID.Mic2VoiceFXSavePreset:
                case MeltazoControlID.Mic2VoiceFXRemovePreset:
                    UpdateMicVoiceFXID(MeltazoControlID.Mic2VoiceFXEnumPreset);
                    break;

                // Smart Volume
                case MeltazoControlID.MicSmrtVolEnable:
                // UpdateMicSmartVolumeID decides from AID whether the checkbox or the slider of
                // mic 1 or mic 2 is refreshed.
                case MeltazoControlID.MicSmrtVolValue:
                    UpdateMicSmartVolumeID(AID);
                    break;
                case MeltazoControlID.Mic2SmrtVolEnable:
                case MeltazoControlID.Mic2SmrtVolValue:
                    UpdateMicSmartVolumeID(AID);
                    break;

                // EQ & Enable
                case MeltazoControlID.MicEQEnable:
                // EQ IDs follow the voice FX pattern: enable and active preset go through as they
                // are, and list-changing IDs become EnumPreset.
                case MeltazoControlID.MicEQActivePreset:
                    UpdateMicEQID(AID);
                    break;
                case MeltazoControlID.MicEQEnumPreset:
                case MeltazoControlID.MicEQSavePreset:
                case MeltazoControlID.MicEQRemovePreset:
                    UpdateMicEQID(MeltazoControlID.MicEQEnumPreset);
                    break;
                case MeltazoControlID.Mic2EQEnable:
                case MeltazoControlID.Mic2EQActivePreset:
                    UpdateMicEQID(AID);
                    break;
                case MeltazoControlID.Mic2EQEnumPreset:
                case MeltazoControlID.Mic2EQSavePreset:
                case MeltazoControlID.Mic2EQRemovePreset:
                    UpdateMicEQID(MeltazoControlID.Mic2EQEnumPreset);
                    break;

                // Reverb & Enable
                case MeltazoControlID.MicReverbEnable:
                // Reverb has a single row, so only Mic IDs appear here; there are no Mic2 reverb
                // IDs.
                case MeltazoControlID.MicReverbActivePreset:
                    UpdateMicReverbID(AID);
                    break;
                case MeltazoControlID.MicReverbEnumPreset:
                case MeltazoControlID.MicReverbSavePreset:
                case MeltazoControlID.MicReverbRemovePreset:
                    UpdateMicReverbID(MeltazoControlID.MicReverbEnumPreset);
                    break;

                case MeltazoControlID.MicVIPSourceSelect:
                    // When the page cannot refresh now, RecordingDevicesNotify records the pending
                    // change, and KaraokePg_Loaded replays this ID with AUpdateNow true.
                    if (AUpdateNow == false)
                    {
                        //Update Recording Device and controls status later
                        RecordingDevicesNotify = true;
                    }
                    else
                    {
                        UpdateRecordingDevices();
                        RecordingDevicesNotify = false;
                    }
                    break;
            }

            // OnMeltazoControlValueChanged is handed by ref to MicEQDialog.ShowDialogWith. It is
            // invoked for every ID that gets past the bFirstLaunch check, whether or not a case
            // above handled it.
            if (OnMeltazoControlValueChanged != null) OnMeltazoControlValueChanged(AID);

            bUpdateUI = lastUpdate;
        }

        /// <summary>
        /// The page has been loaded and can update the UI now
        /// </summary>
        private void KaraokePg_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is raised each time the page joins a loaded tree. Only the first time, or the
            // first after ResetPage(false), does the full initialization; later loads only replay
            // a recording-device change that UpdateFeature deferred.
            if (bFirstLaunch)
            {
                bFirstLaunch = false;
                //Initialize the page only for the first launch.
                //Will do the update from Display Windows (when the window is activated)
                InitializePage();
            }
            else
            {
                //Update the recording device's status when it's first loaded and changed
                    if (RecordingDevicesNotify) UpdateFeature(MeltazoGroupID.MicrophoneLineIn, MeltazoControlID.MicVIPSourceSelect, true);
            }
        }

        /// <summary>
        /// Unload the page
        /// </summary>
        public override void UnloadPage()
        {
            //Only call this method once
            UnregisterMicMasterVolumeCallback();
            // Releases the four native registrations. Each helper skips a zero handle, so a
            // registration that was released successfully is not touched again.
            UnregisterInstruMicMasterVolumeCallback();
            UnregisterMicBoostCallback();
            UnregisterOSMicMonitoringVolumeChangeCallback();
        }

        /// <summary>
        /// Reset resource (unload the page)
        /// </summary>
        private void UnregisterMicMasterVolumeCallback()
        {
            // Only a successful unregister clears the handle. On failure it is kept, and the next
            // InitializeVocalMicVolume call tries again before registering a new endpoint.
            if (MicMasterVolumeHandle != IntPtr.Zero)
            {
                if (AudioLibrary.UnregisterMasterVolumeCallback(MicMasterVolumeHandle))
                {
                    MicMasterVolumeHandle = IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// Reset resource (unload the page)
        /// </summary>
        private void UnregisterInstruMicMasterVolumeCallback()
        {
            // Same rule as the vocal helper, applied to the line-in registration.
            if (InstruMicMasterVolumeHandle != IntPtr.Zero)
            {
                if (AudioLibrary.UnregisterMasterVolumeCallback(InstruMicMasterVolumeHandle))
                {
                    InstruMicMasterVolumeHandle = IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// Reset resource (unload the page)
        /// </summary>
        private void UnregisterMicBoostCallback()
        {
            if (MicBoostChangeHandle != IntPtr.Zero)
            {
                // Boost uses its own unregister call on the library, separate from the
                // master-volume one.
                if (AudioLibrary.UnregisterMicBoostCallback(MicBoostChangeHandle))
                {
                    MicBoostChangeHandle = IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// Reset OS Mic monitoring resource (unload the page)
        /// Also destroy the controls' callbacks
        /// </summary>
        private void UnregisterOSMicMonitoringVolumeChangeCallback()
        {
            // Callback registrations are removed before their monitoring handles are closed. Each
            // of the four steps checks its own result, so a failure on one handle does not stop
            // the rest.
            if (OSMic1MonitoringCallbackHandle != IntPtr.Zero)
            {
                if (MeltazoLegacy.CSCTUnregisterMonitoringControlChangeCallback(OSMic1MonitoringCallbackHandle)
                    == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    OSMic1MonitoringCallbackHandle = IntPtr.Zero;
                }
            }
            // Closing succeeds independently of the callback step above; the monitoring handle is
            // zeroed only if the close call reports success.
            if (OSMic1MonitoringHandle != IntPtr.Zero)
            {
                if (MeltazoLegacy.CSCTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(OSMic1MonitoringHandle)
                    == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    OSMic1MonitoringHandle = IntPtr.Zero;
                }
            }
            if (OSMic2MonitoringCallbackHandle != IntPtr.Zero)
            {
                if (MeltazoLegacy.CSCTUnregisterMonitoringControlChangeCallback(OSMic2MonitoringCallbackHandle)
                    == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    OSMic2MonitoringCallbackHandle = IntPtr.Zero;
                }
            }
            if (OSMic2MonitoringHandle != IntPtr.Zero)
            {
                if (MeltazoLegacy.CSCTCloseMasterVolumeForTheOutputVolumeOfAudioInputEndpoint(OSMic2MonitoringHandle)
                    == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    OSMic2MonitoringHandle = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Process the HW Profile status changed events waiting from profile manager to inform the UI
        /// </summary>
        private void OnMeltazoHWProfileStatusChanged(Object Sender, MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            // ProfileSelectedChanged reselects the mode button and shows or hides the
            // recording-mode controls. The load started/completed pair brackets the busy cursor.
            switch (AID)
            {
                case MeltazoHWProfileStatusID.ProfileSelectedChanged:
                    UpdateKaraokeMode();
                    break;
                case MeltazoHWProfileStatusID.ProfileLoadStarted:
                    //Display the wait cursor for profile's change
                    if (ChangeProfileLoadCursor == true)
                    {
                        // Mouse.OverrideCursor applies application-wide, so the page's own cursor
                        // is saved to put back when loading completes.
                        LastCursor = this.Cursor;
                        RestoreToLastCursor = true;
                        //Save the last cursor and force to display the busy cursor
                        Mouse.OverrideCursor = Cursors.Wait;
                    }
                    break;
                case MeltazoHWProfileStatusID.ProfileLoadCompleted:
                    //Restore the wait cursor after profile changed
                    if (RestoreToLastCursor == true)
                    {
                        // Clearing the flag first turns a second ProfileLoadCompleted into a
                        // no-op, such as the one ctrlKModeBar_ModeButtonClick raises after a
                        // failed selection.
                        RestoreToLastCursor = false;
                        Mouse.OverrideCursor = LastCursor;
                    }
                    break;
            }
        }

        /// <summary>
        /// Callback for vocal mic master volume changed
        /// </summary>
        private MeltazoLegacy.CTAUDENDPOINTRESULT OnMicMasterVolumeCallback(IntPtr CTRegisterVolumeProcData, int lparamUserData)
        {
            // Copies the native callback data into a managed struct. From then on, the endpoint
            // ID, master level and mute flag read by the UI handler are managed values.
            MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA pCTRegisterVolumeProcData = (MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA)Marshal.PtrToStructure(CTRegisterVolumeProcData, typeof(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA));
            // Events for any endpoint other than the two tracked ones are ignored. For example,
            // with vocal endpoint A and line-in B, a change on a third endpoint just returns
            // Success.
            if (pCTRegisterVolumeProcData.lpcwszAudEndpointID == CurrentRecordingEndptID ||
                pCTRegisterVolumeProcData.lpcwszAudEndpointID == CurrentInstrumentMicEndptID)
            {
                // A channel array sized from uiChannels receives a copy of the per-channel
                // volumes. The data is then queued to the UI thread with BeginInvoke, which
                // returns at once, so the caller is not held while the controls update.
                float[] channelVolumes = new float[pCTRegisterVolumeProcData.uiChannels];
                Marshal.Copy(pCTRegisterVolumeProcData.pflChannelVolumesArray, channelVolumes, 0, (int)pCTRegisterVolumeProcData.uiChannels);
                // Invoke the delegate for executing the functions in the main UI thread
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new AudioLibAVolumeCallbackHandle(this.HandleAudLibMasterVolumeCallback), pCTRegisterVolumeProcData, channelVolumes);
            }
            // Success is returned whether or not the event matched a tracked endpoint.
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        /// <summary>
        /// Handle the vocal mic master volume changes
        /// </summary>
        private void HandleAudLibMasterVolumeCallback(MeltazoLegacy.CTREGISTERVOLUMEPROC_DATA AData, float[] AflChannelVolumesArray)
        {
            // Raising bUpdateUI stops the slider ValueChanged handlers from sending the received
            // level straight back through SetMasterVolumeLevel; the previous flag is restored at
            // the end.
            bool last = bUpdateUI;
            bUpdateUI = true;
            Util.PrintDebug("Received Karaoke Master Volume");
            // The endpoint ID picks the row: the recording endpoint drives slider and mute 1, and
            // the line-in endpoint drives row 2.
            if (AData.lpcwszAudEndpointID == CurrentRecordingEndptID)
            {
                sldrKMicVolumeVol1.Value = AData.flMasterVolume;
                btnKMicVolumeMute1.IsChecked = AData.fMuted;
            }
            else if (AData.lpcwszAudEndpointID == CurrentInstrumentMicEndptID)
            {
                sldrKMicVolumeVol2.Value = AData.flMasterVolume;
                btnKMicVolumeMute2.IsChecked = AData.fMuted;
            }
            bUpdateUI = last;
        }

        /// <summary>
        /// Callback for microphone boost changed
        /// </summary>
        private MeltazoLegacy.CTAUDENDPOINTRESULT OnMicControlChangeCallback(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData)
        {
            // Only a change on the current recording endpoint with part subtype
            // CTPARTSUBTYPE_VolumeOfAudioEndpoint is forwarded. The UI handler then rereads the
            // boost value through MicBoostChangeHandle, so nothing else from the event data is
            // used.
            MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA ControlChangeProcData = (MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(pCTRegisterControlChangeProcData, typeof(MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA));
            if (ControlChangeProcData.lpcwszAudEndpointID == CurrentRecordingEndptID)
            {
                if (ControlChangeProcData.subtypePart == MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_VolumeOfAudioEndpoint)
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (MicBoostControlChangeCallbackFunction)this.HandleMicBoostControlChangeCallback);
                }
            }
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }
        //Mic boost        
        private delegate void MicBoostControlChangeCallbackFunction();
        /// <summary>
        /// Handle the microphone boost changes
        /// </summary>
        private void HandleMicBoostControlChangeCallback()
        {
            // The flag keeps sldrKMicBoost_ValueChanged from passing the programmatic value to
            // SetMicBoostValue.
            bUpdateUI = true;
            UpdateMicBoost();
            bUpdateUI = false;
        }

        /// <summary>
        /// Callback for OS Mics monitoring volume change
        /// </summary>
        private MeltazoLegacy.CTAUDENDPOINTRESULT OnMonitoringControlChangeCallback(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData)
        {
            // Events are dropped while OS monitoring is off. Otherwise only monitoring-volume
            // changes are queued to the UI thread, with the endpoint ID, the subtype and the user
            // data, which is the monitoring handle given at registration.
            if (!bOSMicMonitoring) return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;

            MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA ControlChangeProcData = (MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(pCTRegisterControlChangeProcData, typeof(MeltazoLegacy.CTREGISTERCONTROLCHANGEPROC_DATA));
            if (ControlChangeProcData.subtypePart == MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_MonitoringVolume)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (MonitoringControlChangeCallbackFunction)this.HandleMonitoringControlChangeCallback,
                    ControlChangeProcData.lpcwszAudEndpointID, ControlChangeProcData.subtypePart, lparamUserData);
            }
            return MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        // Monitoring
        private delegate void MonitoringControlChangeCallbackFunction(string AEndpointID, MeltazoLegacy.CTPARTSUBTYPE APARTSUBTYPE, IntPtr lparamUserData);

        /// <summary>
        /// Handle the monitoring volume change
        /// </summary>
        private void HandleMonitoringControlChangeCallback(string AEndpointID, MeltazoLegacy.CTPARTSUBTYPE APARTSUBTYPE, IntPtr lparamUserData)
        {
            // Only events for the current playback endpoint refresh a slider.
            // UpdateOSMicMonitoringLevel compares lparamUserData with the two stored handles to
            // choose slider 1 or 2.
            if (AEndpointID == AudioLibrary.PlaybackEndpointID)
            {
                bUpdateUI = true;
                UpdateOSMicMonitoringLevel(lparamUserData);
                bUpdateUI = false;
            }
        }

        /// <summary>
        /// Initialize the page
        /// </summary>
        private void InitializePage()
        {
            // Shows the wait cursor across a full initialize-then-update pass. The order matters,
            // because each Update step reads the Visibility that its Initialize step set.
            Cursor lastCursor = this.Cursor;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            
            InitializeControls();
            UpdateControls();
            
            Mouse.OverrideCursor = lastCursor;
        }

        /// <summary>
        /// Initialize the controls
        /// </summary>
        private void InitializeControls()
        {
            // InitializeMicVolume must run before InitializeMicBoost, because boost registers on
            // CurrentRecordingEndptID, which InitializeVocalMicVolume sets.
            bUpdateUI = true;

            InitializeKaraokeMode();
            InitializeMicMasterMute();
            InitializeMicrophoneConfig();
            InitializeMicVolume();            
            InitializeMicMonitoring();
            InitializeMicEQ();            
            InitializeMicSmartVolume();
            InitializeMicVoiceFX();
            InitializePitchShift();
            InitializeMicReverb();
            InitializeVocalRemoval();
            InitializeMicBoost();
            
            bUpdateUI = false;
        }

        /// <summary>
        /// Update all of the controls
        /// </summary>
        private void UpdateControls()
        {
            // bUpdateUI covers every control write in this pass, so none of the change handlers
            // send values back to the device while the page is populated.
            bUpdateUI = true;

            UpdateKaraokeMode();
            UpdateMicMasterMute();
            UpdateMicrophoneConfig();
            UpdateMicVolume();            
            UpdateMicMonitoring();
            UpdateMicEQ();            
            UpdateMicSmartVolume();
            UpdateMicVoiceFX();
            UpdatePitchShift();
            UpdateMicReverb();
            UpdateVocalRemoval();
            UpdateMicBoost();
            
            bUpdateUI = false;
        }

        #region  MicVolume Panel Methods
        /// <summary>
        /// Initializes the MIC controls depending on the MIC configuration.
        /// </summary>
        private void InitializeMicVolume()
        {
            // The panel collapses only when both rows are collapsed. For example, a registered
            // vocal endpoint with a failed line-in registration leaves the panel visible with row
            // 1 only.
            InitializeVocalMicVolume();
            InitializeInstrumentMicVolume();
            
            //The Microphone Volume Panel will be hidden if the visibility of two controls are collapsed 
            gridKMicVolume.Visibility = (gridKMicVolume1.Visibility == Visibility.Visible || gridKMicVolume2.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Update the recording devices' UI (for checking the device status / changed)
        /// </summary>
        private void UpdateRecordingDevices()
        {
            //Check if the device changed and update boost and volume controls
            string lastEndpointID = CurrentRecordingEndptID;
            // InitializeVocalMicVolume updates CurrentRecordingEndptID as a side effect, so
            // comparing against the saved value shows whether the recording device changed. Only
            // then are the volume values and the boost registration rebuilt for the new endpoint.
            InitializeVocalMicVolume();
            if (lastEndpointID != CurrentRecordingEndptID)
            {
                UpdateVocalMicVolume();
                InitializeMicBoost();
                UpdateMicBoost();
            }
        }

        /// <summary>
        /// Initializes the vocal MIC controls using the microphone volume API
        /// </summary>
        private void InitializeVocalMicVolume()
        {
            // Re-registration happens only when the library's recording endpoint differs from the
            // tracked one. An unchanged ID keeps the existing registration and row visibility.
            if (CurrentRecordingEndptID != AudioLibrary.RecordingEndpointID)
            {
                // The old registration is released before the field changes, so the handle always
                // belongs to the endpoint stored in the field.
                UnregisterMicMasterVolumeCallback();
                CurrentRecordingEndptID = AudioLibrary.RecordingEndpointID;
                // An empty endpoint ID skips registration and takes the failure branch, as does a
                // registration the library rejects. Under IsInternalTest the row keeps its current
                // visibility instead of collapsing.
                if (CurrentRecordingEndptID != "" &&
                    AudioLibrary.RegisterMasterVolumeCallback(CurrentRecordingEndptID, MicMasterVolumeCallbackProc, ref MicMasterVolumeHandle))
                {
                    gridKMicVolume1.Visibility = Visibility.Visible;
                }
                else
                {
                    if (MeltazoUtil.IsInternalTest() == false)
                        gridKMicVolume1.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Initializes the instrument mic controls using the microphone volume API
        /// </summary>
        private void InitializeInstrumentMicVolume()
        {
            // Same pattern for the line-in endpoint of the current adapter, registered with the
            // same callback delegate; the callback tells the two apart by endpoint ID.
            string lineInEndpointID = MalLgcyLib.GetLineInEndpointID(AudioLibrary.AdapterName);
            if (CurrentInstrumentMicEndptID != lineInEndpointID)
            {
                UnregisterInstruMicMasterVolumeCallback();
                CurrentInstrumentMicEndptID = lineInEndpointID;
                if (CurrentInstrumentMicEndptID != "" &&
                    AudioLibrary.RegisterMasterVolumeCallback(CurrentInstrumentMicEndptID, MicMasterVolumeCallbackProc, ref InstruMicMasterVolumeHandle))
                {
                    gridKMicVolume2.Visibility = Visibility.Visible;
                }
                else
                {
                    if (MeltazoUtil.IsInternalTest() == false)
                        gridKMicVolume2.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Update the vocal MIC controls
        /// </summary>
        private void UpdateMicVolume()
        {
            UpdateVocalMicVolume();
            UpdateInstrumentMicVolume();
        }

        /// <summary>
        /// Update the vocal control values
        /// </summary>
        private void UpdateVocalMicVolume()
        {
            // Row visibility stands in for a valid endpoint: a collapsed row reads no level or
            // mute for an endpoint that was never registered.
            if (gridKMicVolume1.Visibility == Visibility.Visible)
            {
                sldrKMicVolumeVol1.Value = AudioLibrary.GetMasterVolumeLevel(CurrentRecordingEndptID);
                btnKMicVolumeMute1.IsChecked = AudioLibrary.GetMasterVolumeMute(CurrentRecordingEndptID);
            }
        }
        /// <summary>
        /// Update the instrument control values
        /// </summary>
        private void UpdateInstrumentMicVolume()
        {
            if (gridKMicVolume2.Visibility == Visibility.Visible)
            {
                sldrKMicVolumeVol2.Value = AudioLibrary.GetMasterVolumeLevel(CurrentInstrumentMicEndptID);
                btnKMicVolumeMute2.IsChecked = AudioLibrary.GetMasterVolumeMute(CurrentInstrumentMicEndptID);
            }
        }
        #endregion

        #region  MicBoost Panel Methods
        /// <summary>
        /// Initializes the MIC controls using the microphone boost API
        /// </summary>
        private void InitializeMicBoost()
        {
            // Any old boost registration is dropped first, and a new one is made on
            // CurrentRecordingEndptID. On success the slider range is read before the value, so
            // the value is applied against the new range.
            UnregisterMicBoostCallback();

            if (AudioLibrary.RegisterMicBoostCallback(CurrentRecordingEndptID, MicControlChangeCallbackProc, ref MicBoostChangeHandle))
            {
                gridKMicBoost.Visibility = Visibility.Visible;
                InitializeMicBoostInfo();
                UpdateMicBoost();
            }
            else
            {
                if (MeltazoUtil.IsInternalTest() == false)
                    gridKMicBoost.Visibility = Visibility.Collapsed;                
            }
        }

        /// <summary>
        /// Initialize the microphone boost slider min/max and step values
        /// </summary>
        private void InitializeMicBoostInfo()
        {
            // Range and step come from the device. If GetMicBoostInfo fails, the slider keeps its
            // previous limits.
            if (MicBoostChangeHandle != IntPtr.Zero)
            {
                float MinValue = 0f;
                float MaxValue = 0f;
                float SteppingDelta = 0f;
                if (AudioLibrary.GetMicBoostInfo(MicBoostChangeHandle, ref MinValue, ref MaxValue, ref SteppingDelta))
                {
                    sldrKMicBoost.MinValue = MinValue;
                    sldrKMicBoost.MaxValue = MaxValue;
                    sldrKMicBoost.StepSize = SteppingDelta;
                }
            }
        }

        /// <summary>
        /// Update the microphone boost control value
        /// </summary>
        private void UpdateMicBoost()
        {
            // A zero handle means boost is unregistered, and the slider keeps its last value.
            if (MicBoostChangeHandle != IntPtr.Zero)
            {
                sldrKMicBoost.Value = AudioLibrary.GetMicBoostValue(MicBoostChangeHandle);                
            }
        }
        #endregion

        #region  Karaoke Mode Panel
        /// <summary>
        /// Initialize the karaoke mode
        /// </summary>
        private void InitializeKaraokeMode()
        {             
            // Each profile in the list is assigned to the mode button at its list index, labeled
            // with its upper-cased profile name and carrying the profile object.
            if (HWProfileMgr != null)
            {
                List<HWProfileObject> HWProfList = HWProfileMgr.GetHWProfileList();
                if (HWProfList.Count > 0)
                {
                    gridKModeSelect.Visibility = Visibility.Visible;
                    for (int i = 0; i < HWProfList.Count; i++)
                    {
                        HWProfileObject HWProf = HWProfList[i];
                        ctrlKModeBar.AssignModeButton(i, MeltazoHWProfileUtil.GetHWProfileName(HWProf.MainIndex, HWProf.SubIndex).ToUpper(), HWProf);
                    }
                }
                else
                {
                    // With no profiles, IsInternalTest fills four buttons with fixed labels and no
                    // profile object. The click handler requires a HWProfileObject, so these
                    // buttons select nothing.
                    if (MeltazoUtil.IsInternalTest())
                    {
                        gridKModeSelect.Visibility = Visibility.Visible;
                        //Assign all of the mode button as karaoke mode
                        ctrlKModeBar.AssignModeButton(0, MeltazoUtil.GetResourceString("resStrProfileKaraoke").ToUpper(), null);
                        ctrlKModeBar.AssignModeButton(1, MeltazoUtil.GetResourceString("resStrProfileChat").ToUpper(), null);
                        ctrlKModeBar.AssignModeButton(2, MeltazoUtil.GetResourceString("resStrProfileBroadcast").ToUpper(), null);
                        ctrlKModeBar.AssignModeButton(3, MeltazoUtil.GetResourceString("resStrProfileRecording").ToUpper(), null);
                    }
                    else
                    {
                        gridKModeSelect.Visibility = Visibility.Collapsed;
                    }
                }
                // Read once here; every later ProfileLoadStarted uses this value.
                ChangeProfileLoadCursor = HWProfileMgr.SupportShowBusyCursor();
            }
            else
            {
                gridKModeSelect.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Update karaoke mode
        /// </summary>
        private void UpdateKaraokeMode()
        {
            if (HWProfileMgr != null)
            {
                // A failed SelectModeButton only logs; the recording-mode controls are still shown
                // or hidden for the current profile.
                HWProfileObject HWProf = HWProfileMgr.CurrentHWProfile;
                if (ctrlKModeBar.SelectModeButton(HWProf) == false)
                    Util.PrintDebug("Active profile can not be found");
                ShowHideRecordingModeControls();
            }
        }

        private bool IsRecordingMode()
        {
            // Recording mode is identified by one fixed MainIndex and SubIndex pair on the current
            // profile. With a manager but no current profile the result follows IsInternalTest,
            // and with no manager it is false.
            if (HWProfileMgr != null)
            {
                HWProfileObject hwProfile = HWProfileMgr.CurrentHWProfile;
                if (hwProfile != null)
                    return ((hwProfile.MainIndex == 66) && (hwProfile.SubIndex == 4));
                else
                    return MeltazoUtil.IsInternalTest();
            }
            else
                return false;
        }

        private void ShowHideRecordingModeControls()
        {
            // Hidden rather than Collapsed keeps the layout space of the volume and listen
            // wrappers. The mic type combo boxes appear only in recording mode and only when they
            // hold more than one choice.
            if (IsRecordingMode())
            {
                gridKMicVolVisibleCtrl.Visibility = Visibility.Visible;
                gridKMicListenVisibleCtrl.Visibility = Visibility.Visible;
                ShowHideMicrophoneConfigControls(cboxKMicSelect1, txtKMicSelect1, true);
                ShowHideMicrophoneConfigControls(cboxKMicSelect2, txtKMicSelect2, true);
            }
            else
            {
                gridKMicVolVisibleCtrl.Visibility = Visibility.Hidden;
                gridKMicListenVisibleCtrl.Visibility = Visibility.Hidden;
                ShowHideMicrophoneConfigControls(cboxKMicSelect1, txtKMicSelect1, false);
                ShowHideMicrophoneConfigControls(cboxKMicSelect2, txtKMicSelect2, false);
            }
        }
        #endregion

        #region KMic Config Methods
        /// <summary>
        /// Initialize the microphone master mute setting using the MeltazoControl API
        /// </summary>
        private void InitializeMicMasterMute()
        {
            MeltazoUtil.ValidateControl(MeltazoControlID.MicrophoneMasterMute, gridKMicMasterMute);
        }

        /// <summary>
        /// Update the microphone master mute setting from the MeltazoControl API
        /// </summary>
        private void UpdateMicMasterMute()
        {
            if (gridKMicMasterMute.Visibility == Visibility.Visible)
            {
                MeltazoUtil.UpdateToggleButtonValue(MeltazoControlID.MicrophoneMasterMute, btnKMicMasterMute);
            }
        }
        #endregion

        #region OS Mic Config Methods
        /// <summary>
        /// Initialize the microphone configuration settings using the MeltazoControl API
        /// </summary>
        private void InitializeMicrophoneConfig()
        {
            bool bDetectMic1 = false, bDetectMic2 = false;

            // Rebuilds both type combo boxes from the driver's source list. Each source maps to
            // the Mic1 or Mic2 row, and any other source is skipped by continue. bDetectMic1 and
            // bDetectMic2 record which rows get shown.
            if ((MalCtrl != null) && MalCtrl.ValidateFeature((CTSoundCore._etFeature)eMeltazoFeatureID.MicLineMicConfig))
            {
                cboxKMicSelect1.Items.Clear();
                cboxKMicSelect2.Items.Clear();

                List<_stMicrophoneConfigSourceInfo> lstMicSource = new List<_stMicrophoneConfigSourceInfo>();
                if (MalCtrl.GetMicrophoneConfigSourceList(MeltazoControlID.MicrophoneConfigEnumSource, lstMicSource))
                {
                    for (int i = 0; i < lstMicSource.Count; i++)
                    {
                        ComboBox cboxKMicSelect;
                        TextBlock txtKMicSelect;
                        uint nSupportTypeBitmask = 0;

                        switch (lstMicSource[i].source)
                        {
                            case _etMicrophoneConfigSource.CTMICROPHONECONFIGSOURCE_Mic1:
                                cboxKMicSelect = cboxKMicSelect1;
                                txtKMicSelect = txtKMicSelect1;
                                bDetectMic1 = true;
                                break;
                            case _etMicrophoneConfigSource.CTMICROPHONECONFIGSOURCE_Mic2:
                                cboxKMicSelect = cboxKMicSelect2;
                                txtKMicSelect = txtKMicSelect2;
                                bDetectMic2 = true;
                                break;
                            default:
                                continue;
                        }

                        // The supported-type bitmask for the source decides which items are added,
                        // each carrying its type value. A mask with both the vocal and instrument
                        // bits gives two items. A single bit gives one item, and
                        // ShowHideMicrophoneConfigControls then shows the text label instead of
                        // the combo box.
                        if (MalCtrl.GetMicrophoneConfigTypeBitmask(MeltazoControlID.MicrophoneConfigEnumType, lstMicSource[i].source, ref nSupportTypeBitmask))
                        {
                            if ((nSupportTypeBitmask & (ulong)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Vocal) == (ulong)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Vocal)
                            {
                                MeltazoUtil.AddComboBoxItem(cboxKMicSelect, MeltazoUtil.GetResourceString("resStrVocalMic"), (UInt32)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Vocal);
                            }
                            if ((nSupportTypeBitmask & (ulong)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Instrument) == (ulong)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Instrument)
                            {
                                MeltazoUtil.AddComboBoxItem(cboxKMicSelect, MeltazoUtil.GetResourceString("resStrInstrumentMic"), (UInt32)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Instrument);
                            }
                        }

                        // The combo box or label choice is made for each source right after its
                        // items are added, using the current recording-mode state.
                        ShowHideMicrophoneConfigControls(cboxKMicSelect, txtKMicSelect, IsRecordingMode());
                    }

                    gridKMicSelect1.Visibility = bDetectMic1 ? Visibility.Visible : Visibility.Collapsed;
                    gridKMicSelect2.Visibility = bDetectMic2 ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    //No MeltazoControl Enum API on legacy drivers, so add selection items manually for UI display
                    if (MeltazoUtil.IsInternalTest())
                    {
                        // These plain strings carry no Tag, so SelectMicrophoneConfigType never
                        // selects one. cboxKMicSelect_SelectionChanged also writes nothing for
                        // them, because its ComboBoxItem cast throws inside the try.
                        cboxKMicSelect1.Items.Add(MeltazoUtil.GetResourceString("resStrVocalMic"));
                        cboxKMicSelect1.Items.Add(MeltazoUtil.GetResourceString("resStrInstrumentMic"));
                        txtKMicSelect1.Visibility = Visibility.Collapsed;
                        bDetectMic1 = true;
                        cboxKMicSelect2.Items.Add(MeltazoUtil.GetResourceString("resStrVocalMic"));
                        cboxKMicSelect2.Items.Add(MeltazoUtil.GetResourceString("resStrInstrumentMic"));
                        txtKMicSelect2.Visibility = Visibility.Collapsed;
                        bDetectMic2 = true;
                    }
                }
            }

            // The group shows if either row was detected. When MalCtrl is null or the feature is
            // not validated, both flags stay false and the group collapses.
            gridKMicSelect.Visibility = (bDetectMic1 || bDetectMic2) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowHideMicrophoneConfigControls(ComboBox AComboBox, TextBlock ATextBlock, bool ARecordingMode)
        {
            // Exactly one of the pair is visible. The combo box needs more than one item and
            // recording mode; in every other case the read-only label shows the current type.
            if (AComboBox.Items.Count > 1 && ARecordingMode)
            {
                AComboBox.Visibility = Visibility.Visible;
                ATextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                AComboBox.Visibility = Visibility.Collapsed;
                ATextBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Update the microphone configuration setting from the MeltazoControl API
        /// </summary>
        private void UpdateMicrophoneConfig()
        {
            UpdateMicrophoneConfig1();
            UpdateMicrophoneConfig2();
        }

        private void UpdateMicrophoneConfig1()
        {
            // Applies Mic1's current type to both the combo box and the label. A failed read
            // clears the selection and the label rather than leaving a stale value.
            if (gridKMicSelect1.Visibility == Visibility.Visible)
            {
                UInt32 nMicType = 0;
                MeltazoControlID MicControlID = MeltazoControlID.MicrophoneConfigMic1Type;
                if (MalCtrl.GetParamInt(MicControlID, out nMicType))
                {
                    SelectMicrophoneConfigType(cboxKMicSelect1, nMicType);
                    txtKMicSelect1.Text = GetMicrophoneConfigText(nMicType);
                }
                else
                {
                    cboxKMicSelect1.SelectedIndex = -1;
                    txtKMicSelect1.Text = "";
                }
            }
        }

        private void UpdateMicrophoneConfig2()
        {
            // UpdateMic2ConfigControlsUI runs on both branches with whatever nMicType holds after
            // the read, so Mic2's layout is reset on a failed read too.
            if (gridKMicSelect2.Visibility == Visibility.Visible)
            {
                UInt32 nMicType = 0;
                MeltazoControlID MicControlID = MeltazoControlID.MicrophoneConfigMic2Type;
                if (MalCtrl.GetParamInt(MicControlID, out nMicType))
                {
                    SelectMicrophoneConfigType(cboxKMicSelect2, nMicType);
                    txtKMicSelect2.Text = GetMicrophoneConfigText(nMicType);
                }
                else
                {
                    cboxKMicSelect2.SelectedIndex = -1;
                    txtKMicSelect2.Text = "";
                }
                UpdateMic2ConfigControlsUI(nMicType);
            }
        }

        private void UpdateMic2ConfigControlsUI(UInt32 AMicType)
        {
            // An instrument on Mic2 reveals its volume and listen wrappers and disables Mic2's EQ,
            // smart volume and voice FX groups. Any other type reverses all five settings.
            if (AMicType == (UInt32)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Instrument)
            {
                gridKMicVol2VisibleCtrl.Visibility = Visibility.Visible;
                gridKMicListenInstVisibleCtrl.Visibility = Visibility.Visible;
                gridKMicEQ2.IsEnabled = false;
                gridKMicSmrtVol2.IsEnabled = false;
                gridKMicVoiceFX2.IsEnabled = false;
            }
            else
            {
                gridKMicVol2VisibleCtrl.Visibility = Visibility.Hidden;
                gridKMicListenInstVisibleCtrl.Visibility = Visibility.Hidden;
                gridKMicEQ2.IsEnabled = true;
                gridKMicSmrtVol2.IsEnabled = true;
                gridKMicVoiceFX2.IsEnabled = true;
            }            
        }

        private void SelectMicrophoneConfigType(ComboBox AComboBox, UInt32 AMicType)
        {
            // Scans for the first ComboBoxItem whose Tag unboxes to the requested type. If none
            // matches, the current selection is left as it is.
            for (Int32 i = 0; i < AComboBox.Items.Count; i++)
            {

                if (AComboBox.Items[i] is ComboBoxItem &&
                    (UInt32)(AComboBox.Items[i] as ComboBoxItem).Tag == AMicType)
                {
                    AComboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        private string GetMicrophoneConfigText(UInt32 AMicType)
        {
            // Any value that is neither vocal nor instrument gives an empty label.
            switch (AMicType)
            {
                default: return "";
                case (UInt32)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Vocal: return MeltazoUtil.GetResourceString("resStrVocalMic");
                case (UInt32)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Instrument: return MeltazoUtil.GetResourceString("resStrInstrumentMic");
            }
        }
        #endregion

        #region KMic Monitoring Methods
        /// <summary>
        /// Initialize the microphone monitoring settings using the MeltazoControl API
        /// </summary>
        private void InitializeMicMonitoring()
        {
            bool bMonitorMic1 = false, bMonitorMic2 = false, bMonitorListenVocal = false, bMonitorListenInst = false;

            // Two sources shape this panel. The MeltazoControl direct-monitor source list decides
            // which level rows and listen checkboxes exist. The OS monitoring controls on the
            // playback endpoint decide whether the level sliders use OS handles instead of
            // MeltazoControl level IDs.
            if ((MalCtrl != null) &&
                MalCtrl.ValidateFeature((CTSoundCore._etFeature)eMeltazoFeatureID.MonitoringVolume))
            {
                List<_stDirectMonitorInputSourceInfo> lstMonitorSource = new List<_stDirectMonitorInputSourceInfo>();
                if (MalCtrl.GetDirectMonitorInputSourceList(MeltazoControlID.MixerEnumDirectMonitorSource, lstMonitorSource))
                {
                    for (int i = 0; i < lstMonitorSource.Count; i++)
                    {
                        switch (lstMonitorSource[i].source)
                        {
                            case CTSoundCore._etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_Mic1:
                                bMonitorMic1 = true;
                                break;
                            case CTSoundCore._etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_Mic2:
                                bMonitorMic2 = true;
                                break;
                            case CTSoundCore._etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_MasterMic:
                                bMonitorListenVocal = true;
                                break;
                            case CTSoundCore._etDirectMonitorInputSource.CTDIRECTMONITORINPUTSOURCE_LineIn1:
                                bMonitorListenInst = true;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // When enumeration fails, IsInternalTest shows every row and checkbox.
                    if (MeltazoUtil.IsInternalTest())
                    {
                        bMonitorMic1 = true;
                        bMonitorMic2 = true;
                        bMonitorListenVocal = true;
                        bMonitorListenInst = true;
                    }
                }
            }

            // Also Initialize OS Audio Monitoring
            UnregisterOSMicMonitoringVolumeChangeCallback();
            // Any earlier OS monitoring registration is released just above, so re-initialization
            // does not stack callbacks on the same handles.
            uint dwFlags = 0x0;
            MeltazoLegacy.CTHANDLECOLLECTION pCollection = new MeltazoLegacy.CTHANDLECOLLECTION();
            if (MeltazoLegacy.CSCTOpenMonitoringControl(AudioLibrary.PlaybackEndpointID, dwFlags, ref pCollection) == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                // The native collection is copied into a managed array of dwCount handles. For
                // example, dwCount 2 gives slots 0 and 1, which become Mic1 and Mic2. Fewer than
                // two handles leaves OS monitoring off.
                IntPtr[] hMonitoringArray = new IntPtr[pCollection.dwCount];
                Marshal.Copy(pCollection.pHandleArray, hMonitoringArray, 0, (int)pCollection.dwCount);
                if (hMonitoringArray.Length >= 2 /* Expecting two handles */)
                {
                    bOSMicMonitoring = true;
                    OSMic1MonitoringHandle = hMonitoringArray[0];
                    OSMic2MonitoringHandle = hMonitoringArray[1];

                    IntPtr hCallback = IntPtr.Zero;
                    // Each handle is registered with itself as user data, so the callback can
                    // report which mic changed. A failed registration leaves that callback handle
                    // zero while the monitoring handle stays open, so the slider can still write
                    // levels.
                    if (MeltazoLegacy.CSCTRegisterMonitoringControlChangeCallback(OSMic1MonitoringHandle,
                        MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_MonitoringVolume,
                        MonitoringControlChangeCallbackProc, OSMic1MonitoringHandle, ref hCallback)
                        == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    {
                        OSMic1MonitoringCallbackHandle = hCallback;
                    }
                    else
                    {
                        OSMic1MonitoringCallbackHandle = IntPtr.Zero;
                    }
                    if (MeltazoLegacy.CSCTRegisterMonitoringControlChangeCallback(OSMic2MonitoringHandle,
                        MeltazoLegacy.CTPARTSUBTYPE.CTPARTSUBTYPE_MonitoringVolume,
                        MonitoringControlChangeCallbackProc, OSMic2MonitoringHandle, ref hCallback)
                        == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                    {
                        OSMic2MonitoringCallbackHandle = hCallback;
                    }
                    else
                    {
                        OSMic2MonitoringCallbackHandle = IntPtr.Zero;
                    }
                }
            }

            // Rows follow the source list, not the OS handles. With OS monitoring on, the slider
            // gets a fixed 0–100 scale; otherwise its range comes from the MeltazoControl level
            // ID. The row's mute button is collapsed in both cases.
            if (bMonitorMic1)
            {
                gridKMicInputVol1.Visibility = Visibility.Visible;
                if (bOSMicMonitoring)
                {
                    InitializeOSMicVolSlider(OSMic1MonitoringHandle, sldrKMicInputVol1);
                }
                else
                {
                    MeltazoUtil.InitializeSlider(MeltazoControlID.MixerDirectMonitorMic1Level, sldrKMicInputVol1);
                }
                btnKMicInputVolMute1.Visibility = Visibility.Collapsed;
            }
            else
                gridKMicInputVol1.Visibility = Visibility.Collapsed;

            if (bMonitorMic2)
            {
                gridKMicInputVol2.Visibility = Visibility.Visible;
                if (bOSMicMonitoring)
                {
                    InitializeOSMicVolSlider(OSMic2MonitoringHandle, sldrKMicInputVol2);
                }
                else
                {
                    MeltazoUtil.InitializeSlider(MeltazoControlID.MixerDirectMonitorMic2Level, sldrKMicInputVol2);
                }
                btnKMicInputVolMute2.Visibility = Visibility.Collapsed;
            }
            else
                gridKMicInputVol2.Visibility = Visibility.Collapsed;

            // Each container collapses only when all of its members are absent.
            gridKMicInputVolume.Visibility = (bMonitorMic1 || bMonitorMic2) ? Visibility.Visible : Visibility.Collapsed;
            ckboxKMicListenVocal.Visibility = bMonitorListenVocal ? Visibility.Visible : Visibility.Collapsed;
            ckboxKMicListenInstrument.Visibility = bMonitorListenInst ? Visibility.Visible : Visibility.Collapsed;
            gridKMicListen.Visibility = (bMonitorListenVocal || bMonitorListenInst) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Fixed percentage scale from 0 to 100 in steps of 1, defaulting to 0. A zero handle hides
        /// only the slider, leaving its row visible.
        /// </summary>
        public static void InitializeOSMicVolSlider(IntPtr AHandle, CTSlider ASlider)
        {
            if (AHandle != IntPtr.Zero)
            {
                ASlider.Visibility = Visibility.Visible;
                ASlider.MinValue = 0;
                ASlider.MaxValue = 100;
                ASlider.DefaultValue = 0;
                ASlider.StepSize = 1;
            }
            else
            {
                ASlider.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Update the microphone monitoring settings from the MeltazoControl API
        /// </summary>
        private void UpdateMicMonitoring()
        {
            // Each visible row reads from whichever backend InitializeMicMonitoring chose. The
            // listen checkboxes always read from MalCtrl.
            if (gridKMicInputVol1.Visibility == Visibility.Visible)
            {
                if (bOSMicMonitoring)
                {
                    UpdateOSMicMonitoringLevel(OSMic1MonitoringHandle);
                }
                else
                {
                    UpdateMicMonitoringLevel(MeltazoControlID.MixerDirectMonitorMic1Level);
                }
            }
            if (gridKMicInputVol2.Visibility == Visibility.Visible)
            {
                if (bOSMicMonitoring)
                {
                    UpdateOSMicMonitoringLevel(OSMic2MonitoringHandle);
                }
                else
                {
                    UpdateMicMonitoringLevel(MeltazoControlID.MixerDirectMonitorMic2Level);
                }
            }
            if (ckboxKMicListenVocal.Visibility == Visibility.Visible)
                UpdateMicMonitoringEnable(MeltazoControlID.MixerDirectMonitorMasterMicEnable);
            if (ckboxKMicListenInstrument.Visibility == Visibility.Visible)
                UpdateMicMonitoringEnable(MeltazoControlID.MixerDirectMonitorLineIn1Enable);
        }

        private void UpdateMicMonitoringEnable(MeltazoControlID AID)
        {
            CheckBox ckboxKMicMonitoring;

            // Maps the ID to its checkbox and ignores other IDs. Value 1 is checked and any other
            // value unchecked; a failed read unchecks and disables the box, so a setting that
            // could not be read cannot be toggled.
            if (AID == MeltazoControlID.MixerDirectMonitorMasterMicEnable)
                ckboxKMicMonitoring = ckboxKMicListenVocal;
            else if (AID == MeltazoControlID.MixerDirectMonitorLineIn1Enable)
                ckboxKMicMonitoring = ckboxKMicListenInstrument;
            else
                return;

            UInt32 nEnable = 0;
            if (MalCtrl.GetParamInt(AID, out nEnable))
            {
                ckboxKMicMonitoring.IsChecked = (nEnable == 1);
                ckboxKMicMonitoring.IsEnabled = true;
            }
            else
            {
                ckboxKMicMonitoring.IsChecked = false;
                ckboxKMicMonitoring.IsEnabled = false;
            }
        }

        private void UpdateOSMicMonitoringLevel(IntPtr AHandle)
        {
            // The slider is chosen by comparing against the stored handles, so a handle that
            // matches neither is ignored.
            if (AHandle == IntPtr.Zero) return;

            CTSlider sldrKMicMonitoringVol;
            if (AHandle == OSMic1MonitoringHandle)
                sldrKMicMonitoringVol = sldrKMicInputVol1;
            else if (AHandle == OSMic2MonitoringHandle)
                sldrKMicMonitoringVol = sldrKMicInputVol2;
            else
                return;

            float fltMonitoringVolPCT = 0;
            // The level is multiplied by 100 to match the slider scale, the inverse of the
            // division in sldrKMicInputVolValueChanged, and 0.5 is added. For example, 0.734 gives
            // 73.9. A failed read shows 0.
            if (MeltazoLegacy.CSCTGetHighestVolumeLevelOfMonitoringControl(AHandle, true, ref fltMonitoringVolPCT)
                == MeltazoLegacy.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
            {
                sldrKMicMonitoringVol.Value = fltMonitoringVolPCT * 100.0f + 0.5f;
            }
            else
                sldrKMicMonitoringVol.Value = 0;
        }

        private void UpdateMicMonitoringLevel(MeltazoControlID AID)
        {
            // While OS monitoring is active, the MeltazoControl level IDs do not own the sliders,
            // so pushes for them from UpdateFeature are ignored.
            if (bOSMicMonitoring)
                return;

            CTSlider sldrKMicMonitoringVol;

            if (AID == MeltazoControlID.MixerDirectMonitorMic1Level)
                sldrKMicMonitoringVol = sldrKMicInputVol1;
            else if (AID == MeltazoControlID.MixerDirectMonitorMic2Level)
                sldrKMicMonitoringVol = sldrKMicInputVol2;
            else
                return;

            // A failed read sets the slider to 0 rather than keeping the old level.
            double fValue = 0;
            if (MalCtrl.GetParamDouble(AID, out fValue))
                sldrKMicMonitoringVol.Value = fValue;
            else
                sldrKMicMonitoringVol.Value = 0;
        }
        #endregion

        #region KMic Smart Volume Methods
        /// <summary>
        /// Initialize the microphone smart volume settings using the MeltazoControl API
        /// </summary>
        private void InitializeMicSmartVolume()
        {
            // Each row's visibility after ValidateControl decides whether its slider range is
            // initialized. The group collapses when both rows are collapsed.
            MeltazoUtil.ValidateControl(MeltazoControlID.MicSmrtVolEnable, gridKMicSmrtVol1);
            if (gridKMicSmrtVol1.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.MicSmrtVolValue, sldrKMicSmrtVol1);
            }

            MeltazoUtil.ValidateControl(MeltazoControlID.Mic2SmrtVolEnable, gridKMicSmrtVol2);
            if (gridKMicSmrtVol2.Visibility == Visibility.Visible)
            {
                MeltazoUtil.InitializeSlider(MeltazoControlID.Mic2SmrtVolValue, sldrKMicSmrtVol2);
            }

            gridKMicSmrtVol.Visibility = (gridKMicSmrtVol1.Visibility == Visibility.Visible ||
                                           gridKMicSmrtVol2.Visibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Update the microphone smart volume settings from the MeltazoControl API
        /// </summary>
        private void UpdateMicSmartVolume()
        {
            UpdateMicSmartVolumeMic1();
            UpdateMicSmartVolumeMic2();
        }

        private void UpdateMicSmartVolumeMic1()
        {
            // Enable and value are read only for a visible row; a hidden row keeps whatever the
            // controls held.
            if (gridKMicSmrtVol1.Visibility == Visibility.Visible)
            {
                UpdateMicSmartVolumeID(MeltazoControlID.MicSmrtVolEnable);
                UpdateMicSmartVolumeID(MeltazoControlID.MicSmrtVolValue);
            }
        }

        private void UpdateMicSmartVolumeMic2()
        {
            if (gridKMicSmrtVol2.Visibility == Visibility.Visible)
            {
                UpdateMicSmartVolumeID(MeltazoControlID.Mic2SmrtVolEnable);
                UpdateMicSmartVolumeID(MeltazoControlID.Mic2SmrtVolValue);
            }
        }

        private void UpdateMicSmartVolumeID(MeltazoControlID AID)
        {
            // Enable IDs go through MeltazoUtil.UpdateCheckboxValue. Value IDs are read directly,
            // and a failed read leaves the slider at its current value.
            double fValue;
            switch (AID)
            {
                case MeltazoControlID.MicSmrtVolEnable:
                    MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicSmrtVol1);
                    break;
                case MeltazoControlID.MicSmrtVolValue:
                    if (MalCtrl.GetParamDouble(AID, out fValue))
                        sldrKMicSmrtVol1.Value = fValue;
                    break;
                case MeltazoControlID.Mic2SmrtVolEnable:
                    MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicSmrtVol2);
                    break;
                case MeltazoControlID.Mic2SmrtVolValue:
                    if (MalCtrl.GetParamDouble(AID, out fValue))
                        sldrKMicSmrtVol2.Value = fValue;
                    break;
            }
        }
        #endregion

        #region KMic VoiceFX Methods
        /// <summary>
        /// Initialize the microphone voice FX settings using the MeltazoControl API
        /// </summary>
        private void InitializeMicVoiceFX()
        {
            // A mic's per-row button is collapsed whenever its row is visible. The group shows if
            // either row is visible.
            bool bDetect = false;

            MeltazoUtil.ValidateControl(MeltazoControlID.MicVoiceFXEnable, gridKMicVoiceFX1);
            if (gridKMicVoiceFX1.Visibility == Visibility.Visible)
            {
                bDetect = true;
                btnKMicVoiceFX1.Visibility = Visibility.Collapsed;                
            }

            MeltazoUtil.ValidateControl(MeltazoControlID.Mic2VoiceFXEnable, gridKMicVoiceFX2);
            if (gridKMicVoiceFX2.Visibility == Visibility.Visible)
            {
                bDetect = true;
                btnKMicVoiceFX2.Visibility = Visibility.Collapsed;                
            }

            gridKMicVoiceFX.Visibility = bDetect ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Update the microphone voice FX settings from the MeltazoControl API
        /// </summary>
        private void UpdateMicVoiceFX()
        {
            UpdateMicVoiceFX1();
            UpdateMicVoiceFX2();
        }

        private void UpdateMicVoiceFX1()
        {
            // Enable is read first, then the preset list is rebuilt with the active preset
            // selected.
            if (gridKMicVoiceFX1.Visibility == Visibility.Visible)
            {
                UpdateMicVoiceFXID(MeltazoControlID.MicVoiceFXEnable);
                UpdateMicVoiceFXID(MeltazoControlID.MicVoiceFXEnumPreset);
            }
        }

        private void UpdateMicVoiceFX2()
        {
            if (gridKMicVoiceFX2.Visibility == Visibility.Visible)
            {
                UpdateMicVoiceFXID(MeltazoControlID.Mic2VoiceFXEnable);
                UpdateMicVoiceFXID(MeltazoControlID.Mic2VoiceFXEnumPreset);
            }
        }

        private void UpdateMicVoiceFXID(MeltazoControlID AID)
        {
            // EnumPreset rebuilds the combo box and reselects the active preset only if the
            // rebuild reports success. ActivePreset only reselects among the existing items.
            switch (AID)
            {
                case MeltazoControlID.MicVoiceFXEnable:
                    MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicVoiceFX1);
                    break;
                case MeltazoControlID.Mic2VoiceFXEnable:
                    MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicVoiceFX2);
                    break;
                case MeltazoControlID.MicVoiceFXEnumPreset:
                    if (MeltazoUtil.InitializeVoiceFXPresetComboBox(cboxKMicVoiceFX1, AID))
                        MeltazoUtil.GetCurrentVoiceFXPreset(cboxKMicVoiceFX1, MeltazoControlID.MicVoiceFXActivePreset);
                    break;
                case MeltazoControlID.Mic2VoiceFXEnumPreset:
                    if (MeltazoUtil.InitializeVoiceFXPresetComboBox(cboxKMicVoiceFX2, AID))
                        MeltazoUtil.GetCurrentVoiceFXPreset(cboxKMicVoiceFX2, MeltazoControlID.Mic2VoiceFXActivePreset);
                    break;
                case MeltazoControlID.MicVoiceFXActivePreset:
                    MeltazoUtil.GetCurrentVoiceFXPreset(cboxKMicVoiceFX1, AID);
                    break;
                case MeltazoControlID.Mic2VoiceFXActivePreset:
                    MeltazoUtil.GetCurrentVoiceFXPreset(cboxKMicVoiceFX2, AID);
                    break;
            }
        }
        #endregion

        #region KMic EQ Methods
        /// <summary>
        /// Initialize the microphone EQ settings using the MeltazoControl API
        /// </summary>
        private void InitializeMicEQ()
        {
            // Same structure as voice FX: each visible row collapses its button, and either row
            // keeps the group visible.
            bool bDetect = false;

            MeltazoUtil.ValidateControl(MeltazoControlID.MicEQEnable, gridKMicEQ1);
            if (gridKMicEQ1.Visibility == Visibility.Visible)
            {
                bDetect = true;
                btnKMicEQ1.Visibility = Visibility.Collapsed;                
            }

            MeltazoUtil.ValidateControl(MeltazoControlID.Mic2EQEnable, gridKMicEQ2);
            if (gridKMicEQ2.Visibility == Visibility.Visible)
            {
                bDetect = true;
                btnKMicEQ2.Visibility = Visibility.Collapsed;                
            }

            gridKMicEQ.Visibility = bDetect ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Update the microphone EQ settings from the MeltazoControl API
        /// </summary>
        private void UpdateMicEQ()
        {
            UpdateMicEQ1();
            UpdateMicEQ2();
        }

        private void UpdateMicEQ1()
        {
            if (gridKMicEQ1.Visibility == Visibility.Visible)
            {
                UpdateMicEQID(MeltazoControlID.MicEQEnable);
                UpdateMicEQID(MeltazoControlID.MicEQEnumPreset);
            }
        }

        private void UpdateMicEQ2()
        {
            if (gridKMicEQ2.Visibility == Visibility.Visible)
            {
                UpdateMicEQID(MeltazoControlID.Mic2EQEnable);
                UpdateMicEQID(MeltazoControlID.Mic2EQEnumPreset);
            }
        }

        private void UpdateMicEQID(MeltazoControlID AID)
        {
            // Mirrors UpdateMicVoiceFXID, using the EQ preset helpers and the EQ combo boxes.
            switch (AID)
            {
                case MeltazoControlID.MicEQEnable:
                    MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicEQ1);
                    break;
                case MeltazoControlID.Mic2EQEnable:
                    MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicEQ2);
                    break;
                case MeltazoControlID.MicEQEnumPreset:
                    if (MeltazoUtil.InitializeMicEQPresetComboBox(cboxKMicEQ1, AID))
                        MeltazoUtil.GetCurrentMicEQPreset(cboxKMicEQ1, MeltazoControlID.MicEQActivePreset);
                    break;
                case MeltazoControlID.Mic2EQEnumPreset:
                    if (MeltazoUtil.InitializeMicEQPresetComboBox(cboxKMicEQ2, AID))
                        MeltazoUtil.GetCurrentMicEQPreset(cboxKMicEQ2, MeltazoControlID.Mic2EQActivePreset);
                    break;
                case MeltazoControlID.MicEQActivePreset:
                    MeltazoUtil.GetCurrentMicEQPreset(cboxKMicEQ1, AID);
                    break;
                case MeltazoControlID.Mic2EQActivePreset:
                    MeltazoUtil.GetCurrentMicEQPreset(cboxKMicEQ2, AID);
                    break;
            }
        }
        #endregion

        #region KMic Reverb Methods
        /// <summary>
        /// Initialize microphone reverb settings using the MeltazoControl API
        /// </summary>
        private void InitializeMicReverb()
        {
            // Single row. Its button is visible only when MalCtrl exposes the reverb save-preset
            // ID.
            MeltazoUtil.ValidateControl(MeltazoControlID.MicReverbEnable, gridKMicReverb);
            if (gridKMicReverb.Visibility == Visibility.Visible)
                btnKMicReverb.Visibility = MalCtrl.HasMeltazoControlID(MeltazoControlID.MicReverbSavePreset) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Update microphone reverb settings from the MeltazoControl API
        /// </summary>
        private void UpdateMicReverb()
        {
            if (gridKMicReverb.Visibility == Visibility.Visible)
            {
                // The preset list is refreshed only when the reverb checkbox is enabled after the
                // enable refresh.
                UpdateMicReverbID(MeltazoControlID.MicReverbEnable);
                if (ckboxKMicReverb.IsEnabled)
                    UpdateMicReverbID(MeltazoControlID.MicReverbEnumPreset);
            }
        }

        private void UpdateMicReverbID(MeltazoControlID AID)
        {
            // Same split as the other effects: enum rebuilds and then selects, and active preset
            // only reselects.
            switch (AID)
            {
                case MeltazoControlID.MicReverbEnable:
                    MeltazoUtil.UpdateCheckboxValue(AID, ckboxKMicReverb);
                    break;
                case MeltazoControlID.MicReverbEnumPreset:
                    if (MeltazoUtil.InitializeMicReverbPresetComboBox(cboxKMicReverb, AID))
                        MeltazoUtil.GetCurrentMicReverbPreset(cboxKMicReverb, MeltazoControlID.MicReverbActivePreset);
                    break;
                case MeltazoControlID.MicReverbActivePreset:
                    MeltazoUtil.GetCurrentMicReverbPreset(cboxKMicReverb, AID);
                    break;
            }
        }
        #endregion

        #region KPitch Shift Methods
        /// <summary>
        /// Initialize pitch shift settings using the MeltazoControl API
        /// </summary>
        private void InitializePitchShift()
        {
            // The knob range comes from GetParamInfoRange, cast to int, which truncates toward
            // zero; for example, a range of -12.5 to 12.5 gives MinValue -12 and MaxValue 12. A
            // failed range read hides the knob while the row stays visible.
            MeltazoUtil.ValidateControl(MeltazoControlID.PitchShiftFactor, gridKPitchShift);

            if (gridKPitchShift.Visibility == Visibility.Visible)
            {
                double fDefaultValue, fMinValue, fMaxValue, fToleranceValue;
                UInt32 nFlags;
                if (MalCtrl.GetParamInfoRange(MeltazoControlID.PitchShiftFactor, out fDefaultValue, out fMinValue, out fMaxValue, out fToleranceValue, out nFlags))
                {
                    ctrlPitchShift.Visibility = Visibility.Visible;
                    ctrlPitchShift.MinValue = (int)fMinValue;
                    ctrlPitchShift.MaxValue = (int)fMaxValue;
                }
                else
                {
                    ctrlPitchShift.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Update pitch shift settings from the MeltazoControl API
        /// </summary>
        private void UpdatePitchShift()
        {
            // Read only when both the row and the knob are visible; the value is truncated to int
            // like the range.
            if (gridKPitchShift.Visibility == Visibility.Visible)
            {
                if (ctrlPitchShift.Visibility == Visibility.Visible)
                {
                    double fValue;
                    if (MalCtrl.GetParamDouble(MeltazoControlID.PitchShiftFactor, out fValue))
                        ctrlPitchShift.CurrentValue = (int)fValue;
                }
            }
        }

        /// <summary>
        /// Notification when the pitch shift value has changed by the border controls, usually change by the rotary knob
        /// </summary>
        private void OnPitchShiftValueChanged(Int32 ANewValue)
        {
            // The knob's integer is written as a double to the same ID that UpdatePitchShift
            // reads.
            MalCtrl.SetParamDouble(MeltazoControlID.PitchShiftFactor, ANewValue);
        }
        #endregion

        #region KVocal Removal Methods
        /// <summary>
        /// Initialize the vocal removal settings using the MeltazoControl API
        /// </summary>
        private void InitializeVocalRemoval()
        {
            // Only IsInternalTest keeps the row. UpdateVocalRemoval has nothing to read.
            if (!MeltazoUtil.IsInternalTest())
                gridKVocalRemoval.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Update the vocal removal settings from the MeltazoControl API
        /// </summary>
        private void UpdateVocalRemoval()
        {
        }
        #endregion

        #region Event Handler Methods
        /// <summary>
        /// Handle karaoke mode button click events
        /// </summary>
        private void ctrlKModeBar_ModeButtonClick(object sender, RoutedEventArgs e)
        {
            // Acts only when the sender is a RadioButton whose Tag holds a HWProfileObject.
            // Clicking the profile that is already current does nothing.
            if (HWProfileMgr == null) return;

            if (sender is RadioButton)
            {
                Object objHWProfile = (sender as RadioButton).Tag;
                if (objHWProfile is HWProfileObject)
                {
                    HWProfileObject HWProf = (HWProfileObject)objHWProfile;

                    if (HWProf != HWProfileMgr.CurrentHWProfile)
                    {
                        // When selection fails, the button is unchecked and a synthetic
                        // ProfileLoadCompleted puts back any busy cursor set by a
                        // ProfileLoadStarted raised before the failure.
                        if (!HWProfileMgr.SelectHWProfile(HWProf))
                        {
                            (sender as RadioButton).IsChecked = false;
                            OnMeltazoHWProfileStatusChanged(this, MeltazoHWProfileStatusID.ProfileLoadCompleted, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle restore karaoke mode button click events
        /// </summary>
        private void btnKRestoreMode_Click(object sender, RoutedEventArgs e)
        {
            if (HWProfileMgr != null)
            {
                btnKRestoreMode.IsEnabled = false;
                HWProfileMgr.ResetCurrentHWProfile(false);
                btnKRestoreMode.IsEnabled = true;
            }
        }

        #region Event Callback Handlers
        /// <summary>
        /// Handle vocal microphone volume change by UI controls
        /// </summary>
        private void sldrKMicVolume1ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Programmatic slider updates from the volume callback are ignored through bUpdateUI.
            // User changes go to the tracked recording endpoint, or nowhere when its ID is empty.
            if (bUpdateUI)
                return;

            if (CurrentRecordingEndptID != "")
                AudioLibrary.SetMasterVolumeLevel(CurrentRecordingEndptID, (float)sldrKMicVolumeVol1.Value);
        }

        /// <summary>
        /// Handle vocal microphone volume mute by UI controls
        /// </summary>
        private void btnKMicVolumeMute1Click(object sender, RoutedEventArgs e)
        {
            // WPF raises Click for user toggles, not when IsChecked is set from code, so there is
            // no bUpdateUI check. IsChecked == true maps an indeterminate null to unmuted.
            if (CurrentRecordingEndptID != "")
                AudioLibrary.SetMasterVolumeMute(CurrentRecordingEndptID, btnKMicVolumeMute1.IsChecked == true);
        }

        /// <summary>
        /// Handle instrument microphone volume change by UI controls
        /// </summary>
        private void sldrKMicVolume2ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;

            if (CurrentInstrumentMicEndptID != "")
                AudioLibrary.SetMasterVolumeLevel(CurrentInstrumentMicEndptID, (float)sldrKMicVolumeVol2.Value);
        }

        /// <summary>
        /// Handle instrument microphone volume muted by UI controls
        /// </summary>
        private void btnKMicVolumeMute2Click(object sender, RoutedEventArgs e)
        {
            // Same as the vocal mute handler, but for the line-in endpoint.
            if (CurrentInstrumentMicEndptID != "")
                AudioLibrary.SetMasterVolumeMute(CurrentInstrumentMicEndptID, btnKMicVolumeMute2.IsChecked == true);
        }

        /// <summary>
        /// Handle microphone boost change by UI controls
        /// </summary>
        private void sldrKMicBoost_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI)
                return;

            // The slider value is narrowed to float and applied through the current boost handle.
            AudioLibrary.SetMicBoostValue(MicBoostChangeHandle, (float)sldrKMicBoost.Value);
        }

        /// <summary>
        /// Handle microphone master enable/disable mute by UI controls
        /// </summary>
        private void btnKMicMasterMute_Click(object sender, RoutedEventArgs e)
        {
            // Master mute goes through MalCtrl, while per-row mute goes through AudioLibrary.
            MalCtrl.SetParamBool(MeltazoControlID.MicrophoneMasterMute, btnKMicMasterMute.IsChecked == true);
        }

        /// <summary>
        /// Handle the microphone type selection (Mic1 / Mic2)
        /// </summary>
        private void cboxKMicSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // InitializeMicrophoneConfig and UpdateMicrophoneConfig run with bUpdateUI raised, so
            // only user choices reach SetParamInt.
            if (bUpdateUI) return;

            MeltazoControlID MicControlId;

            if (sender == cboxKMicSelect1)
            {
                MicControlId = MeltazoControlID.MicrophoneConfigMic1Type;
            }
            else if (sender == cboxKMicSelect2)
            {
                MicControlId = MeltazoControlID.MicrophoneConfigMic2Type;
            }
            else
            {
                return;
            }
            ComboBox cboxKMicSelect = sender as ComboBox;
            try
            {
                // A null selection, or an item whose Tag is not a boxed UInt32, throws inside the
                // try and is swallowed, so nothing is written.
                ComboBoxItem cboxSelectItem = (ComboBoxItem)cboxKMicSelect.SelectedItem;
                UInt32 nMicType = (UInt32)cboxSelectItem.Tag;
                MalCtrl.SetParamInt(MicControlId, nMicType);
            }
            catch { } // Ignore, nothing to handle here
        }

        private void sldrKMicInputVolValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI) return;

            // Writes go to the backend the reads come from. OS handles receive the slider value
            // divided by 100, for example 74 becomes 0.74, passed with
            // AudioLibrary.CTKaraokeMicVolGUID. Otherwise the raw value goes to the MeltazoControl
            // level ID.
            if (bOSMicMonitoring)
            {
                IntPtr hMon;
                if (sender == sldrKMicInputVol1)
                    hMon = OSMic1MonitoringHandle;
                else if (sender == sldrKMicInputVol2)
                    hMon = OSMic2MonitoringHandle;
                else
                    return;

                if (hMon != IntPtr.Zero)
                {
                    double fValue = (sender as CTSlider).Value;
                    MeltazoLegacy.CSCTSetVolumeLevelUniformOfMonitoringControl(hMon, true, (float)fValue / 100.0f, ref AudioLibrary.CTKaraokeMicVolGUID);
                }
            }
            else
            {
                MeltazoControlID AID;

                if (sender == sldrKMicInputVol1)
                    AID = MeltazoControlID.MixerDirectMonitorMic1Level;
                else if (sender == sldrKMicInputVol2)
                    AID = MeltazoControlID.MixerDirectMonitorMic2Level;
                else
                    return;

                MalCtrl.SetParamDouble(AID, (sender as CTSlider).Value);
            }
        }

        private void ckboxKMicListenVocal_Click(object sender, RoutedEventArgs e)
        {
            // Writes 1 or 0, matching UpdateMicMonitoringEnable, which treats only 1 as checked.
            MalCtrl.SetParamInt(MeltazoControlID.MixerDirectMonitorMasterMicEnable, ckboxKMicListenVocal.IsChecked == true ? (UInt32)1 : (UInt32)0);
        }

        private void ckboxKMicListenInstrument_Click(object sender, RoutedEventArgs e)
        {
            MalCtrl.SetParamInt(MeltazoControlID.MixerDirectMonitorLineIn1Enable, ckboxKMicListenInstrument.IsChecked == true ? (UInt32)1 : (UInt32)0);
        }

        private void ckboxKMicSmrtVolClick(object sender, RoutedEventArgs e)
        {
            // The sender decides which mic's smart volume enable is written; other senders are
            // ignored.
            if (sender == ckboxKMicSmrtVol1)
            {
                MalCtrl.SetParamBool(MeltazoControlID.MicSmrtVolEnable, ckboxKMicSmrtVol1.IsChecked == true);
            }
            else if (sender == ckboxKMicSmrtVol2)
            {
                MalCtrl.SetParamBool(MeltazoControlID.Mic2SmrtVolEnable, ckboxKMicSmrtVol2.IsChecked == true);
            }
        }

        private void sldrKMicSmrtVolValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (bUpdateUI) return;

            // Guarded by bUpdateUI, so range setup and value refreshes are not written back.
            if (sender == sldrKMicSmrtVol1)
                MalCtrl.SetParamDouble(MeltazoControlID.MicSmrtVolValue, sldrKMicSmrtVol1.Value);
            else if (sender == sldrKMicSmrtVol2)
                MalCtrl.SetParamDouble(MeltazoControlID.Mic2SmrtVolValue, sldrKMicSmrtVol2.Value);
        }

        private void cboxKMicVoiceFXSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The preset index is read from the Tag as an Int32, unlike the mic type combo boxes,
            // which hold UInt32, and is converted before SetActivePreset. A null or mismatched
            // item is swallowed by the catch.
            if (bUpdateUI) return;

            MeltazoControlID AID = MeltazoControlID.Invalid;
            if (sender == cboxKMicVoiceFX1)
                AID = MeltazoControlID.MicVoiceFXActivePreset;
            else if (sender == cboxKMicVoiceFX2)
                AID = MeltazoControlID.Mic2VoiceFXActivePreset;
            else
                return;

            ComboBox cboxKMicVoiceFX = sender as ComboBox;
            try
            {
                ComboBoxItem cboxSelectItem = (ComboBoxItem)cboxKMicVoiceFX.SelectedItem;
                Int32 nIndex = (Int32)cboxSelectItem.Tag;
                MalCtrl.SetActivePreset(AID, (UInt32)nIndex);
            }
            catch { } // Ignore, nothing to handle here
        }

        private void ckboxKMicVoiceFXClick(object sender, RoutedEventArgs e)
        {
            // The sender picks mic 1 or mic 2 voice FX enable; an indeterminate checkbox counts as
            // disabled.
            if (sender == ckboxKMicVoiceFX1)
            {
                MalCtrl.SetParamBool(MeltazoControlID.MicVoiceFXEnable, ckboxKMicVoiceFX1.IsChecked == true);
            }
            else if (sender == ckboxKMicVoiceFX2)
            {
                MalCtrl.SetParamBool(MeltazoControlID.Mic2VoiceFXEnable, ckboxKMicVoiceFX2.IsChecked == true);
            }
        }

        private void ckboxKMicEQClick(object sender, RoutedEventArgs e)
        {
            if (sender == ckboxKMicEQ1)
            {
                MalCtrl.SetParamBool(MeltazoControlID.MicEQEnable, ckboxKMicEQ1.IsChecked == true);
            }
            else if (sender == ckboxKMicEQ2)
            {
                MalCtrl.SetParamBool(MeltazoControlID.Mic2EQEnable, ckboxKMicEQ2.IsChecked == true);
            }
        }

        private void cboxKMicEQSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same flow as the voice FX selection, with the EQ active-preset IDs.
            if (bUpdateUI) return;

            MeltazoControlID AID = MeltazoControlID.Invalid;
            if (sender == cboxKMicEQ1)
                AID = MeltazoControlID.MicEQActivePreset;
            else if (sender == cboxKMicEQ2)
                AID = MeltazoControlID.Mic2EQActivePreset;
            else
                return;

            ComboBox cboxKMicEQ = sender as ComboBox;
            try
            {
                ComboBoxItem cboxSelectItem = (ComboBoxItem)cboxKMicEQ.SelectedItem;
                Int32 nIndex = (Int32)cboxSelectItem.Tag;
                MalCtrl.SetActivePreset(AID, (UInt32)nIndex);
            }
            catch { } // Ignore, nothing to handle here
        }

        private void ckboxKMicReverbClick(object sender, RoutedEventArgs e)
        {
            // Reverb has one checkbox, so no sender check is made.
            MalCtrl.SetParamBool(MeltazoControlID.MicReverbEnable, ckboxKMicReverb.IsChecked == true);
        }

        private void cboxKMicReverb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bUpdateUI) return;

            // There is only one reverb combo box, so the sender is not examined; a selection
            // without an Int32 Tag is swallowed.
            try
            {
                ComboBoxItem cboxSelectItem = (ComboBoxItem)cboxKMicReverb.SelectedItem;
                Int32 nIndex = (Int32)cboxSelectItem.Tag;
                MalCtrl.SetActivePreset(MeltazoControlID.MicReverbActivePreset, (UInt32)nIndex);
            }
            catch { } // Ignore, nothing to handle here
        }

        private void btnKMicEQ_Click(object sender, RoutedEventArgs e)
        {
            MicrophoneID MicID;

            if (sender == btnKMicEQ1)
                MicID = MicrophoneID.Mic1;
            else if (sender == btnKMicEQ2)
                MicID = MicrophoneID.Mic2;
            else
                return;

            // The dialog is centered over the main page area. Its offset inside the page is half
            // the difference between the MainPageWidth/Height resources and the dialog size,
            // converted to screen coordinates; for example, a 1000×600 page and a 400×300 dialog
            // give an offset of (300, 150).
            MicEQDialog MicEQDlg = new MicEQDialog();
            try
            {
                Double l = (MeltazoUtil.GetResourceDouble("MainPageWidth") - MicEQDlg.Width) / 2.0;
                Double t = (MeltazoUtil.GetResourceDouble("MainPageHeight") - MicEQDlg.Height) / 2.0;
                Point screenPosition = this.PointToScreen(new Point(l, t));
                MicEQDlg.Owner = Application.Current.MainWindow;
                MicEQDlg.Left = screenPosition.X;
                MicEQDlg.Top = screenPosition.Y;
                // OnMeltazoControlValueChanged is passed by ref, so the dialog can attach a
                // handler that UpdateFeature then invokes for control changes. Any exception from
                // positioning or showing the dialog is swallowed.
                MicEQDlg.ShowDialogWith(MalCtrl, MicID, ref OnMeltazoControlValueChanged);
            }
            catch { } // Ignore, nothing to handle here
        }
        #endregion
        #endregion
    }
}
