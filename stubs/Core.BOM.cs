// Stand-in for the framework's business objects (BrariVan.Core.BOM.*) and search handler
// (BrariVan.Core.Search): plain data holders with the members this component calls.
using System;
using System.Collections.Generic;

namespace BrariVan.Core.BOM
{
    public class IdCollection : List<int> {}
}

namespace BrariVan.Core.BOM.Administration
{
    public class DepartmentInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class DepartmentInfoCollection : List<DepartmentInfo> {}

    public class DepartmentNumberInfo
    {
        public int Id { get; set; }
        public string Number { get; set; }
        public int DepartmentId { get; set; }
    }

    public class DepartmentNumberInfoCollection : List<DepartmentNumberInfo> {}
}

namespace BrariVan.Core.BOM.Library
{
    using BrariVan.Core.BOM.Administration;

    /// <summary>
    /// A library item; Id is 0 until the item is first persisted.
    /// </summary>
    public class ResourceAllocation
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string AssetNumber { get; set; }
        public string Comments { get; set; }
        public DepartmentInfo Department { get; set; }
        public DepartmentNumberInfo DepartmentNumber { get; set; }
        public string CheckedOutBy { get; set; }
        public DateTime? CheckedOutTime { get; set; }

        internal ResourceAllocation Copy()
        {
            return (ResourceAllocation)MemberwiseClone();
        }
    }

    public class ResourceAllocationCollection : List<ResourceAllocation> {}

    public class ResourceAllocationInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ResourceAllocationInfoCollection : List<ResourceAllocationInfo> {}

    /// <summary>
    /// The permission record of one item, written by administration.
    /// </summary>
    public class ResourceAllocationPermission
    {
        public ResourceAllocationPermission(int id, bool allowDelete)
        {
            Id = id;
            AllowDelete = allowDelete;
        }

        public int Id { get; private set; }
        public bool AllowDelete { get; private set; }
    }

    public class ResourceAllocationPermissionCollection : List<ResourceAllocationPermission> {}
}

namespace BrariVan.Core.Search
{
    public class SearchHandler
    {
        public SearchHandler(string searchTerms)
        {
            SearchTerms = searchTerms;
        }

        public string SearchTerms { get; private set; }
    }
}
