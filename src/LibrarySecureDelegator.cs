/*
 * Carries out the Library operations on resource allocations. Each data method first calls Demand
 * with the operation it needs, so a missing grant throws LibraryException before any DAO call.
 * Only after that does it read or write through ResourceAllocationDAO or
 * ResourceAllocationPermissionDAO with the caller's DBSession. The check-in, check-out and
 * department handlers change only the object passed in and save nothing. A search takes two calls:
 * SearchLibrary wraps the terms, and GetLibrarySearchResults runs them. The class holds no fields.
 */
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
using BrariVan.Core.Configuration;

namespace BrariVan.Business.Library
{
   /// <summary>
   /// Why an id passed to DeleteLibraryItems was not deleted; that method assigns NotFound,
   /// NoPermissions or Locked.
   /// </summary>
   public enum DeleteLibraryItemFailureReason
   {
      None,
      Locked,
      NotFound,
      NoPermissions
   }

   /// <summary>
   /// Contract that LibrarySecureDelegator implements. Each data operation takes the caller's
   /// credentials first, and the On* methods are lifecycle hooks next to Dispose from IDisposable.
   /// </summary>
   public interface ILibrarySecureDelegator : IDisposable
   {
      InstanceInformation GetInstanceInformation();
      void CheckIn(SecurityCredentials credentials, ResourceAllocation resourceAllocation);
      void CheckOut(SecurityCredentials credentials, ResourceAllocation resourceAllocation);
      SearchHandler SearchLibrary(SecurityCredentials credentials, DBSession session, string searchTerms);
      DataSet GetLibrarySearchResults(SecurityCredentials credentials, DBSession session, SearchHandler searchHandler);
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

