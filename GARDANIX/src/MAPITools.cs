using System;
using System.Text;
using System.Globalization;


namespace GARDANIX
{
    /// <summary>
    /// Helper methods for converting MAPI binary data.
    /// </summary>
    public class MAPITools
    {
        /// <summary>
        /// Convert a string representation of a hexadecimal value into a byte array
        /// </summary>
        /// <param name="data">the hexadecimal value to convert</param>
        /// <returns>a byte array reprenseting a byte stream. Null if data cannot be converted.</returns>
        public static byte[] ConvertHex(string data)
        {
            // Parses two characters per byte; an odd length or a non-hex character returns null.
            if(null != data && data.Length > 0 && data.Length % 2 == 0)
            {
                // Loads the MAPI module on first use, even though the conversion itself makes no
                // MAPI call.
                if(MapiGlobals.MapiModule == null) MapiGlobals.LoadMapiModule();
                // For example, "0AFF" has length 4, giving 2 bytes {0x0A, 0xFF}.
                byte[] oData = new byte[data.Length/2];
                for(int i = 0; i < data.Length; i += 2)
                {
                    if(!byte.TryParse(data.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out oData[i / 2]))
                        return null;
                }
                return oData;
            }
            return null;
        }

        /// <summary>
        /// Convert a byte stream into a hexadecimal representation
        /// </summary>
        /// <param name="data">the bytes to convert</param>
        /// <returns>a string containing the hexadecimal conversion, null if the data cannot be converted</returns>
        public static string ConvertHex(byte[] data)
        {
            // An empty array returns null, not "".
            if(null != data && data.Length > 0)
            {
                if(MapiGlobals.MapiModule == null) MapiGlobals.LoadMapiModule();
                StringBuilder sb = new StringBuilder(data.Length * 2 + 2);
                for(int i = 0; i < data.Length; i++)
                {
                    sb.AppendFormat("{0:X2}", data[i]);
                }

                return sb.ToString();
            }
            return null;
        }
    }
}
