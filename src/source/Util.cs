/*
 * Shared helpers: debug output, turning a null-terminated char buffer into a string, and reading
 * an installed program's path from the App Paths key. Both conversions return "" instead of
 * failing.
 */
using System;
using Microsoft.Win32;

namespace Meltazo
{
    public static class Util
    {
        public static void PrintDebug(string AMessage)
        {
            System.Diagnostics.Debug.WriteLine(AMessage);
        }

        // Null-terminated character array (as the driver fills it) to string
        public static string ConvertToString(char[] AChars)
        {
            if (AChars == null)
                return "";

            // IndexOf returns -1 when there is no terminator, and then the whole array is used;
            // for example, {'a','b','\0','x'} gives "ab".
            int nLength = Array.IndexOf(AChars, '\0');
            return new string(AChars, 0, (nLength < 0) ? AChars.Length : nLength);
        }

        // Full path of an installed program, from HKLM\...\App Paths\<AFileName>; "" when not installed
        public static string GetHKLMRegistryAppPathsKey(string AFileName)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + AFileName))
                {
                    // The empty name reads the key's default value; a missing key or a non-string
                    // value falls through to "".
                    if (key != null && key.GetValue("") is string)
                        return (string)key.GetValue("");
                }
            }
            catch (Exception e)
            {
                PrintDebug("Error: GetHKLMRegistryAppPathsKey " + e.Message);
            }
            return "";
        }
    }
}
