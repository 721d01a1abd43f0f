// Stand-in for the component framework (BrariVan.Framework.Component) and its error handling
// (BrariVan.Framework.ErrorHandling): the members this component calls.
using System;
using System.Runtime.Serialization;

namespace BrariVan.Framework.Component
{
    public interface IComponent {}

    public interface IFrameworkComponent {}

    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentNameAttribute : Attribute
    {
        public ComponentNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentTypeAttribute : Attribute
    {
        public ComponentTypeAttribute(string type)
        {
            Type = type;
        }

        public string Type { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ComponentMethodTypeAttribute : Attribute
    {
        public ComponentMethodTypeAttribute(string methodType)
        {
            MethodType = methodType;
        }

        public string MethodType { get; private set; }
    }

    public enum ComponentInstanceType
    {
        WrapperImplementation,
        Interceptor
    }

    public class InstanceInformation
    {
        public string ComponentName { get; set; }
        public string Host { get; set; }
        public int ProcessId { get; set; }
    }
}

namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// An error condition and the format of its message.
    /// </summary>
    [Serializable]
    public class ErrorCode
    {
        public static readonly ErrorCode ComponentInitializationError = new ErrorCode("ComponentInitializationError", "The component could not be initialized.");
        public static readonly ErrorCode OperationNotGranted = new ErrorCode("OperationNotGranted", "The caller is not granted the {0} operation.");
        public static readonly ErrorCode AlreadyCheckedOut = new ErrorCode("AlreadyCheckedOut", "Item {0} is already checked out by {1}.");
        public static readonly ErrorCode NotCheckedOut = new ErrorCode("NotCheckedOut", "Item {0} is not checked out.");

        public ErrorCode(string name, string format)
        {
            Name = name;
            Format = format;
        }

        public string Name { get; private set; }
        public string Format { get; private set; }
    }

    [Serializable]
    public class BaseException : Exception
    {
        public BaseException()
        {
        }

        public BaseException(ErrorCode code, params object[] parameters)
            : base(string.Format(code.Format, parameters))
        {
            Code = code;
        }

        public BaseException(Exception wrappedException, ErrorCode code, params object[] parameters)
            : base(string.Format(code.Format, parameters), wrappedException)
        {
            Code = code;
        }

        public BaseException(Exception wrappedException)
            : base(wrappedException.Message, wrappedException)
        {
        }

        protected BaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ErrorCode Code { get; private set; }
    }
}
