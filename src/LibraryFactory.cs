/*
 * Builds Library instances from deployment configuration. The first GetInstance call reads the
 * implementation and observer class names from Library.ConfigurationManager, derives and loads the
 * interceptor type, and caches the types in static fields under a lock; later calls go straight to
 * creating an instance. Each instance gets Host and Port when supplied, OnInit with the
 * credentials, and one observer object that every instance built here shares. Failures that are
 * not a BaseException are logged and rethrown as LibraryException.
 */
using System;
using System.Diagnostics;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.Library
{
    [DebuggerNonUserCode]
    public static class LibraryFactory
    {
        /// <summary>
        /// Guards the one-time type loading so concurrent first calls do not run it twice.
        /// </summary>
        private static object FactoryInitializationLock = new object();

        /// <summary>
        /// Set only after every type has loaded; if loading throws, it stays false and the next
        /// call retries from the start.
        /// </summary>
        private static bool _isInitialized = false;
        private static string _wrapperImplementationClass;
        private static Type _wrapperImplementationClassType;
        /// <summary>
        /// One observer instance, created on first need and then handed to every Library this
        /// factory builds.
        /// </summary>
        private static AbstractLibraryObserver _observer;
        private static string _observerClass;
        private static Type _observerClassType;
        private static AbstractLibraryObserver Observer
        {
            get { return LibraryFactory._observer; }
            set { LibraryFactory._observer = value; }
        }

        private static void InitializeDeploymentInformation()
        {
            _wrapperImplementationClass = 
                Library.ConfigurationManager.DeploymentSpec.ImplementationClass;
            _observerClass = 
                Library.ConfigurationManager.DeploymentSpec.ObserverClass;
        }

        public static InstanceInformation GetInstanceInformation()
        {
            // Builds an instance with null credentials only to ask it for its information.
            return GetInstance(null).GetInstanceInformation();
        }

        public static Library GetInstance(SecurityCredentials credentials)
        {
            // No host and a port of 0, so neither Host nor Port is assigned on the new instance.
            return GetInstance(ComponentInstanceType.WrapperImplementation, credentials, null, 0);
        }

        public static Library GetInstance(SecurityCredentials credentials, string host, int port)
        {
            return GetInstance(ComponentInstanceType.WrapperImplementation, credentials, host, port);
        }

        private static Library GetInstance(ComponentInstanceType requestedInstanceType,
                                           SecurityCredentials credentials, string host, int port)
        {
            try
            {
                #region Factory Initialization

                // Checked once without the lock so calls after initialization never lock, then
                // again inside it so a thread that waited does not repeat the work.
                if (!_isInitialized)
                {
                    lock (FactoryInitializationLock)
                    {
                        if (!_isInitialized)
                        {
                            InitializeDeploymentInformation();

                            // An empty or null implementation class stops initialization before
                            // any type is loaded.
                            if (ValueUtility.IsEmptyOrNullString(_wrapperImplementationClass))
                            {
                                throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError,
                                                    "Implementation class not specified in configuration.");
                            }

                            #region Wrapper Implementation Class
                            {
                                string requestedType = ComponentInstanceType.Interceptor.ToString();
                                BrariVan.Utility.Common.Stopwatch stopwatch = Log.TraceIn(Library.ServiceLoggingCategory);

                                // Only the namespace and assembly of the configured class are
                                // used; the type actually loaded is the Library interceptor beside
                                // it.
                                string[] wrapperImplementationClassParts = 
                                    _wrapperImplementationClass.Split(',');

                                // Example: "My.Ns.LibraryImpl, My.Assembly" splits at the comma;
                                // the text before the last dot, "My.Ns", gets ".Library" plus
                                // "Interceptor", giving "My.Ns.LibraryInterceptor, My.Assembly". A
                                // value with no comma or no dot throws here and ends up wrapped in
                                // LibraryException.
                                string wrapperImplementationClassName =
                                    wrapperImplementationClassParts[0].Substring(0,
                                        wrapperImplementationClassParts[0].LastIndexOf(".")) +
                                            ".Library" + requestedType + "," +
                                                wrapperImplementationClassParts[1];

                                _wrapperImplementationClassType =
                                    Type.GetType(wrapperImplementationClassName);

                                if (_wrapperImplementationClassType == null)
                                {
                                    throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Cannot load type: " + wrapperImplementationClassName);
                                }

                                #endregion

                                #region Observer Class

                                // An observer class is optional, but when one is named it must
                                // load or initialization fails.
                                if(ValueUtility.IsNotEmptyOrNullString(_observerClass))
                                {
                                    _observerClassType = Type.GetType(_observerClass);
                                    if (_observerClassType == null)
                                    {
                                        throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Cannot load type: " + _observerClass);
                                    }
                                }

                                #endregion
                                
                                Log.TraceOut(Library.ServiceLoggingCategory, stopwatch);
                                
                                _isInitialized = true;
                            }
                        }
                    }
                }

                #endregion

                Library wrapper = null;

                if(_wrapperImplementationClassType != null)
                {
                    // A new Library on every call; the loaded type needs a public parameterless
                    // constructor.
                    wrapper = (Library)Activator.CreateInstance(_wrapperImplementationClassType);
                    
                    if (ValueUtility.IsNotEmptyOrNullString(host))
                    {
                        wrapper.Host = host;
                    }
                    if(port > 0)
                    {
                        wrapper.Port = port;
                    }
                    // The observer is not yet attached while OnInit runs.
                    wrapper.OnInit(credentials);
                    if (_observerClassType != null)
                    {
                        // Created by the first instance that needs it and reused afterwards, so
                        // its state is shared by all instances.
                        if (Observer == null)
                        {
                            Observer = (AbstractLibraryObserver)Activator.CreateInstance(_observerClassType);
                        }
                        wrapper.Observer = Observer;
                    }
                }

                return wrapper;
            }
            catch (BaseException)
            {
                // Exceptions already of type BaseException pass through unchanged instead of being
                // wrapped again.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, such as a type-name parsing error or a constructor exception,
                // is logged and wrapped with ComponentInitializationError.
                Log.Error(Library.ServiceLoggingCategory, e);
                throw new LibraryException(e, ErrorCode.ComponentInitializationError);
            }
        }
    }
}
