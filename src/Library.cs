/*
 * Defines the abstract Library component: business operations such as check-in, check-out, search
 * and item deletion, plus resource-allocation data-access methods, lifecycle hooks and Observer,
 * Host and Port properties that subclasses supply. Static members give every subclass one shared
 * logging category and one configuration manager, both created on first read, and reach the
 * component's configuration through RampComponentConfiguration under the fixed key
 * "BrariVan.Business.Library". LibraryFactory builds instances: it sets Host and Port when given,
 * calls OnInit with the credentials and then assigns the Observer.
 */
using System;
using System.Data;
using System.Diagnostics;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Library;
using BrariVan.Core.Configuration;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Search;
using BrariVan.Framework.Component;
using BrariVan.Utility.CodeGeneration;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.Library
{
    /// <summary>
    /// Each DAOMethod pairs a DAO method text with the member of this class of the given name; both
    /// Retrieve overloads pair with GetResourceAllocation, matching its two overloads.
    /// </summary>
    [DAOMethod("Library", "ResourceAllocationDAO.Convert", "Convert")]
    [DAOMethod("Library", "ResourceAllocationDAO.Retrieve(DBSession,Object)", "GetResourceAllocation")]
    [DAOMethod("Library", "ResourceAllocationDAO.Retrieve(DBSession,Object,Boolean)", "GetResourceAllocation")]
    [DAOMethod("Library", "ResourceAllocationDAO.GetAll", "GetAllResourceAllocations")]
    [DAOMethod("Library", "ResourceAllocationDAO.GetAllInfos", "GetAllResourceAllocationInfos")]
    [DAOMethod("Library", "ResourceAllocationDAO.Delete", "DeleteResourceAllocation")]
    [DAOMethod("Library", "ResourceAllocationDAO.Lock(DBSession,ResourceAllocation)", "LockResourceAllocation")]
    [DAOMethod("Library", "ResourceAllocationDAO.Unlock(DBSession,ResourceAllocation)", "UnlockResourceAllocation")]
    [DAOMethod("Library", "ResourceAllocationPermissionDAO.Get(DBSession,IdCollection)", "GetResourceAllocationPermissions")]
    [DAOMethod("Library", "ResourceAllocationPermissionDAO.Retrieve(DBSession,Object)", "GetResourceAllocationPermission")]
    [ComponentName("Library")]
    [ComponentType("Component")]
    [DAOMethod("Library", "ResourceAllocationDAO.Persist", "PersistResourceAllocation")]
    public abstract class Library : IComponent, IFrameworkComponent, IDisposable
    {
        /// <summary>
        /// Shared by every Library subclass and by LibraryFactory for its TraceIn, TraceOut, Error
        /// and Warn calls.
        /// </summary>
        private static LoggingCategory _serviceLoggingCategory;
        public static LoggingCategory ServiceLoggingCategory
        {
            [DebuggerNonUserCode]
            get 
            {
                // Created on the first read; each later read returns the same category.
                if(_serviceLoggingCategory == null)
                {
                    _serviceLoggingCategory = new LoggingCategory("Library");
                }
                return _serviceLoggingCategory; 
            }
        }

        /// <summary>
        /// Created on first read and kept for the process; LibraryFactory reads its DeploymentSpec
        /// to find the implementation and observer class names.
        /// </summary>
        private static LibraryConfigurationManager _configurationManager;
        public static LibraryConfigurationManager ConfigurationManager
        {
            [DebuggerNonUserCode]
            get 
            {
                if(_configurationManager == null)
                {
                    _configurationManager = new LibraryConfigurationManager();
                }
                return _configurationManager; 
            }
        }

        /// <summary>
        /// Not cached: each read calls RampComponentConfiguration again, so a read after
        /// SaveConfiguration goes back to it rather than to a copy held here.
        /// </summary>
        public static ConfigurationSection Configuration
        {
            [DebuggerNonUserCode]
            get
            {
                return RampComponentConfiguration.GetComponentConfiguration("BrariVan.Business.Library");
            }
        }

        public static ConfigurationSection RemoteConfiguration
        {
            [DebuggerNonUserCode]
            get
            {
                // Same key as Configuration and likewise read afresh on every access, through the
                // remote variant.
                return RampComponentConfiguration.GetComponentRemoteConfiguration("BrariVan.Business.Library");
            }
        }

        private static ConfigurationSection _componentConfigurationDefault;
        public static ConfigurationSection ConfigurationDefault
        {
            [DebuggerNonUserCode]
            get
            {
                // Cached once a non-null section comes back; a null result is not stored, so the
                // next read asks RampComponentConfiguration again.
                if(_componentConfigurationDefault == null)
                {
                    _componentConfigurationDefault = RampComponentConfiguration.GetComponentConfigurationDefault("BrariVan.Business.Library");
                }
                return _componentConfigurationDefault;
            }
        }

        /// <summary>
        /// Writes under the same key Configuration reads; the cached ConfigurationDefault is left
        /// as it was.
        /// </summary>
        public static void SaveConfiguration(ConfigurationSection componentConfiguration)
        {
            RampComponentConfiguration.SaveComponentConfiguration("BrariVan.Business.Library", componentConfiguration);
        }

        public static void SaveRemoteConfiguration(ConfigurationSection componentConfiguration)
        {
            RampComponentConfiguration.SaveComponentRemoteConfiguration("BrariVan.Business.Library", componentConfiguration);
        }

        /// <summary>
        /// Methods marked visible are the business operations; the data-access methods further
        /// down, which mirror the DAOMethod pairs above, carry no such mark.
        /// </summary>
        [ComponentMethodType("visible")]
        public abstract void CheckIn(ResourceAllocation resourceAllocation);

        [ComponentMethodType("visible")]
        public abstract void CheckOut(ResourceAllocation resourceAllocation);

        [ComponentMethodType("visible")]
        public abstract SearchHandler SearchLibrary(DBSession session, string searchTerms);

        [ComponentMethodType("visible")]
        public abstract DataSet GetLibrarySearchResults(DBSession session, SearchHandler searchHandler);

        [ComponentMethodType("visible")]
        public abstract void HandleResourceAllocationDepartmentChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos);

        [ComponentMethodType("visible")]
        public abstract void HandleResourceAllocationDepartmentNumberChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos);

        [ComponentMethodType("visible")]
        public abstract DeleteLibraryItemsOutcome DeleteLibraryItems(DBSession session, IdCollection ids);

        [ComponentMethodType("visible")]
        public abstract ResourceAllocation BuildLibraryItem(bool useMetadataDefaultValues);

        public abstract void OnDispose();

        /// <summary>
        /// LibraryFactory calls this with the caller's SecurityCredentials, which may be null,
        /// right after setting Host and Port.
        /// </summary>
        public abstract void OnInit(object initData);

        public abstract void OnReinit(object initData);

        public abstract void OnRegister();

        public abstract void OnRelease();

        public abstract InstanceInformation GetInstanceInformation();

        public abstract void Dispose();

        /// <summary>
        /// LibraryFactory assigns this after OnInit, and only when an observer class is configured.
        /// </summary>
        public abstract AbstractLibraryObserver Observer { get; set; }

        /// <summary>
        /// LibraryFactory sets Host only for a non-empty string and Port only for a value above
        /// zero, so either can stay unset.
        /// </summary>
        public abstract string Host { get; set; }

        public abstract int Port { get; set; }

        /// <summary>
        /// Data-access operations matching the DAOMethod pairs above; each takes the DBSession the
        /// work runs in.
        /// </summary>
        public abstract void PersistResourceAllocation(DBSession session, ResourceAllocation o);

        public abstract void DeleteResourceAllocation(DBSession session, ResourceAllocation o);

        public abstract ResourceAllocation GetResourceAllocation(DBSession session, object id);

        public abstract ResourceAllocation GetResourceAllocation(DBSession session, object id, bool obtainLock);

        public abstract ResourceAllocationCollection GetAllResourceAllocations(DBSession session);

        public abstract ResourceAllocationInfoCollection GetAllResourceAllocationInfos(DBSession session);

        public abstract ResourceAllocation Convert(DBSession session, ResourceAllocationInfo info);

        public abstract bool LockResourceAllocation(DBSession session, ResourceAllocation lockableObject);

        public abstract bool UnlockResourceAllocation(DBSession session, ResourceAllocation lockableObject);

        public abstract ResourceAllocationPermissionCollection GetResourceAllocationPermissions(DBSession session, IdCollection ids);

        public abstract ResourceAllocationPermission GetResourceAllocationPermission(DBSession session, object id);
    }
}
