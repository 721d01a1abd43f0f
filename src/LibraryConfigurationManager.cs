/*
 * Lazily builds this component's deployment spec and its other configuration on first read, then
 * hands back that same object, and saves a configuration section under the component's name.
 */
using System.Diagnostics;

using BrariVan.Core.Configuration;

namespace BrariVan.Business.Library
{
   /// <summary>
   /// The DebuggerNonUserCode attribute makes the debugger step over this class by default.
   /// </summary>
   [DebuggerNonUserCode()]
   public class LibraryConfigurationManager
   {
      #region Private members

      private ComponentDeploymentSpec _componentDeploymentSpec;
      private OtherLibraryConfiguration _otherLibraryConfiguration;

      #endregion
      #region Constructors

      /// <summary>
      /// Internal, so only code in this assembly can create a manager.
      /// </summary>
      internal LibraryConfigurationManager()
      {
      }

      #endregion

      #region Properties

      public virtual ComponentDeploymentSpec DeploymentSpec
      {
         get
         {
            if (_componentDeploymentSpec == null)
            {
               _componentDeploymentSpec = new ComponentDeploymentSpec("BrariVan.Business.Library");
            }

            return _componentDeploymentSpec;
         }
      }

      public virtual OtherLibraryConfiguration OtherConfiguration
      {
         get
         {
            if (_otherLibraryConfiguration == null)
            {
               _otherLibraryConfiguration = new OtherLibraryConfiguration();
            }

            return _otherLibraryConfiguration;
         }
      }

      #endregion

      #region Operations

      public void SaveConfiguration(ConfigurationSection componentRootSection)
      {
         // Uses the same component name string as DeploymentSpec, so if one is changed the other
         // must change with it.
         RampComponentConfiguration.SaveComponentConfiguration("BrariVan.Business.Library",
                                                               componentRootSection);
      }

      #endregion
   }
}
