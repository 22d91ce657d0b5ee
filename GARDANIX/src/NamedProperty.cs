/*
 * Identifies a MAPI named property as a property-set GUID plus either a numeric id or a string
 * name, with Kind recording which one applies. Each constructor sets Kind to match, but the
 * setters are independent, so changing Name or Id later does not update Kind.
 */
using System;

namespace GARDANIX
{
    public struct NamedProperty
    {
        private Guid guid;
        private string name;
        private uint id;
        private NamedPropertyKind kind;

        /// <summary>
        /// this() zeroes every field first, so the unused name stays null here and the id stays 0
        /// in the other constructor.
        /// </summary>
        public NamedProperty(Guid guid, uint id) : this()
        {
            this.guid = guid;
            this.id = id;
            this.kind = NamedPropertyKind.ById;
        }

        public NamedProperty(Guid guid, string name) : this()
        {
            this.guid = guid;
            this.name = name;
            this.kind = NamedPropertyKind.ByName;
        }

        public NamedPropertyKind Kind
        {
            get
            {
                return kind;
            }
            set
            {
                kind = value;
            }
        }

        public Guid Guid 
        { 
            get 
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }

        public string Name 
        {
            get 
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public uint Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
    }
}
