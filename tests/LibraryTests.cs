/*
 * Tests the library service for resource allocation items, which is always obtained from
 * LibraryFactory and bound to a SecurityCredentials holding a user name and the operations it
 * grants. Items are created with BuildLibraryItem, stored through PersistResourceAllocation on a
 * DBSession, and then read, listed, searched, locked, checked out, re-linked to departments and
 * deleted. Locks belong to the DBSession that took them, so several tests create a second session
 * to stand in for another owner. Deletion consults lock state and the permission records written
 * with ResourceAllocationPermissionDAO. The last test checks that each call is refused with
 * LibraryException when the credentials lack the matching operation.
 */
using System;
using System.Data;
using System.Linq;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Library;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using Xunit;

// LibraryFactory and the configuration files are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrariVan.Business.Library.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Grants every operation to "alice", and the check-out test expects exactly this user name
        /// in CheckedOutBy.
        /// </summary>
        public static readonly SecurityCredentials All = new SecurityCredentials("alice",
            LibrarySecurableOperations.View, LibrarySecurableOperations.Modify,
            LibrarySecurableOperations.Delete, LibrarySecurableOperations.Add);

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own Library and
        /// DBSession from these initialisers.
        /// </summary>
        private readonly Library _library = LibraryFactory.GetInstance(All);
        private readonly DBSession _session = new DBSession();

        /// <summary>
        /// Builds a blank item, names it and stores it. The tests rely on persisting to write a
        /// nonzero Id, distinct for each item, back into the same object. A caller holding only Add
        /// can make this first save, but the last test shows that a second persist of the same item
        /// is refused.
        /// </summary>
        private static ResourceAllocation Save(Library library, DBSession session, string name)
        {
            ResourceAllocation item = library.BuildLibraryItem(false);
            item.Name = name;
            library.PersistResourceAllocation(session, item);
            return item;
        }

        /// <summary>
        /// Wraps the given ids in the IdCollection that DeleteLibraryItems and
        /// GetResourceAllocationPermissions take.
        /// </summary>
        private static IdCollection Ids(params int[] ids)
        {
            IdCollection collection = new IdCollection();
            collection.AddRange(ids);
            return collection;
        }

        [Fact]
        public void BuildLibraryItemTakesMetadataDefaultsOnlyWhenAsked()
        {
            // Passing false gives an unsaved item with Id 0 and no name. Passing true fills the
            // four text fields with the default texts checked below.
            ResourceAllocation plain = _library.BuildLibraryItem(false);
            ResourceAllocation item = _library.BuildLibraryItem(true);
            Assert.Equal(0, plain.Id);
            Assert.Null(plain.Name);
            Assert.Equal(new[] { "New library item", "Unknown serial number", "Unassigned asset number", "No comments" },
                         new[] { item.Name, item.SerialNumber, item.AssetNumber, item.Comments });
        }

        [Fact]
        public void ItemsAreSavedReadListedConvertedAndDeleted()
        {
            ResourceAllocation drill = Save(_library, _session, "Drill");
            ResourceAllocation saw = Save(_library, _session, "Saw");
            Assert.NotEqual(0, drill.Id);
            Assert.NotEqual(drill.Id, saw.Id);
            drill.Comments = "blunt";
            _library.PersistResourceAllocation(_session, drill);
            // The second persist updates the existing row rather than adding one, so reading by
            // drill.Id returns the new comment.
            Assert.Equal("blunt", _library.GetResourceAllocation(_session, drill.Id).Comments);
            Assert.Contains(_library.GetAllResourceAllocations(_session), item => item.Id == saw.Id && item.Name == "Saw");
            ResourceAllocationInfo info = Assert.Single(_library.GetAllResourceAllocationInfos(_session), i => i.Id == saw.Id);
            // Convert turns the lighter info record from the listing back into a full item.
            Assert.Equal("Saw", _library.Convert(_session, info).Name);
            _library.DeleteResourceAllocation(_session, drill);
            // A deleted or unknown id makes GetResourceAllocation return null rather than throw,
            // and the other item is untouched.
            Assert.Null(_library.GetResourceAllocation(_session, drill.Id));
            Assert.NotNull(_library.GetResourceAllocation(_session, saw.Id));
        }

        [Fact]
        public void LockIsOwnedByOneSessionUntilUnlocked()
        {
            DBSession other = new DBSession();
            ResourceAllocation item = Save(_library, _session, "Ladder");
            Assert.True(_library.LockResourceAllocation(_session, item));
            // While _session holds the lock, a lock attempt, a delete request and an unlock
            // attempt from another session are all refused.
            Assert.False(_library.LockResourceAllocation(other, item));
            Assert.Equal(DeleteLibraryItemFailureReason.Locked, _library.DeleteLibraryItems(other, Ids(item.Id))[item.Id]);
            Assert.False(_library.UnlockResourceAllocation(other, item));
            Assert.True(_library.UnlockResourceAllocation(_session, item));
            // Passing true reads and also locks for the reading session, so other now owns the
            // lock and the next lock by _session fails.
            Assert.Equal(item.Id, _library.GetResourceAllocation(other, item.Id, true).Id);
            Assert.False(_library.LockResourceAllocation(_session, item));
        }

        [Fact]
        public void CheckOutRecordsTheUserAndCheckInClearsIt()
        {
            ResourceAllocation item = _library.BuildLibraryItem(false);
            // Check-in and check-out act on the item in memory with no session. Checking in an
            // item that is not checked out throws, and so does a second check-out.
            Assert.Throws<LibraryException>(() => _library.CheckIn(item));
            _library.CheckOut(item);
            Assert.Equal("alice", item.CheckedOutBy);
            Assert.NotNull(item.CheckedOutTime);
            Assert.Throws<LibraryException>(() => _library.CheckOut(item));
            _library.CheckIn(item);
            Assert.Null(item.CheckedOutBy);
            Assert.Null(item.CheckedOutTime);
        }

        [Fact]
        public void SearchMatchesEveryTermInAnyFieldIgnoringCase()
        {
            // The random tag keeps the search from matching items with similar names that other
            // runs have already stored.
            string tag = Guid.NewGuid().ToString("N");
            ResourceAllocation drill = Save(_library, _session, "Cordless drill " + tag);
            ResourceAllocation hammer = Save(_library, _session, "Hammer");
            hammer.Comments = "spare for the CORDLESS kit " + tag;
            _library.PersistResourceAllocation(_session, hammer);
            Save(_library, _session, "Cordless saw");
            // The query has extra spaces and mixed case. The drill matches both terms in its name
            // and the hammer matches both in its comments. "Cordless saw" lacks the tag and is
            // left out, so every term must match.
            DataTable rows = _library.GetLibrarySearchResults(_session, _library.SearchLibrary(_session, " cordless  " + tag.ToUpper())).Tables[0];
            Assert.Equal(new[] { drill.Id, hammer.Id }, rows.Rows.Cast<DataRow>().Select(row => (int)row["Id"]).OrderBy(id => id));
            // An empty query returns every stored item.
            Assert.Equal(_library.GetAllResourceAllocations(_session).Count,
                         _library.GetLibrarySearchResults(_session, _library.SearchLibrary(_session, "")).Tables[0].Rows.Count);
        }

        [Fact]
        public void DepartmentChangesKeepNumberAndDepartmentInStep()
        {
            // Fixture: numbers 11 and 12 belong to department 1, number 21 to department 2, and
            // department 3 has none.
            DepartmentInfo tools = new DepartmentInfo { Id = 1, Name = "Tools" };
            DepartmentInfo labs = new DepartmentInfo { Id = 2, Name = "Labs" };
            DepartmentNumberInfo tools1 = new DepartmentNumberInfo { Id = 11, Number = "T-1", DepartmentId = 1 };
            DepartmentNumberInfo tools2 = new DepartmentNumberInfo { Id = 12, Number = "T-2", DepartmentId = 1 };
            DepartmentNumberInfo labs1 = new DepartmentNumberInfo { Id = 21, Number = "L-1", DepartmentId = 2 };
            DepartmentInfoCollection departments = new DepartmentInfoCollection { tools, labs };
            DepartmentNumberInfoCollection numbers = new DepartmentNumberInfoCollection { tools1, tools2, labs1 };
            // The item is read through the locking read, so the handlers work on an item that this
            // session has locked.
            ResourceAllocation locked = _library.GetResourceAllocation(_session, Save(_library, _session, "Scope").Id, true);

            // Choosing number T-2 sets the department to its owner, Tools.
            _library.HandleResourceAllocationDepartmentNumberChanged(_session, locked, tools2, departments, numbers);
            Assert.Same(tools, locked.Department);
            // Choosing the department the item already has keeps T-2 rather than moving to T-1.
            // Labs has only L-1, which is taken, and department 3 has no numbers, so the number is
            // cleared.
            _library.HandleResourceAllocationDepartmentChanged(_session, locked, tools, departments, numbers);
            Assert.Same(tools2, locked.DepartmentNumber);
            _library.HandleResourceAllocationDepartmentChanged(_session, locked, labs, departments, numbers);
            Assert.Same(labs1, locked.DepartmentNumber);
            _library.HandleResourceAllocationDepartmentChanged(_session, locked, new DepartmentInfo { Id = 3 }, departments, numbers);
            Assert.Null(locked.DepartmentNumber);
        }

        [Fact]
        public void DeleteLibraryItemsReportsEachFailureAndDeletesTheRest()
        {
            ResourceAllocation locked = Save(_library, _session, "Locked");
            ResourceAllocation withheld = Save(_library, _session, "Withheld");
            ResourceAllocation allowed = Save(_library, _session, "Allowed");
            ResourceAllocation free = Save(_library, _session, "Free");
            // A separate session takes the lock, so _session does not own it.
            _library.LockResourceAllocation(new DBSession(), locked);
            ResourceAllocationPermissionDAO.Persist(_session, new ResourceAllocationPermission(withheld.Id, false));
            ResourceAllocationPermissionDAO.Persist(_session, new ResourceAllocationPermission(allowed.Id, true));

            // int.MaxValue is used as an id that no saved item has.
            DeleteLibraryItemsOutcome outcome = _library.DeleteLibraryItems(_session, Ids(int.MaxValue, locked.Id, withheld.Id, allowed.Id, free.Id));

            // The outcome lists only failures, with one reason for each id. The item allowed by
            // its record and the item with no record are both deleted.
            Assert.Equal(3, outcome.Count);
            Assert.Equal(DeleteLibraryItemFailureReason.NotFound, outcome[int.MaxValue]);
            Assert.Equal(DeleteLibraryItemFailureReason.Locked, outcome[locked.Id]);
            Assert.Equal(DeleteLibraryItemFailureReason.NoPermissions, outcome[withheld.Id]);
            Assert.Null(_library.GetResourceAllocation(_session, allowed.Id));
            Assert.Null(_library.GetResourceAllocation(_session, free.Id));
            Assert.NotNull(_library.GetResourceAllocation(_session, locked.Id));
        }

        [Fact]
        public void PermissionRecordsAreReadOneOrSeveral()
        {
            ResourceAllocation withheld = Save(_library, _session, "Withheld");
            ResourceAllocation unrecorded = Save(_library, _session, "Unrecorded");
            ResourceAllocationPermissionDAO.Persist(_session, new ResourceAllocationPermission(withheld.Id, false));
            Assert.False(_library.GetResourceAllocationPermission(_session, withheld.Id).AllowDelete);
            // A single read returns null when no record exists, and the bulk read returns only the
            // ids that have records.
            Assert.Null(_library.GetResourceAllocationPermission(_session, unrecorded.Id));
            Assert.Equal(new[] { withheld.Id },
                         _library.GetResourceAllocationPermissions(_session, Ids(withheld.Id, unrecorded.Id)).Select(p => p.Id));
        }

        [Fact]
        public void OperationsCarryTheirMetadataTextAndCallsWithoutTheirGrantAreRefused()
        {
            Assert.Equal(new[] { "View library items", "Modify library items", "Delete library items", "Add library items" },
                         LibrarySecurableOperations.Instance.Operations.Select(operation => operation.Text));
            // Each of these instances holds exactly one grant. The adder can create an item but
            // cannot persist it again or read it, and the viewer can read it but cannot lock it or
            // delete it.
            Library viewer = LibraryFactory.GetInstance(new SecurityCredentials("bob", LibrarySecurableOperations.View));
            Library adder = LibraryFactory.GetInstance(new SecurityCredentials("carol", LibrarySecurableOperations.Add));
            ResourceAllocation item = Save(adder, _session, "New");
            Assert.Throws<LibraryException>(() => adder.PersistResourceAllocation(_session, item));
            Assert.Throws<LibraryException>(() => adder.GetResourceAllocation(_session, item.Id));
            Assert.NotNull(viewer.GetResourceAllocation(_session, item.Id));
            Assert.Throws<LibraryException>(() => viewer.GetResourceAllocation(_session, item.Id, true));
            Assert.Throws<LibraryException>(() => viewer.DeleteLibraryItems(_session, Ids(item.Id)));
            // With null credentials, even building an unsaved item is refused.
            Assert.Throws<LibraryException>(() => LibraryFactory.GetInstance(null).BuildLibraryItem(false));
        }
    }
}
