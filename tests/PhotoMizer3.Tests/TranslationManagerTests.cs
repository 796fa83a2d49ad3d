/*
 * Exercises the shared TranslationManager. Switching CurrentLanguage between de-DE and en-US
 * changes what GetString returns, raises LanguageChanged once per switch, and makes an effect view
 * model report a new EffectName. Unknown keys throw from GetString but come back unchanged from
 * Translate. Since the manager is process-wide, each test restores the language it found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IP2ViewModel;
using Ralbevel.Localization;
using Xunit;

namespace PhotoMizer3.Tests
{
    public class TranslationManagerTests
    {
        /// <summary>
        /// Every test instance gets the same object, so a language switched here stays switched for
        /// other tests unless it is restored.
        /// </summary>
        private readonly TranslationManager manager = TranslationManager.Instance;

        [Fact]
        public void CurrentLanguage_SwitchesTheTextsAndTellsTheListeners()
        {
            var before = manager.CurrentLanguage;
            var changes = 0;
            EventHandler count = (sender, e) => changes++;
            manager.LanguageChanged += count;
            try
            {
                // Single throws if de-DE is missing or listed more than once.
                manager.CurrentLanguage = manager.Languages.Single(language => language.Name == "de-DE");
                Assert.Equal("Drehen", manager.GetString("IDS_DLG_T0_ROTATE"));
                manager.CurrentLanguage = manager.Languages.Single(language => language.Name == "en-US");
                Assert.Equal("Rotate", manager.GetString("IDS_DLG_T0_ROTATE"));
                // Two assignments should produce exactly two LanguageChanged events.
                Assert.Equal(2, changes);
            }
            finally
            {
                // The handler is removed before the language is restored, so later switches no
                // longer reach this test's counter.
                manager.LanguageChanged -= count;
                manager.CurrentLanguage = before;
            }
        }

        [Fact]
        public void EffectNames_FollowTheLanguage()
        {
            var before = manager.CurrentLanguage;
            var effect = IP2EffectsViewModel.GetEffects(IP2EffectsViewModel.IP2EFFECTGROUP.BLACKWHITE)[0];
            var raised = new List<string>();
            // The handler is attached before the switch so the notification caused by the language
            // change is captured.
            effect.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            try
            {
                manager.CurrentLanguage = manager.Languages.Single(language => language.Name == "de-DE");
                Assert.Contains("EffectName", raised);
                Assert.Equal("Schwarzweiß", effect.EffectName);
            }
            finally
            {
                manager.CurrentLanguage = before;
            }
        }

        [Fact]
        public void UnknownKey_GetStringThrowsAndTranslateGivesTheKey()
        {
            // GetString is strict about unknown keys, while Translate below falls back to
            // returning the key itself.
            Assert.Throws<KeyNotFoundException>(() => manager.GetString("IDS_NO_SUCH_TEXT"));
            Assert.Equal("IDS_NO_SUCH_TEXT", manager.Translate("IDS_NO_SUCH_TEXT"));
        }
    }
}
