// Stand-in for the Xamarin.Essentials package's netstandard build, used because that build throws off-device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The phone's storage for SecureStorage and Preferences: one JSON file, essentials.json, in
    /// the folder named by SYLEMEX_PHONE_DATA (a folder under the temp folder when unset), holding
    /// {"SecureStorage": {key: value}, "Preferences": {key: value}}. Every call reads the file
    /// anew, so a restarted app, or a test that resets the folder, sees what is on disk.
    /// </summary>
    internal static class PhoneStore
    {
        internal const string SecureStorageSection = "SecureStorage";
        internal const string PreferencesSection = "Preferences";

        private static readonly object _lock = new object();
        private static readonly DataContractJsonSerializer _serializer = new DataContractJsonSerializer(
            typeof(Dictionary<string, Dictionary<string, string>>),
            new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

        internal static string Get(string section, string key)
        {
            lock (_lock)
            {
                return Read().TryGetValue(section, out var values) && values.TryGetValue(key, out var value)
                    ? value
                    : null;
            }
        }

        /// <summary>Stores the value; null removes the key.</summary>
        internal static void Set(string section, string key, string value)
        {
            lock (_lock)
            {
                var sections = Read();
                if (!sections.TryGetValue(section, out var values))
                {
                    values = new Dictionary<string, string>();
                    sections[section] = values;
                }

                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }

                Write(sections);
            }
        }

        private static string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("SYLEMEX_PHONE_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "sylemex-phone");
                }

                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "essentials.json");
            }
        }

        private static Dictionary<string, Dictionary<string, string>> Read()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, Dictionary<string, string>>();
            }

            using (var stream = File.OpenRead(path))
            {
                if (stream.Length == 0)
                {
                    return new Dictionary<string, Dictionary<string, string>>();
                }

                return (Dictionary<string, Dictionary<string, string>>)_serializer.ReadObject(stream)
                    ?? new Dictionary<string, Dictionary<string, string>>();
            }
        }

        private static void Write(Dictionary<string, Dictionary<string, string>> sections)
        {
            var path = FilePath;
            var temp = path + ".tmp";
            using (var stream = File.Create(temp))
            {
                _serializer.WriteObject(stream, sections);
            }

            if (File.Exists(path))
            {
                File.Delete(path);
            }

            File.Move(temp, path);
        }
    }
}
