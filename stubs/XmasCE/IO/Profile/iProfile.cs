// Stand-in for the outside framework's XmasCE.IO.Profile.iProfile: a settings file in INI form
// ([Section] then Key=Value lines), read on each call and written back on each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace XmasCE.IO.Profile
{
    public class iProfile
    {
        private static readonly object FileLock = new object();
        private readonly string path;

        public iProfile(string path)
        {
            this.path = path;
        }

        public string GetValue(string section, string key)
        {
            return GetValue(section, key, null) ?? string.Empty;
        }

        /// <summary>
        /// The value of the key in the section; where the file, section or key is missing, the
        /// default, which is written into the file as the key's value.
        /// </summary>
        public string GetValue(string section, string key, string defaultValue)
        {
            lock (FileLock)
            {
                string value;
                List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections = Read();
                List<KeyValuePair<string, string>> entries = Find(sections, section);
                if (entries != null && TryFind(entries, key, out value))
                    return value;
                if (!string.IsNullOrEmpty(defaultValue))
                    SetValue(section, key, defaultValue);
                return defaultValue;
            }
        }

        /// <summary>Writes the value (its ToString) under the section and key; false where the file can't be written.</summary>
        public bool SetValue(string section, string key, object value)
        {
            lock (FileLock)
            {
                try
                {
                    List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections = Read();
                    List<KeyValuePair<string, string>> entries = Find(sections, section);
                    if (entries == null)
                    {
                        entries = new List<KeyValuePair<string, string>>();
                        sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(section, entries));
                    }
                    string text = value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    int index = entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
                    if (index >= 0)
                        entries[index] = new KeyValuePair<string, string>(key, text);
                    else
                        entries.Add(new KeyValuePair<string, string>(key, text));
                    Write(sections);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        public string[] GetSections()
        {
            lock (FileLock)
            {
                return Read().ConvertAll(s => s.Key).ToArray();
            }
        }

        /// <summary>The value of a key in a "Key=Value;Key=Value" list; empty where it is missing.</summary>
        public static string GetValueFrom(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            foreach (string pair in text.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && string.Equals(pair.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return pair.Substring(eq + 1).Trim();
            }
            return string.Empty;
        }

        private static List<KeyValuePair<string, string>> Find(List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections, string section)
        {
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in sections)
            {
                if (string.Equals(s.Key, section, StringComparison.OrdinalIgnoreCase))
                    return s.Value;
            }
            return null;
        }

        private static bool TryFind(List<KeyValuePair<string, string>> entries, string key, out string value)
        {
            foreach (KeyValuePair<string, string> e in entries)
            {
                if (string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    value = e.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        private List<KeyValuePair<string, List<KeyValuePair<string, string>>>> Read()
        {
            var sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
            if (!File.Exists(path))
                return sections;
            List<KeyValuePair<string, string>> current = null;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new List<KeyValuePair<string, string>>();
                    sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(line.Substring(1, line.Length - 2), current));
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current != null && eq > 0)
                    current.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
            }
            return sections;
        }

        private void Write(List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in sections)
            {
                text.Append('[').Append(s.Key).Append(']').AppendLine();
                foreach (KeyValuePair<string, string> e in s.Value)
                    text.Append(e.Key).Append('=').Append(e.Value).AppendLine();
                text.AppendLine();
            }
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
        }
    }
}
