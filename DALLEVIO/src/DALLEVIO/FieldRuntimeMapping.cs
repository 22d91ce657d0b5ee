using System.Collections.Generic;

namespace DALLEVIO
{
	/// <summary>
	/// Maps fields by property ID, the upper 16 bits of the tag, so tags that differ only in type
	/// share one entry.
	/// </summary>
	public class FieldRuntimeMapping
	{
		//Key:PropID
		//Value:Name
		private Dictionary<uint, string> _mFieldById;

		//Key:PropID
		//Value:Type
		private Dictionary<uint, uint> _mTypeById;

		private List<uint> _mTags;

		/// <summary>
		/// Default constructor
		/// </summary>
		public FieldRuntimeMapping()
		{
			_mTags				=	new List<uint>();
			_mFieldById			=	new Dictionary<uint, string>();
			_mTypeById			=	new Dictionary<uint, uint>();
		}

		/// <summary>
		/// Add given field to this mapping.
		/// </summary>
		/// <param name="fieldName">Name of field</param>
		/// <param name="tag">Tag asociated with field</param>
		public void Add( string fieldName, uint tag )
		{
			// For example, tag 0x0037001F gives id 0x0037 and type 0x001F.
			uint id		=	tag >> 16;

			// Dictionary.Add throws on a duplicate ID, even if the type differs, and in that case
			// _mTags is left unchanged.
			_mFieldById.Add( id, fieldName );
			_mTypeById.Add( id, tag&0xffff );
			
			if( _mTags.Contains( tag ) == false )
				_mTags.Add(tag);
		}

		/// <summary>
		/// Determines whether the current collection contains an element with the specified tag.
		/// </summary>
		/// <param name="tag">The property tag to locate this collection.</param>
		/// <returns>true if key is found this collection; false otherwise</returns>
		public bool Contains( uint tag )
		{
			// Only the ID is compared, so a tag with any type matches.
			return _mFieldById.ContainsKey( tag >> 16 );
		}

		/// <summary>
		/// Remove all mappings from current collection
		/// </summary>
		public void Clear()
		{
			_mTags.Clear();
			_mFieldById.Clear();
			_mTypeById.Clear();
		}

		/// <summary>
		/// Gets the number of elements actually contained in this collection.
		/// </summary>
		public int Count
		{
			get
			{
				return _mFieldById.Count;
			}
		}

		/// <summary>
		/// Gets the tag associated with the specified field. get returns 0 if the specified field is not valid.
		/// </summary>
		public uint this[string field]
		{
			get
			{
				// This is a linear scan with culture-sensitive, case-insensitive name matching.
				// The first match wins.
				foreach( var fieldInfo in _mFieldById )
				{
					if( string.Equals( fieldInfo.Value, field, System.StringComparison.CurrentCultureIgnoreCase ) )
					{
						uint id			=	fieldInfo.Key;
						// Rebuilds the tag using the stored type, not the type of any caller's
						// tag.
						return _mTypeById[id] | ( id << 16 );
					}
				}
				
				return 0;
			}
		}

		/// <summary>
		/// Gets the field associated with the specified tag.
		/// </summary>
		public string this[uint tag]
		{
			get
			{
				// Throws KeyNotFoundException when the ID is unknown, unlike the string indexer,
				// which returns 0.
				return _mFieldById[tag >> 16];
			}
		}

		/// <summary>
		/// Gets the Type(MAPI Format) associated with the specified PropID.
		/// </summary>
		public uint TypeById( uint id )
		{
			return _mTypeById[id];
		}

		/// <summary>
		/// Gets the tags of fields in this collection.
		/// </summary>
		public uint[] Tags
		{
			get
			{
				return _mTags.ToArray();
			}
		}
	}
}
