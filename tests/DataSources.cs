/*
 * Test data sources that the adapter loads by type name. PeopleSource backs reads and writes with
 * an in-memory two-row DataTable and records what reaches it in public fields the tests inspect:
 * the last view, the search key and calls. PlainSource, AttachmentSource and CategorizedSource
 * each cover a narrower set of capabilities. RowKey carries a row index as the primary key, so
 * keys map straight to positions in PeopleSource.Table. ReportListener gathers Trace output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using GARDANIX;
using QuantumSystem.Insight.Core.Application;
using QuantumSystem.Insight.Core.DataSource;
using QuantumSystem.Insight.Core.Restrictions;

namespace Tests
{
    /// <summary>
    /// The tests' own data sources, as a data source's maker would write them.
    /// </summary>
    public class RowKey : PrimaryKey
    {
        /// <summary>
        /// Row is an index into PeopleSource.Table.Rows; AttachmentSource also returns it as stream
        /// content.
        /// </summary>
        public int Row;
    }

    public class PeopleSource : IDataSourceFull, IDataSourceWrite, IFindDataSource, IFindDefinition, IUpdateDefinition, IDataSourceDumpable
    {
        /// <summary>
        /// The adapter constructs sources from type names, so this static points tests at the
        /// instance it made; each new PeopleSource overwrites it.
        /// </summary>
        public static PeopleSource Last;
        /// <summary>
        /// Static and shared so tests can check with Assert.Same that a definition came from this
        /// class.
        /// </summary>
        public static readonly SourceDefinition Definition = new SourceDefinition();

        public DataTable Table = new DataTable("People");
        public List<string> Calls = new List<string>();
        public View LastView;
        public object SearchKey;

        public PeopleSource()
        {
            Table.Columns.Add("Name");
            Table.Columns.Add("Email");
            Table.Rows.Add("Alice", "alice@example.com");
            // The second row has no email, giving later tests a null value to carry.
            Table.Rows.Add("Bob", DBNull.Value);
            Last = this;
        }

        public SourceDefinition GetDefinition() { return Definition; }

        /// <summary>
        /// Expects a RowKey. The single row is copied into an empty clone, and the reader is
        /// advanced so the caller gets it already positioned on the record.
        /// </summary>
        public IDataRecord Open(PrimaryKey key)
        {
            DataTable one = Table.Clone();
            one.ImportRow(Table.Rows[((RowKey)key).Row]);
            DataTableReader reader = one.CreateDataReader();
            reader.Read();
            return reader;
        }

        public IDataReader QueryRows(uint from, int count, View view, Restriction restriction)
        {
            DataTable page = Table.Clone();
            // from + count mixes uint and int, so C# adds them as long and the bound cannot
            // overflow. For example, from 1 with count 5 imports only row 1.
            for (int i = (int)from; i < Table.Rows.Count && i < from + count; i++)
                page.ImportRow(Table.Rows[i]);
            return page.CreateDataReader();
        }

        public uint GetRowCount(View view, Restriction restriction)
        {
            LastView = view;
            return (uint)Table.Rows.Count;
        }

        public bool Find(View view, Restriction itemToFind, Restriction filter, FindOptions options, ref uint index)
        {
            // Ignores every argument and always reports a hit at index 1.
            index = 1;
            return true;
        }

        /// <summary>
        /// The tree and collapse members return fixed values and keep no state.
        /// </summary>
        public IDataReader ExpandRow(View view, PrimaryKey key, Restriction restriction, ref uint rowCount) { rowCount = 2; return null; }
        public void CollapseRow(View view, PrimaryKey key, Restriction restriction, ref uint rowCount) { rowCount = 0; }
        public Stream GetCollapseState(View view, PrimaryKey key) { return null; }
        public ValueType SetCollapseState(View view, Stream collapseState) { return 0; }
        public bool SupportsView(View view) { return true; }
        public bool SupportsFilter(Restriction restriction) { return false; }
        public bool SupportsFind(Restriction restriction) { return true; }

        /// <summary>
        /// Returns a reader over the whole table, not yet positioned on any row.
        /// </summary>
        public IDataRecord Create(IKIApplication application) { return Table.CreateDataReader(); }
        public bool SupportsCreate(IKIApplication application) { return true; }
        public bool SupportsUpdate(IKIApplication application) { return false; }
        public bool SupportsDelete(IKIApplication application) { return true; }

        /// <summary>
        /// Copies each field into the column of the same name, so a record with a column other than
        /// Name or Email makes the DataRow indexer throw. The new key is the index of the row just
        /// added.
        /// </summary>
        public void Insert(IKIApplication application, IDataRecord values, ref PrimaryKey newKey)
        {
            DataRow row = Table.NewRow();
            for (int i = 0; i < values.FieldCount; i++)
                row[values.GetName(i)] = values.GetValue(i);
            Table.Rows.Add(row);
            newKey = new RowKey { Row = Table.Rows.Count - 1 };
        }

        public void Update(IKIApplication application, PrimaryKey key, IDataRecord values) { Calls.Add("Update"); }
        /// <summary>
        /// Only the number of keys is recorded, as in "Delete 1".
        /// </summary>
        public void Delete(IKIApplication application, PrimaryKey[] keys) { Calls.Add("Delete " + keys.Length); }

        /// <summary>
        /// Keeps sourceKey so a test can check it is the adapter's registration key.
        /// </summary>
        public void StartSearch(MAPIFolder[] folders, Restriction restriction, bool recursive, object sourceKey) { SearchKey = sourceKey; }
        public void StopSearch() { SearchKey = null; }

        public List<Field> GetFindFields() { return new List<Field> { new Field() }; }
        public List<Field> GetUpdateFields() { return new List<Field>(); }

        /// <summary>
        /// Dumps the whole table; TaskTests expects one MAPI message per row of it.
        /// </summary>
        public IDataReader Dump() { return Table.CreateDataReader(); }
    }

    /// <summary>A source that only opens and defines, and can't tell whether it creates.</summary>
    public class PlainSource : IDataSourceWrite
    {
        public SourceDefinition GetDefinition() { return null; }
        public IDataRecord Open(PrimaryKey key) { return null; }
        public IDataRecord Create(IKIApplication application) { return null; }
        /// <summary>
        /// Throws instead of answering, so tests see how the adapter handles a capability check
        /// that fails.
        /// </summary>
        public bool SupportsCreate(IKIApplication application) { throw new InvalidOperationException("no create"); }
        public bool SupportsUpdate(IKIApplication application) { return false; }
        public bool SupportsDelete(IKIApplication application) { return false; }
        /// <summary>
        /// Throws if reached, so a test that passes shows the adapter never forwarded the insert.
        /// </summary>
        public void Insert(IKIApplication application, IDataRecord values, ref PrimaryKey newKey) { throw new InvalidOperationException("inserted"); }
        public void Update(IKIApplication application, PrimaryKey key, IDataRecord values) { }
        public void Delete(IKIApplication application, PrimaryKey[] keys) { }
    }

    public class CategorizedSource : AdvancedConnector
    {
        public static readonly RecordsNews News = new RecordsNews();

        public CategorizedSource() : base(new PlainSource()) { }

        /// <summary>
        /// Returns the same static object every time, so a test can check it with Assert.Same.
        /// </summary>
        public override RecordsNews ValidateCategories() { return News; }
    }

    public class AttachmentSource : IDataSource, IOpenAttachment
    {
        public SourceDefinition GetDefinition() { return null; }
        public IDataRecord Open(PrimaryKey key) { return null; }
        /// <summary>
        /// The (byte) cast keeps only the low 8 bits of Row.
        /// </summary>
        public Stream OpenStream(PrimaryKey key) { return new MemoryStream(new byte[] { (byte)((RowKey)key).Row }); }
    }

    /// <summary>Keeps what is reported through Trace.</summary>
    public class ReportListener : TraceListener
    {
        public List<string> Reports = new List<string>();

        public override void Write(string message) { }
        /// <summary>
        /// Only WriteLine is kept; text sent through Write is dropped.
        /// </summary>
        public override void WriteLine(string message) { Reports.Add(message); }
    }
}
