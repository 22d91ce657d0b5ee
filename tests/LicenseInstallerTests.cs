/*
 * Checks that CopyLicense puts a copy of a licence file, byte for byte, into the install folder
 * that the registry names.
 */
using System.IO;
using Brarorio.LM.LicenseInstaller;
using Xunit;

namespace Tests
{
    public class LicenseInstallerTests
    {
        [Fact]
        public void CopyLicenseCopiesTheLicenceIntoTheInstallFolder()
        {
            string install = TestRegistry.SetInstallPath();
            string licence = Path.Combine(TestRegistry.NewFolder(), "customer.kil");
            File.WriteAllText(licence, "<?xml version=\"1.0\"?><LicenseInfo />");

            // The licence is read from a separate temporary folder, so the copy in the install
            // folder can only have come from CopyLicense.
            Assert.True(Program.CopyLicense(licence));

            Assert.Equal(File.ReadAllText(licence), File.ReadAllText(Path.Combine(install, "customer.kil")));
        }
    }
}
