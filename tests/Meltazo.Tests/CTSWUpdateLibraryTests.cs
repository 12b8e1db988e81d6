/*
 * Tests for the update library. The auto-check setting is on by default and persists each change
 * to a settings file, and the feed check reports a URL only for a version older than the one it
 * lists.
 */
using System;
using System.IO;
using Meltazo;
using Xunit;

public class CTSWUpdateLibraryTests
{
    [Fact]
    public void AutoCheckIsOnUntilTheUserTurnsItOff()
    {
        // A file under a fresh GUID folder has no earlier settings, so the first read shows the
        // default, which is on.
        CTSWUpdateLibrary.SettingsFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "SWUpdate.ini");
        Assert.True(CTSWUpdateLibrary.IsAutoCheckSoftwareUpdate());
        CTSWUpdateLibrary.SetAutoCheckSoftwareUpdate(false);
        Assert.False(CTSWUpdateLibrary.IsAutoCheckSoftwareUpdate());
        CTSWUpdateLibrary.SetAutoCheckSoftwareUpdate(true);
        Assert.True(CTSWUpdateLibrary.IsAutoCheckSoftwareUpdate());
    }

    [Fact]
    public void TheFeedOffersOnlyANewerVersion()
    {
        string szURL;
        Assert.True(CTSWUpdateLibrary.CheckForNewVersion("SWUpdate.txt", new Version(2, 18, 4, 0), out szURL));
        Assert.StartsWith("http://", szURL);
        Assert.False(CTSWUpdateLibrary.CheckForNewVersion("SWUpdate.txt", new Version(2, 19, 0), out szURL));
        Assert.False(CTSWUpdateLibrary.CheckForNewVersion("NoSuchFeed.txt", new Version(1, 0), out szURL));
    }
}
