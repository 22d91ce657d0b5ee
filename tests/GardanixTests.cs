/*
 * Checks the GARDANIX interop helpers against the OMAPI in-memory store: named properties through
 * MAPIMessage, the mapping from .NET type to MAPI type, hex and binary conversion, and the parsing
 * of XML config on Notifier and OfflineProvider.
 */
using System;
using GARDANIX;
using Xunit;

namespace Tests
{
    public class GardanixTests
    {
        [Fact]
        public unsafe void NamedPropertiesRoundTripThroughMAPIMessage()
        {
            IMessage* message = OMAPI.CreateMessage(OMAPI.GetRootFolder(OMAPI.OpenMsgStore()));
            Guid set = ConstantsManaged.QS_NAMED_PROPS_GUID;
            using (MAPIMessage msg = new MAPIMessage(message))
            {
                // The third index argument is create: with true, writing makes the named property,
                // by numeric id or by string name, within the given set.
                msg[set, 7u, true] = 42;
                msg[set, "QSStore", true] = "store";

                Assert.Equal(42, msg[set, 7u, false]);
                Assert.Equal("store", msg[set, "QSStore", false]);
                // Reading with create false gives null for any name never written, string or
                // numeric.
                Assert.Null(msg[set, "NeverCreated", false]);
                Assert.Null(msg[set, 8u, false]);

                // The set gives the tag the type of the value.
                uint id = Interop.GetIDFromName(set, 7u, false, (IUnknown*)message);
                // Since an int was stored, OR-ing PT_LONG onto the id resolved from the name gives
                // the full tag, which reads the raw 42.
                Assert.Equal(42, OMAPI.GetProp((IUnknown*)message, id | MAPI.PT_LONG));
            }
        }

        /// <summary>
        /// Scalars map to their single-valued MAPI type and arrays to the matching multi-valued
        /// type; object and object[] map to the same 0x0A.
        /// </summary>
        [Theory]
        [InlineData(typeof(int), MAPI.PT_LONG)]
        [InlineData(typeof(byte), MAPI.PT_SHORT)]
        [InlineData(typeof(byte[]), MAPI.PT_BINARY)]
        [InlineData(typeof(byte[][]), MAPI.PT_MV_BINARY)]
        [InlineData(typeof(bool[]), MAPI.PT_MV_SHORT)]
        [InlineData(typeof(string[]), MAPI.PT_MV_UNICODE)]
        [InlineData(typeof(object), 0x0Au)]
        [InlineData(typeof(object[]), 0x0Au)]
        public void GetMAPITypeMapsScalarsAndArrays(Type type, uint expected)
        {
            Assert.Equal(expected, Interop.GetMAPIType(type));
        }

        [Fact]
        public void ConvertHexGivesNullForNoDataAndForAnOddLength()
        {
            // A null string, an empty array and a string of odd length all give null rather than
            // throwing.
            Assert.Null(MAPITools.ConvertHex((string)null));
            Assert.Null(MAPITools.ConvertHex(new byte[0]));
            Assert.Null(MAPITools.ConvertHex("0AF"));
        }

        [Fact]
        public unsafe void ConvertToManagedOfAnEmptyBinaryIsAnEmptyArray()
        {
            // A default _SBinary has a zero count, and both converters turn it into an empty
            // array, not null.
            _SBinary bin = new _SBinary();
            Assert.Empty(Interop.ConvertToManaged(&bin));
            Assert.Empty(InteropManaged.ConvertToManaged(&bin));
        }

        [Fact]
        public void XMLConfigOfABadConfigIsNull()
        {
            // The unclosed "<config>" gives a null XMLConfig instead of an exception, while
            // well-formed XML yields its root element.
            Assert.Null(new Notifier("n", typeof(object), "<config>").XMLConfig);
            Assert.Equal("config", new OfflineProvider("o", typeof(object), "<config/>").XMLConfig.Name);
        }
    }
}
