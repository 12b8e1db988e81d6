/*
 * xUnit tests for hardware profile selection and reset. Each test builds a control object and a
 * profile manager over one shared device and logs every event they raise, in order, into one
 * string list. Tests then check both the order of events and the parameter values left on the
 * device.
 */
using System.Collections.Generic;
using CTSoundCore;
using Meltazo;
using Xunit;

public class MeltazoHWProfileTests
{
    MeltazoControl MalCtrl;
    MeltazoHWProfile HWProfileMgr;
    List<string> Events = new List<string>();

    public MeltazoHWProfileTests()
    {
        CTSoundDevice Device = new CTSoundDevice();
        MalCtrl = new MeltazoControl(Device);
        HWProfileMgr = new MeltazoHWProfile(Device);
        MalCtrl.MeltazoControlValueChanged += AID => Events.Add(AID.ToString());
        // Status events log as the ID plus the update flag, giving entries such as
        // "ProfileLoadStarted True".
        HWProfileMgr.MeltazoHWProfileStatusChanged += (Sender, AID, AUpdateNow) => Events.Add(AID + " " + AUpdateNow);
    }

    [Fact]
    public void SelectingRecordingAppliesItsSettingsBetweenStartAndSelected()
    {
        List<HWProfileObject> HWProfList = HWProfileMgr.GetHWProfileList();
        // Four profiles are expected, with sub indexes 1 to 4 and main index 66, and the first one
        // starts as current.
        Assert.Equal(new uint[] { 1, 2, 3, 4 }, HWProfList.ConvertAll(HWProf => HWProf.SubIndex));
        Assert.All(HWProfList, HWProf => Assert.Equal(66u, HWProf.MainIndex));
        Assert.Same(HWProfList[0], HWProfileMgr.CurrentHWProfile);

        Assert.True(HWProfileMgr.SelectHWProfile(HWProfList[3]));
        Assert.Same(HWProfList[3], HWProfileMgr.CurrentHWProfile);
        Assert.Equal("ProfileLoadStarted True", Events[0]);
        // The load-started event must come first and the selected and completed events last, so
        // the parameter events from applying the profile fall between them.
        Assert.Equal(new[] { "ProfileSelectedChanged True", "ProfileLoadCompleted True" }, Events.GetRange(Events.Count - 2, 2));
        Assert.Contains("MicrophoneConfigMic2Type", Events);
        Assert.Contains("MixerDirectMonitorLineIn1Enable", Events);

        uint nMicType;
        Assert.True(MalCtrl.GetParamInt(MeltazoControlID.MicrophoneConfigMic2Type, out nMicType));
        Assert.Equal((uint)_etMicrophoneConfigType.CTMICROPHONECONFIGTYPE_Instrument, nMicType);
    }

    [Fact]
    public void AProfileThatCannotBeSelectedLeavesTheLoadToTheCaller()
    {
        stProfileInfo Unknown = new stProfileInfo();
        Unknown.ProfileIndex = 9;
        // Index 9 matches no listed profile, so selection fails after only the start event, and
        // the current profile stays at sub index 1.
        Assert.False(HWProfileMgr.SelectHWProfile(new HWProfileObject(Unknown)));
        Assert.Equal(new[] { "ProfileLoadStarted True" }, Events);
        Assert.Equal(1u, HWProfileMgr.CurrentHWProfile.SubIndex);
    }

    [Fact]
    public void AProfileKeepsItsChangesUntilReset()
    {
        List<HWProfileObject> HWProfList = HWProfileMgr.GetHWProfileList();
        bool bReverb;
        MalCtrl.SetParamBool(MeltazoControlID.MicReverbEnable, false);
        HWProfileMgr.SelectHWProfile(HWProfList[1]);
        // Switching to another profile and back must keep the reverb change made before the
        // switch.
        HWProfileMgr.SelectHWProfile(HWProfList[0]);
        Assert.True(MalCtrl.GetParamBool(MeltazoControlID.MicReverbEnable, out bReverb));
        Assert.False(bReverb);

        Events.Clear();
        // Passing false shows up as the False flag in the status events, and the reset restores
        // reverb to enabled.
        HWProfileMgr.ResetCurrentHWProfile(false);
        Assert.True(MalCtrl.GetParamBool(MeltazoControlID.MicReverbEnable, out bReverb));
        Assert.True(bReverb);
        Assert.Equal("ProfileLoadStarted False", Events[0]);
        Assert.Contains("MicReverbEnable", Events);
        Assert.Equal("ProfileLoadCompleted False", Events[Events.Count - 1]);
    }
}
