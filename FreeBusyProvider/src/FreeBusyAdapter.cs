/*
 * Looks up free/busy data through a data source chosen by address type. The first request for a
 * type reads "<type>.xml" from the install folder, loads the data source class that file names and
 * caches one instance per address type; later requests reuse it. Init must run first, because it
 * sets the folder that both the config files and the fallback DLLs come from. A source is created
 * when its config carries a vendor signature that verifies against a KeyManager key, or when
 * LicenseValidator reports the licence as OK. Errors go to ExceptionManager and come back as false
 * or null rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Security.Cryptography;
using QuantumSystem.Insight.FreeBusyCore.Managers;
using QuantumSystem.Insight.FreeBusyCore.Interfaces;
using QuantumSystem.Insight.FreeBusyCore.Configuration;

namespace FreeBusyProvider
{
    internal class FreeBusyAdapter : IDisposable
    {
        /// <summary>
        /// Static, so all instances share it, yet each constructor call replaces it with an empty
        /// dictionary and drops any sources already cached.
        /// </summary>
        private static Dictionary<string, IFreeBusyDataSource> _dataSources = null;

        private string _configPath;

        public FreeBusyAdapter()
        {
            _dataSources = new Dictionary<string, IFreeBusyDataSource>();
        }

        /// <summary>
        /// Returns true only after adding a new source for addressType. A path outside the folder,
        /// an unreadable or invalid config, failed checks or a type that cannot be created all give
        /// false. GetFreeBusyByName calls this only when the key is absent, so Add never meets a
        /// duplicate there.
        /// </summary>
        private bool loadDataSource(string addressType)
        {
            try
            {
                String configFileName = Path.Combine(_configPath,
                   String.Format("{0}.xml", addressType));
                // Rejects address types such as "..\x" whose config file would resolve outside the
                // install folder.
                if (!isInsideFolder(_configPath, configFileName))
                {
                    return false;
                }

                AddressTypeConfig addressTypeConfig = null;
                using (StreamReader sr = new StreamReader(configFileName))
                {
                    // The raw text is kept because the signature is verified against this text,
                    // not against the deserialized object.
                    string configStr = sr.ReadToEnd();
                    using (StringReader reader = new StringReader(configStr))
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(AddressTypeConfig));
                        addressTypeConfig = (AddressTypeConfig)deserializer.Deserialize(reader);
                        // checkSignature returns 1 only for a verified signature. A config without
                        // SignatureData, or one whose signature fails, can still load its source
                        // when the licence status is OK.
                        if ((addressTypeConfig.SignatureData != null
                            && checkSignature(configStr, addressTypeConfig.SignatureData.VendorId, addressTypeConfig.SignatureData.Signature) != 0)
                            || checkLicense() != 0)
                        {
                            // If loadType returns null, Activator.CreateInstance throws
                            // ArgumentNullException, and the catch below turns that into false.
                            Type dataSource = loadType(addressTypeConfig.DataSource);
                            _dataSources.Add(addressType, (IFreeBusyDataSource)Activator.CreateInstance(dataSource));
                            return true;
                        }
                        return false;
                    }
                }
            }
            catch (System.Exception e)
            {
                ExceptionManager.HandleException(e, false);
            }
            return false;
        }

        /// <summary>
        /// Compares full paths and ignores case. The separator is appended so that "C:\App" does
        /// not accept "C:\AppOther\x.xml". With folder "C:\App", the file "C:\App\..\x.xml" becomes
        /// "C:\x.xml", which lacks the prefix "C:\App\", so the result is false.
        /// </summary>
        private static bool isInsideFolder(string folder, string fileName)
        {
            string basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(fileName).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tries the runtime's normal type lookup first, then scans the DLLs in the install folder.
        /// Returns null when neither finds the type.
        /// </summary>
        private Type loadType(string typeName)
        {
            if (typeName == null)
            {
                return null;
            }
            Type type;

            // first try to see if it's already loaded
            try
            {
                type = Type.GetType(typeName, false);
                if (type != null)
                {
                    return type;
                }
            }
            catch (System.Exception)
            {
            }

            // search for the file of the type.
            FileInfo[] files = (new DirectoryInfo(_configPath)).GetFiles("*.dll");

            // strip the assembly name from the type name, where it has one
            int comma = typeName.IndexOf(",");
            if (comma >= 0)
            {
                typeName = typeName.Substring(0, comma);
            }
            // The first DLL in GetFiles order whose assembly defines the bare type name wins. A
            // file that fails to load is skipped.
            foreach (FileInfo file in files)
            {
                // check in file
                try
                {
                    type = Assembly.LoadFrom(file.FullName).GetType(typeName);
                    if (type != null)
                    {
                        return type;
                    }
                }
                catch (System.Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Returns 0 when the id or signature is empty, no key is known for the vendor, or
        /// verification fails or throws.
        /// </summary>
        private int checkSignature(string configuration,
            string vendorId, string signature)
        {
            if (!String.IsNullOrEmpty(vendorId)
                && !String.IsNullOrEmpty(signature))
            {
                RSACryptoServiceProvider key = KeyManager.Instance.GetVendorKey(vendorId);
                if (key != null)
                {
                    try
                    {
                        // Verification covers the text with SignatureData (which holds the
                        // signature itself) and DefaultGuid removed, encoded as UTF-16 and hashed
                        // with SHA-1. The signature is Base64-decoded before the comparison.
                        configuration = removeXmlTag(configuration, "SignatureData");
                        configuration = removeXmlTag(configuration, "DefaultGuid");
                        return key.VerifyData(Encoding.Unicode.GetBytes(configuration),
                            new SHA1CryptoServiceProvider(), Convert.FromBase64String(signature)) ? 1 : 0;
                    }
                    catch (System.Exception e)
                    {
                        ExceptionManager.HandleException(e, false);
                    }
                }
            }
            return 0;
        }

        private int checkLicense()
        {
            // GetStatus(false) may return a cached status that is up to five minutes old, or one
            // updated by a heartbeat.
            return LicenseValidator.Instance.GetStatus(false) == Brarorio.LS.Messages.LicenseStatus.License_OK ? 1 : 0;
        }

        /// <summary>
        /// Removes everything from the first "&lt;tag" through the last "&lt;/tag&gt;". For
        /// "&lt;r&gt;&lt;T&gt;x&lt;/T&gt;&lt;/r&gt;" with tag T, startIndex is 3 and endIndex is 7,
        /// so 4 + (7 - 3) = 8 characters are removed, leaving "&lt;r&gt;&lt;/r&gt;". If either end
        /// is not found, the text is returned unchanged.
        /// </summary>
        private string removeXmlTag(string xml,
            string tag)
        {
            string startTag = String.Format("<{0}", tag);
            string endTag = String.Format("</{0}>", tag);
            int startIndex = xml.IndexOf(startTag);
            int endIndex = xml.LastIndexOf(endTag);
            // For "<T/>" there is no "</T>", so the removal runs to the first "/>" after the start
            // tag.
            if (endIndex < 0 && startIndex >= 0)
            {
                // no end tag i.e. empty tag
                endTag = "/>";
                endIndex = xml.IndexOf(endTag, startIndex);
            }
            if (startIndex >= 0 && endIndex >= 0)
            {
                xml = xml.Remove(startIndex,
                    endTag.Length + (endIndex - startIndex));
            }
            return xml;
        }

        public bool Init()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brarorio\Insight"))
            {
                if (key == null)
                {
                    return false;
                }
                // Sets the folder that both loadDataSource and loadType depend on.
                _configPath = key.GetValue("InstallPath").ToString();
                return true;
            }
        }

        /// <summary>
        /// Returns null when the source cannot be loaded or its lookup throws. A failed load is not
        /// cached, so every later call for that type tries to read the config again.
        /// </summary>
        public IFreeBusyBlocks GetFreeBusyByName(string addressType, string emailAddress)
        {
            IFreeBusyBlocks result = null;

            if (!_dataSources.ContainsKey(addressType))
            {
                if (!loadDataSource(addressType))
                {
                    return null;
                }
            }
            try
            {
                result = _dataSources[addressType].GetFreeBusyByName(emailAddress);
            }
            catch (System.Exception e)
            {
                ExceptionManager.HandleException(e, false);
                return null;
            }

            return result;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // Releases the static dictionary that all instances share, not one owned by this
            // instance alone.
            if (disposing)
            {
                (_dataSources as IDisposable)?.Dispose();
                _dataSources = null;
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
