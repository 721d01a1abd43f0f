// Stand-in for the framework's data access (BrariVan.Core.DataAccess): no database server, but one
// in-memory database shared by every DBSession of the process. The DAOs store and return copies.
using System;
using System.Collections.Generic;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Library;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// A session on the process's in-memory database; locks are owned by a session.
    /// </summary>
    public class DBSession
    {
        internal static readonly object Sync = new object();
        internal static readonly Dictionary<int, ResourceAllocation> ResourceAllocations = new Dictionary<int, ResourceAllocation>();
        internal static readonly Dictionary<int, ResourceAllocationPermission> Permissions = new Dictionary<int, ResourceAllocationPermission>();
        internal static readonly Dictionary<int, DBSession> Locks = new Dictionary<int, DBSession>();
        internal static int LastId;
    }

    public static class ResourceAllocationDAO
    {
        /// <summary>
        /// Gives a new item (Id 0) the next id, then stores a copy of it.
        /// </summary>
        public static void Persist(DBSession session, ResourceAllocation o)
        {
            lock (DBSession.Sync)
            {
                if (o.Id == 0)
                {
                    o.Id = ++DBSession.LastId;
                }
                DBSession.ResourceAllocations[o.Id] = o.Copy();
            }
        }

        public static ResourceAllocation Retrieve(DBSession session, object id)
        {
            lock (DBSession.Sync)
            {
                ResourceAllocation stored;
                return DBSession.ResourceAllocations.TryGetValue(System.Convert.ToInt32(id), out stored) ? stored.Copy() : null;
            }
        }

        public static ResourceAllocation Retrieve(DBSession session, object id, bool obtainLock)
        {
            ResourceAllocation o = Retrieve(session, id);
            if (o != null && obtainLock && !Lock(session, o))
            {
                throw new InvalidOperationException("Resource allocation " + o.Id + " is locked by another session.");
            }
            return o;
        }

        public static ResourceAllocationCollection GetAll(DBSession session)
        {
            lock (DBSession.Sync)
            {
                ResourceAllocationCollection all = new ResourceAllocationCollection();
                foreach (ResourceAllocation stored in DBSession.ResourceAllocations.Values)
                {
                    all.Add(stored.Copy());
                }
                return all;
            }
        }

        public static ResourceAllocationInfoCollection GetAllInfos(DBSession session)
        {
            ResourceAllocationInfoCollection infos = new ResourceAllocationInfoCollection();
            foreach (ResourceAllocation o in GetAll(session))
            {
                infos.Add(new ResourceAllocationInfo { Id = o.Id, Name = o.Name });
            }
            return infos;
        }

        public static ResourceAllocation Convert(DBSession session, ResourceAllocationInfo info)
        {
            return Retrieve(session, info.Id);
        }

        public static void Delete(DBSession session, ResourceAllocation o)
        {
            lock (DBSession.Sync)
            {
                DBSession.ResourceAllocations.Remove(o.Id);
                DBSession.Locks.Remove(o.Id);
            }
        }

        /// <summary>
        /// True when the item is free or already held by this session, which then holds it.
        /// </summary>
        public static bool Lock(DBSession session, ResourceAllocation o)
        {
            lock (DBSession.Sync)
            {
                DBSession owner;
                if (DBSession.Locks.TryGetValue(o.Id, out owner) && owner != session)
                {
                    return false;
                }
                DBSession.Locks[o.Id] = session;
                return true;
            }
        }

        /// <summary>
        /// True when this session held the lock, which is then released.
        /// </summary>
        public static bool Unlock(DBSession session, ResourceAllocation o)
        {
            lock (DBSession.Sync)
            {
                DBSession owner;
                return DBSession.Locks.TryGetValue(o.Id, out owner) && owner == session && DBSession.Locks.Remove(o.Id);
            }
        }
    }

    public static class ResourceAllocationPermissionDAO
    {
        /// <summary>
        /// Permission records are written by administration; this is the one way in.
        /// </summary>
        public static void Persist(DBSession session, ResourceAllocationPermission permission)
        {
            lock (DBSession.Sync)
            {
                DBSession.Permissions[permission.Id] = permission;
            }
        }

        public static ResourceAllocationPermission Retrieve(DBSession session, object id)
        {
            lock (DBSession.Sync)
            {
                ResourceAllocationPermission permission;
                return DBSession.Permissions.TryGetValue(System.Convert.ToInt32(id), out permission) ? permission : null;
            }
        }

        /// <summary>
        /// The records of those ids that have one.
        /// </summary>
        public static ResourceAllocationPermissionCollection Get(DBSession session, IdCollection ids)
        {
            ResourceAllocationPermissionCollection permissions = new ResourceAllocationPermissionCollection();
            foreach (int id in ids)
            {
                ResourceAllocationPermission permission = Retrieve(session, id);
                if (permission != null)
                {
                    permissions.Add(permission);
                }
            }
            return permissions;
        }
    }
}
