/*
 * Checks that FreeBusyAdapter, pointed at an install folder whose SMTP.xml names a data source but
 * carries no signature, still initialises yet answers no free/busy lookups.
 */
using System.IO;
using FreeBusyProvider;
using QuantumSystem.Insight.FreeBusyCore.Interfaces;
using Xunit;

namespace Tests
{
    public class FreeBusyProviderTests
    {
        /// <summary>
        /// Empty; it exists only so AnsweringSource has something to return.
        /// </summary>
        public class Blocks : IFreeBusyBlocks
        {
        }

        /// <summary>
        /// A data source that would answer every address, were it ever loaded.
        /// </summary>
        public class AnsweringSource : IFreeBusyDataSource
        {
            public IFreeBusyBlocks GetFreeBusyByName(string emailAddress)
            {
                return new Blocks();
            }
        }

        [Fact]
        public void AnUnsignedConfigIsRefusedAtTheLicenceCheck()
        {
            // Makes a fresh folder and records it as the registry's InstallPath, which is where
            // the adapter reads SMTP.xml.
            string install = TestRegistry.SetInstallPath();
            File.WriteAllText(Path.Combine(install, "SMTP.xml"),
                "<AddressTypeConfig><DataSource>" + typeof(AnsweringSource).AssemblyQualifiedName + "</DataSource></AddressTypeConfig>");

            using (FreeBusyAdapter adapter = new FreeBusyAdapter())
            {
                Assert.True(adapter.Init());
                // The lookup is null even though AnsweringSource would answer any address.
                Assert.Null(adapter.GetFreeBusyByName("SMTP", "alice@example.com"));
            }
        }
    }
}
