// Stand-in for BepInEx 5: the plugin attribute and base class, the chainloader's plugin list,
// a logger that writes to standard output, and a small reader and writer of .cfg files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Name and version are dropped here, while BepInEx keeps them on the attribute as Name and
        /// Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) { GUID = guid; }
        public string GUID { get; }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)GetType().GetCustomAttributes(typeof(BepInPlugin), false)[0];
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource();
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }

    public class PluginInfo
    {
        public BaseUnityPlugin Instance { get; set; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static readonly Dictionary<string, PluginInfo> PluginInfos = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public void LogInfo(object data) { Console.WriteLine("[Info] " + data); }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
        public string Section { get; }
        public string Key { get; }

        public override bool Equals(object o)
        {
            var d = o as ConfigDefinition;
            return d != null && d.Section == Section && d.Key == Key;
        }

        public override int GetHashCode() { return (Section + "\n" + Key).GetHashCode(); }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// A plain property here, so setting Value only stores it, whereas in BepInEx a set raises
        /// SettingChanged and saves the file when SaveOnConfigSet is on.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigFile
    {
        readonly string path;
        // Bound settings: the definition, its description and its value as text.
        readonly List<Tuple<ConfigDefinition, string, Func<string>>> bound = new List<Tuple<ConfigDefinition, string, Func<string>>>();

        // Settings read from the file that no Bind has claimed.
        Dictionary<ConfigDefinition, string> OrphanedEntries { get; } = new Dictionary<ConfigDefinition, string>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && eq > 0)
                    OrphanedEntries[new ConfigDefinition(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var def = new ConfigDefinition(section, key);
            var entry = new ConfigEntry<T> { Value = defaultValue };
            string text;
            if (OrphanedEntries.TryGetValue(def, out text))
            {
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                OrphanedEntries.Remove(def);
            }
            bound.Add(Tuple.Create(def, description, (Func<string>)(() => Text(entry.Value))));
            Save();
            return entry;
        }

        static string Text(object value)
        {
            return value is bool ? value.ToString().ToLowerInvariant() : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // Writes each section's bound settings, then the unclaimed ones.
        public void Save()
        {
            // Each setting gets only its description and value, without the header, setting type
            // and default value lines that BepInEx writes into a .cfg.
            var lines = bound.Select(b => Tuple.Create(b.Item1, "# " + b.Item2 + "\n" + b.Item1.Key + " = " + b.Item3()))
                .Concat(OrphanedEntries.Select(o => Tuple.Create(o.Key, o.Key.Key + " = " + o.Value)));
            var text = string.Join("\n", lines.GroupBy(l => l.Item1.Section)
                .Select(g => "[" + g.Key + "]\n\n" + string.Join("\n\n", g.Select(l => l.Item2)) + "\n"));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
    }
}
