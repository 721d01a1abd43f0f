/*
 * Wraps each Library call in observer hooks and forwards it to an ILibrarySecureDelegator along
 * with stored SecurityCredentials. Every forwarding method runs the observer's Pre hook, the
 * delegator call and then the Post hook, skipping the hooks when no observer is set, and returns
 * the delegator's result unchanged. OnInit stores the credentials that every later call passes
 * first; Dispose releases the delegator and clears the delegator, credentials and observer, after
 * which forwarding calls fail. Host and Port are fixed values that ignore assignment.
 */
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
    [DebuggerNonUserCode]
    public class LibraryInterceptor : Library
    {
        /// <summary>
        /// Set by OnInit and passed as the first argument of every delegator call; null after
        /// Dispose.
        /// </summary>
        private SecurityCredentials _credentials;
        private ILibrarySecureDelegator _secureDelegator = new LibrarySecureDelegator();
        /// <summary>
        /// Each instance starts with its own LibrarySecureDelegator; Dispose clears it, and the
        /// forwarding methods do not check it for null.
        /// </summary>
        public ILibrarySecureDelegator SecureDelegator
        {
            get { return _secureDelegator; }
            set { _secureDelegator = value; }
        }

        /// <summary>
        /// Null means no hooks run; LibraryFactory may assign an observer shared with other
        /// instances.
        /// </summary>
        private AbstractLibraryObserver _observer;
        
        /// <summary>
        /// Always reports "N/A" and ignores assignment, so a host given to LibraryFactory has no
        /// effect on this class.
        /// </summary>
        public override string Host
        {
            get { return "N/A"; }
            set {}
        }

        /// <summary>
        /// Always -1, whatever port is assigned.
        /// </summary>
        public override int Port
        {
            get { return -1; }
            set { }
        }

        /// <summary>
        /// Pre and Post hooks bracket the delegator call; if the call throws, the Post hook does
        /// not run, and hooks see only the arguments, never a result.
        /// </summary>
        public override void CheckIn(ResourceAllocation resourceAllocation)
        {
            this._observer?.PreCheckIn(resourceAllocation);
            this.SecureDelegator.CheckIn(_credentials, resourceAllocation);
            this._observer?.PostCheckIn(resourceAllocation);
        }

        public override void CheckOut(ResourceAllocation resourceAllocation)
        {
            this._observer?.PreCheckOut(resourceAllocation);
            this.SecureDelegator.CheckOut(_credentials, resourceAllocation);
            this._observer?.PostCheckOut(resourceAllocation);
        }

        /// <summary>
        /// The Post hook gets the same search terms but not the returned handler; only the caller
        /// sees it.
        /// </summary>
        public override SearchHandler SearchLibrary(DBSession session, string searchTerms)
        {
            this._observer?.PreSearchLibrary(session, searchTerms);
            SearchHandler _ret = this.SecureDelegator.SearchLibrary(_credentials, session, searchTerms);
            this._observer?.PostSearchLibrary(session, searchTerms);
            return(_ret);
        }

        public override DataSet GetLibrarySearchResults(DBSession session, SearchHandler searchHandler)
        {
            this._observer?.PreGetLibrarySearchResults(session, searchHandler);
            DataSet _ret = this.SecureDelegator.GetLibrarySearchResults(_credentials, session, searchHandler);
            this._observer?.PostGetLibrarySearchResults(session, searchHandler);
            return(_ret);
        }

        /// <summary>
        /// Same order for a department change: observer, then delegator with credentials, then
        /// observer; a null _observer turns both hooks into no-ops.
        /// </summary>
        public override void HandleResourceAllocationDepartmentChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
        {
            this._observer?.PreHandleResourceAllocationDepartmentChanged(session, lockedResourceAllocation, department, departmentInfos, departmentNumberInfos);
            this.SecureDelegator.HandleResourceAllocationDepartmentChanged(_credentials, session, lockedResourceAllocation, department, departmentInfos, departmentNumberInfos);
            this._observer?.PostHandleResourceAllocationDepartmentChanged(session, lockedResourceAllocation, department, departmentInfos, departmentNumberInfos);
        }

        public override void HandleResourceAllocationDepartmentNumberChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
        {
            this._observer?.PreHandleResourceAllocationDepartmentNumberChanged(session, lockedResourceAllocation, departmentNumberInfo, departmentInfos, departmentNumberInfos);
            this.SecureDelegator.HandleResourceAllocationDepartmentNumberChanged(_credentials, session, lockedResourceAllocation, departmentNumberInfo, departmentInfos, departmentNumberInfos);
            this._observer?.PostHandleResourceAllocationDepartmentNumberChanged(session, lockedResourceAllocation, departmentNumberInfo, departmentInfos, departmentNumberInfos);
        }

        /// <summary>
        /// The outcome dictionary comes back from the delegator as is; the Post hook cannot inspect
        /// it.
        /// </summary>
        public override DeleteLibraryItemsOutcome DeleteLibraryItems(DBSession session, IdCollection ids)
        {
            this._observer?.PreDeleteLibraryItems(session, ids);
            DeleteLibraryItemsOutcome _ret = this.SecureDelegator.DeleteLibraryItems(_credentials, session, ids);
            this._observer?.PostDeleteLibraryItems(session, ids);
            return(_ret);
        }

        /// <summary>
        /// Takes no session; only the flag and the stored credentials reach the delegator.
        /// </summary>
        public override ResourceAllocation BuildLibraryItem(bool useMetadataDefaultValues)
        {
            this._observer?.PreBuildLibraryItem(useMetadataDefaultValues);
            ResourceAllocation _ret = this.SecureDelegator.BuildLibraryItem(_credentials, useMetadataDefaultValues);
            this._observer?.PostBuildLibraryItem(useMetadataDefaultValues);
            return(_ret);
        }

        public override void PersistResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation o)
        {
            this._observer?.PrePersistResourceAllocation(session, o);
            this.SecureDelegator.PersistResourceAllocation(_credentials, session, o);
            this._observer?.PostPersistResourceAllocation(session, o);
        }

        public override void DeleteResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation o)
        {
            this._observer?.PreDeleteResourceAllocation(session, o);
            this.SecureDelegator.DeleteResourceAllocation(_credentials, session, o);
            this._observer?.PostDeleteResourceAllocation(session, o);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocation GetResourceAllocation(BrariVan.Core.DataAccess.DBSession session, object id)
        {
            this._observer?.PreGetResourceAllocation(session, id);
            BrariVan.Core.BOM.Library.ResourceAllocation _ret = this.SecureDelegator.GetResourceAllocation(_credentials, session, id);
            this._observer?.PostGetResourceAllocation(session, id);
            return(_ret);
        }

        /// <summary>
        /// Calls the three-argument observer overloads, so observers can tell a locking get from
        /// the two-argument one.
        /// </summary>
        public override BrariVan.Core.BOM.Library.ResourceAllocation GetResourceAllocation(BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock)
        {
            this._observer?.PreGetResourceAllocation(session, id, obtainLock);
            BrariVan.Core.BOM.Library.ResourceAllocation _ret = this.SecureDelegator.GetResourceAllocation(_credentials, session, id, obtainLock);
            this._observer?.PostGetResourceAllocation(session, id, obtainLock);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocationCollection GetAllResourceAllocations(BrariVan.Core.DataAccess.DBSession session)
        {
            this._observer?.PreGetAllResourceAllocations(session);
            BrariVan.Core.BOM.Library.ResourceAllocationCollection _ret = this.SecureDelegator.GetAllResourceAllocations(_credentials, session);
            this._observer?.PostGetAllResourceAllocations(session);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocationInfoCollection GetAllResourceAllocationInfos(BrariVan.Core.DataAccess.DBSession session)
        {
            this._observer?.PreGetAllResourceAllocationInfos(session);
            BrariVan.Core.BOM.Library.ResourceAllocationInfoCollection _ret = this.SecureDelegator.GetAllResourceAllocationInfos(_credentials, session);
            this._observer?.PostGetAllResourceAllocationInfos(session);
            return(_ret);
        }

        /// <summary>
        /// The Post hook gets the info passed in, not the ResourceAllocation the delegator built
        /// from it.
        /// </summary>
        public override BrariVan.Core.BOM.Library.ResourceAllocation Convert(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocationInfo info)
        {
            this._observer?.PreConvert(session, info);
            BrariVan.Core.BOM.Library.ResourceAllocation _ret = this.SecureDelegator.Convert(_credentials, session, info);
            this._observer?.PostConvert(session, info);
            return(_ret);
        }

        /// <summary>
        /// The lock result is returned untouched; the Post hook runs whether it is true or false.
        /// </summary>
        public override bool LockResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockableObject)
        {
            this._observer?.PreLockResourceAllocation(session, lockableObject);
            bool _ret = this.SecureDelegator.LockResourceAllocation(_credentials, session, lockableObject);
            this._observer?.PostLockResourceAllocation(session, lockableObject);
            return(_ret);
        }

        public override bool UnlockResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockableObject)
        {
            this._observer?.PreUnlockResourceAllocation(session, lockableObject);
            bool _ret = this.SecureDelegator.UnlockResourceAllocation(_credentials, session, lockableObject);
            this._observer?.PostUnlockResourceAllocation(session, lockableObject);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocationPermissionCollection GetResourceAllocationPermissions(BrariVan.Core.DataAccess.DBSession session, IdCollection ids)
        {
            this._observer?.PreGetResourceAllocationPermissions(session, ids);
            BrariVan.Core.BOM.Library.ResourceAllocationPermissionCollection _ret = this.SecureDelegator.GetResourceAllocationPermissions(_credentials, session, ids);
            this._observer?.PostGetResourceAllocationPermissions(session, ids);
            return(_ret);
        }

        public override BrariVan.Core.BOM.Library.ResourceAllocationPermission GetResourceAllocationPermission(BrariVan.Core.DataAccess.DBSession session, object id)
        {
            this._observer?.PreGetResourceAllocationPermission(session, id);
            BrariVan.Core.BOM.Library.ResourceAllocationPermission _ret = this.SecureDelegator.GetResourceAllocationPermission(_credentials, session, id);
            this._observer?.PostGetResourceAllocationPermission(session, id);
            return(_ret);
        }

        #region ISecureDelegator Members

        /// <summary>
        /// Only stores the credentials; unlike OnReinit it does not forward to the delegator. A
        /// non-null value that is not SecurityCredentials throws InvalidCastException, while null
        /// is accepted, as LibraryFactory.GetInstanceInformation passes.
        /// </summary>
        public override void OnInit(object initData)
        {
            _credentials = (SecurityCredentials)initData;
        }

        /// <summary>
        /// Forwarded only when a delegator is present, so after Dispose this does nothing.
        /// </summary>
        public override void OnReinit(object initData)
        {
            if (this.SecureDelegator != null)
            {
                this.SecureDelegator.OnReinit(initData);
            }
        }

        /// <summary>
        /// Same effect as calling Dispose directly.
        /// </summary>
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
        /// Static, so shared by all instances: after one logged release failure, further failures
        /// stay silent until some release succeeds. Example: fail, fail, succeed, fail logs the
        /// first and fourth.
        /// </summary>
        private static bool _logOnReleaseError = true;

        public override void OnRelease()
        {
            try
            {

                // Not checked for null; after Dispose the resulting exception is caught below and
                // handled like any release failure.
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
        /// Same shared once-per-run logging rule as _logOnReleaseError, applied to dispose
        /// failures.
        /// </summary>
        private static bool _logOnDisposeError = true;

        /// <summary>
        /// Disposing twice is harmless: the second call finds no delegator and skips OnDispose.
        /// </summary>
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
                // Runs even when OnDispose throws, so this instance always ends without delegator,
                // credentials or observer; the observer object itself is only dropped, not
                // disposed.
                this.SecureDelegator = null;
                _credentials = null;
                _observer = null;
            }
        }

        #endregion

        /// <summary>
        /// Setting null turns hooks off for later calls; each method reads the field separately for
        /// its Pre and Post hooks.
        /// </summary>
        public override AbstractLibraryObserver Observer
        {
            get { return this._observer; }
            set { this._observer = value; }
        }

        public override InstanceInformation GetInstanceInformation()
        {
            // Forwarded without observer hooks or credentials; after Dispose the delegator is null
            // and this throws.
            return this.SecureDelegator.GetInstanceInformation();
        }
    }
}
