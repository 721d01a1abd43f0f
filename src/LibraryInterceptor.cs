using System;
using System.Data;
using System.Diagnostics;
using BrariVan.Utility.Common;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Library;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Search;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.Library
{
    /// <summary>
    /// Adds the caller's credentials to every operation and forwards it to the secure delegator.
    /// </summary>
    [DebuggerNonUserCode]
    public class LibraryInterceptor : Library
    {
        /// <summary>
        /// Set in OnInit and cleared in Dispose; calls made after Dispose pass null credentials.
        /// </summary>
        private SecurityCredentials _credentials;
        private ILibrarySecureDelegator _secureDelegator;
        /// <summary>
        /// Must be assigned before any business call, because the forwarding methods do not check
        /// it for null.
        /// </summary>
        public ILibrarySecureDelegator SecureDelegator
        {
            get { return _secureDelegator; }
            set { _secureDelegator = value; }
        }

        private AbstractLibraryObserver _observer;
        
        /// <summary>
        /// Host and Port are fixed values for this wrapper, and assignments to them are ignored.
        /// </summary>
        public override string Host
        {
            get { return "N/A"; }
            set {}
        }

        public override int Port
        {
            get { return -1; }
            set { }
        }

        public override void CheckIn(ResourceAllocation resourceAllocation)
        {
            this.SecureDelegator.CheckIn(_credentials, resourceAllocation);
        }

        public override void CheckOut(ResourceAllocation resourceAllocation)
        {
            this.SecureDelegator.CheckOut(_credentials, resourceAllocation);
        }

        public override SearchHandler SearchLibrary(DBSession session, string searchTerms)
        {
            SearchHandler _ret = this.SecureDelegator.SearchLibrary(_credentials, session, searchTerms);
            return(_ret);
        }

        public override DataSet GetLibrarySearchResults(DBSession session, SearchHandler searchHandler)
        {
            DataSet _ret = this.SecureDelegator.GetLibrarySearchResults(_credentials, session, searchHandler);
            return(_ret);
        }

        public override void HandleResourceAllocationDepartmentChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
        {
            this.SecureDelegator.HandleResourceAllocationDepartmentChanged(_credentials, session, lockedResourceAllocation, department, departmentInfos, departmentNumberInfos);
        }

        public override void HandleResourceAllocationDepartmentNumberChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
        {
            this.SecureDelegator.HandleResourceAllocationDepartmentNumberChanged(_credentials, session, lockedResourceAllocation, departmentNumberInfo, departmentInfos, departmentNumberInfos);
        }

        public override DeleteLibraryItemsOutcome DeleteLibraryItems(DBSession session, IdCollection ids)
        {
            DeleteLibraryItemsOutcome _ret = this.SecureDelegator.DeleteLibraryItems(_credentials, session, ids);
            return(_ret);
        }

        public override ResourceAllocation BuildLibraryItem(bool useMetadataDefaultValues)
        {
            ResourceAllocation _ret = this.SecureDelegator.BuildLibraryItem(_credentials, useMetadataDefaultValues);
            return(_ret);
        }

        public override void PersistResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation o)
        {
            this.SecureDelegator.PersistResourceAllocation(_credentials, session, o);
        }

        public override void DeleteResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation o)
        {
            this.SecureDelegator.DeleteResourceAllocation(_credentials, session, o);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocation GetResourceAllocation(BrariVan.Core.DataAccess.DBSession session, object id)
        {
            BrariVan.Core.BOM.Library.ResourceAllocation _ret = this.SecureDelegator.GetResourceAllocation(_credentials, session, id);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocation GetResourceAllocation(BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock)
        {
            BrariVan.Core.BOM.Library.ResourceAllocation _ret = this.SecureDelegator.GetResourceAllocation(_credentials, session, id, obtainLock);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocationCollection GetAllResourceAllocations(BrariVan.Core.DataAccess.DBSession session)
        {
            BrariVan.Core.BOM.Library.ResourceAllocationCollection _ret = this.SecureDelegator.GetAllResourceAllocations(_credentials, session);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocationInfoCollection GetAllResourceAllocationInfos(BrariVan.Core.DataAccess.DBSession session)
        {
            BrariVan.Core.BOM.Library.ResourceAllocationInfoCollection _ret = this.SecureDelegator.GetAllResourceAllocationInfos(_credentials, session);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocation Convert(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocationInfo info)
        {
            BrariVan.Core.BOM.Library.ResourceAllocation _ret = this.SecureDelegator.Convert(_credentials, session, info);
            return(_ret);
        }

        public override bool LockResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockableObject)
        {
            bool _ret = this.SecureDelegator.LockResourceAllocation(_credentials, session, lockableObject);
            return(_ret);
        }

        public override bool UnlockResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockableObject)
        {
            bool _ret = this.SecureDelegator.UnlockResourceAllocation(_credentials, session, lockableObject);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocationPermissionCollection GetResourceAllocationPermissions(BrariVan.Core.DataAccess.DBSession session, IdCollection ids)
        {
            BrariVan.Core.BOM.Library.ResourceAllocationPermissionCollection _ret = this.SecureDelegator.GetResourceAllocationPermissions(_credentials, session, ids);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocationPermission GetResourceAllocationPermission(BrariVan.Core.DataAccess.DBSession session, object id)
        {
            BrariVan.Core.BOM.Library.ResourceAllocationPermission _ret = this.SecureDelegator.GetResourceAllocationPermission(_credentials, session, id);
            return(_ret);
        }

        #region ISecureDelegator Members

        public override void OnInit(object initData)
        {
            // A direct cast, so initData must be SecurityCredentials or null; any other type
            // throws InvalidCastException.
            _credentials = (SecurityCredentials)initData;
        }

        /// <summary>
        /// Only the delegator is reinitialized, and the stored credentials stay as they were.
        /// </summary>
        public override void OnReinit(object initData)
        {
            if (this.SecureDelegator != null)
            {
                this.SecureDelegator.OnReinit(initData);
            }
        }

        public override void OnDispose()
        {
            this.Dispose();
        }

        public override void OnRegister()
        {
            if (this.SecureDelegator != null)
            {
                this.SecureDelegator.OnRegister();
            }
        }

        /// <summary>
        /// Static, so it is shared across all instances: after one failure is logged, later
        /// failures stay silent until a release succeeds.
        /// </summary>
        private static bool _logOnReleaseError = true;

        public override void OnRelease()
        {
            try
            {

                // No null check here, so with no delegator the NullReferenceException is caught
                // below and logged as a warning.
                this.SecureDelegator.OnRelease();
                _logOnReleaseError = true;
            }
            catch (Exception ex)
            {
                if (_logOnReleaseError)
                {
                    BrariVan.Utility.Common.Logging.Log.Warn(Library.ServiceLoggingCategory, "Problems releasing Secure Delegator. Details: " + ex.Message);
                    _logOnReleaseError = false;
                }
            }
        }

        /// <summary>
        /// Shared across instances in the same way, so a burst of dispose failures logs only once.
        /// </summary>
        private static bool _logOnDisposeError = true;

        public override void Dispose()
        {
            try
            {
                if (this.SecureDelegator != null)
                {
                    this.SecureDelegator.OnDispose();
                    _logOnDisposeError = true;
                }
            }
            catch(Exception ex)
            {
                if (_logOnDisposeError)
                {
                    BrariVan.Utility.Common.Logging.Log.Warn(Library.ServiceLoggingCategory, "Problems disposing Secure Delegator. Details: " + ex.Message);
                    _logOnDisposeError = false;
                }
            }
            finally
            {
                this.SecureDelegator = null;
                _credentials = null;
                _observer = null;
            }
        }

        #endregion

        public override AbstractLibraryObserver Observer
        {
            get { return this._observer; }
            set { this._observer = value; }
        }

        public override InstanceInformation GetInstanceInformation()
        {
            // Forwarded without a null check, so calling this after Dispose throws.
            return this.SecureDelegator.GetInstanceInformation();
        }
    }
}
