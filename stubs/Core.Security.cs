// Stand-in for the framework's security (BrariVan.Core.Security) and for the sign-in service behind
// BrariVan.Core.Credential: credentials are a user name and the operations granted to it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrariVan.Core.Configuration;
using BrariVan.Core.Security;

namespace BrariVan.Core.Security
{
    public enum SecurableOperationPermission
    {
        None
    }

    public class SecurableOperation
    {
        public SecurableOperation(string domain, string name, string text, SecurableOperationPermission permission)
        {
            Domain = domain;
            Name = name;
            Text = text;
            Permission = permission;
        }

        public string Domain { get; private set; }
        public string Name { get; private set; }
        public string Text { get; private set; }
        public SecurableOperationPermission Permission { get; private set; }
    }

    /// <summary>
    /// A component's securable operations; the display texts come from the metadata.
    /// </summary>
    public class ComponentSecurableOperations
    {
        private readonly List<SecurableOperation> _operations = new List<SecurableOperation>();

        protected static Metadata Localizer
        {
            get { return Metadata.Current; }
        }

        public ReadOnlyCollection<SecurableOperation> Operations
        {
            get { return _operations.AsReadOnly(); }
        }

        protected static SecurableOperation CreateOperation(string domain, string name, string text, SecurableOperationPermission permission)
        {
            return new SecurableOperation(domain, name, text, permission);
        }

        protected void AddOperation(SecurableOperation operation)
        {
            _operations.Add(operation);
        }
    }
}

namespace BrariVan.Core.Credential
{
    public class SecurityCredentials
    {
        private readonly List<SecurableOperation> _granted;

        public SecurityCredentials(string userName, params SecurableOperation[] granted)
        {
            UserName = userName;
            _granted = new List<SecurableOperation>(granted);
        }

        public string UserName { get; private set; }

        public bool IsGranted(SecurableOperation operation)
        {
            return _granted.Contains(operation);
        }
    }
}
