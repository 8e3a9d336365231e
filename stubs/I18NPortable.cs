// Stand-in for I18NPortable (not served by the registry): reads the locale files `Locales/<code>.txt`
// (lines `key = value`) embedded in the assembly given to Init, and translates keys with their arguments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace I18NPortable
{
    public interface II18N
    {
        string Locale { get; set; }

        II18N SetFallbackLocale(string locale);

        II18N SetThrowWhenKeyNotFound(bool enabled);

        II18N SetLogger(Action<string> logger);

        II18N Init(Assembly hostAssembly);

        string Translate(string key, params object[] args);
    }

    public class I18N : II18N
    {
        public static II18N Current { get; } = new I18N();

        private readonly Dictionary<string, Dictionary<string, string>> _locales = new Dictionary<string, Dictionary<string, string>>();
        private string _locale;
        private string _fallbackLocale;
        private bool _throwWhenKeyNotFound;
        private Action<string> _logger = _ => { };

        public string Locale
        {
            get => _locale;
            set => _locale = value != null && _locales.ContainsKey(value) ? value : _fallbackLocale;
        }

        public II18N SetFallbackLocale(string locale)
        {
            _fallbackLocale = locale;
            return this;
        }

        public II18N SetThrowWhenKeyNotFound(bool enabled)
        {
            _throwWhenKeyNotFound = enabled;
            return this;
        }

        public II18N SetLogger(Action<string> logger)
        {
            _logger = logger;
            return this;
        }

        public II18N Init(Assembly hostAssembly)
        {
            _locales.Clear();
            foreach (var name in hostAssembly.GetManifestResourceNames())
            {
                var match = Regex.Match(name, @"\.Locales\.(\w+)\.txt$");
                if (!match.Success)
                    continue;

                var texts = new Dictionary<string, string>();
                using (var reader = new StreamReader(hostAssembly.GetManifestResourceStream(name)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var separator = line.IndexOf('=');
                        if (separator > 0 && !line.StartsWith("#"))
                            texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }

                _locales[match.Groups[1].Value] = texts;
            }

            Locale = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return this;
        }

        public string Translate(string key, params object[] args)
        {
            if (_locale == null || !_locales[_locale].TryGetValue(key, out var text))
            {
                if (_throwWhenKeyNotFound)
                    throw new KeyNotFoundException($"I18N: '{key}' is not in locale '{_locale}'");

                _logger($"I18N: '{key}' is not in locale '{_locale}'");
                return key;
            }

            return args.Length > 0 ? string.Format(text, args) : text;
        }
    }

    public static class I18NExtensions
    {
        public static string Translate(this string key, params object[] args) => I18N.Current.Translate(key, args);
    }
}
