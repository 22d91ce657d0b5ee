using System;
using GARDANIX;

namespace GardanixExample
{
    /// <summary>
    /// Does a caller's part: wraps a message of the MAPI stand-in's store in a MAPIMessage, sets
    /// named properties by id and by name and reads them back, and converts a binary value to hex
    /// and back.
    /// </summary>
    static class Program
    {
        static unsafe void Main()
        {
            IMsgStore* store = OMAPI.OpenMsgStore();
            IMessage* message = OMAPI.CreateMessage(OMAPI.GetRootFolder(store));

            using (MAPIMessage msg = new MAPIMessage(message))
            {
                Guid set = ConstantsManaged.QS_NAMED_PROPS_GUID;
                msg[set, ConstantsManaged.QS_NAMED_PROP_OWN, true] = 42;
                msg[set, ConstantsManaged.QS_NAMED_PROP_QS_STORE, true] = "Contacts store";

                Console.WriteLine("by id {0}: {1}", ConstantsManaged.QS_NAMED_PROP_OWN, msg[set, ConstantsManaged.QS_NAMED_PROP_OWN, false]);
                Console.WriteLine("by name {0}: {1}", ConstantsManaged.QS_NAMED_PROP_QS_STORE, msg[set, ConstantsManaged.QS_NAMED_PROP_QS_STORE, false]);
                Console.WriteLine("by name never created: {0}", msg[set, "NeverCreated", false] ?? "null");
            }

            byte[] entryId = { 0x00, 0x0A, 0xFF, 0x42 };
            string hex = MAPITools.ConvertHex(entryId);
            Console.WriteLine("hex: {0} and back: {1}", hex, BitConverter.ToString(MAPITools.ConvertHex(hex)));
        }
    }
}
