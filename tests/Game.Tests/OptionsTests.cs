/*
 * Checks that options persist and mirror the data model, that the language can be switched and
 * lookups fall back to English, that the protected value wrappers round-trip, and the formatting
 * and math rules of the Helper class.
 */
using System;
using System.Collections.Generic;
using DalriVex.FlatArmy;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Shared locale XML: hello in English and Russian with a {0} slot, a key that exists only
        /// in English, an escaped \n sequence, and the m, s, h and d suffixes used by TimeSpan
        /// formatting.
        /// </summary>
        internal const string Locales =
            "<result status='0'>" +
            "<locale key='hello' language='English'>Hello {0}</locale>" +
            "<locale key='only_english' language='English'>English text</locale>" +
            "<locale key='lines' language='English'>one\\ntwo</locale>" +
            "<locale key='hello' language='Russian'>Privet {0}</locale>" +
            "<locale key='minutes' language='English'>m</locale>" +
            "<locale key='seconds' language='English'>s</locale>" +
            "<locale key='hours' language='English'>h</locale>" +
            "<locale key='days' language='English'>d</locale>" +
            "</result>";

        [Fact]
        public void OptionsPersistAndMirrorTheModel()
        {
            Main main = Host.StartMain();
            Assert.True(Options.SoundMusic);
            Assert.True(main.Data.GetBool("options_SoundMusic"));

            // Setting an option writes through to its options_ key in main.Data, and writing the
            // key updates the option; choosing the Static sticker type also makes StaticSticks
            // true.
            Options.SoundMusic = false;
            Assert.False(main.Data.GetBool("options_SoundMusic"));
            main.Data.Set("options_IsBloodEnabled", false);
            Assert.False(Options.IsBloodEnabled);
            Options.StickersType = StickerTypeEnum.Static;
            Assert.True(Options.StaticSticks);

            // After a restart, the values changed above are still in effect.
            main = Host.Restart();
            Assert.False(Options.SoundMusic);
            Assert.False(Options.IsBloodEnabled);
            Assert.Equal(StickerTypeEnum.Static, Options.StickersType);
            Assert.False(main.Data.GetBool("options_SoundMusic"));
        }

        [Fact]
        public void LanguageSwitchChangesLocaleAndPersists()
        {
            Host.StartMain();
            L.Load("English", Host.Xml(Locales));
            var called = new List<bool>();

            // Switching language sets the lowercase language name, reloads the lookups and calls
            // the callback with true.
            Options.SetLanguage(Options.LanguageEnum.Russian, called.Add);

            Assert.Equal("russian", L.Localization.CurrentLanguage);
            Assert.Equal("Privet Bob", L._("hello", "Bob"));
            Assert.Equal(new[] { true }, called);
            // Asking for the language that is already set does not call the callback again.
            Options.SetLanguage(Options.LanguageEnum.Russian, called.Add);
            Assert.Single(called);

            Host.Restart();
            Assert.Equal(Options.LanguageEnum.Russian, Options.Language);
        }

        [Fact]
        public void LookupsFallBackToEnglish()
        {
            Host.StartMain();
            // With Russian loaded, lookups use the Russian text where it exists and fall back to
            // English otherwise.
            L.Load("Russian", Host.Xml(Locales));

            Assert.Equal("Privet Ann", L._("hello", "Ann"));
            Assert.Equal("English text", L._("only_english"));
            // A missing key comes back wrapped in # signs, the escaped \n turns into CRLF, and ok
            // yields OK even though Locales has no such key.
            Assert.Equal("#missing#", L._("missing"));
            Assert.Equal("one\r\ntwo", L._("lines"));
            Assert.Equal("OK", L._("ok"));
        }

        [Fact]
        public void ProtectedValuesRoundTrip()
        {
            // Implicit conversions wrap and unwrap the values; the float keeps 5 decimal places
            // and a null wrapper converts to 0.
            ProtectedInt i = 12345;
            ProtectedFloat f = 1.234567f;
            ProtectedFloat none = null;

            Assert.Equal(12345, (int)i);
            Assert.Equal(1.23456f, (float)f, 5);
            Assert.Equal(7f, ((ProtectedFloat)7).Value);
            Assert.Equal(0f, (float)none);
        }

        [Fact]
        public void HelperRules()
        {
            Host.StartMain();
            L.Load("English", Host.Xml(Locales));

            // Under an hour the format is minutes and seconds, hours add an h field, days drop the
            // seconds, and negative spans are clamped to zero.
            Assert.Equal("05m 07s", new TimeSpan(0, 5, 7).ToStringCustom());
            Assert.Equal("02h 05m 07s", new TimeSpan(2, 5, 7).ToStringCustom());
            Assert.Equal("3d 04h 05m", new TimeSpan(3, 4, 5, 7).ToStringCustom());
            Assert.Equal("00m 00s", TimeSpan.FromSeconds(-5).ToStringCustom());
            // A component of 0.5 becomes 7F, and values outside 0 to 1 are clamped to FF or 00.
            Assert.Equal("#FF7F00", Helper.ToRGBHex(new Color(1, 0.5f, 0)));
            Assert.Equal("#FF0000", Helper.ToRGBHex(new Color(2, -1, 0)));
            // Player and Interactive are expected as bits 8 and 9; the repeated Player adds
            // nothing.
            Assert.Equal((1 << 8) | (1 << 9), Helper.GetLayerMask(LayerEnum.Player, LayerEnum.Interactive, LayerEnum.Player));
            // These cases behave like a step of 0.3 toward the target that stops at it: 0.9 toward
            // 1 gives exactly 1, and 1 toward 0 gives 0.7.
            Assert.Equal(0.3f, Helper.Lerp(0, 1, 0.3f));
            Assert.Equal(1f, Helper.Lerp(0.9f, 1, 0.3f));
            Assert.Equal(0.7f, Helper.Lerp(1, 0, 0.3f), 5);
            // The value comes first: 5 lies between 10 and 1 even with the bounds given in
            // descending order, while 11 falls outside 1 to 10.
            Assert.True(Helper.InRange(5, 10, 1));
            Assert.False(Helper.IsExplosiveDamageType(DamageTypeEnum.Melee));
            Assert.False(Helper.InRange(11, 1, 10));
            // A moment one second in the past yields an empty string.
            Assert.Equal(string.Empty, Helper.CalcTimePressing(DateTime.UtcNow.AddSeconds(-1)));
            Assert.Equal(0.55f, Helper.GetStatBonus(Rarity.Uncommon, 3), 5);
        }
    }
}
