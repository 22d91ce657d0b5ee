using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using GARDANIX;
using QuantumSystem.Insight.Core.Application;
using QuantumSystem.Insight.Core.Restrictions;

namespace QuantumSystem.Insight.Core.DataSource
{
    /// <summary>
    /// The slots of a data source collection.
    /// </summary>
    public enum DataSourceEnum
    {
        DataSource,
        OpenConnector,
        AttachmentConnector
    }

    /// <summary>
    /// A configured data source: its type's assembly-qualified name, and the instance made from it.
    /// </summary>
    public class DataSourceItem
    {
        public DataSourceItem(string dataSourceType)
        {
            DataSourceType = dataSourceType;
        }

        public string DataSourceType { get; private set; }

        public IDataSource DataSourceInstance { get; set; }
    }

    /// <summary>
    /// The data sources of one registration, one per slot.
    /// </summary>
    public class DataSourceCollection
    {
        private Dictionary<DataSourceEnum, DataSourceItem> _items = new Dictionary<DataSourceEnum, DataSourceItem>();

        /// <summary>
        /// The item in the slot; null for a slot that the collection lacks.
        /// </summary>
        public DataSourceItem this[DataSourceEnum kind]
        {
            get
            {
                DataSourceItem item;
                _items.TryGetValue(kind, out item);
                return item;
            }
            set
            {
                _items[kind] = value;
            }
        }
    }

    public interface IDataSource
    {
        SourceDefinition GetDefinition();

        IDataRecord Open(PrimaryKey key);
    }

    public interface IDataSourceFull : IDataSource
    {
        IDataReader QueryRows(uint from, int count, View view, Restriction restriction);

        uint GetRowCount(View view, Restriction restriction);

        bool Find(View view, Restriction itemToFind, Restriction filter, FindOptions options, ref uint index);

        IDataReader ExpandRow(View view, PrimaryKey key, Restriction restriction, ref uint rowCount);

        void CollapseRow(View view, PrimaryKey key, Restriction restriction, ref uint rowCount);

        Stream GetCollapseState(View view, PrimaryKey key);

        ValueType SetCollapseState(View view, Stream collapseState);

        bool SupportsView(View view);

        bool SupportsFilter(Restriction restriction);

        bool SupportsFind(Restriction restriction);
    }

    public interface IDataSourceWrite : IDataSource
    {
        IDataRecord Create(IKIApplication application);

        bool SupportsCreate(IKIApplication application);

        bool SupportsUpdate(IKIApplication application);

        bool SupportsDelete(IKIApplication application);

        void Insert(IKIApplication application, IDataRecord values, ref PrimaryKey newKey);

        void Update(IKIApplication application, PrimaryKey key, IDataRecord values);

        void Delete(IKIApplication application, PrimaryKey[] keys);
    }

    public interface IFindDataSource : IDataSource
    {
        void StartSearch(MAPIFolder[] folders, Restriction restriction, bool recursive, object sourceKey);

        void StopSearch();
    }

    public interface IFindDefinition
    {
        List<Field> GetFindFields();
    }

    public interface IFilterDefinition
    {
        List<Field> GetFilterFields();
    }

    public interface IUpdateDefinition
    {
        List<Field> GetUpdateFields();
    }

    public interface IOpenAttachment
    {
        Stream OpenStream(PrimaryKey key);
    }

    public interface IDataSourceDumpable
    {
        IDataReader Dump();
    }

    /// <summary>
    /// The plain connector of the open slot: it opens records through the main data source and
    /// gives that source's definition.
    /// </summary>
    public class OpenConnector : IDataSource
    {
        private IDataSource _dataSource;

        public OpenConnector(IDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public SourceDefinition GetDefinition()
        {
            return _dataSource.GetDefinition();
        }

        public IDataRecord Open(PrimaryKey key)
        {
            return _dataSource.Open(key);
        }
    }

    /// <summary>
    /// The wrapper that a data source's maker derives from: it stands for the inner data source and
    /// validates categories.
    /// </summary>
    public abstract class AdvancedConnector : IDataSource
    {
        protected AdvancedConnector(IDataSource innerDataSource)
        {
            InnerDataSource = innerDataSource;
        }

        public IDataSource InnerDataSource { get; private set; }

        public abstract RecordsNews ValidateCategories();

        public virtual SourceDefinition GetDefinition()
        {
            return InnerDataSource.GetDefinition();
        }

        public virtual IDataRecord Open(PrimaryKey key)
        {
            return InnerDataSource.Open(key);
        }
    }

    public class SourceDefinition
    {
    }

    public class View
    {
    }

    public class FindOptions
    {
    }

    public class PrimaryKey
    {
    }

    public class Field
    {
    }

    /// <summary>
    /// What changed among a data source's records.
    /// </summary>
    public class RecordsNews
    {
    }
}

namespace QuantumSystem.Insight.Core.Restrictions
{
    public class Restriction
    {
    }
}

namespace QuantumSystem.Insight.Core.LocalStorage
{
    /// <summary>
    /// A record's field values by field name.
    /// </summary>
    public class Record
    {
        private Dictionary<string, object> _values;

        public Record()
        {
            _values = new Dictionary<string, object>();
        }

        /// <summary>
        /// A copy of the record's values.
        /// </summary>
        public Record(Record record)
        {
            _values = new Dictionary<string, object>(record._values);
        }

        /// <summary>
        /// The field's value; null for a field the record lacks.
        /// </summary>
        public object this[string field]
        {
            get
            {
                object value;
                _values.TryGetValue(field, out value);
                return value;
            }
            set
            {
                _values[field] = value;
            }
        }
    }
}

namespace QuantumSystem.Insight.Core.Application
{
    /// <summary>
    /// The application on whose behalf records are written.
    /// </summary>
    public interface IKIApplication
    {
    }
}

namespace QuantumSystem.Insight.Core.Objects
{
    /// <summary>
    /// A notifier instance, made from a GARDANIX Notifier description.
    /// </summary>
    public interface INotifier
    {
    }
}

namespace QuantumSystem.Insight.Core.OfflineManager
{
    /// <summary>
    /// An offline provider instance, made from a GARDANIX OfflineProvider description.
    /// </summary>
    public interface IOfflineProvider
    {
    }
}
