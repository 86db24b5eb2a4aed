/*
 * Detects an Outlook install and its Office major version from COM registration and the Windows
 * registry. IsOutlookInstalled first asks for the version-independent ProgID. If that is missing,
 * it picks the highest numeric subkey under the user's Office key and tries a versioned ProgID.
 * GetOfficeVersion reads the default value of the CurVer key, parses the part after its last dot,
 * and falls back to 9 on any failure.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Globalization;

namespace BusinessCardReaderHelper
{
    public class OutlookHelper
    {
        public static bool IsOutlookInstalled()
        {
            System.Type _type = System.Type.GetTypeFromProgID("Outlook.Application",false);
            if (_type == null)
            {
                RegistryKey rk = null;
                try
                {
                    rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office", false);
                    if(rk != null)
                    {
                        double version_no = 0;

                        foreach(string subKeyName in rk.GetSubKeyNames())
                        {
                            double subKeyVersion = 0;
                            try
                            {
                                // A subkey name that is not a number throws here and leaves the
                                // value at 0, so it never wins. The en-US format lets "12.0" parse
                                // with a dot whatever the current culture is.
                                subKeyVersion = Convert.ToDouble(subKeyName, CultureInfo.CreateSpecificCulture("en-US").NumberFormat);
                            }
                            catch
                            {

                            }
                            if(subKeyVersion > version_no)
                            {
                                version_no = subKeyVersion;
                            }
                        }
                        rk.Close();

                        if(version_no != 0)
                        {
                            // ToString uses the current culture, so a comma decimal separator is
                            // turned back into a dot. For example, 12.0 prints as "12" and gives
                            // "Outlook.Application.12".
                            _type = System.Type.GetTypeFromProgID("Outlook.Application." + version_no.ToString().Replace(",", "."), false);
                        }

                    }
                }
                catch
                {
                    if(rk != null)
                    {
                        rk.Close();
                    }
                }
            }
            return _type != null;
        }

        public static int GetOfficeVersion()
        {
            RegistryKey rk = null;
            try
            {
                rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CurVer", false);
                if (rk != null)
                {
                    // A missing default value falls back to "Outlook.Application.12". The text
                    // after the last dot, such as "12", becomes the returned number.
                    string _version = rk.GetValue("", "Outlook.Application.12").ToString();
                    rk.Close();
                    int idx = _version.LastIndexOf(".");
                    if (idx >= 0)
                    {
                        _version = _version.Remove(0, idx + 1);
                        return Convert.ToInt32(_version);
                    }
                }
            }
            catch (Exception)
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }
            // Reached when the key is missing, the value has no dot, or reading or parsing throws.
            return 9;
        }
    }
}
