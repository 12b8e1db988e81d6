/*
 * Wraps the sound device's usage profiles. The constructor reads each profile's main and sub ids
 * once into a list, and selection or reset goes through the device and then reports progress to
 * subscribers. A successful load raises ProfileLoadStarted, ProfileSelectedChanged and
 * ProfileLoadCompleted in that order; a failed selection stops after the first of these. The
 * current profile is found by matching each stored index against the device's active profile
 * index.
 */
using System.Collections.Generic;
using CTSoundCore;

namespace Meltazo
{
    /// <summary>
    /// A usage profile of the device
    /// </summary>
    public class HWProfileObject
    {
        /// <summary>
        /// This is a public field of struct type, so copying it out and changing the copy does not
        /// change this object.
        /// </summary>
        public stProfileInfo ProfileInfo;

        public HWProfileObject(stProfileInfo AProfileInfo)
        {
            ProfileInfo = AProfileInfo;
        }

        public uint MainIndex
        {
            get { return ProfileInfo.ProfileMainID; }
        }

        public uint SubIndex
        {
            get { return ProfileInfo.ProfileSubID; }
        }
    }

    /// <summary>
    /// The device's usage profiles: selecting one applies its settings, which reach the pages as value changes
    /// </summary>
    public class MeltazoHWProfile
    {
        CTSoundDevice Device;
        List<HWProfileObject> HWProfileList = new List<HWProfileObject>();

        public event MeltazoHWProfileStatusChangedEventHandler MeltazoHWProfileStatusChanged;

        public MeltazoHWProfile(CTSoundDevice ADevice)
        {
            Device = ADevice;
            // The list is filled only here, so it reflects the profile count at construction time.
            for (uint i = 0; i < Device.UsageProfileCount; i++)
            {
                stProfileInfo ProfileInfo = new stProfileInfo();
                // ProfileIndex is the position in the device's profile list, and it is what
                // selection and CurrentHWProfile match on, not the main or sub id.
                ProfileInfo.ProfileIndex = i;
                Device.GetUsageProfile(i, out ProfileInfo.ProfileMainID, out ProfileInfo.ProfileSubID);
                HWProfileList.Add(new HWProfileObject(ProfileInfo));
            }
        }

        /// <summary>
        /// Returns the stored list itself, so any change a caller makes to it is seen by this
        /// object.
        /// </summary>
        public List<HWProfileObject> GetHWProfileList()
        {
            return HWProfileList;
        }

        public HWProfileObject CurrentHWProfile
        {
            // List.Find returns null when no stored index equals the device's active profile.
            get { return HWProfileList.Find(HWProf => HWProf.ProfileInfo.ProfileIndex == Device.ActiveUsageProfile); }
        }

        public bool SupportShowBusyCursor()
        {
            return true;
        }

        /// <summary>
        /// Select a profile; on failure the caller ends the load (ProfileLoadCompleted)
        /// </summary>
        public bool SelectHWProfile(HWProfileObject AHWProfile)
        {
            // This is raised before the argument is checked, so a null or rejected profile still
            // produces a started event without a completion.
            NotifyStatusChanged(MeltazoHWProfileStatusID.ProfileLoadStarted, true);
            if (AHWProfile == null || !Device.SelectUsageProfile(AHWProfile.ProfileInfo.ProfileIndex))
            {
                Util.PrintDebug("MeltazoHWProfile: profile can not be selected");
                return false;
            }
            NotifyStatusChanged(MeltazoHWProfileStatusID.ProfileSelectedChanged, true);
            NotifyStatusChanged(MeltazoHWProfileStatusID.ProfileLoadCompleted, true);
            return true;
        }

        /// <summary>
        /// Restore the current profile's default settings
        /// </summary>
        public void ResetCurrentHWProfile(bool AUpdateProfileDetailNow)
        {
            NotifyStatusChanged(MeltazoHWProfileStatusID.ProfileLoadStarted, AUpdateProfileDetailNow);
            Device.ResetUsageProfile();
            NotifyStatusChanged(MeltazoHWProfileStatusID.ProfileSelectedChanged, AUpdateProfileDetailNow);
            NotifyStatusChanged(MeltazoHWProfileStatusID.ProfileLoadCompleted, AUpdateProfileDetailNow);
        }

        void NotifyStatusChanged(MeltazoHWProfileStatusID AID, bool AUpdateProfileDetailNow)
        {
            if (MeltazoHWProfileStatusChanged != null)
                MeltazoHWProfileStatusChanged(this, AID, AUpdateProfileDetailNow);
        }
    }
}
