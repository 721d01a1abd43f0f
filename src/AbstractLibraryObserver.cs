using System.Diagnostics;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Library;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Search;

namespace BrariVan.Business.Library
{
    /// <summary>
    /// Base for optional hooks that run before and after each library operation; the factory shares
    /// one instance among all Library wrappers, so an implementation must not keep per-call state
    /// unguarded.
    /// </summary>
    [DebuggerNonUserCode]
    public abstract class AbstractLibraryObserver
    {
        /// <summary>
        /// Hook that is invoked before executing the business logic responsible for checking in the resource allocation, which 
        /// happens after business domain validation logic has been executed.
        /// </summary>
        /// <param name="resourceAllocation">The resource allocation being checked in.</param>
        public abstract void PreCheckIn(BrariVan.Core.BOM.Library.ResourceAllocation resourceAllocation);

        /// <summary>
        /// Hook that is invoked after executing the business logic responsible for checking in the resource allocation, which
        /// happens after business domain validation logic has been executed.
        /// </summary>
        /// <param name="resourceAllocation">The resource allocation that was checked in.</param>
        public abstract void PostCheckIn(BrariVan.Core.BOM.Library.ResourceAllocation resourceAllocation);

        /// <summary>
        /// Hook that is invoked before executing the business logic responsible for checking out the resource allocation, which 
        /// happens after business domain validation logic has been executed.
        /// </summary>
        /// <param name="resourceAllocation">The resource allocation being checked out.</param>
        public abstract void PreCheckOut(BrariVan.Core.BOM.Library.ResourceAllocation resourceAllocation);

        /// <summary>
        /// Hook that is invoked after executing the business logic responsible for checking out the resource allocation, which
        /// happens after business domain validation logic has been executed.
        /// </summary>
        /// <param name="resourceAllocation">The resource allocation that was checked out.</param>
        public abstract void PostCheckOut(BrariVan.Core.BOM.Library.ResourceAllocation resourceAllocation);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for searching the library.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="searchTerms">The search terms string.</param>
        public abstract void PreSearchLibrary(BrariVan.Core.DataAccess.DBSession session, string searchTerms);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for searching the library.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="searchTerms">The search terms string.</param>
        public abstract void PostSearchLibrary(BrariVan.Core.DataAccess.DBSession session, string searchTerms);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for getting the library search results.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="searchHandler">The search handler.</param>
        public abstract void PreGetLibrarySearchResults(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.Search.SearchHandler searchHandler);

        /// <summary>
        /// Hook that is invoked after executing the behavior responsible for getting the library search results.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="searchHandler">The search handler.</param>
        public abstract void PostGetLibrarySearchResults(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.Search.SearchHandler searchHandler);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for handling the resource allocation department changed event.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="lockedResourceAllocation">The locked resource allocation to handle department changed event for.</param>
        /// <param name="department">The department being associated with the resource allocation.</param>
        /// <param name="departmentInfos">The department information collection that contains the department being associated with the resource allocation.</param>
        /// <param name="departmentNumberInfos">The department number information collection that contains the department numbers associated with the department
        /// associated with the resource allocation. </param>
        public abstract void PreHandleResourceAllocationDepartmentChanged(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockedResourceAllocation, BrariVan.Core.BOM.Administration.DepartmentInfo department, BrariVan.Core.BOM.Administration.DepartmentInfoCollection departmentInfos, BrariVan.Core.BOM.Administration.DepartmentNumberInfoCollection departmentNumberInfos);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for handling the resource allocation department changed event.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="lockedResourceAllocation">The locked resource allocation to handle department changed event for.</param>
        /// <param name="department">The department being associated with the resource allocation.</param>
        /// <param name="departmentInfos">The department information collection that contains the department being associated with the resource allocation.</param>
        /// <param name="departmentNumberInfos">The department number information collection that contains the department numbers associated with the department
        /// associated with the resource allocation. </param>
        public abstract void PostHandleResourceAllocationDepartmentChanged(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockedResourceAllocation, BrariVan.Core.BOM.Administration.DepartmentInfo department, BrariVan.Core.BOM.Administration.DepartmentInfoCollection departmentInfos, BrariVan.Core.BOM.Administration.DepartmentNumberInfoCollection departmentNumberInfos);

        /// <summary>
        /// Hook that is invoked before executing the behavior responsible for handling the resource allocation department number changed event.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="lockedResourceAllocation">The locked resource allocation to handle department number changed event for.</param>
        /// <param name="departmentNumberInfo">The department number being associated with the resource allocation.</param>
        /// <param name="departmentInfos">The department information collection that contains the department, within which the department number being associated with the resource allocation is defined.</param>
        /// <param name="departmentNumberInfos">The department number information collection that contains the department number being associated with the resource allocation.</param>
        public abstract void PreHandleResourceAllocationDepartmentNumberChanged(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockedResourceAllocation, BrariVan.Core.BOM.Administration.DepartmentNumberInfo departmentNumberInfo, BrariVan.Core.BOM.Administration.DepartmentInfoCollection departmentInfos, BrariVan.Core.BOM.Administration.DepartmentNumberInfoCollection departmentNumberInfos);

