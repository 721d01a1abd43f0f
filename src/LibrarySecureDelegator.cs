using System;
using System.Data;
using System.Security;

using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Core.BOM.Library;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Search;
using BrariVan.Core.Security;
using BrariVan.Core.Credential;
using BrariVan.Core.BOM;
using BrariVan.Utility.Common;

namespace BrariVan.Business.Library
{
   /// <summary>
   /// None is the first member, so it is the default value of this enum.
   /// </summary>
   public enum DeleteLibraryItemFailureReason
   {
      None,
      Locked,
      NotFound,
      NoPermissions
   }

   /// <summary>
   /// Every data method takes the caller's credentials; most also take a DBSession.
   /// </summary>
   public interface ILibrarySecureDelegator : IDisposable
   {
      InstanceInformation GetInstanceInformation();
      void CheckIn(SecurityCredentials credentials, ResourceAllocation resourceAllocation);
      void CheckOut(SecurityCredentials credentials, ResourceAllocation resourceAllocation);
      SearchHandler SearchLibrary(SecurityCredentials credentials, DBSession session, string searchTerms);
      DataSet GetLibrarySearchResults(SecurityCredentials credentials, DBSession session, SearchHandler searchHandler);
      /// <summary>
      /// Receives the item already locked plus the full department and department-number
      /// collections, so related values can be resolved from them.
      /// </summary>
      void HandleResourceAllocationDepartmentChanged(
              SecurityCredentials credentials,
              DBSession session,
              ResourceAllocation lockedResourceAllocation,
              DepartmentInfo department,
              DepartmentInfoCollection departmentInfos,
              DepartmentNumberInfoCollection departmentNumberInfos);

      void HandleResourceAllocationDepartmentNumberChanged(
              SecurityCredentials credentials,
              DBSession session,
              ResourceAllocation lockedResourceAllocation,
              DepartmentNumberInfo departmentNumberInfo,
              DepartmentInfoCollection departmentInfos,
              DepartmentNumberInfoCollection departmentNumberInfos);

      /// <summary>
      /// Deletes a batch of items by id and reports the outcome as one object.
      /// </summary>
      DeleteLibraryItemsOutcome DeleteLibraryItems(SecurityCredentials credentials, DBSession session, IdCollection ids);
      /// <summary>
      /// The flag chooses whether the new item starts with metadata default values.
      /// </summary>
      ResourceAllocation BuildLibraryItem(SecurityCredentials credentials, bool useMetadataDefaultValues);
      void PersistResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation o);
      void DeleteResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation o);
      ResourceAllocation GetResourceAllocation(SecurityCredentials credentials, DBSession session, object id);
      /// <summary>
      /// With obtainLock true, the item is also locked while it is read; the other overload takes
      /// no such flag.
      /// </summary>
      ResourceAllocation GetResourceAllocation(SecurityCredentials credentials, DBSession session, object id, bool obtainLock);
      ResourceAllocationCollection GetAllResourceAllocations(SecurityCredentials credentials, DBSession session);
      ResourceAllocationInfoCollection GetAllResourceAllocationInfos(SecurityCredentials credentials, DBSession session);
      ResourceAllocation Convert(SecurityCredentials credentials, DBSession session, ResourceAllocationInfo info);
      /// <summary>
      /// Lock and unlock return a bool for success instead of throwing.
      /// </summary>
      bool LockResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation lockableObject);
      bool UnlockResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation lockableObject);
      ResourceAllocationPermissionCollection GetResourceAllocationPermissions(SecurityCredentials credentials, DBSession session, IdCollection ids);
      ResourceAllocationPermission GetResourceAllocationPermission(SecurityCredentials credentials, DBSession session, object id);
      /// <summary>
      /// OnInit through OnRelease are lifecycle callbacks, separate from Dispose on IDisposable.
      /// </summary>
      void OnInit(object initData);
      void OnReinit(object initData);
      void OnRegister();
      void OnDispose();
      void OnRelease();
   }
}
