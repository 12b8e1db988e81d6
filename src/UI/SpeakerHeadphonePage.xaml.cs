/*
 * Drives a WPF page that shows and edits speaker and headphone output settings, reading every
 * value from MalCtrl and writing user changes back through its SetParam calls. The first Loaded
 * event, or ResetPage(true), runs InitializePage, which decides which groups are visible and then
 * fills them with current values. After that, UpdateFeature receives change notifications by
 * control ID and refreshes only the group involved. While the page fills controls itself, it sets
 * bUpdateUI so that selection handlers do not send those values back. Speaker test status is
 * turned into button state and forwarded to the owner's callback through the dispatcher.
 */
namespace Meltazo
{
public partial class SpeakerHeadphonePage : MeltazoPage
{
    /// <summary>
    /// True while the page itself is writing values into controls. The SelectionChanged,
    /// ValueChanged and HRTF Click handlers return early when it is set, so programmatic updates
    /// are not echoed back to MalCtrl.
    /// </summary>
    bool bUpdateUI = false;
    /// <summary>
    /// True until the page has been initialized. UpdateFeature ignores notifications while it is
    /// true, and the Loaded handler initializes only when it is true; ResetPage(false) sets it
    /// again so the next Loaded rebuilds the page.
    /// </summary>
    bool bFirstLaunch = true;
    /// <summary>
    /// Set by SelectCurrentSpkConfig when the current config equals eSBXSpkID_All_Pseudo71.
    /// UpdatePhysicalSpeaker reads it to caption the rear checkbox, and it is copied to
    /// SpeakersCtrl.Pseudo71.
    /// </summary>
    bool bPseudo71 = false;
    /// <summary>
    /// Capability flags filled by InitializeSpkConfig; when false, UpdatePhysicalSpeaker or
    /// UpdateSpeakerSize only collapses its grid.
    /// </summary>
    bool bSupportPhysicalSpkConfig = false;
    bool bSupportSpkSizeConfig = false;
    /// <summary>
    /// Filled by InitializeHeadphoneLoadSettings; gates the showing and refreshing of the headphone
    /// load group, so it must be set before UpdateControls runs.
    /// </summary>
    bool bHasHeadphoneOut = false;
    /// <summary>
    /// Filled by InitializeSpeakerEQ; SelectCurrentSpkConfig shows the EQ group only when this is
    /// true and the config has its top bit set.
    /// </summary>
    bool bHasSpeakerEQ = false;

    /// <summary>
    /// The single source and sink of parameter values: GetParam calls report success as a bool, and
    /// each control update falls back to a disabled or default state when a read fails.
    /// </summary>
    MeltazoControl MalCtrl;
    CTAudioLibrary AudioLibrary;
    /// <summary>
    /// An empty string means no calibrator executable was found; this value drives both the
    /// button's visibility and whether its click does anything.
    /// </summary>
    string sSpeakerCalibratorFilename;
    /// <summary>
    /// Owner callback told when a speaker test starts or ends; it may be null and is checked before
    /// each call.
    /// </summary>
    SpeakerTestingFunction SpeakerTestingStateChanged;

    /// <summary>
    /// Created in the constructor and pointing at OnActivePlaybackEndpointChanged, so outside code
    /// can register it wherever playback endpoint changes are reported.
    /// </summary>
    public ActivePlaybackEndpointChangedNotify HandleActivePlaybackEndpointChanged;

    /// <summary>
    /// Stores the collaborators and builds the endpoint delegate but reads no parameter values; the
    /// controls are first filled on Loaded or by ResetPage(true). Headset products get the
    /// headphone caption on the configuration label.
    /// </summary>
    public SpeakerHeadphonePage(MeltazoControl ACtrl, CTAudioLibrary AudioLib, SpeakerTestingFunction AFunction)
    {
        InitializeComponent();

        if (ProductInfo.IsHeadsetProduct())
            lblSpkConfig.Content = MeltazoUtil.GetResourceString("resStrHPConfiguration");

        MalCtrl                  = ACtrl;
        AudioLibrary             = AudioLib;
        SpeakerTestingStateChanged = AFunction;

        // The calibrator lookup runs only here, so its button visibility is not re-evaluated by
        // ResetPage.
        InitializeSpeakerCalibrator();

        HandleActivePlaybackEndpointChanged = new ActivePlaybackEndpointChangedNotify(OnActivePlaybackEndpointChanged);
    }

    /// <summary>
    /// With AUpdateNow the page is rebuilt at once and marked initialized; otherwise it is marked
    /// uninitialized, so the next Loaded event rebuilds it and UpdateFeature ignores notifications
    /// until then.
    /// </summary>
    public override void ResetPage(bool AUpdateNow)
    {
        if (AUpdateNow)
        {
            bFirstLaunch = false;
            InitializePage();
        }
        else
            bFirstLaunch = true;
    }

    /// <summary>
    /// Routes a single changed control ID to the refresh routine for its group. Notifications for
    /// other groups, or any arriving before the page is initialized, are dropped, because
    /// InitializePage reads every value anyway.
    /// </summary>
    public override void UpdateFeature(MeltazoGroupID AGroupID, MeltazoControlID AID, bool AUpdateNow)
    {
        if (AGroupID != MeltazoGroupID.SpeakerHeadphone)
            return;

        if (bFirstLaunch)
            Util.PrintDebug("SpeakerHeadphonePage: Do not need to update");
        else
        {
            // Held for the whole dispatch, so combo box and slider changes made by the refresh
            // routines do not trigger writes back to MalCtrl.
            bUpdateUI = true;
            switch (AID)
            {
                // Bass management is re-initialized as well as refreshed, so ValidateControl
                // re-decides the grid's visibility and the slider and checkbox are set up again
                // before values are read.
                case MeltazoControlID.SpkSwfMgtEnable:
                case MeltazoControlID.SpkSwfMgtFreqValue:
                case MeltazoControlID.SpkSwfBoostEnable:
                    InitializeBassManagement();
                    UpdateBassManagement();
                    break;
                // All four configuration IDs share one router; UpdateSpkConfig chooses how much to
                // rebuild based on which ID changed.
                case MeltazoControlID.SpkConfig:
                case MeltazoControlID.SpkPhysicalSpkConfig:
                case MeltazoControlID.SpkSizeSpkConfig:
                case MeltazoControlID.SpkEnumSpkConfig:
                    UpdateSpkConfig(AID);
                    break;
                case MeltazoControlID.SpkEnumMultiplexOutputs:
                case MeltazoControlID.SpkMultiplexOutput:
                    UpdateSpkHpMultiplex(AID);
                    break;
                // A load change also refreshes the retain checkbox, because that checkbox is
                // enabled only while the high-gain radio is checked.
                case MeltazoControlID.SpkHpLoadSettings:
                    UpdateHeadphoneLoadSettings();
                    UpdateRetainHeadphoneLoadSettings();
                    break;
                case MeltazoControlID.SpkRetainHpLoadSettings:
                    UpdateRetainHeadphoneLoadSettings();
                    break;
                case MeltazoControlID.SpkEnumSpeakerEQ:
                case MeltazoControlID.SpkEQ:
                    UpdateSpeakerEQ(AID);
                    break;
                case MeltazoControlID.SpkDirectMode:
                    UpdateDirectMode();
                    break;
                case MeltazoControlID.SpkStereoDirectMode:
                    UpdateStereoDirectMode();
                    break;
                case MeltazoControlID.SpkSPDIFInPassThrough:
                    UpdateSPDIFInPassThrough();
                    break;
                case MeltazoControlID.SpkSPDIFOutPassThrough:
                    UpdateSPDIFOutPassThrough();
                    break;
                case MeltazoControlID.SpkHRTFMode:
                    UpdateHRTF();
                    break;
                case MeltazoControlID.SpkHighPowerAmplifier:
                    UpdateHighPowerAmplifier();
                    break;
                case MeltazoControlID.SpkSpeakersOutputTarget:
                    UpdateSpeakersOutputTarget();
                    break;
            }
            bUpdateUI = false;
        }
    }

    /// <summary>
    /// Initializes only on the first Loaded after construction or after ResetPage(false), so
    /// switching back to an already-built page keeps its controls as they are.
    /// </summary>
    private void SpeakerHpPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        if (bFirstLaunch)
        {
            bFirstLaunch = false;
            InitializePage();
        }
    }

    /// <summary>
    /// Stops any running speaker test, then tells the owner that testing is off, even if no test
    /// was running.
    /// </summary>
    public override void UnloadPage()
    {
        StopActivities();
        HandleSpeakerTestingStateChanged(false);
    }

    /// <summary>
    /// Returns the Y offset of SpeakersCtrl's top-left corner within gridSpkHpMain, found by
    /// mapping the point (0,0) through the visual tree.
    /// </summary>
    public double GetSpeakerCtrlOffsetY()
    {
        return SpeakersCtrl.TransformToAncestor(gridSpkHpMain).Transform(new System.Windows.Point(0, 0)).Y;
    }

    void OnActivePlaybackEndpointChanged()
    {
        SetSpeakersCtrlEndpointID();
    }

    /// <summary>
    /// On products that support dual endpoints, the speaker control follows the active playback
    /// endpoint; otherwise it uses the library's single playback endpoint.
    /// </summary>
    void SetSpeakersCtrlEndpointID()
    {
        // get speaker endpoint id
        if (ProductInfo.SupportDualEndpoint())
            SpeakersCtrl.SpeakerEndpointID = AudioLibrary.ActivePlaybackEndpointID;
        else
            SpeakersCtrl.SpeakerEndpointID = AudioLibrary.PlaybackEndpointID;
    }

