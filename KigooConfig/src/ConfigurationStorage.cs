using Microsoft.Win32;

namespace Storage
{
    /// <summary>
    /// Keeps the Google credentials in the current user's registry key
    /// SOFTWARE\Brarorio\Insight\Google, values User and Password.
    /// </summary>
    public static class ConfigurationStorage
    {
        private const string GOOGLE_KEY = @"SOFTWARE\Brarorio\Insight\Google";

        public static void StoreConfiguration(Credentials credentials)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GOOGLE_KEY))
            {
                key.SetValue("User", credentials.User);
                key.SetValue("Password", credentials.Password);
            }
        }

        /// <summary>
        /// Deletes both values; nothing stored is not an error.
        /// </summary>
        public static void RemoveCredentials()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GOOGLE_KEY, true))
            {
                if (key != null)
                {
                    key.DeleteValue("User", false);
                    key.DeleteValue("Password", false);
                }
            }
        }
    }
}
