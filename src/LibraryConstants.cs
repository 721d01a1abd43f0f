/*
 * Metadata ids whose default values BuildLibraryItem copies into a new item's four text fields.
 */
namespace BrariVan.Business.Library
{
   public static class LibraryConstants
   {
      public const int LibraryItemNameMetadataId = 3344;
      public const int SerialNumberMetadataId = 3345;
      public const int AssetNumberMetadataId = 3346;
      public const int CommentsMetadataId = 3352;
   }
}