    /// <summary>
    /// The button stays collapsed unless ProductInfo allows the calibrator and the registry App
    /// Paths entry for the executable points to a file that exists.
    /// </summary>
    void InitializeSpeakerCalibrator()
    {
        sSpeakerCalibratorFilename = "";
        if (ProductInfo.LaunchSpeakerCalibrator())
        {
            string AppPath = Util.GetHKLMRegistryAppPathsKey("SBSpkCal.exe");
            if (System.IO.File.Exists(AppPath))
                sSpeakerCalibratorFilename = AppPath;
        }
        btnSpkCalibrator.Visibility = (sSpeakerCalibratorFilename == "") ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
    }

    /// <summary>
    /// Called before any configuration change, multiplex switch or unload, so the test never keeps
    /// running against a layout that has just been changed.
    /// </summary>
    public override void StopActivities()
    {
        if (SpeakersCtrl.SpeakerTesting())
            SpeakersCtrl.StopSpeakersTest();
    }

    /// <summary>
    /// Order matters: InitializeControls sets visibility and capability flags that UpdateControls
    /// reads, and the endpoint is assigned last, once the speaker control has its configuration.
    /// </summary>
    void InitializePage()
    {
        InitializeControls();
        UpdateControls();
        SetSpeakersCtrlEndpointID();
    }

    /// <summary>
    /// Runs under bUpdateUI because several steps fill or select combo boxes, which raises
    /// SelectionChanged.
    /// </summary>
    void InitializeControls()
    {
        bUpdateUI = true;
        InitializeSpkHpMultiplex();
        InitializeSpkConfig();        
        InitializeDirectMode();
        InitializeStereoDirectMode();
        InitializeSPDIFInPassThrough();
        InitializeSPDIFOutPassThrough();
        // HRTF and speaker output target load their current values during initialization, which is
        // why UpdateControls does not list them.
        InitializeHRTF();
        InitializeHighPowerAmplifier();
        // These two set bHasHeadphoneOut and bHasSpeakerEQ. UpdateSpkConfig in UpdateControls
        // reads both flags through ShowHeadphoneLoadSettings and ShowUpdateHeadphoneSpeakerEQ.
        InitializeHeadphoneLoadSettings();
        InitializeSpeakerEQ();
        InitializeBassManagement();
        InitializeSpeakersOutputTarget();
        bUpdateUI = false;
    }

    /// <summary>
    /// Refreshes every group that has an update routine, using the enumeration IDs so that
    /// list-based groups rebuild their lists and not just their selection.
    /// </summary>
    void UpdateControls()
    {
        bUpdateUI = true;
        UpdateSpkHpMultiplex(MeltazoControlID.SpkEnumMultiplexOutputs);
        UpdateBassManagement();
        // Passing SpkEnumSpkConfig rebuilds the configuration list, selects the current entry, and
        // then refreshes the physical speaker and speaker size groups that depend on it.
        UpdateSpkConfig(MeltazoControlID.SpkEnumSpkConfig);
        UpdateDirectMode();
        UpdateStereoDirectMode();
        UpdateSPDIFInPassThrough();
        UpdateSPDIFOutPassThrough();
        UpdateHighPowerAmplifier();
        UpdateHeadphoneLoadSettings();
        UpdateRetainHeadphoneLoadSettings();
        bUpdateUI = false;
    }

