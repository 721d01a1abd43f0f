using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Library;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Credential;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.Configuration;

namespace BrariVan.Business.Library
{
    /// <summary>
    /// Serializable, with the protected serialization constructor below, so it can cross remoting
    /// or AppDomain boundaries.
    /// </summary>
    [Serializable]
    [DebuggerNonUserCode]
    public class LibraryException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the 'LibraryException' class
        /// </summary>
        public LibraryException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the 'LibraryException' class.
        /// </summary>
        /// <param name="code">The error code object for specific error conditions within the 'LibraryException'.</param>
        /// <param name="parameters">Additional objects to be included within the error message.</param>
        public LibraryException(ErrorCode code, params object[] parameters)
            : base(code, parameters)
        {
        }

        /// <summary>
        /// Initializes a new instance of the 'LibraryException' class.
        /// </summary>
        /// <param name="wrappedException">The exception that originally caused this error to be thrown.</param>
        /// <param name="code">The error code object for specific error conditions within the 'LibraryException'.</param>
        /// <param name="parameters">Additional objects to be included within the error message.</param>
        public LibraryException(Exception wrappedException, ErrorCode code, params object[] parameters)
            : base(wrappedException, code, parameters)
        {
        }

        /// <summary>
        /// Initializes a new instance of the 'LibraryException' class.
        /// </summary>
        /// <param name="wrappedException">The exception that originally caused this error to be thrown.</param>
        public LibraryException(Exception wrappedException)
            : base(wrappedException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected LibraryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
