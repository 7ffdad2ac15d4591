using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace SFQoL
{
    // Config plumbing shared by the feature plugins.
    internal static class QolConfig
    {
        // An on/off switch for a feature.
        public static ConfigEntry<bool> Enabled(ConfigFile config, string section, string description)
        {
            // Defaults to on; the key is always "Enabled" in the given section.
            return config.Bind(section, "Enabled", true, description);
        }

        // Settings in the file that no binding has claimed, as text.
        static Dictionary<ConfigDefinition, string> Orphans(ConfigFile config)
        {
            // OrphanedEntries is not public, so it is read through Traverse; null when it can't be
            // read.
            return Traverse.Create(config).Property("OrphanedEntries").GetValue<Dictionary<ConfigDefinition, string>>();
        }

        public static string Old(ConfigFile config, string section, string key)
        {
            Dictionary<ConfigDefinition, string> orphans = Orphans(config);
            string value;
            return orphans != null && orphans.TryGetValue(new ConfigDefinition(section, key), out value) ? value : null;
        }

        public static void SetOld(ConfigFile config, string section, string key, string value)
        {
            Dictionary<ConfigDefinition, string> orphans = Orphans(config);
            if (orphans != null) orphans[new ConfigDefinition(section, key)] = value;
        }

        // Drop the unclaimed settings and save the file, if there were any.
        public static void DropOld(ConfigFile config)
        {
            Dictionary<ConfigDefinition, string> orphans = Orphans(config);
            // With nothing to drop, the file is not rewritten.
            if (orphans == null || orphans.Count == 0) return;
            orphans.Clear();
            config.Save();
        }

    }
}
