// Stand-in for CodingSeb.Localization: Loc keeps the texts of every loaded language and returns
// the text of an id in the current (or a given) language, falling back to the default text. A change
// of CurrentLanguage is told through PropertyChanged, so bindings on it compute their texts again.
using System.Collections.Generic;
using System.ComponentModel;
using CodingSeb.Localization.Loaders;

namespace CodingSeb.Localization
{
    public class Loc : INotifyPropertyChanged
    {
        private readonly Dictionary<string, Dictionary<string, string>> _texts = new();

        public static Loc Instance { get; } = new Loc();

        private string _currentLanguage = "en";

        public event PropertyChangedEventHandler PropertyChanged;

        public string CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                if (_currentLanguage == value) return;
                _currentLanguage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentLanguage)));
            }
        }

        public static string Tr(string textId, string defaultText = null, string languageId = null)
        {
            lock (Instance._texts)
            {
                return Instance._texts.TryGetValue(languageId ?? Instance.CurrentLanguage, out var texts)
                       && textId != null && texts.TryGetValue(textId, out var text)
                    ? text
                    : defaultText ?? textId;
            }
        }

        internal void Add(string languageId, string textId, string text)
        {
            lock (_texts)
            {
                if (!_texts.TryGetValue(languageId, out var texts)) _texts[languageId] = texts = new Dictionary<string, string>();
                texts[textId] = text;
            }
        }
    }

    /// <summary>Where the file loaders put what they read.</summary>
    public class LocalizationLoader
    {
        public static LocalizationLoader Instance { get; } = new LocalizationLoader();

        public List<JsonFileLoader> FileLanguageLoaders { get; } = new();

        internal void AddTranslation(string textId, string languageId, string text) => Loc.Instance.Add(languageId, textId, text);
    }
}
