using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Ralbevel.Localization
{
    /// <summary>
    /// The program's texts in the current language. Each language is one XML file in the
    /// program's Languages folder, named after its culture (en-US.xml), whose elements are the
    /// text keys: &lt;Language&gt;&lt;IDS_KEY&gt;text&lt;/IDS_KEY&gt;&lt;/Language&gt;.
    /// </summary>
    public class TranslationManager
    {
        private const string DefaultLanguage = "en-US";

        private static readonly TranslationManager instance = new TranslationManager(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages"));

        private readonly string folder;

        private CultureInfo currentLanguage;

        private Dictionary<string, string> texts;

        private TranslationManager(string folder)
        {
            this.folder = folder;
            Languages = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.xml").Select(file => new CultureInfo(Path.GetFileNameWithoutExtension(file))).ToList()
                : new List<CultureInfo>();
            CurrentLanguage = Languages.FirstOrDefault(language => language.Name == CultureInfo.CurrentUICulture.Name)
                ?? Languages.FirstOrDefault(language => language.Name == DefaultLanguage)
                ?? new CultureInfo(DefaultLanguage);
        }

        public static TranslationManager Instance
        {
            get { return instance; }
        }

        public event EventHandler LanguageChanged;

        /// <summary>
        /// The languages that have a table.
        /// </summary>
        public IEnumerable<CultureInfo> Languages { get; }

        public CultureInfo CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                string file = Path.Combine(folder, value.Name + ".xml");
                texts = File.Exists(file)
                    ? XElement.Load(file).Elements().ToDictionary(element => element.Name.LocalName, element => element.Value)
                    : new Dictionary<string, string>();
                currentLanguage = value;
                LanguageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The text of the key; an unknown key throws KeyNotFoundException.
        /// </summary>
        public string GetString(string key)
        {
            string text;
            if (!texts.TryGetValue(key, out text))
                throw new KeyNotFoundException("No text for " + key + " in " + currentLanguage.Name + ".");
            return text;
        }

        /// <summary>
        /// The text of the key, or the key itself when it has none.
        /// </summary>
        public object Translate(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
