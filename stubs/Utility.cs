// Stand-in for the framework's utilities (BrariVan.Utility.*): value checks, a stopwatch, logging
// to standard error, and the DAO method attribute.
using System;

namespace BrariVan.Utility.Common
{
    public static class ValueUtility
    {
        public static bool IsEmptyOrNullString(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmptyOrNullString(string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }

    public class Stopwatch
    {
        private readonly System.Diagnostics.Stopwatch _watch = System.Diagnostics.Stopwatch.StartNew();

        public long ElapsedMilliseconds
        {
            get { return _watch.ElapsedMilliseconds; }
        }
    }
}

namespace BrariVan.Utility.Common.Logging
{
    public class LoggingCategory
    {
        public LoggingCategory(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public static class Log
    {
        public static Stopwatch TraceIn(LoggingCategory category)
        {
            Write(category, "TRACE", "in");
            return new Stopwatch();
        }

        public static void TraceOut(LoggingCategory category, Stopwatch stopwatch)
        {
            Write(category, "TRACE", "out after " + stopwatch.ElapsedMilliseconds + " ms");
        }

        public static void Error(LoggingCategory category, Exception exception)
        {
            Write(category, "ERROR", exception.ToString());
        }

        public static void Warn(LoggingCategory category, string message)
        {
            Write(category, "WARN", message);
        }

        private static void Write(LoggingCategory category, string level, string message)
        {
            Console.Error.WriteLine(level + " [" + category.Name + "] " + message);
        }
    }
}

namespace BrariVan.Utility.CodeGeneration
{
    /// <summary>
    /// Ties a data-access method to the component member of the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DAOMethodAttribute : Attribute
    {
        public DAOMethodAttribute(string component, string daoMethod, string member)
        {
            Component = component;
            DAOMethod = daoMethod;
            Member = member;
        }

        public string Component { get; private set; }
        public string DAOMethod { get; private set; }
        public string Member { get; private set; }
    }
}
