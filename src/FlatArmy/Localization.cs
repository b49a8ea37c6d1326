/*
 * Localized strings keyed by name. An XML node of entries is loaded, and each entry carries key
 * and language attributes. L is a static facade over one shared Localization instance: Init
 * creates it, Load stores the XML and applies English and then the requested language, and _ and T
 * look up keys. Because the dictionary is never cleared, English text and the built-in defaults
 * stay in place for any key the requested language lacks.
 */
namespace DalriVex.FlatArmy {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public class L {
        public static Localization Localization { get; private set; }

        public static void Init() {
            // Creates the instance only once; repeated calls keep existing strings.
            if (Localization == null) Localization = new Localization();
        }

        public static void Load(string language, XmlNode resultNode) {
            Localization.Load(resultNode);
            // English goes in first so that its entries act as fallbacks for keys the chosen
            // language does not define.
            Localization.SwitchToLocale("English");
            Localization.SwitchToLocale(language);
        }

        public static string _(string key, params object[] args) {
            if (Localization == null) {
                throw new Exception("You must initialize Localization first by calling Init() method.");
            }
            // The localized text is used as a format string, so placeholders such as {0} are
            // filled from args.
            return string.Format(Localization.GetString(key), args);
        }

        public static Texture T(string key) {
            if (Localization == null) {
                throw new Exception("You must initialize Localization first by calling Init() method.");
            }
            // The localized value is treated as a Resources path, so textures can differ per
            // language. A result that is not a Texture becomes null.
            return Resources.Load(Localization.GetString(key), typeof(Texture)) as Texture;
        }
    }

    public class Localization {
        private Dictionary<string, string> localizationDict;
        private XmlNode locales;
        public Localization() {
            // Defaults available before any XML is loaded, e.g. for loading and connection errors.
            localizationDict = new Dictionary<string, string> {
                ["loading"] = "LOADING",
                ["ok"] = "OK",
                ["request_error"] = "Network error while trying to send a request. Code: {0}",
                ["connection_problem"] = "Connection problem. Couldn't connect to server"
            };
        }

        public string CurrentLanguage { get; set; }
        public void Load(XmlNode node) {
            locales = node;
        }

        public void SwitchToLocale(string language) {
            // CurrentLanguage is stored lowercased, but entries are matched against the language
            // argument exactly as given.
            CurrentLanguage = language.ToLower();
            foreach (XmlNode child in locales.ChildNodes) {
                var key = child.GetAttrStr("key");
                var lang = child.GetAttrStr("language");
                if (language == lang) {
                    // Later entries for the same key overwrite earlier ones. Literal "\n"
                    // sequences in the XML become real line breaks.
                    localizationDict[key] = child.InnerText.Replace("\\n", "\r\n");
                }
            }
        }

        public string GetString(string key) {
            if (!localizationDict.ContainsKey(key)) {
                // A missing key comes back wrapped in '#' so it shows up visibly in the UI instead
                // of throwing.
                return "#" + key + "#";
            } else {
                return localizationDict[key];
            }
        }
    }
}
