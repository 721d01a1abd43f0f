/*
 * Maps int keys to DeleteLibraryItemFailureReason values, the type DeleteLibraryItems returns.
 */
using System.Collections.Generic;

namespace BrariVan.Business.Library {
    public class DeleteLibraryItemsOutcome : Dictionary<int, DeleteLibraryItemFailureReason> {}
}
