/*
 * Drives one caller's session with the library: it gets a Library for a user granted the view,
 * modify, delete and add operations, then saves, lists, checks out and in, searches, moves to a
 * department and deletes items, printing each result. Every call that takes a session uses the one
 * DBSession, except the final lock attempt from a second session.
 */
using System;
using System.Data;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Library;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.Component;

namespace BrariVan.Business.Library.Example
{
    /// <summary>
    /// A caller's part: gets a Library from LibraryFactory and works with its items.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SecurityCredentials credentials = new SecurityCredentials("alice",
                LibrarySecurableOperations.View, LibrarySecurableOperations.Modify,
                LibrarySecurableOperations.Delete, LibrarySecurableOperations.Add);
            Library library = LibraryFactory.GetInstance(credentials);
            DBSession session = new DBSession();
            InstanceInformation information = library.GetInstanceInformation();
            Console.WriteLine("Instance: " + information.ComponentName + " on " + information.Host + ", process " + information.ProcessId);

            ResourceAllocation drill = library.BuildLibraryItem(true);
            drill.Name = "Cordless drill";
            drill.SerialNumber = "SN-1001";
            // drill.Id and saw.Id are read further down, so the code counts on this persist giving
            // the caller's object its id.
            library.PersistResourceAllocation(session, drill);
            ResourceAllocation saw = library.BuildLibraryItem(false);
            saw.Name = "Circular saw";
            library.PersistResourceAllocation(session, saw);
            foreach (ResourceAllocation item in library.GetAllResourceAllocations(session))
            {
                Console.WriteLine("Saved: #" + item.Id + " " + item.Name + ", " + item.SerialNumber + ", " + item.Comments);
            }

            library.CheckOut(drill);
            Console.WriteLine("Checked out by " + drill.CheckedOutBy + " at " + drill.CheckedOutTime);
            library.CheckIn(drill);
            // The check-out was never persisted, so only the checked-in state reaches storage
            // here.
            library.PersistResourceAllocation(session, drill);
            Console.WriteLine("Checked in: " + (drill.CheckedOutBy == null));

            foreach (DataRow row in library.GetLibrarySearchResults(session, library.SearchLibrary(session, "cordless")).Tables[0].Rows)
            {
                Console.WriteLine("Search 'cordless': #" + row["Id"] + " " + row["Name"]);
            }

            DepartmentInfo tools = new DepartmentInfo { Id = 1, Name = "Tools" };
            DepartmentNumberInfo number = new DepartmentNumberInfo { Id = 10, Number = "T-100", DepartmentId = 1 };
            // The true flag asks for the item locked to this session; it stays locked through the
            // department change and the persist until the unlock below.
            ResourceAllocation locked = library.GetResourceAllocation(session, saw.Id, true);
            // T-100's DepartmentId 1 matches tools.Id, so it is the only number fitting the new
            // department; the print below reads locked.DepartmentNumber and expects the handler to
            // have set it.
            library.HandleResourceAllocationDepartmentChanged(session, locked, tools,
                new DepartmentInfoCollection { tools }, new DepartmentNumberInfoCollection { number });
            library.PersistResourceAllocation(session, locked);
            library.UnlockResourceAllocation(session, locked);
            Console.WriteLine("Department of " + locked.Name + ": " + locked.Department.Name + " " + locked.DepartmentNumber.Number);

            DBSession otherSession = new DBSession();
            Console.WriteLine("Another session locks " + drill.Name + ": " + library.LockResourceAllocation(otherSession, drill));
            IdCollection ids = new IdCollection { drill.Id, 999, saw.Id };
            DeleteLibraryItemsOutcome outcome = library.DeleteLibraryItems(session, ids);
            foreach (int id in ids)
            {
                // An id with no entry in the outcome is reported as deleted; 999, which no line
                // above saves, shows how an unknown id comes out.
                Console.WriteLine("Delete #" + id + ": " + (outcome.ContainsKey(id) ? outcome[id].ToString() : "deleted"));
            }
        }
    }
}
