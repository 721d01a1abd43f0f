using System.Diagnostics;
using BrariVan.Core.Configuration;

namespace BrariVan.Business.Library
{
    /// <summary>
    /// Uses the same section name as Library's configuration members, so these two names must stay
    /// in step.
    /// </summary>
    [DebuggerNonUserCode]
    public class OtherLibraryConfiguration : OtherComponentConfiguration
    {
        /// <summary>
        /// Initializes the section using the library section name.
        /// </summary>
        internal OtherLibraryConfiguration() : base("BrariVan.Business.Library")
        {
        }
    }
}
