/*
 * Delegate signatures that the device, profile and page code use to report control, profile,
 * endpoint, speaker-test and pitch-shift changes to listeners.
 */
namespace Meltazo
{
    public delegate void MeltazoControlValueChangedNotify(MeltazoControlID AID);

    public delegate void MeltazoHWProfileStatusChangedEventHandler(object Sender, MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow);

    public delegate void ActivePlaybackEndpointChangedNotify();

    public delegate void SpeakerTestingFunction(bool ASpeakerTestStart);

    public delegate void PitchShiftValueChangedNotify(int ANewValue);
}
