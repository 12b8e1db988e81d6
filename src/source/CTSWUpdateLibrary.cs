/*
 * Keeps the auto-check switch for software updates in a one-line text file, and compares the
 * current version with the version named in a local feed file. A read failure, a missing file or a
 * missing key all fall back to auto-check on, and write failures are only logged.
 */
using System;
using System.IO;

namespace Meltazo
{
    /// <summary>
    /// Software update: the auto-check setting and the check against the update feed
    /// </summary>
    public static class CTSWUpdateLibrary
    {
        // The setting file, under the user's application-data folder
        public static string SettingsFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Meltazo", "SWUpdate.ini");

        const string AutoCheckKey = "AutoCheck=";

        public static bool IsAutoCheckSoftwareUpdate()
        {
            try
            {
                if (File.Exists(SettingsFileName))
                {
                    foreach (string szLine in File.ReadAllLines(SettingsFileName))
                    {
                        // The first AutoCheck= line decides; only a trimmed value of "0" turns
                        // checking off, so "AutoCheck= 0 " gives false and "AutoCheck=no" gives
                        // true.
                        if (szLine.StartsWith(AutoCheckKey))
                            return szLine.Substring(AutoCheckKey.Length).Trim() != "0";
                    }
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug("Error: IsAutoCheckSoftwareUpdate " + e.Message);
            }
            return true;
        }

        public static void SetAutoCheckSoftwareUpdate(bool AEnable)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFileName));
                // Rewrites the whole file with a single line, dropping anything else it held.
                File.WriteAllText(SettingsFileName, AutoCheckKey + (AEnable ? "1" : "0") + Environment.NewLine);
            }
            catch (Exception e)
            {
                Util.PrintDebug("Error: SetAutoCheckSoftwareUpdate " + e.Message);
            }
        }

        /// <summary>
        /// True when the feed (lines Version=... and DownloadURL=...) names a version newer than ACurrentVersion
        /// </summary>
        public static bool CheckForNewVersion(string AFeedFileName, Version ACurrentVersion, out string ADownloadURL)
        {
            Version NewestVersion = null;
            ADownloadURL = "";
            try
            {
                foreach (string szLine in File.ReadAllLines(AFeedFileName))
                {
                    // A later Version= or DownloadURL= line replaces an earlier one; a malformed
                    // version throws into the catch below and the result is false.
                    if (szLine.StartsWith("Version="))
                        NewestVersion = new Version(szLine.Substring("Version=".Length).Trim());
                    else if (szLine.StartsWith("DownloadURL="))
                        ADownloadURL = szLine.Substring("DownloadURL=".Length).Trim();
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug("Error: CheckForNewVersion " + e.Message);
                return false;
            }
            // Needs all three: a version, newer than the current one, and a URL; a feed version of
            // 2.1 against 2.0.5 gives true. ADownloadURL may hold a URL even when false is
            // returned.
            return NewestVersion != null && NewestVersion > ACurrentVersion && ADownloadURL != "";
        }
    }
}
