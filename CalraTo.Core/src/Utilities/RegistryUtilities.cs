/*
 * Reads a current-user registry value whose stored name is the key with a hash suffix.
 */
using Microsoft.Win32;

namespace CalraTo.Utilities
{
    public static class RegistryUtilities
    {
        public static object GetUnityRegistryKeyCU(string path, string key)
        {
            uint n = 5381;

            foreach (var ch in key)
            {
                // Starts at 5381, then multiplies by 33 and XORs each char; "a" gives 177604, so
                // the name read is "a_h177604".
                n = unchecked((n * 33) ^ ch);
            }
            key = key + "_h" + n;

            object value = null;

            using (var regKey = Registry.CurrentUser.OpenSubKey(path, RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (regKey != null)
                {
                    value = regKey.GetValue(key);
                }
            }

            return value;
        }
    }
}
