/*
 * Keeps the game's settings in a static dictionary keyed by option name, filled by LoadSettings
 * from P31Prefs and mirrored into Main.Instance.Data under "options_"-prefixed keys. Setters write
 * only to that Data store, and a change handler registered per option copies the new value back
 * into the dictionary and saves it to prefs, so getters see a change only after that event fires.
 * LoadSettings must run before any getter, since the dictionary is null until then. The language
 * is kept apart in currentLanguage and saved under its own "Language" key.
 */
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy
{

    public class Options
    {
        /// <summary>
        /// Each member takes the numeric value of the matching SystemLanguage, so a saved int or
        /// Application.systemLanguage can be cast straight to this enum.
        /// </summary>
        public enum LanguageEnum
        {
            English = (int)SystemLanguage.English,
            Russian = (int)SystemLanguage.Russian,
            German = (int)SystemLanguage.German,
            French = (int)SystemLanguage.French,
            Spanish = (int)SystemLanguage.Spanish,
            Italian = (int)SystemLanguage.Italian
        }

        /// <summary>
        /// Holds boxed bools, and an int for StickersType; every getter casts from here, so a
        /// missing key or wrong type throws.
        /// </summary>
        static Dictionary<string, object> optionDict;

        public static bool IsBloodEnabled
        {
            get
            {
                return (bool)optionDict["IsBloodEnabled"];
            }
            set
            {
                SetOption("IsBloodEnabled", value);
            }
        }

        public static bool SoundEffects
        {
            get
            {
                return (bool)optionDict["SoundEffects"];
            }
            set
            {
                SetOption("SoundEffects", value);
            }
        }

        public static bool SoundMusic
        {
            get
            {
                return (bool)optionDict["SoundMusic"];
            }
            set
            {
                SetOption("SoundMusic", value);
            }
        }

        public static bool IsShortRound
        {
            get
            {
                return (bool)optionDict["IsShortRound"];
            }
            set
            {
                SetOption("IsShortRound", value);
            }
        }

        public static bool IsServerTest
        {
            get
            {
                return (bool)optionDict["IsServerTest"];
            }
            set
            {
                SetOption("IsServerTest", value);
            }
        }

        public static bool LocalLoop
        {
            get
            {
                return (bool)optionDict["LocalLoop"];
            }
        }

        public static bool DisableBotSpawn
        {
            get
            {
                return (bool)optionDict["DisableBotSpawn"];
            }
        }

        /// <summary>
        /// Both flags are derived from StickersType, so at most one of them is true.
        /// </summary>
        public static bool StaticSticks
        {
            get
            {
                return StickersType == StickerTypeEnum.Static;
            }
        }

        public static bool FloatingSticks
        {
            get
            {
                return StickersType == StickerTypeEnum.DynamicFloating;
            }
        }

        public static StickerTypeEnum StickersType
        {
            get
            {
                // The value is stored as a plain int, because AddIntOption reads and saves it that
                // way.
                return (StickerTypeEnum)(int)optionDict["StickersType"];
            }
            set
            {
                SetOption("StickersType", value);
            }
        }

        /// <summary>
        /// The saved pref overwrites defValue before the handler is registered, so the handler's
        /// GetInt fallback is the loaded value, not the original default.
        /// </summary>
        private static void AddIntOption(string name, int defValue)
        {
            string key = "options_" + name;
            defValue = P31Prefs.getInt(key, defValue);
            Main.Instance.Data.Set(key, defValue);
            optionDict[name] = defValue;
            Main.Instance.Data.AddChangeFieldEvent(key, (a) =>
            {
                int value = Main.Instance.Data.GetInt(key, defValue);
                optionDict[name] = value;
                P31Prefs.setInt(key, value);
                PlayerPrefs.Save();
            });
        }

        private static void AddBoolOption(string name, bool defValue)
        {
            string key = "options_" + name;
            // Prefs have no bool type, so the flag is stored as 1 or 0; with no saved entry and
            // defValue true, getInt returns 1 and the result is true.
            defValue = P31Prefs.getInt(key, defValue == true ? 1 : 0) == 1;
            Main.Instance.Data.Set(key, defValue);
            optionDict[name] = defValue;
            Main.Instance.Data.AddChangeFieldEvent(key, (a) =>
            {
                bool value = Main.Instance.Data.GetBool(key, defValue);
                optionDict[name] = value;
                P31Prefs.setInt(key, value == true ? 1 : 0);
                PlayerPrefs.Save();
            });
        }

        /// <summary>
        /// Writes only to the Data store; the handler registered in AddIntOption or AddBoolOption
        /// then updates the dictionary and prefs.
        /// </summary>
        private static void SetOption(string name, object value)
        {
            Main.Instance.Data.Set("options_" + name, value);
        }

        public static void LoadSettings()
        {
            optionDict = new Dictionary<string, object>();

            AddBoolOption("LocalLoop", true);
            AddBoolOption("IsShortRound", false);
            AddBoolOption("IsServerTest", Debug.isDebugBuild);

            AddBoolOption("SoundEffects", true);
            AddBoolOption("SoundMusic", true);
            AddBoolOption("IsBloodEnabled", true);
            AddBoolOption("DisableBotSpawn", false);

            AddIntOption("StickersType", 1);

            Credentials = CredentialsInfo.LoadLocal();

            // Read straight from prefs without calling SetLanguage, so no locale switch happens
            // here; with nothing saved it falls back to the system language.
            currentLanguage = P31Prefs.getInt("Language", (int)Application.systemLanguage);
        }

        /// <summary>
        /// Stays -1 until LoadSettings runs, and may hold a SystemLanguage value that has no named
        /// member in LanguageEnum.
        /// </summary>
        private static int currentLanguage = -1;

        public static int LevelDuration
        {
            get
            {
                // Short rounds apply only in server-test mode: both true gives 20, and any other
                // mix gives 180.
                return IsShortRound && IsServerTest ? 20 : 180;
            }
        }

        public static CredentialsInfo Credentials { get; set; }

        /// <summary>
        /// The web server's address on this machine, when a run names one; the two addresses
        /// below are the defaults.
        /// </summary>
        public static string WebServerSetting { get; set; }

        public static string WebServer
        {
            get
            {
                // A non-empty WebServerSetting overrides both defaults; otherwise IsServerTest
                // chooses between them.
                if (!string.IsNullOrEmpty(WebServerSetting)) return WebServerSetting;
                return IsServerTest ? "http://test.gameserver.example" : "https://gameserver.example";
            }
        }

        public static LanguageEnum Language
        {
            get
            {
                return (LanguageEnum)currentLanguage;
            }
            private set
            {
                SetLanguage(value);
            }
        }

        public static void SetLanguage(LanguageEnum value, System.Action<bool> callback = null)
        {
            // When the language is unchanged, nothing runs, including the callback.
            if (currentLanguage !=
            (int) value)
            {
                currentLanguage = (int)value;

                // The locale is compared with the lower-cased enum name and switched only when
                // they differ.
                if (L.Localization.CurrentLanguage != value.ToString().ToLower())
                {
                    L.Localization.SwitchToLocale(value.ToString());
                }

                if (callback != null)
                {
                    callback(true);
                }

                // Saved under the same "Language" key that LoadSettings reads.
                P31Prefs.setInt("Language", (int)value);
                PlayerPrefs.Save();
            }
        }
    }
}
