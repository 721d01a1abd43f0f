/*
 * Defines the Library security domain's four operations (View, Modify, Delete and Add) as static
 * fields and registers them in one shared instance. LibrarySecureDelegator demands these fields
 * before each of its data operations.
 */
using BrariVan.Core.Security;

namespace BrariVan.Business.Library
{
   public class LibrarySecurableOperations : ComponentSecurableOperations
   {
      protected const string SecurityDomain = "Library";

      #region Private Members

      private static readonly int MetadataIdView = 3650;
      private static readonly int MetadataIdModify = 3651;
      private static readonly int MetadataIdDelete = 3652;
      private static readonly int MetadataIdAdd = 3653;

      /// <summary>
      /// Each display text is looked up through Localizer by the metadata id above. A failed demand
      /// names the operation as domain and name, e.g. Library.View.
      /// </summary>
      public static readonly SecurableOperation View = CreateOperation(
          SecurityDomain,
          "View",
          Localizer[MetadataIdView],
          SecurableOperationPermission.None);

      public static readonly SecurableOperation Modify = CreateOperation(
          SecurityDomain,
          "Modify",
          Localizer[MetadataIdModify],
          SecurableOperationPermission.None);

      public static readonly SecurableOperation Delete = CreateOperation(
          SecurityDomain,
          "Delete",
          Localizer[MetadataIdDelete],
          SecurableOperationPermission.None);

      public static readonly SecurableOperation Add = CreateOperation(
          SecurityDomain,
          "Add",
          Localizer[MetadataIdAdd],
          SecurableOperationPermission.None);

      /// <summary>
      /// Static initializers run in text order, so this line sees the four operations already
      /// built. Moved above them, the constructor would add nulls.
      /// </summary>
      private static LibrarySecurableOperations _instance = new LibrarySecurableOperations();

      #endregion

      #region Constructors

      protected LibrarySecurableOperations()
      {
          AddOperation(View);
          AddOperation(Modify);
          AddOperation(Delete);
          AddOperation(Add);
      }
      #endregion

      #region Static Property
      static public LibrarySecurableOperations Instance
      {
         get { return _instance; }
      }
      #endregion
   }
}
