// Stand-in for BepInEx, the game's mod loader (BepInEx, BepInEx.Configuration): the plugin base
// class, its attributes, and the config file at BepInEx/config/<plugin GUID>.cfg under the working folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Name and Version are dropped in this stub; BepInEx keeps both on the attribute.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; }
        public string GUID { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        /// <summary>
        /// The dependency is ignored here; BepInEx uses it to load this plugin after the one it
        /// names.
        /// </summary>
        public BepInDependency(string DependencyGUID) { }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            string guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine("BepInEx", "config", guid + ".cfg"), true);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value here only changes this object; in BepInEx it raises SettingChanged and can
        /// save the file.
        /// </summary>
        public T Value { get; set; }
    }

    // A value the user wrote in the file wins; a missing one is written with its default and description.
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string section, string key), string> written = new Dictionary<(string, string), string>();
        private readonly List<string> lines = new List<string>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                lines.Add(raw);
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains("="))
                    written[(section, line.Substring(0, line.IndexOf('=')).Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (written.TryGetValue((section, key), out string value))
                return new ConfigEntry<T> { Value = (T)Convert.ChangeType(value, typeof(T)) };
            string text = defaultValue is bool b ? (b ? "true" : "false") : defaultValue.ToString();
            lines.AddRange(new[] { "", "[" + section + "]", "", "## " + description, "# Setting type: " + typeof(T).Name,
                "# Default value: " + text, key + " = " + text });
            written[(section, key)] = text;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines.SkipWhile(string.IsNullOrEmpty));
            return new ConfigEntry<T> { Value = defaultValue };
        }
    }
}
