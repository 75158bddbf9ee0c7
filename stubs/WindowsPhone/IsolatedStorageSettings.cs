// Stand-in for the Windows Phone SDK's IsolatedStorageSettings: the app's settings, kept in a file
// of the app's isolated store (.NET's own IsolatedStorageFile), read at first use and written on
// every change, so that they survive a restart of the app.
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings.xml";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    applicationSettings.Read();
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            // Writes the file on every set, where the phone's class keeps changes in memory until
            // Save is called or the app closes.
            set { values[key] = value; Write(); }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>
        /// Throws ArgumentException where the key is there, as on the phone.
        /// </summary>
        public void Add(string key, object value)
        {
            values.Add(key, value);
            Write();
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object found;
            if (values.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Clear()
        {
            values.Clear();
            Write();
        }

        private void Read()
        {
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!storage.FileExists(FileName))
                {
                    return;
                }
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName, FileMode.Open, storage))
                {
                    foreach (XElement setting in XElement.Load(stream).Elements())
                    {
                        Type type = Type.GetType(setting.Attribute("Type").Value, true);
                        // Only enums and values that Convert.ChangeType can make from a string
                        // come back here; the phone's class serializes values with data contracts.
                        values[setting.Attribute("Key").Value] = type.IsEnum
                            ? Enum.Parse(type, setting.Value)
                            : Convert.ChangeType(setting.Value, type, CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        private void Write()
        {
            XElement settings = new XElement("Settings");
            foreach (KeyValuePair<string, object> pair in values)
            {
                settings.Add(new XElement("Setting", new XAttribute("Key", pair.Key),
                    new XAttribute("Type", pair.Value.GetType().AssemblyQualifiedName),
                    Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            }
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(FileName, FileMode.Create, storage))
                {
                    settings.Save(stream);
                }
            }
        }
    }
}
