/*
 * Keeps the login history and the application directory under the current user's registry key
 * Software\Expert.Kassa. Each registry-backed property opens or creates that key afresh and closes
 * it at once, so nothing is cached between calls. Logins are stored as one comma-joined string,
 * which SaveLogin extends and GetUsedLogins splits.
 */
using System;
using Microsoft.Win32;

namespace Expert.Kassa.Services
{

    public class RegistrWorker
    {
        const string registrKeyName = "Software\\Expert.Kassa";
        const string registrLoginValueName = "logins";
        const string registrLastLoginValueName = "lastLogin";
        const string registrAppDirValueName = "appDirectory";

        public string RegistrKeyName { get => registrKeyName; }

        private string LoginsRegValue
        {
            get
            {
                // CreateSubKey opens the key or creates it when missing, so even a read leaves the
                // key in place; a missing value reads as an empty string.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registrKeyName))
                {
                    if (key.GetValue(registrLoginValueName) == null) return String.Empty;

                    return key.GetValue(registrLoginValueName).ToString();
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registrKeyName))
                {
                    key.SetValue(registrLoginValueName, value);
                }
            }
        }

        public string LastLoginRegValue
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registrKeyName))
                {
                    if (key.GetValue(registrLastLoginValueName) == null)
                        return String.Empty;

                    return key.GetValue(registrLastLoginValueName).ToString();
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registrKeyName))
                {
                    key.SetValue(registrLastLoginValueName, value);
                }
            }
        }

        public string[] GetUsedLogins()
        {
            // When nothing is saved, the stored text is empty and Split returns one empty entry
            // rather than an empty array.
            return LoginsRegValue.Split(',');
        }

        public void SaveLogin(string login)
        {
            string temp = LoginsRegValue;
            // Empty text becomes an empty list rather than a list with one blank item, so the
            // first saved login is not preceded by a comma.
            System.Collections.Generic.List<string> tmp = (temp != String.Empty) ? new System.Collections.Generic.List<String>(temp.Split(',')) : new System.Collections.Generic.List<String>();
            // Duplicates are skipped by exact, case-sensitive matching: with "a,b" stored, saving
            // "b" leaves the value unchanged and saving "c" writes "a,b,c".
            if (tmp.Contains(login) == false)
            {
                tmp.Add(login);
                LoginsRegValue = string.Join(",", tmp.ToArray());
            }
            // The last login is updated even when the login was already known.
            LastLoginRegValue = login;
        }

        public string ApplicationDirectory
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registrKeyName))
                {
                    if (key.GetValue(registrAppDirValueName) == null) return String.Empty;
                    return key.GetValue(registrAppDirValueName).ToString();
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registrKeyName))
                {
                    key.SetValue(registrAppDirValueName, value);
                }
            }
        }
    }
}
