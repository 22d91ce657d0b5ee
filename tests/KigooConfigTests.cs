/*
 * Checks that the KigooConfig entry point, run with "-r", removes the credentials that
 * ConfigurationStorage saved to the registry.
 */
using System.Reflection;
using Microsoft.Win32;
using Storage;
using Xunit;

namespace Tests
{
    public class KigooConfigTests
    {
        [Fact]
        public void MainWithRemoveOptionDeletesTheStoredCredentials()
        {
            ConfigurationStorage.StoreConfiguration(new Credentials { User = "someone", Password = "secret" });

            // Program and its Main are not public, so reflection finds them by name in the
            // assembly that holds ConfigurationStorage.
            MethodInfo main = typeof(ConfigurationStorage).Assembly.GetType("KigooConfig.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            main.Invoke(null, new object[] { new[] { "-r" } });

            // The key itself must still exist, since GetValue is called on it; only its User and
            // Password values should be gone.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Brarorio\Insight\Google"))
            {
                Assert.Null(key.GetValue("User"));
                Assert.Null(key.GetValue("Password"));
            }
        }
    }
}
