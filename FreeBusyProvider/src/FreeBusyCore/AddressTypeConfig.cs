using System.Xml.Serialization;

namespace QuantumSystem.Insight.FreeBusyCore.Configuration
{
    /// <summary>
    /// An address type's config, read from ADDRESSTYPE.xml in the install folder.
    /// </summary>
    [XmlRoot("AddressTypeConfig")]
    public class AddressTypeConfig
    {
        /// <summary>
        /// The assembly-qualified type name of the address type's data source.
        /// </summary>
        public string DataSource { get; set; }

        /// <summary>
        /// The vendor's signature of the config; null when the config is unsigned.
        /// </summary>
        public SignatureData SignatureData { get; set; }
    }

    public class SignatureData
    {
        public string VendorId { get; set; }

        public string Signature { get; set; }
    }
}