        /// <summary>
        /// Hook that is invoked after executing the behavior responsible for handling the resource allocation department number changed event.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="lockedResourceAllocation">The locked resource allocation to handle department number changed event for.</param>
        /// <param name="departmentNumberInfo">The department number being associated with the resource allocation.</param>
        /// <param name="departmentInfos">The department information collection that contains the department, within which the department number being associated with the resource allocation is defined.</param>
        /// <param name="departmentNumberInfos">The department number information collection that contains the department number being associated with the resource allocation.</param>
        public abstract void PostHandleResourceAllocationDepartmentNumberChanged(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockedResourceAllocation, BrariVan.Core.BOM.Administration.DepartmentNumberInfo departmentNumberInfo, BrariVan.Core.BOM.Administration.DepartmentInfoCollection departmentInfos, BrariVan.Core.BOM.Administration.DepartmentNumberInfoCollection departmentNumberInfos);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for deleting a group of library items based on the IDs provided.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="ids">The collection of IDs corresponding to the library items to delete.</param>
        public abstract void PreDeleteLibraryItems(DBSession session, IdCollection ids);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for deleting a group of library items based on the IDs provided.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="ids">The collection of IDs corresponding to the library items to delete.</param>
        public abstract void PostDeleteLibraryItems(DBSession session, IdCollection ids);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for building a library item.
        /// </summary>
        /// <param name="useMetadataDefaultValues">Whether to use the metadata default values when constructing the library item.</param>
        public abstract void PreBuildLibraryItem(bool useMetadataDefaultValues);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for building a library item.
        /// </summary>
        /// <param name="useMetadataDefaultValues">Whether to use the metadata default values when constructing the library item.</param>
        public abstract void PostBuildLibraryItem(bool useMetadataDefaultValues);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for persisting a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="o">The resource allocation object.</param>
        public abstract void PrePersistResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation o);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for persisting a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="o">The resource allocation object.</param>
        public abstract void PostPersistResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation o);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for deleting a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="o">The resource allocation object.</param>
        public abstract void PreDeleteResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation o);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for deleting a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="o">The resource allocation object.</param>
        public abstract void PostDeleteResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation o);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for retrieving a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="id">The resource allocation ID object.</param>
        public abstract void PreGetResourceAllocation(BrariVan.Core.DataAccess.DBSession session, object id);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for retrieving a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="id">The resource allocation ID object.</param>
        public abstract void PostGetResourceAllocation(BrariVan.Core.DataAccess.DBSession session, object id);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for retrieving a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="id">The resource allocation ID object.</param>
        /// <param name="obtainLock">Whether to obtain a lock on the resource allocation.</param>
        public abstract void PreGetResourceAllocation(BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for retrieving a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="id">The resource allocation ID object.</param>
        /// <param name="obtainLock">Whether to obtain a lock on the resource allocation.</param>
        public abstract void PostGetResourceAllocation(BrariVan.Core.DataAccess.DBSession session, object id, bool obtainLock);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for retrieving a collection
        ///  of resource allocations.
        /// </summary>
        /// <param name="session">The DB session.</param>
        public abstract void PreGetAllResourceAllocations(BrariVan.Core.DataAccess.DBSession session);

        /// <summary>
        /// Hook that is invoked after executing the behavior responsible for retrieving a collection
        /// of resource allocations.
        /// </summary>
        /// <param name="session">The DB session.</param>
        public abstract void PostGetAllResourceAllocations(BrariVan.Core.DataAccess.DBSession session);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for retrieving a collection
        ///  of resource allocation information.
        /// </summary>
        /// <param name="session">The DB session.</param>
        public abstract void PreGetAllResourceAllocationInfos(BrariVan.Core.DataAccess.DBSession session);

        /// <summary>
        /// Hook that is invoked after executing the behavior responsible for retrieving a collection
        /// of resource allocation information .
        /// </summary>
        /// <param name="session">The DB session.</param>
        public abstract void PostGetAllResourceAllocationInfos(BrariVan.Core.DataAccess.DBSession session);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for converting a
        ///  resource allocation information object into a resource allocation object. 
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="info">The resource allocation information object.</param>
        public abstract void PreConvert(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocationInfo info);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for converting a
        ///  resource allocation information object into a resource allocation object. 
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="info">The resource allocation information object.</param>
        public abstract void PostConvert(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocationInfo info);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for locking a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="lockableObject">The resource allocation object..</param>
        public abstract void PreLockResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockableObject);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for locking a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="lockableObject">The resource allocation object..</param>
        public abstract void PostLockResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockableObject);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for unlocking a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="lockableObject">The resource allocation object..</param>
        public abstract void PreUnlockResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockableObject);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for unlocking a resource allocation.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="lockableObject">The resource allocation object..</param>
        public abstract void PostUnlockResourceAllocation(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.Library.ResourceAllocation lockableObject);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for retrieving the collection of resource allocation permissions corresponding to the
        ///  list of IDs being provided.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="ids">The resource allocation IDs.</param>
        public abstract void PreGetResourceAllocationPermissions(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids);

        /// <summary>
        /// Hook that is invoked after executing the behavior responsible for retrieving the collection of resource allocation permissions corresponding to the
        /// list of IDs being provided.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="ids">The resource allocation IDs.</param>
        public abstract void PostGetResourceAllocationPermissions(BrariVan.Core.DataAccess.DBSession session, BrariVan.Core.BOM.IdCollection ids);

        /// <summary>
        ///  Hook that is invoked before executing the behavior responsible for retrieving a resource allocation permission given the object ID.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="id">The resource allocation permission ID object.</param>
        public abstract void PreGetResourceAllocationPermission(BrariVan.Core.DataAccess.DBSession session, object id);

        /// <summary>
        ///  Hook that is invoked after executing the behavior responsible for retrieving a resource allocation permission given the object ID.
        /// </summary>
        /// <param name="session">The DB session.</param>
        /// <param name="id">The resource allocation permission ID object.</param>
        public abstract void PostGetResourceAllocationPermission(BrariVan.Core.DataAccess.DBSession session, object id);

    }
}
