/*
 * Checks how LibraryFactory turns the component's deployment spec into a Library and how the
 * interceptor it returns passes calls on. The factory keeps what it loaded in private static
 * fields, and the settings live in the saved local configuration; every test shares both.
 * ResetFactory therefore clears those fields by reflection, and each test that writes the settings
 * puts the shipped ones back in a finally block. Configure only saves settings, so a test must
 * reset the factory before they take effect, unless the previous load failed. RecordingDelegator
 * replaces the interceptor's secure delegator through a DispatchProxy, and RecordingObserver is
 * loaded by name as the configured observer and records which hooks run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.BOM.Library;
using BrariVan.Core.Configuration;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Search;
using BrariVan.Framework.Component;
using Xunit;

namespace BrariVan.Business.Library.Tests
{
    public class FactoryTests
    {
        /// <summary>
        /// The assembly-qualified name that the shipped default configuration gives for
        /// ImplementationClass, as the settings test asserts; configured with an empty observer, it
        /// must yield a LibraryInterceptor.
        /// </summary>
        private const string ShippedImplementationClass = "BrariVan.Business.Library.LibrarySecureDelegator, BrariVan.Business.Library";

        /// <summary>
        /// Forgets the types LibraryFactory has loaded, so its next call reads the deployment spec again.
        /// </summary>
        private static void ResetFactory()
        {
            // These names must match LibraryFactory's private static fields exactly: for a missing
            // one GetField returns null and the SetValue call below throws.
            foreach (string name in new[] { "_isInitialized", "_wrapperImplementationClassType", "_observer", "_observerClassType" })
            {
                FieldInfo field = typeof(LibraryFactory).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
                field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
            }
        }

        private static void Configure(string implementationClass, string observerClass)
        {
            // The section is saved under the component's name; Configure leaves the factory's
            // loaded types alone, so the new classes are read only after a reset or after a load
            // that failed.
            ConfigurationSection section = new ConfigurationSection("BrariVan.Business.Library");
            section["ImplementationClass"] = implementationClass;
            section["ObserverClass"] = observerClass;
            Library.SaveConfiguration(section);
        }

        private static void RestoreShippedConfiguration()
        {
            // Saves the default section as the local settings, then clears the factory so the next
            // GetInstance loads the shipped classes again.
            Library.SaveConfiguration(Library.ConfigurationDefault);
            ResetFactory();
        }

        /// <summary>
        /// Starts from the shipped settings; the overload taking a host and port still yields an
        /// interceptor whose instance information names this process, and the factory's static
        /// GetInstanceInformation reports this machine as the host.
        /// </summary>
        [Fact]
        public void FactoryHandsOutAnInterceptorFromTheShippedDeploymentSpec()
        {
            RestoreShippedConfiguration();
            Assert.IsType<LibraryInterceptor>(LibraryFactory.GetInstance(LibraryTests.All));
            Library library = LibraryFactory.GetInstance(LibraryTests.All, "elsewhere", 8080);
            Assert.IsType<LibraryInterceptor>(library);
            InstanceInformation information = library.GetInstanceInformation();
            Assert.Equal("Library", information.ComponentName);
            Assert.Equal(Environment.ProcessId, information.ProcessId);
            Assert.Equal(Environment.MachineName, LibraryFactory.GetInstanceInformation().Host);
        }

        [Fact]
        public void UnloadableClassesAreRefusedAndTheNextCallTriesAgain()
        {
            // Each bad spec must throw ConfigurationException: an empty class name, an
            // implementation type that does not exist, and a valid implementation with an observer
            // type that does not exist.
            try
            {
                ResetFactory();
                Configure("", "");
                Assert.Throws<ConfigurationException>(() => LibraryFactory.GetInstance(LibraryTests.All));
                Configure("BrariVan.Business.Nowhere.LibrarySecureDelegator, BrariVan.Business.Library", "");
                Assert.Throws<ConfigurationException>(() => LibraryFactory.GetInstance(LibraryTests.All));
                Configure(ShippedImplementationClass, "BrariVan.Business.Nowhere.Observer, BrariVan.Business.Library");
                Assert.Throws<ConfigurationException>(() => LibraryFactory.GetInstance(LibraryTests.All));
                // No reset comes before this call, so its success shows that the failed loads
                // above left the factory unloaded and each call read the spec again; an empty
                // observer name is accepted.
                Configure(ShippedImplementationClass, "");
                Assert.IsType<LibraryInterceptor>(LibraryFactory.GetInstance(LibraryTests.All));
            }
            finally
            {
                RestoreShippedConfiguration();
            }
        }

        [Fact]
        public void ConfiguredObserverHooksRunAroundEachOperation()
        {
            try
            {
                // The observer is given by the recording class's assembly-qualified name so the
                // factory can load it from the test assembly; the reset makes the next call read
                // this spec.
                Configure(ShippedImplementationClass, typeof(RecordingObserver).AssemblyQualifiedName);
                ResetFactory();
                Library library = LibraryFactory.GetInstance(LibraryTests.All);
                RecordingObserver observer = Assert.IsType<RecordingObserver>(library.Observer);
                ResourceAllocation item = library.BuildLibraryItem(true);
                library.CheckOut(item);
                // The exact list shows that each operation runs its Pre hook before its Post hook,
                // once each, and that building and checking out fire no hooks of other operations
                // such as persist or lock.
                Assert.Equal(new[] { "PreBuildLibraryItem True", "PostBuildLibraryItem True", "PreCheckOut " + item.Name, "PostCheckOut " + item.Name },
                             observer.Calls);
            }
            finally
            {
                RestoreShippedConfiguration();
            }
        }

        [Fact]
        public void SavedConfigurationReadsBackAndDefaultsAreTheShippedSettings()
        {
            try
            {
                Assert.Equal(ShippedImplementationClass, Library.ConfigurationDefault["ImplementationClass"]);
                // The current settings are changed in place and saved through
                // ConfigurationManager; both readers must then see PageSize, while the deployment
                // spec keeps the shipped class because the saved section was read from settings
                // that held it.
                ConfigurationSection local = Library.Configuration;
                local["PageSize"] = "25";
                Library.ConfigurationManager.SaveConfiguration(local);
                Assert.Equal("25", Library.Configuration["PageSize"]);
                Assert.Equal("25", Library.ConfigurationManager.OtherConfiguration["PageSize"]);
                Assert.Equal(ShippedImplementationClass, Library.ConfigurationManager.DeploymentSpec.ImplementationClass);
                ConfigurationSection remote = Library.RemoteConfiguration;
                remote["Timeout"] = "30";
                Library.SaveRemoteConfiguration(remote);
                Assert.Equal("30", Library.RemoteConfiguration["Timeout"]);
                // Saving the local settings must leave the default section with only the shipped
                // file's keys.
                Assert.False(Library.ConfigurationDefault.ContainsKey("PageSize"));
            }
            finally
            {
                RestoreShippedConfiguration();
            }
        }

        [Fact]
        public void LifecycleCallsReachTheDelegatorAndFailuresAreLoggedOnce()
        {
            // This uses whatever spec is current, without a reset; Attach swaps the interceptor's
            // secure delegator for a recorder, so the asserted names show each lifecycle call
            // arriving, with Dispose arriving as OnDispose.
            LibraryInterceptor library = (LibraryInterceptor)LibraryFactory.GetInstance(LibraryTests.All);
            RecordingDelegator recorder = RecordingDelegator.Attach(library, false);
            library.OnReinit(LibraryTests.All);
            library.OnRegister();
            library.OnRelease();
            library.Dispose();
            Assert.Equal(new[] { "OnReinit", "OnRegister", "OnRelease", "OnDispose" }, recorder.Calls);

            StringWriter log = new StringWriter();
            TextWriter standardError = Console.Error;
            // Warnings go to standard error, so it is captured here and put back in the finally
            // block so later output is not lost.
            Console.SetError(log);
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    // Each round takes a fresh instance with a failing recorder; nothing here
                    // catches, so OnRelease and Dispose must not let the recorder's exception out.
                    LibraryInterceptor failing = (LibraryInterceptor)LibraryFactory.GetInstance(LibraryTests.All);
                    RecordingDelegator.Attach(failing, true);
                    failing.OnRelease();
                    failing.Dispose();
                }
            }
            finally
            {
                Console.SetError(standardError);
            }
            // Two rounds of failures must leave exactly one release warning and one dispose
            // warning in the captured text.
            Assert.Single(Regex.Matches(log.ToString(), "WARN.*Problems releasing"));
            Assert.Single(Regex.Matches(log.ToString(), "WARN.*Problems disposing"));
        }
    }

    /// <summary>
    /// Records the calls that reach it, and fails each when asked to.
    /// </summary>
    public class RecordingDelegator : DispatchProxy
    {
        public List<string> Calls = new List<string>();
        private bool _failing;

        public static RecordingDelegator Attach(LibraryInterceptor library, bool failing)
        {
            // DispatchProxy.Create builds a type that implements ILibrarySecureDelegator and
            // derives from RecordingDelegator, so the cast through object reaches the recorder
            // behind the proxy; _failing is set afterwards because Create takes no constructor
            // arguments.
            ILibrarySecureDelegator proxy = DispatchProxy.Create<ILibrarySecureDelegator, RecordingDelegator>();
            library.SecureDelegator = proxy;
            RecordingDelegator recorder = (RecordingDelegator)(object)proxy;
            recorder._failing = failing;
            return recorder;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            // Every call through the proxy is recorded by its interface method name before it
            // fails or returns null.
            Calls.Add(targetMethod.Name);
            if (_failing)
            {
                throw new InvalidOperationException(targetMethod.Name + " failed");
            }
            return null;
        }
    }

    /// <summary>
    /// An observer named in the configuration by the observer test; records its hooks that run.
    /// </summary>
    public class RecordingObserver : AbstractLibraryObserver
    {
        public List<string> Calls = new List<string>();

        /// <summary>
        /// CallerMemberName fills hook with the name of the calling override, so
        /// PreBuildLibraryItem(true) records "PreBuildLibraryItem True" and a hook passing no
        /// argument records its bare name.
        /// </summary>
        private void Record(object argument = null, [CallerMemberName] string hook = null)
        {
            Calls.Add(argument == null ? hook : hook + " " + argument);
        }

        public override void PreCheckIn(ResourceAllocation resourceAllocation) { Record(resourceAllocation.Name); }
        public override void PostCheckIn(ResourceAllocation resourceAllocation) { Record(resourceAllocation.Name); }
        public override void PreCheckOut(ResourceAllocation resourceAllocation) { Record(resourceAllocation.Name); }
        public override void PostCheckOut(ResourceAllocation resourceAllocation) { Record(resourceAllocation.Name); }
        public override void PreSearchLibrary(DBSession session, string searchTerms) { Record(); }
        public override void PostSearchLibrary(DBSession session, string searchTerms) { Record(); }
        public override void PreGetLibrarySearchResults(DBSession session, SearchHandler searchHandler) { Record(); }
        public override void PostGetLibrarySearchResults(DBSession session, SearchHandler searchHandler) { Record(); }
        public override void PreHandleResourceAllocationDepartmentChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { Record(); }
        public override void PostHandleResourceAllocationDepartmentChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentInfo department, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { Record(); }
        public override void PreHandleResourceAllocationDepartmentNumberChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { Record(); }
        public override void PostHandleResourceAllocationDepartmentNumberChanged(DBSession session, ResourceAllocation lockedResourceAllocation, DepartmentNumberInfo departmentNumberInfo, DepartmentInfoCollection departmentInfos, DepartmentNumberInfoCollection departmentNumberInfos) { Record(); }
        public override void PreDeleteLibraryItems(DBSession session, IdCollection ids) { Record(); }
        public override void PostDeleteLibraryItems(DBSession session, IdCollection ids) { Record(); }
        public override void PreBuildLibraryItem(bool useMetadataDefaultValues) { Record(useMetadataDefaultValues); }
        public override void PostBuildLibraryItem(bool useMetadataDefaultValues) { Record(useMetadataDefaultValues); }
        public override void PrePersistResourceAllocation(DBSession session, ResourceAllocation o) { Record(); }
        public override void PostPersistResourceAllocation(DBSession session, ResourceAllocation o) { Record(); }
        public override void PreDeleteResourceAllocation(DBSession session, ResourceAllocation o) { Record(); }
        public override void PostDeleteResourceAllocation(DBSession session, ResourceAllocation o) { Record(); }
        public override void PreGetResourceAllocation(DBSession session, object id) { Record(); }
        public override void PostGetResourceAllocation(DBSession session, object id) { Record(); }
        /// <summary>
        /// Both PreGetResourceAllocation overloads record the same text, so Calls cannot tell them
        /// apart; the same holds for the two PostGetResourceAllocation overloads.
        /// </summary>
        public override void PreGetResourceAllocation(DBSession session, object id, bool obtainLock) { Record(); }
        public override void PostGetResourceAllocation(DBSession session, object id, bool obtainLock) { Record(); }
        public override void PreGetAllResourceAllocations(DBSession session) { Record(); }
        public override void PostGetAllResourceAllocations(DBSession session) { Record(); }
        public override void PreGetAllResourceAllocationInfos(DBSession session) { Record(); }
        public override void PostGetAllResourceAllocationInfos(DBSession session) { Record(); }
        public override void PreConvert(DBSession session, ResourceAllocationInfo info) { Record(); }
        public override void PostConvert(DBSession session, ResourceAllocationInfo info) { Record(); }
        public override void PreLockResourceAllocation(DBSession session, ResourceAllocation lockableObject) { Record(); }
        public override void PostLockResourceAllocation(DBSession session, ResourceAllocation lockableObject) { Record(); }
        public override void PreUnlockResourceAllocation(DBSession session, ResourceAllocation lockableObject) { Record(); }
        public override void PostUnlockResourceAllocation(DBSession session, ResourceAllocation lockableObject) { Record(); }
        public override void PreGetResourceAllocationPermissions(DBSession session, IdCollection ids) { Record(); }
        public override void PostGetResourceAllocationPermissions(DBSession session, IdCollection ids) { Record(); }
        public override void PreGetResourceAllocationPermission(DBSession session, object id) { Record(); }
        public override void PostGetResourceAllocationPermission(DBSession session, object id) { Record(); }
    }
}
