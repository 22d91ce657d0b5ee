/*
 * Holds RSA keys for signing vendors, keyed by vendor id, for signature checks in FreeBusyAdapter.
 * The single instance is created on first access to Instance, under a lock. Its constructor
 * decrypts VendorKeys.dat from the install folder with Triple DES and parses the XML inside into
 * the key dictionary. A missing file or a read failure leaves the dictionary empty or partly
 * filled, and GetVendorKey then returns null for the ids that are missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace FreeBusyProvider
{
    partial class KeyManager : IDisposable
    {
        /// <summary>
        /// Singleton implementation for the class
        /// </summary>
        private static KeyManager _instance = null;
        /// <summary>
        /// Maps a vendor id to its RSA key. It is filled only during construction and read
        /// afterwards through GetVendorKey.
        /// </summary>
        private Dictionary<String, RSACryptoServiceProvider> _keys;

        private KeyManager()
        {
            _keys = new Dictionary<string, RSACryptoServiceProvider>();
            Initialize(this);
        }

        /// <summary>
        /// When the file name is null or the file does not exist, nothing is loaded and the manager
        /// still works, with no keys.
        /// </summary>
        private static void Initialize(KeyManager km)
        {
            string fileName = GetFileName();
            // placeholder key and IV
            byte[] key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06,
                            0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E,
                            0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16,
                            0x17, 0x18 };
            byte[] iv = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07,
                            0x08 };

            if (!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                FileStream fs = null;
                StreamReader sr = null;
                CryptoStream cs = null;
                // The key bytes are reversed in place before use, so the decryptor receives them
                // in the opposite order to the array literal.
                Array.Reverse(key);
                try
                {
                    fs = File.Open(fileName, FileMode.Open);
                    TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
                    cs = new CryptoStream(fs, des.CreateDecryptor(key, iv), CryptoStreamMode.Read);
                    sr = new StreamReader(cs);
                    LoadFile(km, sr);
                    sr.Close();
                    cs.Close();
                    fs.Close();
                }
                catch (CryptographicException ce)
                {
                    return;
                }
                catch (System.Exception e)
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    if (cs != null)
                    {
                        cs.Close();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The vendor keys file in the install folder that HKLM SOFTWARE\Brarorio\Insight,
        /// value InstallPath, names; null without that value.
        /// </summary>
        private static string GetFileName()
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brarorio\Insight"))
            {
                string installPath = rk == null ? null : rk.GetValue("InstallPath") as string;
                return String.IsNullOrEmpty(installPath) ? null : Path.Combine(installPath, "VendorKeys.dat");
            }
        }

        /// <summary>
        /// Expects VendorKey elements, each with VendorId and Key children, where Key's inner XML
        /// is an RSA key in .NET's XML key format. Entries with empty text are skipped, and a
        /// repeated id keeps its first key.
        /// </summary>
        private static void LoadFile(KeyManager km, StreamReader sr)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sr.ReadToEnd());
            foreach (XmlNode tn in doc.DocumentElement.GetElementsByTagName("VendorKey"))
            {
                XmlElement value = tn["VendorId"];
                XmlElement key = tn["Key"];
                if (value.NodeType == XmlNodeType.Element && !String.IsNullOrEmpty(value.InnerText)
                   && key.NodeType == XmlNodeType.Element && !String.IsNullOrEmpty(key.InnerText)
                   && !km._keys.ContainsKey(value.InnerText))
                {
                    RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider();
                    rsaKey.FromXmlString(key.InnerXml);
                    km._keys.Add(value.InnerText, rsaKey);
                }
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static KeyManager Instance
        {
            get
            {
                // Locking on the type object makes concurrent first accesses build only one
                // manager.
                lock (typeof(KeyManager))
                {
                    if (_instance == null) _instance = new KeyManager();
                    return _instance;
                }
            }
        }

        public RSACryptoServiceProvider GetVendorKey(string vendorId)
        {
            RSACryptoServiceProvider key = null;
            // Returns null for an unknown id. A null id would make TryGetValue throw, which
            // checkSignature avoids by rejecting empty ids first.
            _keys.TryGetValue(vendorId, out key);
            return key;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _keys = null;
                // Clearing the singleton makes the next Instance access build a fresh manager that
                // reads the key file again.
                _instance = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
