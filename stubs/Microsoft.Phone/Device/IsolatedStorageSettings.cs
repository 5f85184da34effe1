// Stand-in for Windows Phone: System.IO.IsolatedStorage.IsolatedStorageSettings, kept as JSON in the real isolated store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions();
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(FileName))
                {
                    using (Stream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                    {
                        values = JsonSerializer.Deserialize<Dictionary<string, string>>(stream, options);
                    }
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ??= new IsolatedStorageSettings(); }
        }

        /// <summary>
        /// Setter only in this stub; values go in as JSON text, so TryGetValue hands back a new
        /// deserialized copy, whereas the real settings return the stored object itself.
        /// </summary>
        public object this[string key]
        {
            set { values[key] = JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), options); }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default(T);
            if (!values.TryGetValue(key, out string json))
            {
                return false;
            }
            value = JsonSerializer.Deserialize<T>(json, options);
            return true;
        }

        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
            {
                JsonSerializer.Serialize(stream, values, options);
            }
        }
    }
}
