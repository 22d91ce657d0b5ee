/*
 * A Record that also carries a PrimaryKey, which both constructors leave null until the Key setter
 * assigns one.
 */
using QuantumSystem.Insight.Core.DataSource;

using QuantumSystem.Insight.Core.LocalStorage;
using QuantumSystem.Insight.Core.Restrictions;

namespace DALLEVIO
{
    // Recipient record extended with key property
    public class RecipientRecord : Record
    {
        private PrimaryKey _key;

        /// <summary>
        /// Builds the base from an existing record. The key isn't taken from that record and starts
        /// out null.
        /// </summary>
        public RecipientRecord(Record record)
          : base(record)
        {
            _key = null;
        }

        public RecipientRecord()
        {
            _key = null;
        }

        // Key of the recipient record
        public PrimaryKey Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }
    }
}
