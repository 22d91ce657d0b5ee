using System;
using System.Xml;

namespace GARDANIX
{
	/// <summary>
	/// Summary description for Notifier.
	/// </summary>
	[Serializable()]
	public class Notifier
	{
		private string _name;
		/// <summary>
		/// Name of the Notifier. Used to identify this provider.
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
		/// Type of the Notifier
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
			// Each read parses the config again; a null or invalid config gives null instead of an
			// exception.
			get 
			{
				XmlDocument doc = new XmlDocument() ;
				// With no resolver, external references in the config are not fetched.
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


		public Notifier(string name, Type type, string config)
		{
			_name = name;
			_type = type;
			_config = config;
		}
		/// <summary>
		/// Leaves the config null, so XMLConfig returns null.
		/// </summary>
		public Notifier(string name, Type type)
		{
			_name = name;
			_type = type;
			_config = null;
		}
		override public string ToString()
		{
			return _name;
		}		
	}
}
