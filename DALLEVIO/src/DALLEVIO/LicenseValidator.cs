using System;
using System.Security.Cryptography;
using System.Collections.Generic;

using Brarorio.LS.Messages;
using Brarorio.LS.Client;


namespace DALLEVIO
{
  /// <summary>
  /// Valida es license y se encarga de hacer los heartbeats.
  /// NOTA: Esta implementado como singleton para tener una sola instancia
  /// </summary>
  internal class LicenseValidator : IDisposable
  {
    #region Constructores

    /// <summary>
    /// Built on the first read of Instance. Dispose clears it, so the next read builds a new
    /// validator.
    /// </summary>
    private static LicenseValidator _instance = null;

    #endregion

    #region Events

    public static LicenseValidator Instance
    {
      get
      {
        // Locking on the type object keeps two threads from both seeing null and each building an
        // instance.
        System.Threading.Monitor.Enter(typeof(LicenseValidator));
        if (_instance == null) 
        {
          _instance = new LicenseValidator();
        }

        System.Threading.Monitor.Exit(typeof(LicenseValidator));

        return _instance; 
      }
    }


    #endregion

    #region Metodos

    private LicenseClient _client; //Variable de cliente
    private LicenseStatus _status; //Variable de status más reciente de licencia

    private DateTime _nextQuery; //Variable donde se almacena cuando es la proxima vez que se debe ser valido el license 

    /// <summary>
    /// Only the most recent status is kept; each heartbeat overwrites the one before it.
    /// </summary>
    private void OnHeartBeat(object sender, HeartBeatEventArgs e)
    {
      _status = e.Status;
    }

    /// <summary>
    /// With disposing false (from the finalizer) nothing is touched, because _client may already
    /// have been finalized.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_client != null)
        {
          _client.Dispose();
          _client = null;
        }

