/*
 * Holds a template's name, container class and entry id as strings, set once by the constructor
 * with no setters afterward; the Serializable attribute lets its fields be serialized.
 */
using System;

namespace GARDANIX
{
	/// <summary>
	/// Summary description for Template.
	/// </summary>
	[Serializable()]
	public class Template
	{
		private string _name;
		public string Name 
		{
			get
			{
				return _name;
			}
		}

		private string _containerClass;
		public string ContainerClass 
		{
			get
			{
				return _containerClass;
			}
		}

		private string _entryId;
		public string EntryId 
		{
			get
			{
				return _entryId;
			}
		}

		public Template(string name, string containerClass, string entryId)
		{
			_name = name;
			_containerClass = containerClass;
			_entryId = entryId;
		}
	}
}
