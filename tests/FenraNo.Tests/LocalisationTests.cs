/*
 * Tests the language manager against WPFLocalizeExtension, with a table-driven provider installed
 * as the default. Start re-inits the manager to de-DE and installs a fresh provider. The manager's
 * state is static, so the class joins the LanreLixLanguageManager collection to keep it from
 * running in parallel with other tests that use it. Keys reach the provider as
 * "assembly:dictionary:key" for each registered dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using FenraNo.Manager;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;
using Xunit;

namespace FenraNo.Tests
{
    [Collection("LanreLixLanguageManager")]
    public class LocalisationTests
    {
        /// <summary>
        /// Translations by "culture|assembly:dictionary:key"; a value "throw" throws.
        /// </summary>
        private class TableProvider : ILocalizationProvider
        {
            /// <summary>
            /// Entries are keyed by culture name and the full lookup key, and a missing entry
            /// yields null.
            /// </summary>
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public int Calls;

            public ObservableCollection<CultureInfo> AvailableCultures { get; } = new ObservableCollection<CultureInfo>();

            public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
            {
                // Every lookup is counted, so a test can prove that none happened.
                Calls++;
                string value;
                Values.TryGetValue(culture.Name + "|" + key, out value);
                if (value == "throw")
                    throw new InvalidOperationException();
                return value;
            }
        }

        private class Target : DependencyObject
        {
            public static readonly DependencyProperty TextProperty =
                DependencyProperty.Register("Text", typeof(string), typeof(Target), new PropertyMetadata(null));
        }

        private static TableProvider Start()
        {
            LanreLixLanguageManager.Init("de-DE");
            var provider = new TableProvider();
            LocalizeDictionary.Instance.DefaultProvider = provider;
            return provider;
        }

        [Fact]
        public void BlankKeysAreReturnedWithoutALookup()
        {
            var provider = Start();
            LanreLixLanguageManager.AddResourceDictionary("Asm", "Blank");
            // A whitespace key is returned unchanged and a null key returns null, both without
            // calling the provider, even though a dictionary is registered.
            Assert.Equal(" ", LanreLixLanguageManager.TranslateString(" ", "default"));
            Assert.Null(LanreLixLanguageManager.TranslateString(null, "default"));
            Assert.Equal(0, provider.Calls);
        }

        [Fact]
        public void TheFirstDictionaryWithANonBlankValueWins()
        {
            var provider = Start();
            // Dictionaries are tried in registration order. Throwing's exception is swallowed and
            // Blank's whitespace value is skipped, so Second wins and Third is never used.
            // TryRetrieveValue reports which dictionary answered.
            LanreLixLanguageManager.AddResourceDictionary("Asm", "Throwing");
            LanreLixLanguageManager.AddResourceDictionary("Asm", "Blank");
            LanreLixLanguageManager.AddResourceDictionary("Asm", "Second");
            LanreLixLanguageManager.AddResourceDictionary("Asm", "Third");
            provider.Values["de-DE|Asm:Throwing:IDS_Win"] = "throw";
            provider.Values["de-DE|Asm:Blank:IDS_Win"] = "  ";
            provider.Values["de-DE|Asm:Second:IDS_Win"] = "zwei";
            provider.Values["de-DE|Asm:Third:IDS_Win"] = "drei";

            Assert.Equal("zwei", LanreLixLanguageManager.TranslateString("IDS_Win"));
            Assert.Equal("Second", LanreLixLanguageManager.TryRetrieveValue("IDS_Win").Dictionary);
        }

        [Fact]
        public void AMissGivesTheDefaultOrThrowsWhenAsked()
        {
            Start();
            Assert.Equal("dd", LanreLixLanguageManager.TranslateString("IDS_Missing", "dd"));
            // With CrashOnKeyNotFound set, a miss throws instead of returning the default. The
            // flag is static, so finally resets it.
            LanreLixLanguageManager.CrashOnKeyNotFound = true;
            try
            {
                Assert.Throws<KeyNotFoundException>(() => LanreLixLanguageManager.TranslateString("IDS_Missing", "dd"));
            }
            finally
            {
                LanreLixLanguageManager.CrashOnKeyNotFound = false;
            }
        }

        [Fact]
        public void SettingTheCultureTellsTheListenersOnce()
        {
            Start();
            var seen = new List<CultureChangeEventArgs>();
            EventHandler<CultureChangeEventArgs> handler = (s, e) => seen.Add(e);
            LanreLixLanguageManager.CultureChanged += handler;
            try
            {
                // Setting an equal culture a second time raises no event, and the single event
                // carries the old and new cultures.
                LanreLixLanguageManager.CurrentCulture = new CultureInfo("fr-FR");
                LanreLixLanguageManager.CurrentCulture = new CultureInfo("fr-FR");
            }
            finally
            {
                // Unsubscribing in finally keeps this handler from seeing culture changes made by
                // later tests.
                LanreLixLanguageManager.CultureChanged -= handler;
            }
            Assert.Single(seen);
            Assert.Equal("de-DE", seen[0].OldCultureInfo.Name);
            Assert.Equal("fr-FR", seen[0].NewCultureInfo.Name);
        }

        [Fact]
        public void ABoundPropertyFollowsTheCulture()
        {
            var provider = Start();
            LanreLixLanguageManager.AddResourceDictionary("Asm", "Bound");
            provider.Values["de-DE|Asm:Bound:IDS_Bound"] = "Tag";
            provider.Values["fr-FR|Asm:Bound:IDS_Bound"] = "Jour";
            var target = new Target();

            // Binding returns true only when the key resolves, and the bound value is refreshed
            // when CurrentCulture changes. An unknown key returns false.
            Assert.True(LanreLixLanguageManager.BindDependencyProperty("IDS_Bound", target, Target.TextProperty));
            Assert.Equal("Tag", target.GetValue(Target.TextProperty));
            LanreLixLanguageManager.CurrentCulture = new CultureInfo("fr-FR");
            Assert.Equal("Jour", target.GetValue(Target.TextProperty));
            Assert.False(LanreLixLanguageManager.BindDependencyProperty("IDS_Unknown", target, Target.TextProperty));
        }
    }
}
