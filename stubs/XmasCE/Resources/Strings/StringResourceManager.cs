// Stand-in for the outside framework's XmasCE.Resources.Strings.StringResourceManager: reads the
// language files <root>/<LangName>.xml, laid out as
//   <Language LangName="en-US" EnglishName="English" NativeName="English" IsSystematic="true">
//     <String Name="Key">Text</String>
//   </Language>
using System;
using System.IO;
using System.Xml;

namespace XmasCE.Resources.Strings
{
    public class StringResourceManager
    {
        private readonly string rootPath;

        public StringResourceManager(string rootPath)
        {
            this.rootPath = rootPath;
        }

        public StringResource CurrentStringResource { get; private set; }

        /// <summary>The text of a key in the current language; the key itself where it has none.</summary>
        public string GetString(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            string text;
            if (CurrentStringResource != null && CurrentStringResource.Strings.TryGetValue(name, out text))
                return text;
            return name;
        }

        public void SetCurrentLanguage(string langName)
        {
            StringResource resource = Load(langName, true);
            if (!StringResource.IsNullOrEmpty(resource))
                CurrentStringResource = resource;
        }

        /// <summary>The names of a language file, without its strings.</summary>
        public StringResource LoadStringResourceInfo(string langName)
        {
            return Load(langName, false);
        }

        private StringResource Load(string langName, bool withStrings)
        {
            string file = Path.Combine(rootPath, langName + ".xml");
            if (string.IsNullOrEmpty(langName) || !File.Exists(file))
                return StringResource.Empty;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement root = doc.DocumentElement;
            StringResource resource = new StringResource
            {
                LangName = root.GetAttribute("LangName"),
                EnglishName = root.GetAttribute("EnglishName"),
                NativeName = root.GetAttribute("NativeName"),
                IsSystematic = string.Equals(root.GetAttribute("IsSystematic"), "true", StringComparison.OrdinalIgnoreCase)
            };
            if (withStrings)
            {
                foreach (XmlElement item in root.GetElementsByTagName("String"))
                    resource.Strings[item.GetAttribute("Name")] = item.InnerText;
            }
            return resource;
        }
    }
}
