using System;
using System.Data;
using System.IO;
using QuantumSystem.Insight.Core.Application;
using QuantumSystem.Insight.Core.DataSource;
using QuantumSystem.Insight.Core.Restrictions;

namespace DallevioExample
{
    /// <summary>
    /// The example's own data source: contacts in a DataTable. It reads, counts, inserts and
    /// dumps; the rest is not supported.
    /// </summary>
    public class ContactsSource : IDataSourceFull, IDataSourceWrite, IDataSourceDumpable
    {
        /// <summary>
        /// All rows live in memory, so inserted rows are lost when the source is discarded.
        /// </summary>
        private DataTable _table = new DataTable("Contacts");

        public ContactsSource()
        {
            _table.Columns.Add("Name");
            _table.Columns.Add("Email");
            _table.Rows.Add("Alice", "alice@example.com");
            _table.Rows.Add("Bob", "bob@example.com");
        }

        public SourceDefinition GetDefinition() { return new SourceDefinition(); }

        /// <summary>
        /// Only a window of the table is paged; view and restriction are ignored.
        /// </summary>
        public IDataReader QueryRows(uint from, int count, View view, Restriction restriction)
        {
            // Clone copies the columns but no rows, so the page shares the table's schema.
            DataTable page = _table.Clone();
            // from + count is uint plus int, so the sum is a long and a large count cannot wrap.
            // For example, from 1 and count 5 over two rows yields only row 1. A from past the
            // end, or a count of zero or less, yields an empty reader.
            for (int i = (int)from; i < _table.Rows.Count && i < from + count; i++)
                page.ImportRow(_table.Rows[i]);
            return page.CreateDataReader();
        }

        /// <summary>
        /// The count ignores view and restriction, matching QueryRows.
        /// </summary>
        public uint GetRowCount(View view, Restriction restriction) { return (uint)_table.Rows.Count; }

        public bool SupportsCreate(IKIApplication application) { return true; }

        public void Insert(IKIApplication application, IDataRecord values, ref PrimaryKey newKey)
        {
            DataRow row = _table.NewRow();
            for (int i = 0; i < values.FieldCount; i++)
                row[values.GetName(i)] = values.GetValue(i);
            _table.Rows.Add(row);
            // The key carries no row position, and Open is not supported, so an inserted row
            // cannot be opened back.
            newKey = new PrimaryKey();
        }

        public IDataReader Dump() { return _table.CreateDataReader(); }

        public bool SupportsUpdate(IKIApplication application) { return false; }
        public bool SupportsDelete(IKIApplication application) { return false; }
        public IDataRecord Open(PrimaryKey key) { throw new NotSupportedException(); }
        public IDataRecord Create(IKIApplication application) { throw new NotSupportedException(); }
        public void Update(IKIApplication application, PrimaryKey key, IDataRecord values) { throw new NotSupportedException(); }
        public void Delete(IKIApplication application, PrimaryKey[] keys) { throw new NotSupportedException(); }
        public bool Find(View view, Restriction itemToFind, Restriction filter, FindOptions options, ref uint index) { throw new NotSupportedException(); }
        public IDataReader ExpandRow(View view, PrimaryKey key, Restriction restriction, ref uint rowCount) { throw new NotSupportedException(); }
        public void CollapseRow(View view, PrimaryKey key, Restriction restriction, ref uint rowCount) { throw new NotSupportedException(); }
        public Stream GetCollapseState(View view, PrimaryKey key) { throw new NotSupportedException(); }
        public ValueType SetCollapseState(View view, Stream collapseState) { throw new NotSupportedException(); }
        public bool SupportsView(View view) { return true; }
        public bool SupportsFilter(Restriction restriction) { return false; }
        public bool SupportsFind(Restriction restriction) { return false; }
    }
}
