// Stand-in for the framework's configuration and metadata (BrariVan.Core.Configuration): settings
// and metadata are XML files beside the program; saved sections are written there too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// Named key/value settings.
    /// </summary>
    public class ConfigurationSection : Dictionary<string, string>
    {
        public ConfigurationSection(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// The default section is the file "component.config" shipped with the component; the local and
    /// remote sections are saved as "component.local.config" and "component.remote.config".
    /// </summary>
    public static class RampComponentConfiguration
    {
        public static ConfigurationSection GetComponentConfigurationDefault(string componentName)
        {
            ConfigurationSection section = Read(componentName, ".config");
            if (section == null)
            {
                throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "No file " + componentName + ".config");
            }
            return section;
        }

        public static ConfigurationSection GetComponentConfiguration(string componentName)
        {
            return Read(componentName, ".local.config") ?? GetComponentConfigurationDefault(componentName);
        }

        public static ConfigurationSection GetComponentRemoteConfiguration(string componentName)
        {
            return Read(componentName, ".remote.config") ?? new ConfigurationSection(componentName);
        }

        public static void SaveComponentConfiguration(string componentName, ConfigurationSection section)
        {
            Write(componentName, ".local.config", section);
        }

        public static void SaveComponentRemoteConfiguration(string componentName, ConfigurationSection section)
        {
            Write(componentName, ".remote.config", section);
        }

        private static string PathOf(string componentName, string suffix)
        {
            return Path.Combine(AppContext.BaseDirectory, componentName + suffix);
        }

        private static ConfigurationSection Read(string componentName, string suffix)
        {
            string path = PathOf(componentName, suffix);
            if (!File.Exists(path))
            {
                return null;
            }
            ConfigurationSection section = new ConfigurationSection(componentName);
            foreach (XElement setting in XDocument.Load(path).Root.Elements("add"))
            {
                section[(string)setting.Attribute("key")] = (string)setting.Attribute("value");
            }
            return section;
        }

        private static void Write(string componentName, string suffix, ConfigurationSection section)
        {
            XElement root = new XElement("section", new XAttribute("name", componentName));
            foreach (KeyValuePair<string, string> setting in section)
            {
                root.Add(new XElement("add", new XAttribute("key", setting.Key), new XAttribute("value", setting.Value ?? "")));
            }
            root.Save(PathOf(componentName, suffix));
        }
    }

    /// <summary>
    /// Reads the component's settings by key, from its current configuration on every read.
    /// </summary>
    public class OtherComponentConfiguration
    {
        private readonly string _componentName;

        public OtherComponentConfiguration(string componentName)
        {
            _componentName = componentName;
        }

        public string this[string key]
        {
            get
            {
                string value;
                return RampComponentConfiguration.GetComponentConfiguration(_componentName).TryGetValue(key, out value) ? value : null;
            }
        }
    }

    public class ComponentDeploymentSpec : OtherComponentConfiguration
    {
        public ComponentDeploymentSpec(string componentName) : base(componentName)
        {
        }

        public string ImplementationClass
        {
            get { return this["ImplementationClass"]; }
        }

        public string ObserverClass
        {
            get { return this["ObserverClass"]; }
        }
    }

    [Serializable]
    public class ConfigurationException : BaseException
    {
        public ConfigurationException(ErrorCode code, params object[] parameters) : base(code, parameters)
        {
        }
    }

    public static class ConfigurationErrorCode
    {
        public static readonly ErrorCode ConfigurationBoostrapError = new ErrorCode("ConfigurationBoostrapError", "Configuration bootstrap error: {0}");
    }

    /// <summary>
    /// Metadata entries by id from Metadata.xml beside the program: the indexer gives an entry's
    /// display text, GetDefaultValue its default value.
    /// </summary>
    public class Metadata
    {
        private static Metadata _current;
        private readonly Dictionary<int, XElement> _entries = new Dictionary<int, XElement>();

        private Metadata(string path)
        {
            foreach (XElement entry in XDocument.Load(path).Root.Elements("entry"))
            {
                _entries[(int)entry.Attribute("id")] = entry;
            }
        }

        public static Metadata Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new Metadata(Path.Combine(AppContext.BaseDirectory, "Metadata.xml"));
                }
                return _current;
            }
        }

        public string this[int id]
        {
            get { return (string)_entries[id].Attribute("text"); }
        }

        public string GetDefaultValue(int id)
        {
            return (string)_entries[id].Attribute("default");
        }
    }
}