      DeleteLibraryItemsOutcome DeleteLibraryItems(SecurityCredentials credentials, DBSession session, IdCollection ids);
      ResourceAllocation BuildLibraryItem(SecurityCredentials credentials, bool useMetadataDefaultValues);
      void PersistResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation o);
      void DeleteResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation o);
      ResourceAllocation GetResourceAllocation(SecurityCredentials credentials, DBSession session, object id);
      /// <summary>
      /// This overload can also lock the item while reading it, and the implementation then demands
      /// Modify as well.
      /// </summary>
      ResourceAllocation GetResourceAllocation(SecurityCredentials credentials, DBSession session, object id, bool obtainLock);
      ResourceAllocationCollection GetAllResourceAllocations(SecurityCredentials credentials, DBSession session);
      ResourceAllocationInfoCollection GetAllResourceAllocationInfos(SecurityCredentials credentials, DBSession session);
      ResourceAllocation Convert(SecurityCredentials credentials, DBSession session, ResourceAllocationInfo info);
      bool LockResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation lockableObject);
      bool UnlockResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation lockableObject);
      ResourceAllocationPermissionCollection GetResourceAllocationPermissions(SecurityCredentials credentials, DBSession session, IdCollection ids);
      ResourceAllocationPermission GetResourceAllocationPermission(SecurityCredentials credentials, DBSession session, object id);
      void OnInit(object initData);
      void OnReinit(object initData);
      void OnRegister();
      void OnDispose();
      void OnRelease();
   }
   /// <summary>
   /// Does the work of each Library operation: demands the operation's grant from the caller's
   /// credentials, applies the business rule, and reads or writes through the DAO member that
   /// Library's DAOMethod attribute names for it.
   /// </summary>
   public class LibrarySecureDelegator : ILibrarySecureDelegator
   {
      /// <summary>
      /// Null credentials count as not granted, so calls without credentials fail here too. The
      /// error text joins domain and name, e.g. Library.Delete.
      /// </summary>
      private static void Demand(SecurityCredentials credentials, SecurableOperation operation)
      {
         if (credentials == null || !credentials.IsGranted(operation))
         {
            throw new LibraryException(ErrorCode.OperationNotGranted, operation.Domain + "." + operation.Name);
         }
      }

      public InstanceInformation GetInstanceInformation()
      {
         InstanceInformation information = new InstanceInformation();
         // GetCustomAttribute returns null when Library has no ComponentNameAttribute, and reading
         // Name then throws NullReferenceException.
         information.ComponentName = ((ComponentNameAttribute)Attribute.GetCustomAttribute(typeof(Library), typeof(ComponentNameAttribute))).Name;
         information.Host = Environment.MachineName;
         information.ProcessId = Environment.ProcessId;
         return information;
      }

      public void CheckIn(SecurityCredentials credentials, ResourceAllocation resourceAllocation)
      {
         Demand(credentials, LibrarySecurableOperations.Modify);
         // Only CheckedOutTime marks the checked-out state; CheckedOutBy is cleared along with it
         // but never tested.
         if (resourceAllocation.CheckedOutTime == null)
         {
            throw new LibraryException(ErrorCode.NotCheckedOut, resourceAllocation.Id);
         }
         // Nothing is saved here; the change lives only on this object until it is persisted.
         resourceAllocation.CheckedOutBy = null;
         resourceAllocation.CheckedOutTime = null;
      }

      public void CheckOut(SecurityCredentials credentials, ResourceAllocation resourceAllocation)
      {
         Demand(credentials, LibrarySecurableOperations.Modify);
         if (resourceAllocation.CheckedOutTime != null)
         {
            // The error carries the item's id and its current holder.
            throw new LibraryException(ErrorCode.AlreadyCheckedOut, resourceAllocation.Id, resourceAllocation.CheckedOutBy);
         }
         // credentials cannot be null here because Demand has already passed. DateTime.Now records
         // local time.
         resourceAllocation.CheckedOutBy = credentials.UserName;
         resourceAllocation.CheckedOutTime = DateTime.Now;
      }

      public SearchHandler SearchLibrary(SecurityCredentials credentials, DBSession session, string searchTerms)
      {
         // The session is not read, and no query runs until GetLibrarySearchResults receives the
         // returned handler.
         Demand(credentials, LibrarySecurableOperations.View);
         return new SearchHandler(searchTerms);
      }

      /// <summary>
      /// One row per item whose name, serial number, asset number or comments hold every
      /// whitespace-separated term, ignoring case.
      /// </summary>
      public DataSet GetLibrarySearchResults(SecurityCredentials credentials, DBSession session, SearchHandler searchHandler)
      {
         Demand(credentials, LibrarySecurableOperations.View);
         // Splitting with a null separator breaks on any whitespace and drops empty parts, so "
         // lab 12 " gives two terms. A null or blank search gives no terms, and TrueForAll over an
         // empty array is true, so every item is returned.
         string[] terms = (searchHandler.SearchTerms ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
         DataTable table = new DataTable("ResourceAllocation");
         table.Columns.Add("Id", typeof(int));
         table.Columns.Add("Name");
         table.Columns.Add("SerialNumber");
         table.Columns.Add("AssetNumber");
         table.Columns.Add("Comments");
         // Every item is loaded and filtered in memory, so the cost grows with the size of the
         // whole library rather than with the number of matches.
         foreach (ResourceAllocation item in ResourceAllocationDAO.GetAll(session))
         {
            // The fields are joined by newlines, which no term can contain, so a term never
            // matches across two fields, and null fields join as empty strings. For example, Name
            // "Lab Scope" and SerialNumber "X12" match "scope x12" but not "scopex12".
            string text = string.Join("\n", item.Name, item.SerialNumber, item.AssetNumber, item.Comments);
            if (Array.TrueForAll(terms, term => text.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0))
            {
               table.Rows.Add(item.Id, item.Name, item.SerialNumber, item.AssetNumber, item.Comments);
            }
         }
         DataSet results = new DataSet();
         results.Tables.Add(table);
         return results;
      }

      /// <summary>
      /// Keeps the item's department number when it belongs to the new department, else takes the
      /// first of departmentNumberInfos that does, else none.
      /// </summary>
      public void HandleResourceAllocationDepartmentChanged(SecurityCredentials credentials, DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
      {
         Demand(credentials, LibrarySecurableOperations.Modify);
         lockedResourceAllocation.Department = department;
         // Example: the item's number has DepartmentId 4 and the new department is 4, so the
         // number is kept. If the new department is 5, the first number whose DepartmentId is 5
         // replaces it.
         if (lockedResourceAllocation.DepartmentNumber == null || lockedResourceAllocation.DepartmentNumber.DepartmentId != department.Id)
         {
            lockedResourceAllocation.DepartmentNumber = departmentNumberInfos.Find(number => number.DepartmentId == department.Id);
         }
      }

      public void HandleResourceAllocationDepartmentNumberChanged(SecurityCredentials credentials, DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos)
      {
         Demand(credentials, LibrarySecurableOperations.Modify);
         // Here the number leads and the department follows it, the reverse of
         // HandleResourceAllocationDepartmentChanged. For example, a number with DepartmentId 7
         // sets Department to the entry in departmentInfos with Id 7. Nothing is saved.
         lockedResourceAllocation.DepartmentNumber = departmentNumberInfo;
         lockedResourceAllocation.Department = departmentInfos.Find(department => department.Id == departmentNumberInfo.DepartmentId);
      }

      /// <summary>
      /// Deletes every item that exists, allows delete and is not locked by another session; the
      /// outcome holds the others with their reason.
      /// </summary>
      public DeleteLibraryItemsOutcome DeleteLibraryItems(SecurityCredentials credentials, DBSession session, IdCollection ids)
      {
         Demand(credentials, LibrarySecurableOperations.Delete);
         DeleteLibraryItemsOutcome outcome = new DeleteLibraryItemsOutcome();
         // A failure for one id is recorded and the loop moves on. A successful delete records
         // nothing in the outcome.
         foreach (int id in ids)
         {
            ResourceAllocation item = ResourceAllocationDAO.Retrieve(session, id);
            // The permission is read before the item is known to exist. A missing permission row
            // does not block the delete; only an explicit AllowDelete of false does.
            ResourceAllocationPermission permission = ResourceAllocationPermissionDAO.Retrieve(session, id);
            // The checks run in a fixed order, so an id gets the first reason that applies. A
            // missing item is NotFound whatever its permission, and a forbidden item is
            // NoPermissions whether or not it is locked.
            if (item == null)
            {
               outcome[id] = DeleteLibraryItemFailureReason.NotFound;
            }
            else if (permission != null && !permission.AllowDelete)
            {
               outcome[id] = DeleteLibraryItemFailureReason.NoPermissions;
            }
            else if (!ResourceAllocationDAO.Lock(session, item))
            {
               outcome[id] = DeleteLibraryItemFailureReason.Locked;
            }
            else
            {
               ResourceAllocationDAO.Delete(session, item);
            }
         }
         return outcome;
      }

      public ResourceAllocation BuildLibraryItem(SecurityCredentials credentials, bool useMetadataDefaultValues)
      {
         Demand(credentials, LibrarySecurableOperations.Add);
         ResourceAllocation item = new ResourceAllocation();
         // Without defaults, the item's fields keep whatever the ResourceAllocation constructor
         // sets.
         if (useMetadataDefaultValues)
         {
            // Each field takes its default from the metadata id that LibraryConstants gives for
            // that field.
            item.Name = Metadata.Current.GetDefaultValue(LibraryConstants.LibraryItemNameMetadataId);
            item.SerialNumber = Metadata.Current.GetDefaultValue(LibraryConstants.SerialNumberMetadataId);
            item.AssetNumber = Metadata.Current.GetDefaultValue(LibraryConstants.AssetNumberMetadataId);
            item.Comments = Metadata.Current.GetDefaultValue(LibraryConstants.CommentsMetadataId);
         }
         return item;
      }

      /// <summary>
      /// Saving a new item (Id 0) takes Add; saving one already saved takes Modify.
      /// </summary>
      public void PersistResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation o)
      {
         Demand(credentials, o.Id == 0 ? LibrarySecurableOperations.Add : LibrarySecurableOperations.Modify);
         ResourceAllocationDAO.Persist(session, o);
      }

      public void DeleteResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation o)
      {
         Demand(credentials, LibrarySecurableOperations.Delete);
         // Unlike DeleteLibraryItems, this checks neither the item's permission row nor its lock
         // before deleting.
         ResourceAllocationDAO.Delete(session, o);
      }

      public ResourceAllocation GetResourceAllocation(SecurityCredentials credentials, DBSession session, object id)
      {
         Demand(credentials, LibrarySecurableOperations.View);
         return ResourceAllocationDAO.Retrieve(session, id);
      }

      /// <summary>
      /// Reading with a lock counts as a change, so it needs Modify on top of View. A caller with
      /// only View can still read without a lock.
      /// </summary>
      public ResourceAllocation GetResourceAllocation(SecurityCredentials credentials, DBSession session, object id, bool obtainLock)
      {
         Demand(credentials, LibrarySecurableOperations.View);
         if (obtainLock)
         {
            Demand(credentials, LibrarySecurableOperations.Modify);
         }
         return ResourceAllocationDAO.Retrieve(session, id, obtainLock);
      }

      public ResourceAllocationCollection GetAllResourceAllocations(SecurityCredentials credentials, DBSession session)
      {
         Demand(credentials, LibrarySecurableOperations.View);
         return ResourceAllocationDAO.GetAll(session);
      }

      public ResourceAllocationInfoCollection GetAllResourceAllocationInfos(SecurityCredentials credentials, DBSession session)
      {
         Demand(credentials, LibrarySecurableOperations.View);
         return ResourceAllocationDAO.GetAllInfos(session);
      }

      /// <summary>
      /// Turns an entry from GetAllResourceAllocationInfos into the full item through the DAO, and
      /// only View is demanded.
      /// </summary>
      public ResourceAllocation Convert(SecurityCredentials credentials, DBSession session, ResourceAllocationInfo info)
      {
         Demand(credentials, LibrarySecurableOperations.View);
         return ResourceAllocationDAO.Convert(session, info);
      }

      /// <summary>
      /// Both lock calls need Modify and return the DAO's result. DeleteLibraryItems reports a
      /// false result from Lock as Locked.
      /// </summary>
      public bool LockResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation lockableObject)
      {
         Demand(credentials, LibrarySecurableOperations.Modify);
         return ResourceAllocationDAO.Lock(session, lockableObject);
      }

      public bool UnlockResourceAllocation(SecurityCredentials credentials, DBSession session, ResourceAllocation lockableObject)
      {
         Demand(credentials, LibrarySecurableOperations.Modify);
         return ResourceAllocationDAO.Unlock(session, lockableObject);
      }

      public ResourceAllocationPermissionCollection GetResourceAllocationPermissions(SecurityCredentials credentials, DBSession session, IdCollection ids)
      {
         Demand(credentials, LibrarySecurableOperations.View);
         // Reading permissions needs only View, the same as reading items.
         return ResourceAllocationPermissionDAO.Get(session, ids);
      }

      public ResourceAllocationPermission GetResourceAllocationPermission(SecurityCredentials credentials, DBSession session, object id)
      {
         Demand(credentials, LibrarySecurableOperations.View);
         return ResourceAllocationPermissionDAO.Retrieve(session, id);
      }

      /// <summary>
      /// The delegator holds nothing per instance, so the lifecycle callbacks have nothing to do.
      /// </summary>
      public void OnInit(object initData)
      {
      }

      public void OnReinit(object initData)
      {
      }

      public void OnRegister()
      {
      }

      public void OnDispose()
      {
      }

      public void OnRelease()
      {
      }

      /// <summary>
      /// Empty because the delegator holds no fields, so disposing it has no effect.
      /// </summary>
      public void Dispose()
      {
      }
   }
}
