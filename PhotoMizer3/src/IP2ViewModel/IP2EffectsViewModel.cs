using System.Collections.Generic;
using System.Linq;
using Ralbevel.Localization;

namespace IP2ViewModel
{
    /// <summary>
    /// The engine's effects, by group.
    /// </summary>
    public enum IP2EFFECT
    {
        BLACK_WHITE,
        SEPIA,
        SELENIUM,
        CYANOTYPE,
        VINTAGE,
        LOMO,
        POLAROID,
        CROSS_PROCESS,
        FISHEYE,
        PINCH,
        TWIRL,
        WAVE,
        BORDER_SIMPLE,
        BORDER_ROUNDED,
        BORDER_FILM,
        BORDER_TORN
    }

    /// <summary>
    /// One effect of the engine, named in the current language.
    /// </summary>
    class IP2EffectsViewModel : IP2BaseViewModel
    {
        public enum IP2EFFECTGROUP
        {
            BLACKWHITE,
            ANALOG,
            DISTORTION,
            BORDER
        }

        public IP2EffectsViewModel(IP2EFFECT effect)
        {
            Effect = effect;
            TranslationManager.Instance.LanguageChanged += (sender, e) => OnPropertyChanged("EffectName");
        }

        /// <summary>
        /// The effect's id, as the job and the profiles name it.
        /// </summary>
        public IP2EFFECT Effect { get; }

        public string EffectName
        {
            get { return TranslationManager.Instance.Translate("IDS_TXT_P0_EFFECT_" + Effect).ToString(); }
        }

        /// <summary>
        /// The effects of a group, in the order of IP2EFFECT: four per group.
        /// </summary>
        public static IList<IP2EffectsViewModel> GetEffects(IP2EFFECTGROUP group)
        {
            return Enumerable.Range((int)group * 4, 4).Select(effect => new IP2EffectsViewModel((IP2EFFECT)effect)).ToList();
        }
    }
}
