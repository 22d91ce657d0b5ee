using System;
using System.Xml;

namespace GARDANIX
{
	/// <summary>
	/// Summary description for OfflineProvider.
	/// </summary>
	[Serializable()]
	public class OfflineProvider
	{
		private string _name;
		/// <summary>
		/// Name of the Offline provider. Used to identify this provider.
		/// </summary>
		public string Name 
		{
			get
			{
				return _name;
			}
		}

		private Type _type;
		/// <summary>
		/// Type of the Offline provider
		/// </summary>
		public Type Type 
		{
			get
			{
				return _type;
			}
		}

		private string _config;
		/// <summary>
		/// Configuration string for the provider.
		/// </summary>
		public string Config 
		{
			get { return _config; }
		}

		/// <summary>
		/// Get the Configuration in XML format 
		/// </summary>
		public XmlNode XMLConfig
		{
			// Each read parses the config again and returns a new node. Null, empty or malformed
			// config gives null because the exception is caught.
			get 
			{
				XmlDocument doc = new XmlDocument() ;
				// With no resolver, external entities and DTDs referenced by the config are not
				// fetched.
				doc.XmlResolver = null;
				try
				{
					doc.LoadXml(_config);
					return doc.DocumentElement;
				}
				catch(Exception)
				{
					return null;
				}
			}        
		}


		public OfflineProvider(string name, Type type, string config)
		{
			_name = name;
			_type = type;
			_config = config;
		}
		/// <summary>
		/// Leaves the config null, so XMLConfig returns null.
		/// </summary>
		public OfflineProvider(string name, Type type)
		{
			_name = name;
			_type = type;
			_config = null;
		}
		/// <summary>
		/// Returns the name so lists show the provider by name.
		/// </summary>
		override public string ToString()
		{
			return _name;
		}		
	}
}
