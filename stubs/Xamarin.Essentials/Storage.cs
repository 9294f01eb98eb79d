// Stand-in for Xamarin.Essentials FileSystem, Preferences and SecureStorage: values kept in JSON files in the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// AppDataDirectory can be set here, while Essentials exposes it read-only; setting it moves
    /// every store below to another folder.
    /// </summary>
    public static class FileSystem
    {
        /// <summary>
        /// The app's data folder: LocalApplicationData/BeldaRo (~/.local/share/BeldaRo) unless set, e.g. by a test.
        /// </summary>
        public static string AppDataDirectory { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BeldaRo");
    }

    /// <summary>
    /// Key/value preferences kept in preferences.json; a missing key gives the default.
    /// </summary>
    public static class Preferences
    {
        private const string FileName = "preferences.json";

        public static string Get(string key, string defaultValue)
        {
            return KeyValueFile.Read(FileName, key) ?? defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            return bool.TryParse(KeyValueFile.Read(FileName, key), out bool value) ? value : defaultValue;
        }

        public static int Get(string key, int defaultValue)
        {
            return int.TryParse(KeyValueFile.Read(FileName, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            KeyValueFile.Write(FileName, key, value);
        }

        public static void Set(string key, bool value)
        {
            KeyValueFile.Write(FileName, key, value.ToString());
        }

        public static void Set(string key, int value)
        {
            KeyValueFile.Write(FileName, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Set(string key, long value)
        {
            KeyValueFile.Write(FileName, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void Set(string key, DateTime value)
        {
            KeyValueFile.Write(FileName, key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
        }

        public static void Remove(string key)
        {
            KeyValueFile.Write(FileName, key, null);
        }
    }

    /// <summary>
    /// Secrets kept in secure_storage.json (not encrypted here).
    /// </summary>
    public static class SecureStorage
    {
        private const string FileName = "secure_storage.json";

        /// <summary>
        /// Values are read back as plain text from JSON, while Essentials keeps them encrypted with
        /// the platform's key store.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(KeyValueFile.Read(FileName, key));
        }

        public static Task SetAsync(string key, string value)
        {
            KeyValueFile.Write(FileName, key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            bool had = KeyValueFile.Read(FileName, key) != null;
            KeyValueFile.Write(FileName, key, null);
            return had;
        }
    }

    /// <summary>
    /// A JSON object of strings in a file of FileSystem.AppDataDirectory, read and written on each call.
    /// </summary>
    internal static class KeyValueFile
    {
        private static readonly object Gate = new object();

        public static string Read(string fileName, string key)
        {
            lock (Gate)
            {
                return Load(fileName).TryGetValue(key, out string value) ? value : null;
            }
        }

        /// <summary>
        /// Stores the value; null removes the key.
        /// </summary>
        public static void Write(string fileName, string key, string value)
        {
            lock (Gate)
            {
                Dictionary<string, string> values = Load(fileName);
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                Directory.CreateDirectory(FileSystem.AppDataDirectory);
                File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, fileName), JsonSerializer.Serialize(values));
            }
        }

        private static Dictionary<string, string> Load(string fileName)
        {
            string path = Path.Combine(FileSystem.AppDataDirectory, fileName);
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }
    }
}