    /// <summary>
    /// ValidateControl decides the visibility of the whole bass group from the enable control; the
    /// slider and boost checkbox are set up only when the group is visible.
    /// </summary>
    void InitializeBassManagement()
    {
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkSwfMgtEnable, gridSpkBassMgt);
        if (gridSpkBassMgt.Visibility == System.Windows.Visibility.Visible)
        {
            MeltazoUtil.InitializeSlider(MeltazoControlID.SpkSwfMgtFreqValue, sldrSpkCrossFreq);
            MeltazoUtil.InitializeCheckbox(MeltazoControlID.SpkSwfBoostEnable, ckboxSpkSwfBoost);
        }
    }

    /// <summary>
    /// A failed read of the enable flag disables the whole group and unchecks both boxes. Once the
    /// enable flag is read, a failed frequency read shows 0 and a failed boost read shows
    /// unchecked, each only if that sub-control is visible.
    /// </summary>
    void UpdateBassManagement()
    {
        if (gridSpkBassMgt.Visibility == System.Windows.Visibility.Visible)
        {
            bool bEnabled;
            if (MalCtrl.GetParamBool(MeltazoControlID.SpkSwfMgtEnable, out bEnabled))
            {
                gridSpkBassMgt.IsEnabled = true;
                ckboxSpkSwfMgt.IsChecked = bEnabled;
                if (sldrSpkCrossFreq.Visibility == System.Windows.Visibility.Visible)
                {
                    double fFreq;
                    // The slider is written under the caller's bUpdateUI, so
                    // sldrSpkSwfMgt_ValueChanged does not send this value back.
                    if (MalCtrl.GetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, out fFreq))
                        sldrSpkCrossFreq.Value = fFreq;
                    else
                        sldrSpkCrossFreq.Value = 0;
                }
                if (ckboxSpkSwfBoost.Visibility == System.Windows.Visibility.Visible)
                {
                    if (MalCtrl.GetParamBool(MeltazoControlID.SpkSwfBoostEnable, out bEnabled))
                        ckboxSpkSwfBoost.IsChecked = bEnabled;
                    else
                        ckboxSpkSwfBoost.IsChecked = false;
                }
            }
            else
            {
                ckboxSpkSwfMgt.IsChecked = false;
                ckboxSpkSwfBoost.IsChecked = false;
                gridSpkBassMgt.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Visibility follows the enumeration control, while the two capability flags record whether
    /// the physical and size sub-controls exist at all.
    /// </summary>
    void InitializeSpkConfig()
    {
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkEnumSpkConfig, gridSpkHpConfig);
        bSupportPhysicalSpkConfig = MalCtrl.HasMeltazoControlID(MeltazoControlID.SpkPhysicalSpkConfig);
        bSupportSpkSizeConfig = MalCtrl.HasMeltazoControlID(MeltazoControlID.SpkSizeSpkConfig);
    }

    /// <summary>
    /// Does nothing while the configuration grid is collapsed. List and selection changes stop any
    /// speaker test first, because they change which speakers exist; physical and size changes
    /// refresh only their own group.
    /// </summary>
    void UpdateSpkConfig(MeltazoControlID AID)
    {
        if (gridSpkHpConfig.Visibility == System.Windows.Visibility.Visible)
        {
            switch (AID)
            {
                // A new list re-runs selection inside UpdateSpkConfigList, then refreshes the
                // dependent groups, which read their mask from the selected item.
                case MeltazoControlID.SpkEnumSpkConfig:
                    StopActivities();
                    UpdateSpkConfigList();
                    UpdatePhysicalSpeaker();
                    UpdateSpeakerSize();
                    break;
                // SelectCurrentSpkConfig must run before UpdatePhysicalSpeaker, because it sets
                // bPseudo71 and the selected item that UpdatePhysicalSpeaker reads.
                case MeltazoControlID.SpkConfig:
                    StopActivities();
                    SelectCurrentSpkConfig();
                    UpdatePhysicalSpeaker();
                    UpdateSpeakerSize();
                    break;
                case MeltazoControlID.SpkPhysicalSpkConfig:
                    UpdatePhysicalSpeaker();
                    break;
                case MeltazoControlID.SpkSizeSpkConfig:
                    UpdateSpeakerSize();
                    break;
            }
        }
    }

    void InitializeDirectMode()
    {
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkDirectMode, gridSpkDirectMode);
    }

    /// <summary>
    /// Shared pattern for direct mode, stereo direct, the two pass-through options, the high power
    /// amplifier and HRTF: the value 1 checks the box and any other value unchecks it, while a
    /// failed read disables the box and leaves its check state unchanged.
    /// </summary>
    void UpdateDirectMode()
    {
        if (gridSpkDirectMode.Visibility == System.Windows.Visibility.Visible)
        {
            uint iCtrlState;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkDirectMode, out iCtrlState))
            {
                ckboxDirectMode.IsEnabled = true;
                ckboxDirectMode.IsChecked = (iCtrlState == 1);
            }
            else
            {
                ckboxDirectMode.IsEnabled = false;
            }
        }
    }

    void InitializeStereoDirectMode()
    {
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkStereoDirectMode, gridSpkStereoDirectMode);
    }

    void UpdateStereoDirectMode()
    {
        if (gridSpkStereoDirectMode.Visibility == System.Windows.Visibility.Visible)
        {
            uint iCtrlState;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkStereoDirectMode, out iCtrlState))
            {
                ckboxStereoDirectMode.IsEnabled = true;
                ckboxStereoDirectMode.IsChecked = (iCtrlState == 1);
            }
            else
            {
                ckboxStereoDirectMode.IsEnabled = false;
            }
        }
    }

    void InitializeSPDIFInPassThrough()
    {
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkSPDIFInPassThrough, gridSPDIFInPassThrough);
    }

    void UpdateSPDIFInPassThrough()
    {
        if (gridSPDIFInPassThrough.Visibility == System.Windows.Visibility.Visible)
        {
            uint iCtrlState;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkSPDIFInPassThrough, out iCtrlState))
            {
                ckboxSPDIFInPassThrough.IsEnabled = true;
                ckboxSPDIFInPassThrough.IsChecked = (iCtrlState == 1);
            }
            else
            {
                ckboxSPDIFInPassThrough.IsEnabled = false;
            }
        }
    }

    void InitializeSPDIFOutPassThrough()
    {
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkSPDIFOutPassThrough, gridSPDIFOutPassThrough);
    }

    void UpdateSPDIFOutPassThrough()
    {
        if (gridSPDIFOutPassThrough.Visibility == System.Windows.Visibility.Visible)
        {
            uint iCtrlState;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkSPDIFOutPassThrough, out iCtrlState))
            {
                ckboxSPDIFOutPassThrough.IsEnabled = true;
                ckboxSPDIFOutPassThrough.IsChecked = (iCtrlState == 1);
            }
            else
            {
                ckboxSPDIFOutPassThrough.IsEnabled = false;
            }
        }
    }

    void InitializeHighPowerAmplifier()
    {
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkHighPowerAmplifier, gridHighPowerAmp);
    }

    void UpdateHighPowerAmplifier()
    {
        if (gridHighPowerAmp.Visibility == System.Windows.Visibility.Visible)
        {
            uint iCtrlState;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkHighPowerAmplifier, out iCtrlState))
            {
                ckboxHighPowerAmp.IsEnabled = true;
                ckboxHighPowerAmp.IsChecked = (iCtrlState == 1);
            }
            else
            {
                ckboxHighPowerAmp.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Unlike the other checkbox groups, HRTF reads its value right after validation, because
    /// UpdateControls does not refresh it.
    /// </summary>
    void InitializeHRTF()
    {
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkHRTFMode, gridHRTF);
        UpdateHRTF();
    }

    void UpdateHRTF()
    {
        if (gridHRTF.Visibility == System.Windows.Visibility.Visible)
        {
            uint iCtrlState = 0;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkHRTFMode, out iCtrlState))
            {
                ckboxHRTF.IsEnabled = true;
                ckboxHRTF.IsChecked = (iCtrlState == 1);
            }
            else
            {
                ckboxHRTF.IsEnabled = false;
            }
        }
    }

    void InitializeSpeakersOutputTarget()
    {
        UpdateSpeakersOutputTargetList();
    }

    /// <summary>
    /// Rebuilds the output target list from MalCtrl. Its only caller runs under bUpdateUI, which
    /// matters because resetting SelectedIndex and clearing Items raise SelectionChanged.
    /// </summary>
    void UpdateSpeakersOutputTargetList()
    {
        // init the combo box
        cboxSpkOutputTarget.SelectedIndex = -1;
        cboxSpkOutputTarget.Items.Clear();

        System.Collections.Generic.List<stEnumSpeakersOutputTarget> SpkOutputTargetList = new System.Collections.Generic.List<stEnumSpeakersOutputTarget>();
        if (MalCtrl.GetSpkOutputTargetList(MeltazoControlID.SpkEnumSpeakersOutputTarget, SpkOutputTargetList))
        {
            for (int i = 0; i < SpkOutputTargetList.Count; i++)
            {
                uint itemTag = SpkOutputTargetList[i].speakerOutputTarget;
                string itemText = GetSpeakerOutputTargetStr(itemTag);
                // Targets with no display string are skipped, so only the values 1, 2 and 3 can
                // appear in the list.
                if (itemText != "")
                {
                    AddComboBoxItem(cboxSpkOutputTarget, itemTag, itemText);
                }
            }
        }

        // The group is visible only when at least one known target was listed, and only then is
        // the current value selected.
        if (cboxSpkOutputTarget.Items.Count > 0)
        {
            gridSpkOutputTarget.Visibility = System.Windows.Visibility.Visible;
            UpdateSpeakersOutputTarget();
        }
        else
        {
            gridSpkOutputTarget.Visibility = System.Windows.Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Maps the three known target values to resource strings and returns an empty string for
    /// anything else; callers treat an empty string as "do not list".
    /// </summary>
    static string GetSpeakerOutputTargetStr(uint ASpkOutputTarget)
    {
        if (ASpkOutputTarget == 3)
            return MeltazoUtil.GetResourceString("resStrSpkOutputTargetLineAndAmpOut");
        else if (ASpkOutputTarget == 1)
            return MeltazoUtil.GetResourceString("resStrSpkOutputTargetLineOut");
        else if (ASpkOutputTarget == 2)
            return MeltazoUtil.GetResourceString("resStrSpkOutputTargetAmpOut");

        return "";
    }

    /// <summary>
    /// Selects the item whose tag equals the current target. If the read fails or no tag matches,
    /// the previous selection is kept.
    /// </summary>
    void UpdateSpeakersOutputTarget()
    {
        if (gridSpkOutputTarget.Visibility == System.Windows.Visibility.Visible)
        {
            uint nOutputTarget = 0;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkSpeakersOutputTarget, out nOutputTarget))
            {
                for (int i = 0; i < cboxSpkOutputTarget.Items.Count; i++)
                {
                    // Tags set by AddComboBoxItem are boxed uint values, so this unboxing cast
                    // matches them exactly.
                    uint itemTag = (uint)(cboxSpkOutputTarget.Items[i] as System.Windows.Controls.ComboBoxItem).Tag;
                    if (nOutputTarget == itemTag)
                    {
                        cboxSpkOutputTarget.SelectedIndex = i;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the selected target's tag to MalCtrl. A tag of 0, which no listed item has, means
    /// nothing was selected or the cast failed, and no write is made.
    /// </summary>
    void cboxSpkOutputTarget_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (bUpdateUI) return;

        uint nOutputTarget = 0;
        try
        {
            System.Windows.Controls.ComboBoxItem cboxitem = (System.Windows.Controls.ComboBoxItem)cboxSpkOutputTarget.SelectedItem;

            if (cboxitem != null)
            {
                nOutputTarget = (uint)cboxitem.Tag;
            }
        }
        catch
        {
            Util.PrintDebug("Error: Speaker Output Target Selection Changed");
        }

        if (nOutputTarget != 0)
        {
            MalCtrl.SetParamInt(MeltazoControlID.SpkSpeakersOutputTarget, nOutputTarget);
        }
    }

    /// <summary>
    /// The selector is shown only when the enumeration offers the front-panel headphone output and
    /// the product does not place its own toggle on the main window. A null MalCtrl returns early
    /// and leaves the current visibility as it is.
    /// </summary>
    void InitializeSpkHpMultiplex()
    {
        if (MalCtrl == null) return;

        if (MalCtrl.HasMultiplexOutputs(MeltazoControlID.SpkEnumMultiplexOutputs, etMultiplexOutputs.eMultiplexOutput_FrontPanel_Headphone))
        {
            if (ProductInfo.ShowSpeakerHeadphoneToggleOnMainWindow())
            {
                gridSpkHpSelect.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                gridSpkHpSelect.Visibility = System.Windows.Visibility.Visible;
            }
        }
        else
            gridSpkHpSelect.Visibility = System.Windows.Visibility.Collapsed;
    }

    /// <summary>
    /// Does nothing while the selector is collapsed; an enumeration change rebuilds the radio
    /// buttons before re-selecting, while an output change only re-selects.
    /// </summary>
    void UpdateSpkHpMultiplex(MeltazoControlID AID)
    {
        if (gridSpkHpSelect.Visibility == System.Windows.Visibility.Visible)
        {
            switch (AID)
            {
                case MeltazoControlID.SpkEnumMultiplexOutputs:
                    UpdateMultiplexOutputs();
                    SelectCurrentMultiplexOutput();
                    break;
                case MeltazoControlID.SpkMultiplexOutput:
                    SelectCurrentMultiplexOutput();
                    break;
            }
        }
    }

    /// <summary>
    /// Shows ACheckBox only if every bit of ASpk is in the maximum mask, and then checks it if
    /// every bit is also in the current state. For example, with a maximum of 0x00F and ASpk 0x00C,
    /// (0x00F &amp; 0x00C) == 0x00C, so the box is shown. Without AlwaysShowOptionalSpeakers,
    /// unsupported pairs are collapsed.
    /// </summary>
    void CheckPhysicalSpeaker(uint AMaxPhySpk, uint APhySpk, uint ASpk, System.Windows.Controls.CheckBox ACheckBox)
    {
        if ((AMaxPhySpk & ASpk) == ASpk)
        {
            ACheckBox.Visibility = System.Windows.Visibility.Visible;
            if (ProductInfo.AlwaysShowOptionalSpeakers())
            {
                // The box is only enabled here, never disabled; a box disabled on an earlier pass
                // while unsupported becomes enabled again only in this AlwaysShowOptionalSpeakers
                // case.
                ACheckBox.IsEnabled = true;
            }
            
            ACheckBox.IsChecked = ((APhySpk & ASpk) == ASpk);
        }
        else
        {
            if (ProductInfo.AlwaysShowOptionalSpeakers())
            {
                // Even under AlwaysShowOptionalSpeakers, an unsupported side pair is collapsed,
                // while other unsupported boxes are shown disabled and unchecked.
                if(ASpk == (uint)etSpkID.eSBXSpkID_SideLeft_SideRight)
                {
                    ACheckBox.Visibility = System.Windows.Visibility.Collapsed;
                }
                else{
                    ACheckBox.Visibility = System.Windows.Visibility.Visible;
                    ACheckBox.IsEnabled = false;
                    ACheckBox.IsChecked = false;
                }
            }
            else
            {
                ACheckBox.Visibility = System.Windows.Visibility.Collapsed;
            }

        }
    }

    /// <summary>
    /// Builds the optional-speaker checkboxes from two masks: the allowed set taken from the
    /// selected configuration's tag and the current state read from MalCtrl. The grid is collapsed
    /// if the feature is absent, the read fails, the state has its top bit set, the allowed set is
    /// empty, or no checkbox ends up visible.
    /// </summary>
    void UpdatePhysicalSpeaker()
    {
        if (bSupportPhysicalSpkConfig)
        {
            uint iCtrlState;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkPhysicalSpkConfig, out iCtrlState))
            {
                // A state with the top bit set collapses the group, but SpeakersCtrl still
                // receives the state below.
                if ((iCtrlState & 0x80000000) == 0x80000000)
                {
                    gridOptSpk.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    // The allowed set is bits 12 to 23 of the selected configuration's tag. For
                    // example, a tag of 0x00123456 gives (0x00123456 >> 12) & 0xFFF = 0x123. A tag
                    // of 0 means nothing is selected.
                    uint iSpkConfig = GetCurrentSpeakerConfig();
                    uint iMaxPhySpeaker = 0;
                    if (iSpkConfig != 0)
                        iMaxPhySpeaker = (iSpkConfig >> 12) & 0xFFF;
                    // In an internal test build, an empty allowed set is replaced with the low six
                    // bits, so the checkboxes can be exercised without hardware.
                    if (iMaxPhySpeaker == 0 && MeltazoUtil.IsInternalTest())
                    {
                        iMaxPhySpeaker = 0x3F;
                    }
                    if (iMaxPhySpeaker == 0)
                    {
                        gridOptSpk.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        gridOptSpk.Visibility = System.Windows.Visibility.Visible;

                        CheckPhysicalSpeaker(iMaxPhySpeaker, iCtrlState, (uint)etSpkID.eSBXSpkID_Center, ckboxOptSpkCenter);
                        CheckPhysicalSpeaker(iMaxPhySpeaker, iCtrlState, (uint)etSpkID.eSBXSpkID_SubWoofer, ckboxOptSpkSub);
                        CheckPhysicalSpeaker(iMaxPhySpeaker, iCtrlState, (uint)(etSpkID.eSBXSpkID_SideLeft_SideRight), ckboxOptSpkSide);
                        CheckPhysicalSpeaker(iMaxPhySpeaker, iCtrlState, (uint)(etSpkID.eSBXSpkID_RearLeft_RearRight), ckboxOptSpkRear);

                        // Under AlwaysShowOptionalSpeakers, a headphone configuration hides the
                        // group, and the label is greyed out when the sub, center and rear boxes
                        // are all disabled.
                        if (ProductInfo.AlwaysShowOptionalSpeakers())
                        {
                            if (IsCurrentConfigHeadphone())
                            {
                                gridOptSpk.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else if (!ckboxOptSpkSub.IsEnabled && !ckboxOptSpkCenter.IsEnabled && !ckboxOptSpkRear.IsEnabled)
                            {
                                lblOptSpk.IsEnabled = false;
                            }
                            else
                            {
                                lblOptSpk.IsEnabled = true;
                            }

                        }

                        // The rear checkbox caption depends on bPseudo71, so it reflects whatever
                        // SelectCurrentSpkConfig set last.
                        if (bPseudo71)
                            ckboxOptSpkRear.Content = MeltazoUtil.GetResourceString("resStrSideRearPair");
                        else
                            ckboxOptSpkRear.Content = MeltazoUtil.GetResourceString("resStrRearPair");

                        // This check comes last so that it overrides the Visible set above when
                        // every individual box was collapsed.
                        if (ckboxOptSpkCenter.Visibility != System.Windows.Visibility.Visible && ckboxOptSpkSub.Visibility != System.Windows.Visibility.Visible &&
                            ckboxOptSpkSide.Visibility != System.Windows.Visibility.Visible && ckboxOptSpkRear.Visibility != System.Windows.Visibility.Visible)
                        {
                            gridOptSpk.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
                // Runs after any successful read, including the top-bit case, so SpeakersCtrl's
                // physical-speaker state is always refreshed from the latest value read.
                SpeakersCtrl.UpdatePhysicalSpeakers(iCtrlState);
            }
            else
            {
                gridOptSpk.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        else
        {
            gridOptSpk.Visibility = System.Windows.Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Shows the full-range checkboxes from the current size state and the speaker set in the low
    /// 12 bits of the selected configuration. A failed read either shows a disabled grid or hides
    /// it, depending on AlwaysShowSpeakerSize and whether the configuration is for headphones.
    /// </summary>
    void UpdateSpeakerSize()
    {
        if (bSupportSpkSizeConfig)
        {
            uint iCtrlState;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkSizeSpkConfig, out iCtrlState))
            {
                // A state with the top bit set hides the group, but the value is still passed to
                // SpeakersCtrl.UpdateSpeakerSize below.
                if ((iCtrlState & 0x80000000) == 0x80000000)
                {
                    gridFullRangeSpk.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    // These enables undo the disabled state that the failed-read branch sets under
                    // the same product flag.
                    if (ProductInfo.AlwaysShowSpeakerSize())
                    {
                        lblFullRangeSpk.IsEnabled = true ;
                        ckboxFullRgFrontLR.IsEnabled = true;
                        ckboxFullRgSurSpk.IsEnabled = true;
                    }

                    // The speaker set is the low 12 bits of the tag. For example, 0x00123456 &
                    // 0xFFF = 0x456. An internal test build again falls back to the low six bits.
                    uint iSpkConfig = GetCurrentSpeakerConfig();
                    uint iMaxSpeaker = 0;
                    if (iSpkConfig != 0)
                        iMaxSpeaker = iSpkConfig & 0xFFF;
                    if (iMaxSpeaker == 0 && MeltazoUtil.IsInternalTest())
                    {
                        iMaxSpeaker = 0x3F;
                    }
                    if (iMaxSpeaker == 0)
                    {
                        gridFullRangeSpk.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        // The front box is checked if either the front-left or the front-right bit
                        // is set in the state; one side is enough.
                        ckboxFullRgFrontLR.IsChecked = ((iCtrlState & (uint)etSpkID.eSBXSpkID_FrontLeft) == (uint)etSpkID.eSBXSpkID_FrontLeft) ||
                                                        ((iCtrlState & (uint)etSpkID.eSBXSpkID_FrontRight) == (uint)etSpkID.eSBXSpkID_FrontRight);

                        // The surround box exists only when the selected configuration contains
                        // center, any rear or any side speaker.
                        if (HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_Center)      || HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_RearLeft) ||
                            HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_RearRight)   || HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_SideLeft) ||
                            HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_SideRight))
                        {
                            ckboxFullRgSurSpk.Visibility = System.Windows.Visibility.Visible;
                            // Surround shows as checked only while the front box is checked and at
                            // least one surround bit is set in the state, and it can be toggled
                            // only while the front box is checked.
                            ckboxFullRgSurSpk.IsChecked = (ckboxFullRgFrontLR.IsChecked == true && 
                                                               (HasSpeakerConfig(iCtrlState, (uint)etSpkID.eSBXSpkID_Center) || HasSpeakerConfig(iCtrlState, (uint)etSpkID.eSBXSpkID_RearLeft)  ||
                                                                HasSpeakerConfig(iCtrlState, (uint)etSpkID.eSBXSpkID_RearRight) ||HasSpeakerConfig(iCtrlState, (uint)etSpkID.eSBXSpkID_SideLeft) ||
                                                                HasSpeakerConfig(iCtrlState, (uint)etSpkID.eSBXSpkID_SideRight)));
                            ckboxFullRgSurSpk.IsEnabled = (ckboxFullRgFrontLR.IsChecked == true);
                        }
                        else
                        {
                            ckboxFullRgSurSpk.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        gridFullRangeSpk.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                SpeakersCtrl.UpdateSpeakerSize(iCtrlState);
            }
            else
            {
                // In the failed-read case with AlwaysShowSpeakerSize, the group stays visible but
                // disabled, except for headphone configurations.
                if (ProductInfo.AlwaysShowSpeakerSize() && !IsCurrentConfigHeadphone())
                {
                    gridFullRangeSpk.Visibility = System.Windows.Visibility.Visible;
                    lblFullRangeSpk.IsEnabled = false;
                    ckboxFullRgFrontLR.IsEnabled = false;
                    ckboxFullRgSurSpk.IsEnabled = false;
                }
                else
                {
                    gridFullRangeSpk.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        else
        {
            gridFullRangeSpk.Visibility = System.Windows.Visibility.Collapsed;
        }
    }

    // Added to Enable or Disable the dropArrowDown icon of the combo
    void EnableComboBoxDropDown(System.Windows.Controls.ComboBox AComboBox, bool AEnable)
    {
        // Looks up the template part named DropDownButton; if the template has no ToggleButton
        // under that name, nothing changes.
        object temp = AComboBox.Template.FindName("DropDownButton", AComboBox);
        if (temp is System.Windows.Controls.Primitives.ToggleButton)
            (temp as System.Windows.Controls.Primitives.ToggleButton).Visibility = AEnable ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }

    /// <summary>
    /// Rebuilds the speaker configuration list, with each item tagged with its speaker mask.
    /// Entries that have no display string are dropped. If the resulting list is empty, the
    /// dependent headphone load and EQ groups are hidden, and SpeakersCtrl gets a fallback
    /// configuration.
    /// </summary>
    void UpdateSpkConfigList()
    {
        // init the combo box
        cboxSpkConfig.SelectedIndex = -1;
        cboxSpkConfig.Items.Clear();

        System.Collections.Generic.List<CTSoundCore._stEnumSpeakerConfigData> SpeakerConfigList = new System.Collections.Generic.List<CTSoundCore._stEnumSpeakerConfigData>();
        if (MalCtrl.GetSpkConfigList(MeltazoControlID.SpkEnumSpkConfig, SpeakerConfigList))
        {
            for (int i = 0; i < SpeakerConfigList.Count; i++)
            {
                string itemText = MeltazoUtil.GetSpeakerConfigStr(SpeakerConfigList[i].speakerMask);
                if (itemText != "")
                {
                    AddComboBoxItem(cboxSpkConfig, SpeakerConfigList[i].speakerMask, itemText);
                }
            }
        }
        else if (MeltazoUtil.IsInternalTest())
        {
            // The internal-test entries all share eSBXSpkID_All as their tag except the last.
            // Because selection matches on tags, the first entry with a matching tag is the one
            // selected.
            AddComboBoxItem(cboxSpkConfig, (uint)etSpkID.eSBXSpkID_All, MeltazoUtil.GetResourceString("resStrBuildInSpeakers"));
            AddComboBoxItem(cboxSpkConfig, (uint)etSpkID.eSBXSpkID_All, MeltazoUtil.GetResourceString("resStrHeadphones"));
            AddComboBoxItem(cboxSpkConfig, (uint)etSpkID.eSBXSpkID_All, MeltazoUtil.GetResourceString("resStrSpeakers"));
            AddComboBoxItem(cboxSpkConfig, (uint)etSpkID.eSBXSpkID_All, MeltazoUtil.GetResourceString("resStrStereo"));
            AddComboBoxItem(cboxSpkConfig, (uint)etSpkID.eSBXSpkID_All, MeltazoUtil.GetResourceString("resStrQuadraphonic"));
            AddComboBoxItem(cboxSpkConfig, (uint)etSpkID.eSBXSpkID_All, MeltazoUtil.GetResourceString("resStr51Surround"));
            AddComboBoxItem(cboxSpkConfig, (uint)etSpkID.eSBXSpkID_All, MeltazoUtil.GetResourceString("resStr71Surround"));
            AddComboBoxItem(cboxSpkConfig, (uint)etSpkID.eSBXSpkID_All_Pseudo71, MeltazoUtil.GetResourceString("resStr71EXSurround"));
        }

        // With one item or none, there is nothing to choose, so the drop-down arrow is hidden.
        EnableComboBoxDropDown(cboxSpkConfig, (cboxSpkConfig.Items.Count > 1));
        
        // txtFollowDefault is made Hidden rather than Collapsed, so it keeps its layout space
        // while the combo box is shown.
        if ((cboxSpkConfig.Items.Count > 0))
        {
            cboxSpkConfig.Visibility = System.Windows.Visibility.Visible;
            txtFollowDefault.Visibility = System.Windows.Visibility.Hidden;
            SelectCurrentSpkConfig();
        }
        else
        {
            // With an empty list, ESeries shows a fixed stereo caption and gives the speaker
            // control the 2.0 mask named by eSBXSpkID_All_2_0_Speaker; other products give it 0.
            if (ProductInfo.GetMeltazoProductID() == MeltazoProductID.ESeries)
            {
                cboxSpkConfig.Visibility = System.Windows.Visibility.Hidden;
                txtFollowDefault.Visibility = System.Windows.Visibility.Visible;
                txtFollowDefault.Content = MeltazoUtil.GetResourceString("resStrStereo");
                SpeakersCtrl.SpeakerConfig = (uint)etSpkID.eSBXSpkID_All_2_0_Speaker;
            }
            else
            {
                SpeakersCtrl.SpeakerConfig = 0;
            }
            // Clearing pseudo mode and hiding both headphone groups here matters because
            // SelectCurrentSpkConfig, which normally sets them, is not called on this path.
            SpeakersCtrl.Pseudo71 = false;
            ShowHeadphoneLoadSettings(false);
            ShowUpdateHeadphoneSpeakerEQ(false);
        }
        
    }

    /// <summary>
    /// Selects the combo item matching the current configuration, then updates bPseudo71, the
    /// headphone load and EQ groups, and SpeakersCtrl from it. If no item matches or the read
    /// fails, SpeakersCtrl gets eSBXSpkID_Invalid and both headphone groups are hidden.
    /// </summary>
    void SelectCurrentSpkConfig()
    {
        // Reset first, so a pseudo flag from an earlier configuration cannot survive a failed read
        // or a missing match.
        bPseudo71 = false;
        uint iCurConfig;
        if (MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out iCurConfig))
        {
            // In an internal test build, a current value of 0 becomes the pseudo 7.1 mask, which
            // matches the last fallback item added by UpdateSpkConfigList.
            if (iCurConfig == 0 && MeltazoUtil.IsInternalTest())
            {
                iCurConfig = (uint)etSpkID.eSBXSpkID_All_Pseudo71;
            }

            for (int i = 0; i < cboxSpkConfig.Items.Count; i++)
            {
                bool bFound = false;
                uint itemTag = (uint)(cboxSpkConfig.Items[i] as System.Windows.Controls.ComboBoxItem).Tag;
                // GSeries and ESeries match only the low 12 bits. For example, a tag of 0x80000003
                // matches a current value of 0x00000003 there, while other products need every bit
                // to be equal.
                if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.GSeries) ||
                    (ProductInfo.GetMeltazoProductID() == MeltazoProductID.ESeries))
                {
                    if ((itemTag & 0xFFF) == (iCurConfig & 0xFFF))
                    {
                        bFound = true;
                    }
                }
                else
                {
                    bFound = (itemTag == iCurConfig);
                }
                if (bFound)
                {
                    cboxSpkConfig.SelectedIndex = i;
                    bPseudo71 = (iCurConfig == (uint)etSpkID.eSBXSpkID_All_Pseudo71);
                    // The top bit of the current value selects the headphone-only groups; the load
                    // group additionally needs bHasHeadphoneOut, and the EQ group needs
                    // bHasSpeakerEQ.
                    ShowHeadphoneLoadSettings((iCurConfig & 0x80000000) == 0x80000000);
                    ShowUpdateHeadphoneSpeakerEQ(bHasSpeakerEQ && ((iCurConfig & 0x80000000) == 0x80000000));
                    SpeakersCtrl.SpeakerConfig = iCurConfig;
                    break;
                }
            }
        }

        // Also reached when the read fails, since the list may still be populated but nothing has
        // been selected.
        if (cboxSpkConfig.SelectedIndex == -1)
        {
            SpeakersCtrl.SpeakerConfig = (uint)etSpkID.eSBXSpkID_Invalid;
            ShowHeadphoneLoadSettings(false);
            ShowUpdateHeadphoneSpeakerEQ(false);
        }

        SpeakersCtrl.Pseudo71 = bPseudo71;
    }

    /// <summary>
    /// Shows the load group only when the caller asks for it and a headphone output exists; in
    /// every other case the group is collapsed.
    /// </summary>
    void ShowHeadphoneLoadSettings(bool AShow)
    {
        if (AShow && bHasHeadphoneOut)
        {
            gridHpOutGain.Visibility = System.Windows.Visibility.Visible;
        }
        else
            gridHpOutGain.Visibility = System.Windows.Visibility.Collapsed;
    }

    /// <summary>
    /// The 600-ohm value checks the high-gain radio, and any other value checks the normal radio. A
    /// failed read disables the group but leaves the radios as they were.
    /// </summary>
    void UpdateHeadphoneLoadSettings()
    {
        if (bHasHeadphoneOut)
        {
            uint iCurState;
            if (MalCtrl.GetParamInt(MeltazoControlID.SpkHpLoadSettings, out iCurState))
            {
                gridHpOutGain.IsEnabled = true;
                if (iCurState == (uint)etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_600Ohms)
                    rbtnHpHighGain.IsChecked = true;
                else
                    rbtnHpNormalGain.IsChecked = true;
            }
            else
                gridHpOutGain.IsEnabled = false;
        }
    }

    /// <summary>
    /// Must run after UpdateHeadphoneLoadSettings, because the retain box is enabled only while the
    /// high-gain radio is checked. A failed read disables and unchecks it.
    /// </summary>
    void UpdateRetainHeadphoneLoadSettings()
    {
        if (bHasHeadphoneOut)
        {
            bool bEnabled;
            if (MalCtrl.GetParamBool(MeltazoControlID.SpkRetainHpLoadSettings, out bEnabled))
            {
                ckboxRetainHpHighGain.IsEnabled = rbtnHpHighGain.IsChecked == true;

                ckboxRetainHpHighGain.IsChecked = bEnabled;
            }
            else
            {
                ckboxRetainHpHighGain.IsEnabled = false;
                ckboxRetainHpHighGain.IsChecked = false;
            }
        }
    }

    /// <summary>
    /// Headphone output support is taken from whether the load parameter is valid, while the retain
    /// checkbox's own visibility comes from ValidateControl.
    /// </summary>
    void InitializeHeadphoneLoadSettings()
    {
        bHasHeadphoneOut = MalCtrl.ValidateParamInfo(MeltazoControlID.SpkHpLoadSettings);
        MeltazoUtil.ValidateControl(MeltazoControlID.SpkRetainHpLoadSettings, ckboxRetainHpHighGain);
    }

    /// <summary>
    /// Only records whether EQ presets exist; the list is built later, when
    /// ShowUpdateHeadphoneSpeakerEQ makes the group visible.
    /// </summary>
    void InitializeSpeakerEQ()
    {
        bHasSpeakerEQ = MalCtrl.ValidateParamInfo(MeltazoControlID.SpkEnumSpeakerEQ);
    }

    /// <summary>
    /// The EQ presets depend on the speaker configuration, so the current configuration is read
    /// first. If that read fails, the list stays empty and nothing is selected.
    /// </summary>
    void UpdateSpeakerEQList()
    {
        if (!bHasSpeakerEQ) return;

        // init the combo box
        cboxSpeakerEQ.SelectedIndex = -1;
        cboxSpeakerEQ.Items.Clear();

        uint iSpkConfig;
        if (MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out iSpkConfig))
        {
            System.Collections.Generic.List<CTSoundCore._stEnumSpeakerEnhancementPresetV2> SpeakerEQPresetList = new System.Collections.Generic.List<CTSoundCore._stEnumSpeakerEnhancementPresetV2>();
            if (MalCtrl.GetSpeakerEQList(MeltazoControlID.SpkEnumSpeakerEQ, iSpkConfig, SpeakerEQPresetList))
            {
                for (int i = 0; i < SpeakerEQPresetList.Count; i++)
                {
                    AddSpeakerEQComboBoxItem(SpeakerEQPresetList[i]);
                }
            }
            else if (MeltazoUtil.IsInternalTest())
            {
                // The internal-test entries carry a plain uint tag rather than a preset struct, so
                // SelectCurrentSpeakerEQ and GetCurrentSpeakerEQ do not match them.
                AddComboBoxItem(cboxSpeakerEQ, 0, MeltazoUtil.GetSpeakerEQPresetName((uint)etSpeakerEq.eSpeakerEq_Default));
                AddComboBoxItem(cboxSpeakerEQ, 0, MeltazoUtil.GetSpeakerEQPresetName((uint)etSpeakerEq.eSpeakerEq_Other));
            }

            // Selection uses the same configuration value that was used to fetch the list.
            SelectCurrentSpeakerEQ(iSpkConfig);
        }
    }

    void AddSpeakerEQComboBoxItem(CTSoundCore._stEnumSpeakerEnhancementPresetV2 AEnumSpkEQPresetV2)
    {
        string itemText = MeltazoUtil.GetSpeakerEQPresetName(AEnumSpkEQPresetV2.presetId);
        // A preset that has no known name uses its own display name, and a preset left with an
        // empty name is not listed.
        if (itemText == "")
            itemText = Util.ConvertToString(AEnumSpkEQPresetV2.displayName);
        if (itemText != "")
        {
            System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
            item.Foreground = MeltazoUtil.GetStandardPresetTextColor();
            item.Content = itemText;
            // The whole preset struct is stored as the tag, so selection and write-back can read
            // its configuration, its index and its image path from the item.
            item.Tag = AEnumSpkEQPresetV2;
            cboxSpeakerEQ.Items.Add(item);
        }
    }

    /// <summary>
    /// Finds the item whose preset index equals the current preset for the configuration and shows
    /// that item's image. An ASpeakerConfig of 0 means the configuration is read again from
    /// MalCtrl. If nothing ends up selected, the image is cleared.
    /// </summary>
    void SelectCurrentSpeakerEQ(uint ASpeakerConfig)
    {
        if (cboxSpeakerEQ.Items.Count > 0)
        {
            uint iSpeakerConfig = ASpeakerConfig;
            // If this re-read fails, iSpeakerConfig stays 0 and the lookup below is skipped.
            if (iSpeakerConfig == 0)
            {
                MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out iSpeakerConfig);
            }
            if (iSpeakerConfig != 0)
            {
                uint iSpeakerPreset = 0;
                if (MalCtrl.GetCurrentSpeakerEQ(MeltazoControlID.SpkEQ, iSpeakerConfig, ref iSpeakerPreset))
                {
                    for (int i = 0; i < cboxSpeakerEQ.Items.Count; i++)
                    {
                        if ((cboxSpeakerEQ.Items[i] as System.Windows.Controls.ComboBoxItem).Tag is CTSoundCore._stEnumSpeakerEnhancementPresetV2)
                        {
                            CTSoundCore._stEnumSpeakerEnhancementPresetV2 itemTag = (CTSoundCore._stEnumSpeakerEnhancementPresetV2)(cboxSpeakerEQ.Items[i] as System.Windows.Controls.ComboBoxItem).Tag;
                            if (itemTag.SEPreset.index == iSpeakerPreset)
                            {
                                cboxSpeakerEQ.SelectedIndex = i;
                                string imagePath = Util.ConvertToString(itemTag.imageFile);
                                // The image is shown only when its file exists.
                                // BitmapCacheOption.OnLoad reads the whole file at creation, so
                                // the file is not held open afterwards.
                                if (System.IO.File.Exists(imagePath))
                                    imgSpeakerEQ.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new System.Uri(imagePath), System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
                                else
                                    imgSpeakerEQ.Source = null;
                                break;
                            }
                        }
                    }
                }
            }
        }
        if (cboxSpeakerEQ.SelectedIndex == -1)
        {
            imgSpeakerEQ.Source = null;
        }
    }

    /// <summary>
    /// A preset list change rebuilds the list and reselects; a preset change only reselects,
    /// passing 0 so the configuration is read again.
    /// </summary>
    void UpdateSpeakerEQ(MeltazoControlID AID)
    {
        if (AID == MeltazoControlID.SpkEnumSpeakerEQ)
        {
            UpdateSpeakerEQList();
        }
        else if (AID == MeltazoControlID.SpkEQ)
        {
            SelectCurrentSpeakerEQ(0);
        }
    }

    /// <summary>
    /// Showing the group also rebuilds its list, so the EQ presets follow each change of
    /// configuration that keeps a headphone selected.
    /// </summary>
    void ShowUpdateHeadphoneSpeakerEQ(bool AShow)
    {
        if (AShow)
        {
            gridSpeakerEQ.Visibility = System.Windows.Visibility.Visible;
            UpdateSpeakerEQ(MeltazoControlID.SpkEnumSpeakerEQ);
        }
        else
            gridSpeakerEQ.Visibility = System.Windows.Visibility.Collapsed;
    }

    /// <summary>
    /// Writes the selected preset back using the configuration stored in its own tag rather than
    /// the configuration shown in the combo box.
    /// </summary>
    void cboxSpeakerEQ_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (bUpdateUI) return;

        uint iSpkConfig = 0;
        uint iSpkPreset = 0;
        if (GetCurrentSpeakerEQ(ref iSpkConfig, ref iSpkPreset))
        {
            MalCtrl.SetCurrentSpeakerEQ(MeltazoControlID.SpkEQ, iSpkConfig, iSpkPreset);
        }
    }

    /// <summary>
    /// Returns false when nothing is selected, when the tag is not a preset struct, or when the
    /// cast throws. In these cases the ref arguments are left unchanged.
    /// </summary>
    bool GetCurrentSpeakerEQ(ref uint ASpeakerConfig, ref uint ASpeakerEQIndex)
    {
        if (cboxSpeakerEQ.SelectedIndex >= 0)
        {
            try
            {
                System.Windows.Controls.ComboBoxItem cboxitem = (System.Windows.Controls.ComboBoxItem)cboxSpeakerEQ.SelectedItem;

                if (cboxitem != null && cboxitem.Tag is CTSoundCore._stEnumSpeakerEnhancementPresetV2)
                {
                    ASpeakerConfig = ((CTSoundCore._stEnumSpeakerEnhancementPresetV2)cboxitem.Tag).SEPreset.speakerConfig;
                    ASpeakerEQIndex = ((CTSoundCore._stEnumSpeakerEnhancementPresetV2)cboxitem.Tag).SEPreset.index;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                Util.PrintDebug("Error: Speaker EQ Selection Changed");
                return false;
            }
        }
        else
            return false;
    }

    /// <summary>
    /// On a successful read, both radios start hidden and each is shown only if its output appears
    /// in the list. On a failed read outside internal test builds, both are hidden. The toggle is
    /// visible whenever either radio is visible.
    /// </summary>
    void UpdateMultiplexOutputs()
    {
        System.Collections.Generic.List<CTSoundCore._stEnumMultiplexOutputsItemsData> MultiplexOutputsList = new System.Collections.Generic.List<CTSoundCore._stEnumMultiplexOutputsItemsData>();
        if (MalCtrl.GetMultiplexOutputsList(MeltazoControlID.SpkEnumMultiplexOutputs, MultiplexOutputsList))
        {
            rbtnSpkHpSelectHp.Visibility = System.Windows.Visibility.Collapsed;
            rbtnSpkHpSelectSpk.Visibility = System.Windows.Visibility.Collapsed;

            for (int i = 0; i < MultiplexOutputsList.Count; i++)
            {
                if (MultiplexOutputsList[i].dwItem == (uint)etMultiplexOutputs.eMultiplexOutput_BackPanel_Speakers)
                    rbtnSpkHpSelectSpk.Visibility = System.Windows.Visibility.Visible;
                if (MultiplexOutputsList[i].dwItem == (uint)etMultiplexOutputs.eMultiplexOutput_FrontPanel_Headphone)
                    rbtnSpkHpSelectHp.Visibility = System.Windows.Visibility.Visible;
            }
        }
        else if ( !MeltazoUtil.IsInternalTest() )
        {
            // In an internal test build, a failed read leaves both radios as they were, so they
            // can still be exercised.
            rbtnSpkHpSelectHp.Visibility = System.Windows.Visibility.Collapsed;
            rbtnSpkHpSelectSpk.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        if (rbtnSpkHpSelectHp.Visibility == System.Windows.Visibility.Visible || rbtnSpkHpSelectSpk.Visibility == System.Windows.Visibility.Visible)
            tbtnSpkHpSwitch.Visibility = System.Windows.Visibility.Visible;
        else
            tbtnSpkHpSwitch.Visibility = System.Windows.Visibility.Collapsed;
    }

    /// <summary>
    /// Values other than the two known outputs leave the radios untouched; the toggle then copies
    /// the headphone radio's state, so a checked toggle means headphones.
    /// </summary>
    void SelectCurrentMultiplexOutput()
    {
        uint iCurState;
        if (MalCtrl.GetParamInt(MeltazoControlID.SpkMultiplexOutput, out iCurState))
        {
            if (iCurState == (uint)etMultiplexOutputs.eMultiplexOutput_BackPanel_Speakers)
                rbtnSpkHpSelectSpk.IsChecked = true;
            if (iCurState == (uint)etMultiplexOutputs.eMultiplexOutput_FrontPanel_Headphone)
                rbtnSpkHpSelectHp.IsChecked = true;
            
            tbtnSpkHpSwitch.IsChecked = rbtnSpkHpSelectHp.IsChecked;
        }
    }

    /// <summary>
    /// Every item built here is tagged with a boxed uint, which the unboxing casts in the selection
    /// code depend on.
    /// </summary>
    void AddComboBoxItem(System.Windows.Controls.ComboBox AComboBox, uint ATag, string AContent)
    {
        System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
        item.Foreground = MeltazoUtil.GetComboboxTextColor();
        item.Content = AContent;
        item.Tag = ATag;
        AComboBox.Items.Add(item);
    }

    /// <summary>
    /// True only when every bit of ASpk is present. For example, a config of 0x3F contains 0x30,
    /// but a config of 0x0F does not.
    /// </summary>
    bool HasSpeakerConfig(uint ASpkConfig, uint ASpk)
    {
        return ((ASpkConfig & ASpk) == ASpk);
    }

/// <summary>
/// UI event handlers - start
/// </summary>
    void ckboxSpkSwfMgt_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // A Click event comes from user input and not from code setting IsChecked, so this handler
        // needs no bUpdateUI check.
        MalCtrl.SetParamBool(MeltazoControlID.SpkSwfMgtEnable, ckboxSpkSwfMgt.IsChecked == true);
    }

    void sldrSpkSwfMgt_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
    {
        // ValueChanged also fires when UpdateBassManagement sets the slider, so the flag stops
        // that value from being written back.
        if (bUpdateUI) return;

        MalCtrl.SetParamDouble(MeltazoControlID.SpkSwfMgtFreqValue, sldrSpkCrossFreq.Value);
    }

    /// <summary>
    /// SelectionChanged also fires when the list is rebuilt or reselected, hence the guard. A
    /// selection of 0, meaning nothing selected, is ignored. Any running speaker test is stopped
    /// before the new configuration is sent.
    /// </summary>
    void cboxSpkConfig_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (bUpdateUI) return;

        uint iSpkConfig = GetCurrentSpeakerConfig();
        if (iSpkConfig != 0)
        {
            StopActivities();
            if ((ProductInfo.GetMeltazoProductID() == MeltazoProductID.GSeries) ||
                (ProductInfo.GetMeltazoProductID() == MeltazoProductID.ESeries))
            {
                uint iCurSpkConfig;
                MalCtrl.GetParamInt(MeltazoControlID.SpkConfig, out iCurSpkConfig);
                // On GSeries and ESeries, the write is skipped when the low 12 bits already match,
                // the same rule SelectCurrentSpkConfig uses for matching. If the read fails,
                // iCurSpkConfig is whatever GetParamInt wrote to it.
                if ((iCurSpkConfig & 0xFFF) != (iSpkConfig & 0xFFF))
                {
                    MalCtrl.SetParamInt(MeltazoControlID.SpkConfig, iSpkConfig);
                }
            }
            else
            {
                MalCtrl.SetParamInt(MeltazoControlID.SpkConfig, iSpkConfig);
            }
        }
    }

    /// <summary>
    /// Returns the selected item's uint tag, or 0 when nothing is selected, the item is null, or
    /// the tag is not a uint. Callers use 0 to mean no configuration.
    /// </summary>
    uint GetCurrentSpeakerConfig()
    {
        if (cboxSpkConfig.SelectedIndex >= 0)
        {
            try
            {
                System.Windows.Controls.ComboBoxItem cboxitem = (System.Windows.Controls.ComboBoxItem)cboxSpkConfig.SelectedItem;

                if (cboxitem != null)
                {
                    return (uint)cboxitem.Tag;
                }
                else
                    return 0;
            }
            catch
            {
                Util.PrintDebug("Error: Speaker Configuration Selection Changed");
                return 0;
            }
        }
        else
            return 0;
    }

    /// <summary>
    /// Builds the whole physical-speaker mask from scratch rather than toggling one bit. Front left
    /// and right are always included, and each checkbox adds its pair only when it is visible and
    /// checked. For example, with center and sub checked, the mask is FrontLeft_FrontRight | Center
    /// | SubWoofer.
    /// </summary>
    void ckboxOptSpk_Click(object sender, System.Windows.RoutedEventArgs e)
    {        
        uint iCtrlState = (uint)etSpkID.eSBXSpkID_FrontLeft_FrontRight;
        if (ckboxOptSpkCenter.Visibility == System.Windows.Visibility.Visible && ckboxOptSpkCenter.IsChecked == true)
            iCtrlState |= (uint)etSpkID.eSBXSpkID_Center;
        if (ckboxOptSpkSub.Visibility == System.Windows.Visibility.Visible && ckboxOptSpkSub.IsChecked == true)
            iCtrlState |= (uint)etSpkID.eSBXSpkID_SubWoofer;
        if (ckboxOptSpkSide.Visibility == System.Windows.Visibility.Visible && ckboxOptSpkSide.IsChecked == true)
            iCtrlState |= (uint)(etSpkID.eSBXSpkID_SideLeft_SideRight);
        if (ckboxOptSpkRear.Visibility == System.Windows.Visibility.Visible && ckboxOptSpkRear.IsChecked == true)
            iCtrlState |= (uint)(etSpkID.eSBXSpkID_RearLeft_RearRight);

        MalCtrl.SetParamInt(MeltazoControlID.SpkPhysicalSpkConfig, iCtrlState);
    }

    /// <summary>
    /// Unchecking the front box also unchecks surround, which is then left out of the mask. Each
    /// bit is added only if the selected configuration's low 12 bits contain it.
    /// </summary>
    void ckboxFullRange_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (sender == ckboxFullRgFrontLR)
        {
            if (ckboxFullRgFrontLR.IsChecked == false)
                ckboxFullRgSurSpk.IsChecked = false;
        }

        uint iSpkConfig = GetCurrentSpeakerConfig();
        uint iMaxSpeaker = 0;
        if (iSpkConfig != 0)
            iMaxSpeaker = iSpkConfig & 0xFFF;

        uint iCtrlState = 0;
        if (ckboxFullRgFrontLR.IsChecked == true)
        {
            if (HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_FrontLeft_FrontRight))
                iCtrlState |= (uint)etSpkID.eSBXSpkID_FrontLeft_FrontRight;
        }
        // The subwoofer bit is added whenever the configuration contains a subwoofer, whatever the
        // state of the checkboxes.
        if (HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_SubWoofer))
            iCtrlState |= (uint)etSpkID.eSBXSpkID_SubWoofer;

        // Surround counts only while its box is enabled, so a checked but disabled surround box
        // adds nothing.
        if (ckboxFullRgSurSpk.IsEnabled && ckboxFullRgSurSpk.IsChecked == true)
        {
            if (HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_Center))
                iCtrlState |= (uint)etSpkID.eSBXSpkID_Center;
            if (HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_SideLeft_SideRight))
                iCtrlState |= (uint)(etSpkID.eSBXSpkID_SideLeft_SideRight);
            if (HasSpeakerConfig(iMaxSpeaker, (uint)etSpkID.eSBXSpkID_RearLeft_RearRight))
                iCtrlState |= (uint)(etSpkID.eSBXSpkID_RearLeft_RearRight);
        }
        MalCtrl.SetParamInt(MeltazoControlID.SpkSizeSpkConfig, iCtrlState);
    }

    void ckboxSpkSwfBoost_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        MalCtrl.SetParamBool(MeltazoControlID.SpkSwfBoostEnable, ckboxSpkSwfBoost.IsChecked == true);
    }

    /// <summary>
    /// Translates test status into button state and the owner notification. Ready, not Started, is
    /// what reports testing on to the owner, and Ended reports it off and restores the button text.
    /// </summary>
    void OnSpeakerTestStatusChanged(SpeakerTestStatusID AID)
    {
        switch (AID)
        {
            case SpeakerTestStatusID.SpeakerTestEnable:
                btnSpkTest.IsEnabled = true;
                break;
            case SpeakerTestStatusID.SpeakerTestDisable:
                btnSpkTest.IsEnabled = false;
                break;
            case SpeakerTestStatusID.SpeakerTestReady:
                OnSpeakerTestingStateChanged(true);
                break;
            case SpeakerTestStatusID.SpeakerTestStarted:
                btnSpkTest.Content = MeltazoUtil.GetResourceString("resStrStop");
                break;
            case SpeakerTestStatusID.SpeakerTestEnded:
                OnSpeakerTestingStateChanged(false);
                btnSpkTest.Content = MeltazoUtil.GetResourceString("resStrTest");
                break;
        }
    }

    /// <summary>
    /// Dispatcher.Invoke runs the owner callback synchronously on the page's dispatcher thread,
    /// whichever thread reports the status.
    /// </summary>
    void OnSpeakerTestingStateChanged(bool ASpeakerTestStart)
    {
        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SpeakerTestingFunction(HandleSpeakerTestingStateChanged), ASpeakerTestStart);
    }

    /// <summary>
    /// The owner callback is invoked only when one was supplied.
    /// </summary>
    void HandleSpeakerTestingStateChanged(bool ASpeakerTestStart)
    {
        if (SpeakerTestingStateChanged != null)
            SpeakerTestingStateChanged(ASpeakerTestStart);
    }

    /// <summary>
    /// A single button both starts and stops the test, depending on whether a test is running.
    /// </summary>
    void btnSpkTest_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (SpeakersCtrl.SpeakerTesting())
            SpeakersCtrl.StopSpeakersTest();
        else
            SpeakersCtrl.StartSpeakersTest();
    }

    /// <summary>
    /// Each control maps its new state to a speakers-or-headphones choice. A checked headphone
    /// radio or a checked toggle selects headphones, and a checked speaker radio selects speakers.
    /// </summary>
    void rbtnSpkHpSelectSpkHpClick(object sender, System.Windows.RoutedEventArgs e)
    {
        if (sender == rbtnSpkHpSelectHp)
            SelectSpeakersHeadphonesMux(rbtnSpkHpSelectHp.IsChecked != true);
        else if (sender == rbtnSpkHpSelectSpk)
            SelectSpeakersHeadphonesMux(rbtnSpkHpSelectSpk.IsChecked == true);
        else if (sender == tbtnSpkHpSwitch)
            SelectSpeakersHeadphonesMux(tbtnSpkHpSwitch.IsChecked != true);
    }

    /// <summary>
    /// Writes one of the two multiplex output values. The radios are updated later, when the
    /// SpkMultiplexOutput change comes back through UpdateFeature.
    /// </summary>
    void SelectSpeakersHeadphonesMux(bool ASelectSpeakers)
    {
        etMultiplexOutputs eSelected = ASelectSpeakers ? etMultiplexOutputs.eMultiplexOutput_BackPanel_Speakers : etMultiplexOutputs.eMultiplexOutput_FrontPanel_Headphone;
        MalCtrl.SetParamInt(MeltazoControlID.SpkMultiplexOutput, (uint)eSelected);
    }

    /// <summary>
    /// Checked also fires when code checks a radio, so refreshing the selection stops a running
    /// test just as a user click does.
    /// </summary>
    void SpeakersHeadphonesMux_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
        StopActivities();
    }

    /// <summary>
    /// The empty check matches the button being collapsed when no calibrator was found.
    /// </summary>
    void btnSpkCalibrator_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (sSpeakerCalibratorFilename != "")
            MeltazoUtil.ProcessStart(sSpeakerCalibratorFilename);
    }

    void ckboxRetainHpHighGain_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        MalCtrl.SetParamBool(MeltazoControlID.SpkRetainHpLoadSettings, ckboxRetainHpHighGain.IsChecked == true);
    }

    /// <summary>
    /// Choosing 600 ohms asks for confirmation first; on Cancel the normal radio is re-checked and
    /// nothing is written. Choosing normal gain writes at once without a prompt.
    /// </summary>
    void rbtnHeadphoneGain_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        etEnumHeadphoneLoadSelect eSelected = (rbtnHpHighGain.IsChecked == true) ? etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_600Ohms : etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_32Ohms;
        if (eSelected == etEnumHeadphoneLoadSelect.eEnumHeadphoneLoadSelect_600Ohms)
        {
            if (System.Windows.MessageBox.Show(MeltazoUtil.GetResourceString("resStrConfirmSetHpLoadToHighGain"), App.AppTitle, System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
            {
                rbtnHpNormalGain.IsChecked = true;
                return;
            }
        }
        MalCtrl.SetParamInt(MeltazoControlID.SpkHpLoadSettings, (uint)eSelected);
    }

    /// <summary>
    /// The check state is written as 1 or 0, matching the value 1 that the update routines read as
    /// checked.
    /// </summary>
    void ckboxDirectMode_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        MalCtrl.SetParamInt(MeltazoControlID.SpkDirectMode, (ckboxDirectMode.IsChecked == true ? (uint)1 : (uint)0));
    }

    void btnDirectModeInfo_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // ShowDialog blocks until the popup is closed; the info buttons only show text and write
        // nothing.
        InfoPopup popup = new InfoPopup(MeltazoUtil.GetResourceString("resStrDirectModeInfoTitle"), MeltazoUtil.GetResourceString("resStrDirectModeInfoText"));
        popup.ShowDialog();
    }

    void ckboxSPDIFInPassThrough_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        MalCtrl.SetParamInt(MeltazoControlID.SpkSPDIFInPassThrough, (ckboxSPDIFInPassThrough.IsChecked == true ? (uint)1 : (uint)0));
    }

    void btnSPDIFInPassThroughInfo_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        InfoPopup popup = new InfoPopup(MeltazoUtil.GetResourceString("resStrSPDIFInPassThroughInfoTitle"), MeltazoUtil.GetResourceString("resStrSPDIFInPassThroughInfoText"));
        popup.ShowDialog();
    }
    
    void ckboxStereoDirectMode_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        MalCtrl.SetParamInt(MeltazoControlID.SpkStereoDirectMode, (ckboxStereoDirectMode.IsChecked == true ? (uint)1 : (uint)0));
    }

    void btnStereoDirectModeInfo_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        InfoPopup popup = new InfoPopup(MeltazoUtil.GetResourceString("resStrDirectModeInfoTitle"), MeltazoUtil.GetResourceString("resStrDirectModeInfoText"));
        popup.ShowDialog();
    }

    void ckboxSPDIFOutPassThrough_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        MalCtrl.SetParamInt(MeltazoControlID.SpkSPDIFOutPassThrough, ckboxSPDIFOutPassThrough.IsChecked == true ? (uint)1 : (uint)0);
    }

    void btnSPDIFOutPassThroughInfo_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        InfoPopup popup = new InfoPopup(MeltazoUtil.GetResourceString("resStrSPDIFOutPassThroughInfoTitle"), MeltazoUtil.GetResourceString("resStrSPDIFOutPassThroughInfoText"));
        popup.ShowDialog();
    }

    /// <summary>
    /// Unlike the other checkbox Click handlers, this one also respects bUpdateUI.
    /// </summary>
    void ckboxHRTF_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (!bUpdateUI)
        {
            MalCtrl.SetParamInt(MeltazoControlID.SpkHRTFMode, ckboxHRTF.IsChecked == true ? (uint)1 : (uint)0);
        }
    }

    void btnHRTFInfo_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        InfoPopup popup = new InfoPopup(MeltazoUtil.GetResourceString("resStrHRTFInfoTitle"), MeltazoUtil.GetResourceString("resStrHRTFInfoText"));
        popup.ShowDialog();
    }

    /// <summary>
    /// Turning the amplifier on requires a Yes on a warning whose default button is No; any other
    /// answer unchecks the box without writing. Turning it off writes 0 without a prompt.
    /// </summary>
    void ckboxHighPowerAmp_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if ( ckboxHighPowerAmp.IsChecked == true )
        {
            if (System.Windows.MessageBox.Show(MeltazoUtil.GetResourceString("resStrHighPowerAmpWarning"),
                                               MeltazoUtil.GetResourceString("resStrHighPowerAmpInfoTitle"),
                                               System.Windows.MessageBoxButton.YesNo,
                                               System.Windows.MessageBoxImage.Warning,
                                               System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                MalCtrl.SetParamInt(MeltazoControlID.SpkHighPowerAmplifier, 1);
            }
            else
            {
                ckboxHighPowerAmp.IsChecked = false;
            }
        }
        else
        {
            MalCtrl.SetParamInt(MeltazoControlID.SpkHighPowerAmplifier, 0);
        }
    }

    void btnHighPowerAmpInfo_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        InfoPopup popup = new InfoPopup(MeltazoUtil.GetResourceString("resStrHighPowerAmpInfoTitle"), MeltazoUtil.GetResourceString("resStrHighPowerAmpInfoText"));
        popup.ShowDialog();
    }

    /// <summary>
    /// Scans the configuration items from last to first and returns true as soon as one tag has all
    /// of its low six bits set. For example, tags of 0x3F or 0x8000003F qualify, but 0x0F does not.
    /// </summary>
    bool Is5_1SpeakersSupported()
    {
        int iItem = cboxSpkConfig.Items.Count;

        while (iItem > 0)
        {
            iItem -= 1;
            System.Windows.Controls.ComboBoxItem specificItem = (System.Windows.Controls.ComboBoxItem)cboxSpkConfig.Items.GetItemAt(iItem);

            if (((uint)specificItem.Tag & 0x3F) == 0x3F)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tests the top bit of the selected configuration's tag; with nothing selected the tag is 0,
    /// so the result is false.
    /// </summary>
    bool IsCurrentConfigHeadphone()
    {
        return (GetCurrentSpeakerConfig() & 0x80000000) == 0x80000000;
    }
}
}
