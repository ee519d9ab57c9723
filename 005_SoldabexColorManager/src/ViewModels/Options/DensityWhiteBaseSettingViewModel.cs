/*
 * Presents the density white base as three mutually exclusive boolean properties suited to
 * radio-button binding, all reading and writing the shared ColorSetting.DensityWhiteBase value.
 * When the view activates, it also collects every catalog function whose setting type implements
 * IWhiteBaseSetting, so those settings can be offered for the customized base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using static Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels.Options
{
    [BriefView(typeof(DensityWhiteBaseSettingViewModel), "DensityWhiteBaseSetting")]
    class DensityWhiteBaseSettingViewModel : OptionBaseViewModel
    {
        public override string DisplayName => _("DensityWhiteBaseSetting");
        public bool IsAbsolute
        {
            get { return ColorSetting.DensityWhiteBase == DensityWhiteBase.Absolute; }
            // Any assignment selects this base. The bound value itself is not read; the same holds
            // for the other two flags.
            set { SetWhiteBase(DensityWhiteBase.Absolute); }
        }
        public bool IsPaper
        {
            get { return ColorSetting.DensityWhiteBase == DensityWhiteBase.MinusPaper; }
            set { SetWhiteBase(DensityWhiteBase.MinusPaper); }
        }
        public bool IsCustomized
        {
            get { return ColorSetting.DensityWhiteBase == DensityWhiteBase.Customized; }
            set { SetWhiteBase(DensityWhiteBase.Customized); }
        }

        public IEnumerable<Lazy<IWhiteBaseSetting, BriefViewAttribute>> CustomizedWhiteBases { get; private set; }
        void SetWhiteBase(DensityWhiteBase densityWhiteBase)
        {
            ColorSetting.DensityWhiteBase = densityWhiteBase;
            // A null property name announces that every property changed, so all three flags
            // re-read the new base and at most one shows true.
            NotifyOfPropertyChange(null);
        }
        protected override void OnActivate()
        {
            var catalog = Shell.CurrentCatalog;
            CustomizedWhiteBases = catalog.Functions
                .Select(view =>
                {
                    // A function's setting type comes from its target type's attribute. Functions
                    // without one give null here and are dropped by the Where below.
                    var setting = view.Metadata.TargetType.GetFunctionSettingAttribute()?.SettingType;
                    return new { view, settingType = setting };
                })
                .Where(a => a.settingType != null && typeof(IWhiteBaseSetting).IsAssignableFrom(a.settingType))
                .Select(a => new Lazy<IWhiteBaseSetting, BriefViewAttribute>(() => (IWhiteBaseSetting)SystemConfig.GetFunctionSetting(catalog.Name, a.settingType),
                    a.settingType.GetBriefViewAttribute()));
            base.OnActivate();
        }
    }
}
