/*
 * Keeps one process-wide registry that maps a caller-chosen key to a DataSourceCollection, whose
 * slots are indexed by DataSourceEnum and each hold a data source instance. It forwards reading,
 * writing, searching and collapse-state calls to whichever slot each method picks. Register must
 * run before any other call for a key: it makes the instances, fills a missing OpenConnector slot
 * with a wrapper over the main DataSource, and only then stores the collection. Most methods
 * return null, false or zero for an unknown key, but StartSearch, StopSearch and
 * DataSourceSupportsIFindDefinition index the dictionary directly and throw instead.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using QuantumSystem.Insight.Core;
using QuantumSystem.Insight.Core.DataSource;
using QuantumSystem.Insight.Core.LocalStorage;
using QuantumSystem.Insight.Core.Managers;
using QuantumSystem.Insight.Core.Objects;
using QuantumSystem.Insight.Core.Restrictions;
using Brarorio.LS.Messages;
using QuantumSystem.Insight.Core.Application;
using GARDANIX;
using QuantumSystem.Insight.Core.OfflineManager;


namespace DALLEVIO
{
    internal partial class Adapter
    {
        /// <summary>
        /// Registered collections by caller key. The concurrent dictionary's indexer throws
        /// KeyNotFoundException for an absent key, which is why most accessors call IsRegistered
        /// first.
        /// </summary>
        private ConcurrentDictionary<object, DataSourceCollection> _dataSources;
        /// <summary>
        /// Notifier instances by their Name, filled in GenerateDataSourceInstances. A later
        /// registration with the same name replaces the earlier instance, and UnRegister leaves
        /// them in place.
        /// </summary>
        private Dictionary<string, INotifier> _notifiers;
        /// <summary>
        /// Offline provider instances by Name, filled and kept the same way as the notifiers.
        /// </summary>
        private Dictionary<string, IOfflineProvider> _offlineProviders;
        private uint _lastConnection;
        /// <summary>
        /// Created lazily by the Instance getter.
        /// </summary>
        private static Adapter _instance = null;

        /// <summary>
        /// Handler attached to the AppDomain's UnhandledException event in the constructor. The
        /// event's object is cast to Exception and wrapped in a QuantumException before being
        /// passed to ExceptionManager.
        /// </summary>
        private void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ExceptionManager.HandleException(
                new QuantumException("UnhandledException", (Exception)e.ExceptionObject), false);
        }

        /// <summary>
        /// Makes the empty registries and reports any unhandled exception of the AppDomain.
        /// </summary>
        private Adapter()
        {
            _dataSources = new ConcurrentDictionary<object, DataSourceCollection>();
            _notifiers = new Dictionary<string, INotifier>();
            _offlineProviders = new Dictionary<string, IOfflineProvider>();

            // This subscription runs once per process, because the private constructor is only
            // reached through the Instance getter, which creates at most one Adapter.
            AppDomain.CurrentDomain.UnhandledException += UnhandledException;
        }

        /// <summary>
        /// Builds a 40-byte value: the SHA-1 of the configuration node's OuterXml encoded as
        /// UTF-16, followed by the SHA-1 of the type's name and assembly name.
        /// </summary>
        private byte[] GetOwner(Type dataSourceType, XmlNode dataSourceConfig)
        {
            SHA1 sHashProvider = new SHA1CryptoServiceProvider();
            // Example: "Ns.Reader, ReaderAsm, Version=..., Culture=..." splits on commas, and the
            // first two pieces join back as "Ns.Reader, ReaderAsm", with the second piece keeping
            // its leading space. As a result, version, culture and key token don't affect the
            // hash.
            string[] arrName = dataSourceType.AssemblyQualifiedName.Split(",".ToCharArray());
            string assemblyName = string.Format("{0},{1}", arrName[0], arrName[1]);

            byte[] dataSourceHash = sHashProvider.ComputeHash(Encoding.Unicode.GetBytes(dataSourceConfig.OuterXml));
            byte[] assemblyNameHash = sHashProvider.ComputeHash(Encoding.Unicode.GetBytes(assemblyName));
            byte[] bHash = new byte[dataSourceHash.Length + assemblyNameHash.Length];
            dataSourceHash.CopyTo(bHash, 0);
            assemblyNameHash.CopyTo(bHash, dataSourceHash.Length);

            return bHash;
        }

        /// <summary>
        /// Searches through the main DataSource slot and passes sourceKey on to the search. Sources
        /// that don't implement IFindDataSource are skipped without error. The key isn't checked
        /// with IsRegistered, so an unknown key throws.
        /// </summary>
        public void StartSearch(object sourceKey, MAPIFolder[] folders, Restriction res, bool recursive)
        {
            IFindDataSource searchDS = _dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance as IFindDataSource;
            if (searchDS != null)
            {
                searchDS.StartSearch(folders, res, recursive, sourceKey);
            }
        }

        /// <summary>
        /// Stops the search on the main DataSource slot under the same rules as StartSearch.
        /// </summary>
        public void StopSearch(object sourceKey)
        {
            IFindDataSource searchDS = _dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance as IFindDataSource;
            if (searchDS != null)
            {
                searchDS.StopSearch();
            }
        }

        #region DataSources

        /// <summary>
        /// Creates the single instance on first use while holding a lock on the Adapter type, so
        /// two first callers can't both construct one and each subscribe the unhandled-exception
        /// handler.
        /// </summary>
        public static Adapter Instance
        {
            get
            {
                lock (typeof(Adapter))
                {
                    if (_instance == null)
                    {
                        _instance = new Adapter();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Keys match through the key object's own Equals and GetHashCode, which the dictionary's
        /// default comparer uses.
        /// </summary>
        public bool IsRegistered(object sourceKey)
        {
            lock (this)
            {
                return _dataSources.ContainsKey(sourceKey);
            }
        }

        /// <summary>
        /// Makes each item's instance from its type, puts a plain OpenConnector over the main data
        /// source into the open slot when the collection has none, and makes and keeps by name the
        /// offline provider's and the notifier's instances. False, reported, when an instance
        /// can't be made.
        /// </summary>
        private bool GenerateDataSourceInstances(DataSourceCollection dsCollection, IKIApplication application, OfflineProvider offlineProvider, Notifier notifier)
        {
            try
            {
                // Every DataSourceEnum value is tried, and empty slots are left null. Type.GetType
                // with throwOnError set to true makes an unresolvable type name throw, which lands
                // in the catch and fails the whole registration.
                foreach (DataSourceEnum kind in Enum.GetValues(typeof(DataSourceEnum)))
                {
                    DataSourceItem item = dsCollection[kind];
                    if (item != null)
                    {
                        item.DataSourceInstance = (IDataSource)Activator.CreateInstance(Type.GetType(item.DataSourceType, true));
                    }
                }

                // Fills the OpenConnector slot only when the collection lacks one, so every
                // registered collection has a non-null OpenConnector item; GetDefinition and the
                // key-only Open and Create overloads rely on this. If the main DataSource item is
                // also missing, the lookup below throws and registration fails.
                if (dsCollection[DataSourceEnum.OpenConnector] == null)
                {
                    DataSourceItem open = new DataSourceItem(typeof(OpenConnector).AssemblyQualifiedName);
                    open.DataSourceInstance = new OpenConnector(dsCollection[DataSourceEnum.DataSource].DataSourceInstance);
                    dsCollection[DataSourceEnum.OpenConnector] = open;
                }

                // Both name-keyed dictionaries are plain Dictionary instances, so writes to them
                // go under the same lock that IsRegistered, Register and UnRegister take.
                lock (this)
                {
                    if (offlineProvider != null)
                    {
                        _offlineProviders[offlineProvider.Name] = (IOfflineProvider)Activator.CreateInstance(offlineProvider.Type);
                    }

                    if (notifier != null)
                    {
                        _notifiers[notifier.Name] = (INotifier)Activator.CreateInstance(notifier.Type);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ExceptionManager.HandleException(e, false);
                return false;
            }
        }

        /// <summary>
        /// Returns false without making any instance when the key is already present.
        /// </summary>
        public bool Register(object sourceKey, DataSourceCollection dsCollection, IKIApplication application, OfflineProvider offlineProvider, Notifier notifier)
        {
            if (IsRegistered(sourceKey))
            {
                return false;
            }

            if (!GenerateDataSourceInstances(dsCollection, application, offlineProvider, notifier))
            {
                return false;
            }

            lock (this)
            {
                // The collection is stored only after all its instances were made, so the other
                // methods never see a collection that failed to build.
                _dataSources[sourceKey] = dsCollection;
            }

            return true;
        }

        /// <summary>
        /// Removes only the collection and returns false when the key wasn't registered. Nothing is
        /// disposed here.
        /// </summary>
        public bool UnRegister(object sourceKey)
        {
            if (!IsRegistered(sourceKey))
            {
                return false;
            }

            lock (this)
            {
                DataSourceCollection removed;
                // TryRemove's result is ignored, because the earlier IsRegistered check already
                // decided the return value.
                _dataSources.TryRemove(sourceKey, out removed);
            }

            return true;
        }

        // IDataSource methods

        #region SourceDefinition GetDefinition()

        public SourceDefinition GetDefinition(object sourceKey, DataSourceEnum type)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            // When the OpenConnector slot holds an OpenConnector instance, such as the wrapper
            // made during registration, the definition is read from the main DataSource instead. A
            // slot holding its own connector type answers for itself.
            if (type == DataSourceEnum.OpenConnector && (_dataSources[sourceKey][DataSourceEnum.OpenConnector].DataSourceInstance is OpenConnector))
            {
                type = DataSourceEnum.DataSource;
            }

            // An empty slot throws ArgumentOutOfRangeException and a slot without an instance
            // throws QuantumException, unlike the null returned for an unknown key.
            DataSourceItem item = _dataSources[sourceKey][type];
            if (item == null)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (item.DataSourceInstance == null)
            {
                throw new QuantumException(ResourceManager.Instance["Adapter.NullDataSource"]);
            }

            return item.DataSourceInstance.GetDefinition();
        }
        #endregion

        // IDataSourceFull methods
        #region IDataReader QueryRows(uint from, int count, View view,
        //           Restriction restriction)

        public IDataReader QueryRows(object sourceKey, uint from, int count, View view,
          Restriction restriction, DataSourceEnum kind)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            // The chosen slot's instance is reached through an as-cast to IDataSourceFull, so it
            // has to implement that interface for the call to go through. The same holds for the
            // other IDataSourceFull forwards below.
            return (_dataSources[sourceKey][kind].DataSourceInstance
              as IDataSourceFull).QueryRows(from, count, view, restriction);
        }
        #endregion

        #region uint GetRowCount(View view, Restriction restriction)

        /// <summary>
        /// Unlike the other methods, this one takes the kind first. The OpenConnector kind always
        /// counts 0 rows without touching any instance.
        /// </summary>
        public uint GetRowCount(DataSourceEnum kind, object sourceKey, View view, Restriction restriction)
        {
            if (!IsRegistered(sourceKey) || kind == DataSourceEnum.OpenConnector)
            {
                return 0;
            }
            // A null view becomes a fresh default View here, so the data source never receives
            // null. The other forwards pass the view through as given.
            View newView = view ?? new View();
            return (_dataSources[sourceKey][kind].DataSourceInstance
              as IDataSourceFull).GetRowCount(newView, restriction);
        }
        #endregion

        #region bool Find(View view, Restriction itemToFind, Restriction filter, FindOptions options, ref uint index)

        /// <summary>
        /// Always searches the main DataSource slot. The index is passed by reference, so the data
        /// source can move it.
        /// </summary>
        public bool Find(object sourceKey, View view, Restriction itemToFind, Restriction filter,
                FindOptions options, ref uint index)
        {
            if (!IsRegistered(sourceKey))
            {
                return false;
            }

            return (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance
                as IDataSourceFull).Find(view, itemToFind, filter, options, ref index);
        }

        #endregion

        // IDataSourceWrite methods

        #region IDataRecord Create(IKIApplication application) - Kind

        public IDataRecord Create(object sourceKey, DataSourceEnum kind,
            IKIApplication application)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            // A slot that can't write, or that refuses creation for this application, throws
            // NotImplementedException; null is kept for an unknown key.
            IDataSourceWrite dsw = _dataSources[sourceKey][kind].DataSourceInstance
              as IDataSourceWrite;

            if (dsw == null)
            {
                throw new NotImplementedException();
            }

            if (!dsw.SupportsCreate(application))
            {
                throw new NotImplementedException();
            }

            return dsw.Create(application);
        }
        #endregion

        #region IDataRecord Create(IKIApplication application)

        /// <summary>
        /// Uses the OpenConnector slot and, unlike the kind overload, doesn't ask SupportsCreate
        /// first.
        /// </summary>
        public IDataRecord Create(object sourceKey, IKIApplication application)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            IDataSourceWrite dsw = _dataSources[sourceKey][DataSourceEnum.OpenConnector]
                .DataSourceInstance as IDataSourceWrite;

            if (dsw == null)
            {
                throw new NotImplementedException();
            }

            return dsw.Create(application);
        }
        #endregion

        #region IDataRecord Open(PrimaryKey key)

        /// <summary>
        /// Without a kind, records are opened through the OpenConnector slot, which registration
        /// always fills.
        /// </summary>
        public IDataRecord Open(object sourceKey, PrimaryKey key)
        {
            return Open(DataSourceEnum.OpenConnector, sourceKey, key);
        }

        public IDataRecord Open(DataSourceEnum kind, object sourceKey, PrimaryKey key)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            // Open is part of IDataSource itself, so no cast is needed whichever slot kind is
            // chosen.
            return _dataSources[sourceKey][kind].DataSourceInstance.Open(key);
        }
        #endregion

        // IDataSourceFull methods

        #region ExpandRow(View view, PrimaryKey key,
        //		 Restriction restriction, ref uint rowCount)

        public IDataReader ExpandRow(object sourceKey, View view, PrimaryKey key,
          Restriction res, ref uint rowCount)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            // Expands through the main DataSource slot, which can update rowCount through the
            // reference parameter.
            return (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance
              as IDataSourceFull).ExpandRow(view, key, res, ref rowCount);
        }

        #endregion

        #region CollapseRow(View view, PrimaryKey key, ref uint rowCount)

        public void CollapseRow(object sourceKey, View view, PrimaryKey key, ref uint rowCount)
        {
            // Always forwards a null restriction, and an unknown key is ignored without error.
            if (IsRegistered(sourceKey))
            {
                (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance
                  as IDataSourceFull).CollapseRow(view, key, null, ref rowCount);
            }
        }
        #endregion

        #region Stream GetCollapseState(View view, PrimaryKey key)

        /// <summary>
        /// Both collapse-state methods use the main DataSource slot, so saving and restoring a
        /// state for the same key reach the same instance.
        /// </summary>
        public Stream GetCollapseState(object sourceKey, View view, PrimaryKey key)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            return (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance
              as IDataSourceFull).GetCollapseState(view, key);
        }

        #endregion

        #region ValueType SetCollapseState(View view, Stream collapseState)

        public ValueType SetCollapseState(object sourceKey, View view, Stream collapseState)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            return (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance
              as IDataSourceFull).SetCollapseState(view, collapseState);
        }
        #endregion

        /// <summary>
        /// Only an AdvancedConnector in the main slot can check categories. Any other instance
        /// gives null, the same as an unknown key.
        /// </summary>
        public RecordsNews ValidateCategories(object sourceKey)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            AdvancedConnector ac = _dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance as AdvancedConnector;

            if (ac == null)
            {
                return null;
            }

            return ac.ValidateCategories();
        }

        /// <summary>
        /// An AdvancedConnector is looked through to its InnerDataSource. The test matches the
        /// interface by its simple name "IFindDataSource" rather than by type.
        /// </summary>
        public bool DataSourceSupportsIFindDefinition(object sourceKey)
        {
            IDataSource ids = _dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance;

            AdvancedConnector ac = ids as AdvancedConnector;
            if (ac != null)
            {
                return ac.InnerDataSource.GetType().GetInterface("IFindDataSource") != null;
            }

            return ids.GetType().GetInterface("IFindDataSource") != null;
        }

        /// <summary>
        /// The view, filter and find support checks all ask the main DataSource slot and answer
        /// false for an unknown key.
        /// </summary>
        public bool SupportsView(object sourceKey, View view)
        {
            if (!IsRegistered(sourceKey))
            {
                return false;
            }

            return (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance as
              IDataSourceFull).SupportsView(view);
        }

        public bool SupportsFilter(object sourceKey, Restriction res)
        {
            if (!IsRegistered(sourceKey))
            {
                return false;
            }

            return (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance as
              IDataSourceFull).SupportsFilter(res);
        }

        public bool SupportsFind(object sourceKey, Restriction res)
        {
            if (!IsRegistered(sourceKey))
            {
                return false;
            }

            return (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance as
              IDataSourceFull).SupportsFind(res);
        }

        /// <summary>
        /// Dumps through an as-cast of the main slot's instance to IDataSourceDumpable.
        /// </summary>
        public IDataReader Dump(object sourceKey)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            return (_dataSources[sourceKey][DataSourceEnum.DataSource].DataSourceInstance as
              IDataSourceDumpable).Dump();
        }


        /// <summary>
        /// Each missing step (unknown key, empty slot, or an instance without IFindDefinition)
        /// yields null rather than an exception. GetFilterFields follows the same pattern with
        /// IFilterDefinition.
        /// </summary>
        public List<Field> GetFindFields(object sourceKey, DataSourceEnum kind)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            DataSourceItem item = _dataSources[sourceKey][kind];

            if (item == null)
            {
                return null;
            }

            IFindDefinition fdef = item.DataSourceInstance as IFindDefinition;

            if (fdef == null)
            {
                return null;
            }

            return fdef.GetFindFields();
        }

        #region IList<Field> GetFilterFields()

        public List<Field> GetFilterFields(object sourceKey, DataSourceEnum type)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            DataSourceItem item = _dataSources[sourceKey][type];

            if (item == null)
            {
                return null;
            }

            IFilterDefinition fdef = item.DataSourceInstance as IFilterDefinition;

            if (fdef == null)
            {
                return null;
            }

            return fdef.GetFilterFields();
        }
        #endregion

        #region IList<Field> GetUpdateableFields()

        public List<Field> GetUpdateableFields(object sourceKey, DataSourceEnum kind)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            DataSourceItem item = _dataSources[sourceKey][kind];

            if (item == null)
            {
                return null;
            }

            IUpdateDefinition udef = item.DataSourceInstance as IUpdateDefinition;

            if (udef == null)
            {
                return null;
            }

            List<Field> fields = udef.GetUpdateFields();

            if (fields == null)
            {
                return null;
            }

            // An empty field list is also turned into null, so callers need only a null test to
            // know nothing can be updated.
            if (fields.Count == 0)
            {
                return null;
            }

            return fields;
        }
        #endregion

        #region Insert(IKIApplication application, IDataRecord values, ref PrimaryKey newKey) - Kind

        /// <summary>
        /// Returns without a word when SupportsCreate says no. That covers an unknown key, an empty
        /// or non-writable slot, and any exception thrown while asking. In those cases newKey is
        /// left as it was.
        /// </summary>
        public void Insert(object sourceKey, DataSourceEnum kind,
            IKIApplication application, IDataRecord values, ref PrimaryKey newKey)
        {
            if (!SupportsCreate(sourceKey, kind, application))
            {
                return;
            }

            IDataSourceWrite dsw = _dataSources[sourceKey][kind]
                .DataSourceInstance as IDataSourceWrite;

            if (dsw == null)
            {
                return;
            }

            // A record with no fields isn't sent to the data source; the problem is reported
            // through ExceptionManager and the method returns normally.
            if (values.FieldCount == 0)
            {
                ExceptionManager.HandleException(new QuantumException
                    (ResourceManager.Instance["Adapter.NoUpdateableFields"]), false);
            }
            else
            {
                dsw.Insert(application, values, ref newKey);
            }
        }
        #endregion

        #region void Update(IKIApplication application, PrimaryKey key, IDataRecord values) - Kind

        /// <summary>
        /// Works like Insert: gated by SupportsUpdate, with an empty record reported instead of
        /// written.
        /// </summary>
        public void Update(object sourceKey, DataSourceEnum kind,
             IKIApplication application, PrimaryKey key, IDataRecord values)
        {
            if (!SupportsUpdate(sourceKey, kind, application))
            {
                return;
            }

            IDataSourceWrite dsw = _dataSources[sourceKey][kind].DataSourceInstance
              as IDataSourceWrite;

            if (dsw == null)
            {
                return;
            }

            if (values.FieldCount == 0)
            {
                ExceptionManager.HandleException(new QuantumException
                    (ResourceManager.Instance["Adapter.NoUpdateableFields"]), false);
            }
            else
            {
                dsw.Update(application, key, values);
            }
        }

        #endregion

        #region void Delete(IKIApplication application, PrimaryKey[] arrayKey) - Kind

        /// <summary>
        /// Gated by SupportsDelete; the key array is then handed to the data source as given.
        /// </summary>
        public void Delete(object sourceKey, DataSourceEnum kind,
            IKIApplication application, PrimaryKey[] arrayKey)
        {
            if (!SupportsDelete(sourceKey, kind, application))
            {
                return;
            }

            IDataSourceWrite dsw = _dataSources[sourceKey][kind].DataSourceInstance
            as IDataSourceWrite;

            if (dsw == null)
            {
                return;
            }

            dsw.Delete(application, arrayKey);
        }
        #endregion

        #region bool SupportsCreate(IKIApplication application) - Kind

        /// <summary>
        /// The try turns any exception, including one from an empty slot, into false, so Insert can
        /// call this before it touches the slot.
        /// </summary>
        public bool SupportsCreate(object sourceKey, DataSourceEnum kind,
          IKIApplication application)
        {
            if (!IsRegistered(sourceKey))
            {
                return false;
            }

            try
            {
                IDataSourceWrite dsw = _dataSources[sourceKey][kind]
                    .DataSourceInstance as IDataSourceWrite;

                if (dsw == null)
                {
                    return false;
                }

                return dsw.SupportsCreate(application);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region bool SupportsUpdate(IKIApplication application) - Kind

        /// <summary>
        /// Same contract as SupportsCreate: false for an unknown key, a non-writable slot or any
        /// exception. SupportsDelete follows it too.
        /// </summary>
        public bool SupportsUpdate(object sourceKey, DataSourceEnum kind,
          IKIApplication application)
        {
            if (!IsRegistered(sourceKey))
            {
                return false;
            }

            try
            {
                IDataSourceWrite dsw = _dataSources[sourceKey][kind]
                    .DataSourceInstance as IDataSourceWrite;

                if (dsw == null)
                {
                    return false;
                }

                return dsw.SupportsUpdate(application);
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region bool SupportsDelete(IKIApplication application) - Kind

        public bool SupportsDelete(object sourceKey, DataSourceEnum kind,
          IKIApplication application)
        {
            if (!IsRegistered(sourceKey))
            {
                return false;
            }

            try
            {
                IDataSourceWrite dsw = _dataSources[sourceKey][kind]
                    .DataSourceInstance as IDataSourceWrite;

                if (dsw == null)
                {
                    return false;
                }

                return dsw.SupportsDelete(application);
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Streams come from the AttachmentConnector slot, and an instance without IOpenAttachment
        /// yields null. The catch rethrows, so exceptions, including one from an empty slot, reach
        /// the caller.
        /// </summary>
        public Stream OpenStream(object sourceKey, PrimaryKey key)
        {
            if (!IsRegistered(sourceKey))
            {
                return null;
            }

            try
            {
                IOpenAttachment oa = _dataSources[sourceKey][DataSourceEnum.AttachmentConnector]
                    .DataSourceInstance as IOpenAttachment;

                if (oa == null)
                {
                    return null;
                }

                return oa.OpenStream(key);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        #endregion
    }
}
