// Stand-in for Plugin.Settings (Xam.Plugins.Settings, generic API), not served: the values are kept in
// a JSON file in the device's data directory (settings.json, or <fileName>.json), so they survive a
// restart of the app.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;
using Stubs.Device;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null);
        bool AddOrUpdateValue<T>(string key, T value, string fileName = null);
        void Remove(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static readonly Lazy<ISettings> implementation = new Lazy<ISettings>(() => new SettingsImplementation());

        public static ISettings Current => implementation.Value;

        /// <summary>The file that holds the settings of the given file name (null: the app's default file).</summary>
        public static string FilePath(string fileName = null)
        {
            return Path.Combine(DeviceState.DataDirectory, (string.IsNullOrEmpty(fileName) ? "settings" : fileName) + ".json");
        }
    }

    class SettingsImplementation : ISettings
    {
        static readonly object sync = new object();

        public T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null)
        {
            lock (sync)
            {
                var values = Load(fileName);
                if (!values.TryGetValue(key, out var token) || token.Type == JTokenType.Null)
                    return defaultValue;
                try
                {
                    return token.ToObject<T>();
                }
                catch (Exception)
                {
                    // A value stored with another type reads as not set, as with the platform stores.
                    return defaultValue;
                }
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value, string fileName = null)
        {
            lock (sync)
            {
                var values = Load(fileName);
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save(fileName, values);
                return true;
            }
        }

        public void Remove(string key, string fileName = null)
        {
            lock (sync)
            {
                var values = Load(fileName);
                if (values.Remove(key))
                    Save(fileName, values);
            }
        }

        static JObject Load(string fileName)
        {
            var path = CrossSettings.FilePath(fileName);
            if (!File.Exists(path))
                return new JObject();
            return JObject.Parse(File.ReadAllText(path));
        }

        static void Save(string fileName, JObject values)
        {
            var path = CrossSettings.FilePath(fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, values.ToString(Formatting.Indented));
            if (File.Exists(path))
                File.Replace(temp, path, null);
            else
                File.Move(temp, path);
        }
    }
}
