// Stand-in for BepInEx 6 (IL2CPP): the plug-in attributes, BasePlugin under both of its namespaces,
// the chainloader, the game folder's paths, log sources and .cfg config files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName) => this.ProcessName = ProcessName;

        public string ProcessName { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2,
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        public object Instance { get; internal set; }
    }

    /// <summary>The game folder is the current directory; BepInEx's folders are under it.</summary>
    public static class Paths
    {
        public static string BepInExRootPath => Path.Combine(Directory.GetCurrentDirectory(), "BepInEx");
        public static string ConfigPath => Path.Combine(BepInExRootPath, "config");
        public static string PluginPath => Path.Combine(BepInExRootPath, "plugins");
    }
}

namespace BepInEx.IL2CPP
{
    public abstract class BasePlugin
    {
        /// <summary>
        /// Only the log source is made here, while the real BasePlugin also gives each plug-in its
        /// own Config file.
        /// </summary>
        protected BasePlugin()
        {
            Log = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        public ManualLogSource Log { get; }

        public abstract void Load();
    }

    public class IL2CPPChainloader
    {
        public static IL2CPPChainloader Instance { get; } = new IL2CPPChainloader();

        public Dictionary<string, PluginInfo> Plugins { get; } = new Dictionary<string, PluginInfo>();

        /// <summary>
        /// Loads every plug-in class of the DLLs in BepInEx/plugins, a present dependency before its
        /// dependant, each recorded in Plugins before its Load runs.
        /// </summary>
        public void Execute()
        {
            // The real chainloader skips plug-ins whose BepInProcess names another process, but
            // this one ignores BepInProcess.
            var log = new ManualLogSource("BepInEx");
            var found = new SortedDictionary<string, (Type type, BepInPlugin meta)>();
            if (Directory.Exists(Paths.PluginPath))
            {
                foreach (var file in Directory.GetFiles(Paths.PluginPath, "*.dll").OrderBy(f => f))
                {
                    foreach (var type in Assembly.LoadFrom(file).GetTypes())
                    {
                        var meta = type.GetCustomAttribute<BepInPlugin>();
                        if (meta != null && typeof(BasePlugin).IsAssignableFrom(type) && !type.IsAbstract)
                            found[meta.GUID] = (type, meta);
                    }
                }
            }

            var visiting = new HashSet<string>();
            void Load(string guid)
            {
                if (Plugins.ContainsKey(guid) || !visiting.Add(guid))
                    return;
                var (type, meta) = found[guid];
                foreach (var dependency in type.GetCustomAttributes<BepInDependency>())
                {
                    if (found.ContainsKey(dependency.DependencyGUID))
                        Load(dependency.DependencyGUID);
                    else if (dependency.Flags == BepInDependency.DependencyFlags.HardDependency)
                    {
                        log.Log(LogLevel.Error, $"Could not load [{meta.Name} {meta.Version}]: it needs {dependency.DependencyGUID}");
                        return;
                    }
                }
                log.Log(LogLevel.Info, $"Loading [{meta.Name} {meta.Version}]");
                var info = new PluginInfo { Metadata = meta };
                Plugins[guid] = info;
                try
                {
                    var plugin = (BasePlugin)Activator.CreateInstance(type);
                    info.Instance = plugin;
                    plugin.Load();
                }
                catch (Exception e)
                {
                    log.Log(LogLevel.Error, $"Error loading [{meta.Name} {meta.Version}]: {e.InnerException ?? e}");
                }
            }

            foreach (var guid in found.Keys)
                Load(guid);
            log.Log(LogLevel.Message, "Chainloader startup complete");
        }
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin : BepInEx.IL2CPP.BasePlugin
    {
    }
}

namespace BepInEx.IL2CPP.Utils.Collections
{
    /// <summary>Turns a managed sequence into the list that IL2CPP code takes.</summary>
    public static class CollectionExtensions
    {
        public static List<T> WrapToIl2Cpp<T>(this IEnumerable<T> items) => items.ToList();
    }
}

namespace BepInEx.Logging
{
    [Flags]
    public enum LogLevel
    {
        None = 0,
        Fatal = 1,
        Error = 2,
        Warning = 4,
        Message = 8,
        Info = 16,
        Debug = 32,
    }

    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }

        /// <summary>Writes to the console as BepInEx does: level, source, then the text.</summary>
        public void Log(LogLevel level, object data)
        {
            // This writes only to the console, while real BepInEx passes each message to its
            // registered log listeners, such as the disk log.
            lock (Console.Out)
                Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        internal string Section, Key, Description;
        internal object DefaultValue;
        internal abstract object BoxedValue { get; }
        internal abstract bool TrySetText(string text);
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// Setting this here does nothing else, while in real BepInEx it raises SettingChanged and,
        /// with SaveOnConfigSet on, saves the file.
        /// </summary>
        public T Value { get; set; }

        internal override object BoxedValue => Value;

        internal override bool TrySetText(string text)
        {
            try
            {
                // Convert.ChangeType cannot turn text into an enum, so an enum entry here keeps
                // its default, while real BepInEx reads enum names.
                Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// An ini-like file: "[Section]" headers, "Key = Value" lines, and comment lines that begin with
    /// '#'. Bind takes the file's value for the section and key, else the default.
    /// </summary>
    public class ConfigFile
    {
        private readonly string _path;
        private readonly bool _saveOnInit;
        private readonly Dictionary<(string, string), string> _fileValues = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            _path = configPath;
            _saveOnInit = saveOnInit;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (var raw in File.ReadAllLines(configPath))
                {
                    var line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                        section = line.Substring(1, line.Length - 2).Trim();
                    else if (line.Length > 0 && !line.StartsWith("#") && line.IndexOf('=') is var split && split > 0)
                        _fileValues[(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
                }
            }
            if (saveOnInit)
                Save();
        }

        /// <summary>
        /// Each call makes a new entry, even for a section and key already bound, while real
        /// BepInEx returns the existing entry.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, DefaultValue = defaultValue, Value = defaultValue };
            if (_fileValues.TryGetValue((section, key), out var text) && !entry.TrySetText(text))
                entry.Value = defaultValue;
            _entries.Add(entry);
            if (_saveOnInit)
                Save();
            return entry;
        }

        private static string Text(object value) => value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Only bound entries are written, so keys read from the file but never bound are lost,
        /// while real BepInEx keeps them as orphaned entries.
        /// </summary>
        public void Save()
        {
            var lines = new List<string>();
            foreach (var group in _entries.GroupBy(e => e.Section))
            {
                lines.Add($"[{group.Key}]");
                lines.Add("");
                foreach (var entry in group)
                {
                    lines.Add("## " + entry.Description);
                    lines.Add("# Setting type: " + entry.DefaultValue.GetType().Name);
                    lines.Add("# Default value: " + Text(entry.DefaultValue));
                    lines.Add($"{entry.Key} = {Text(entry.BoxedValue)}");
                    lines.Add("");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllLines(_path, lines);
        }
    }
}