        // Clearing the static field lets Instance build a fresh validator after this one is
        // disposed.
        _instance = null;
      }

    }

    /// <summary>
    /// Destructor de la clase
    /// </summary>
    ~LicenseValidator()
    {
      Dispose(false);
    }

    /// <summary>
    /// Libera los recursos ocupados por la siguiente forma chevere
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

  }


  /// <summary>
    /// Clase que se encarga de leer los vendorKeys
    /// NOTA: Esta implementado como singleton para tener una sola instancia
    /// </summary>
    internal partial class KeyManager: IDisposable
    {
        #region Constructores

        private static KeyManager _instance = null;


        /// <summary>
        /// Keys are read once, when the singleton is first built. Later changes to the file are not
        /// seen by this instance.
        /// </summary>
        private KeyManager()
        {
          _keys = new Dictionary<string,RSACryptoServiceProvider>();
          Initialize(this);
        }

        #endregion

        #region Events

        public static KeyManager Instance
        {
          get
          {
            System.Threading.Monitor.Enter(typeof(KeyManager));
            if (_instance == null) 
            {
              _instance = new KeyManager();
            }

            System.Threading.Monitor.Exit(typeof(KeyManager));

            return _instance; 
          }
        }


        #endregion

        #region Metodos

        private Dictionary<string, RSACryptoServiceProvider> _keys;

        /// <summary>
        /// With no registry value or no file, nothing is loaded and every GetVendorKey returns
        /// null. Read failures are swallowed here, and any keys added before the failure stay
        /// loaded.
        /// </summary>
        private static void Initialize(KeyManager km)
        {
          string fileName = GetFileName();
          if (!string.IsNullOrEmpty(fileName) && System.IO.File.Exists(fileName)) 
          {
            System.Security.Cryptography.TripleDESCryptoServiceProvider des = null;

            des = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            byte[] key = new byte[]{0x01,0x02,0x03,0x04,0x05,0x06,0x07,0x08,0x09,0x0A,0x0B,0x0C,0x0D,0x0E,0x0F,0x10,0x11,0x12,0x13,0x14,0x15,0x16,0x17,0x18};
            // The decryptor gets these bytes in the reverse of the order written above.
            System.Array.Reverse(key);
            byte[] iv = new byte[]{0xEB,0xF4,0x36,0x1C,0x9D,0x0E,0x42,0x85};
            System.IO.FileStream fs = null;
            System.IO.StreamReader sr = null;
            System.Security.Cryptography.CryptoStream cs = null;

            try
            {
              fs = System.IO.File.Open(fileName,System.IO.FileMode.Open,System.IO.FileAccess.Read);
              cs = new CryptoStream(fs, des.CreateDecryptor(key, iv), CryptoStreamMode.Read);
              sr = new System.IO.StreamReader(cs);
              LoadFile(km, sr);
              sr.Close();
              cs.Close();
              fs.Close();
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
              // A decryption or key-parsing failure ends loading here without throwing to the
              // caller.
              if (fs != null) fs.Close();
              return;
            }
            catch (System.Exception) 
            {
              //Error al cargar
              if (sr != null) sr.Close();
              if (cs != null) cs.Close();
              if (fs != null) fs.Close();
            }
          }
        }

        /// <summary>
        /// El archivo de vendor keys en la carpeta que HKLM SOFTWARE\Brarorio\Insight,
        /// valor InstallPath, indica; null sin ese valor.
        /// </summary>
        private static string GetFileName()
        {
          using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brarorio\Insight"))
          {
            // "as string" turns a value of another type into null, which is then treated like an
            // absent value.
            string installPath = rk == null ? null : rk.GetValue("InstallPath") as string;
            return string.IsNullOrEmpty(installPath) ? null : System.IO.Path.Combine(installPath, "VendorKeys.dat");
          }
        }

        private static void LoadFile(KeyManager km, System.IO.StreamReader sr)
        {
          System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
          // With no resolver, DTDs and external entities named by the file are not fetched.
          doc.XmlResolver = null;
          doc.LoadXml(sr.ReadToEnd());

          //cargar los puntos y el modulo de la llave
          foreach (System.Xml.XmlNode node in doc.DocumentElement.GetElementsByTagName("VendorKey")) 
          {
            // An entry is used only when both VendorId and Key have non-empty text. Other entries
            // are skipped.
            System.Xml.XmlElement id = (System.Xml.XmlElement)node["VendorId"];
            System.Xml.XmlElement key = (System.Xml.XmlElement)node["Key"];
            if (id.NodeType == System.Xml.XmlNodeType.Element && !string.IsNullOrEmpty(id.InnerText))
            {
              if (key.NodeType == System.Xml.XmlNodeType.Element && !string.IsNullOrEmpty(key.InnerText)) 
              {
                // The first entry for an id wins. A later duplicate is ignored instead of making
                // Add throw.
                if (!km._keys.ContainsKey(id.InnerText)) 
                {
                  RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
                  // The children of Key, not its text, are passed as the RSA key XML.
                  provider.FromXmlString(key.InnerXml);
                  km._keys.Add(id.InnerText, provider);
                }
              }
            }
          }
        }

        /// <summary>
        /// Returns null for an id the file did not hold. vendorId must not be null, since
        /// TryGetValue throws on a null key.
        /// </summary>
        public RSACryptoServiceProvider GetVendorKey(string vendorId)
        {
          RSACryptoServiceProvider rsa = null;
          _keys.TryGetValue(vendorId, out rsa);
          return rsa;
        }

        protected virtual void Dispose(bool disposing)
        {
          if (disposing)
          {
            _keys = null;
            _instance = null;
          }

        }

        /// <summary>
        /// Destructor de la clase
        /// </summary>
        ~KeyManager()
        {
          Dispose(false);
        }

        /// <summary>
        /// Libera los recursos ocupados por la siguiente forma chevere
        /// </summary>
        public void Dispose()
        {
          Dispose(true);
          GC.SuppressFinalize(this);
        }

        #endregion
    }
}
