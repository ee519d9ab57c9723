/*
 * Measures tone value increase: a solid reading for the chosen density colour comes first, then
 * one reading per configured tint patch, each shown as measured tone value minus the patch's
 * nominal percentage. Rows live in Items, with the solid always at index 0, and SelectedItem marks
 * where the next reading goes. Readings come from DoMeasurement or from a
 * MeasurementResultMessage, and both go through the same handler, which needs a paper white and a
 * measured solid before it accepts tints. A colour change recomputes the rows and a paper white
 * change clears them.
 */
using System.Windows;
using Caliburn.Micro;
using MahApps.Metro.IconPacks;
using Soldabex.Density;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.ColorManager.ViewModels.Functions.ButtonModels;
using Soldabex.ColorManager.ViewModels.Options;
using Soldabex.DataCore;
using SIC = System.Collections;
using SD = System.Diagnostics;
using SG = System.Collections.Generic;
using SDW = System.Windows;
using System;
using System.Linq;
using LS = Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(ToneValueIncreaseMeasurementViewModel), null, "PackIconFontAwesome,BrailleSolid")]
    [FunctionSetting(typeof(ToneValueIncreaseSetting), typeof(ToneValueIncreaseSettingViewModel))]
    sealed class ToneValueIncreaseMeasurementViewModel : FunctionViewModel<ToneValueIncreaseSetting>, IHandleMeasurement,
        IHandle<DensityColorChangedMessage>, IHandle<PaperWhiteBaseChangedMessage>, IHandle<MeasurementResultMessage>
    {
        /// <summary>
        /// Icons for the tint rows, handed out in the order of the setting's tint patches; the
        /// solid row gets its own icon in OnActivate.
        /// </summary>
        readonly UIElement[] _icons = new UIElement[]
        {
            new PackIconFontAwesome { Kind = (PackIconFontAwesomeKind)1105, Width = 40, Height = 40},
            new PackIconFontAwesome { Kind = (PackIconFontAwesomeKind)1107, Width = 40, Height = 40},
            new PackIconFontAwesome { Kind = (PackIconFontAwesomeKind)203, Width = 40, Height = 40},
            new PackIconFontAwesome { Kind = (PackIconFontAwesomeKind)312, Width = 40, Height = 40}
        };

        private ISample PaperWhite { get; set; }

        public override string DisplayName
        {
            get { return LS._(nameof(ToneValueIncreaseMeasurementViewModel)); }
        }

        protected override void OnInitialize()
        {
            Shortcuts = new IButtonModel[] {
                new SetDensityColorButtonModel(Shell, () => Setting.DensityColor, ColorListType.AllColors)
                , new MeasurePaperWhiteButtonModel(Shell)
            };
            base.OnInitialize();
        }
        protected override void OnActivate()
        {
            // If the work context has no paper white, the one this view model already holds is
            // kept, so reactivating does not lose it.
            if (WorkContext.PaperWhite != null)
            {
                this.PaperWhite = WorkContext.PaperWhite;
            }
            // Rows are rebuilt on every activation, so earlier readings are dropped and the tint
            // list follows the current setting.
            Items.Clear();
            // The percentage 100 marks the solid row, which shows density instead of an increase.
            Items.Add(new ToneValueIncreaseItem(Shell, new PackIconFontAwesome { Kind = (PackIconFontAwesomeKind)1026, Width = 40, Height = 40}, 100));
            int j = 0;
            foreach (var item in Setting.TintPatches)
            {
                Items.Add(new ToneValueIncreaseItem(Shell, _icons[j++], item));
            }
            this.SelectedItem = Items[0];
            base.OnActivate();
        }
        public BindableCollection<ToneValueIncreaseItem> Items { get; } = new BindableCollection<ToneValueIncreaseItem>();

        private ToneValueIncreaseItem _selectedItem;
        public ToneValueIncreaseItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }
        public void Handle(MeasurementResultMessage message)
        {
            // Readings without a paper white are dropped silently here; DoMeasurement is the path
            // that prompts the user.
            if (this.PaperWhite == null)
            {
                return;
            }
            //保证类型为实地
            if (this.SelectedItem != this.Items[0] && this.Items[0].GetDensity() == null)
            {
                return;
            }

            // Each reading is converted against the current paper white and tagged with the
            // setting's density colour.
            var density = new DensityModel(ColorSetting, message.Result, PaperWhite);
            density.DensityColor = Setting.DensityColor;
            //设置当前测量的项
            if (SelectedItem == this.Items[0])
            {
                SelectedItem.SetDensity(density);
                //每次测量实地，将其余的网点清空
                for (int i = 1; i < this.Items.Count; i++)
                {
                    this.Items[i].SetDensity(null);
                }
                // Selection moves to the first tint so the next reading fills it.
                this.SelectedItem = this.Items[1];
            }
            else
            {
                //设置TVI
                SelectedItem.SetDensity(density, this.Items[0].GetDensity());
                // Selection advances row by row and stays on the last row, so repeat readings
                // overwrite it: with tints 25, 50 and 75, readings fill rows 0, 1, 2, 3, 3.
                if (this.SelectedItem != this.Items.Last())
                {
                    this.SelectedItem = this.Items[this.Items.IndexOf(SelectedItem) + 1];
                }
            }
        }
        public void Handle(DensityColorChangedMessage message)
        {
            // The setting is written first because the rows read the colour from it when they
            // recompute.
            Setting.DensityColor = message.DensityColor;
            foreach (var item in Items)
            {
                if (item.GetDensity() != null)
                {
                    // Existing readings are retagged rather than cleared, so their samples are
                    // kept and only the evaluation colour changes.
                    item.GetDensity().DensityColor = Setting.DensityColor;
                }
            }
            Update();
        }

        void Update()
        {
            var solid = Items[0].GetDensity();
            foreach (var item in Items)
            {
                item.Refresh(solid);
            }
        }

        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            // A message without a paper white keeps the old one, but every row is still cleared.
            if (message.PaperWhite != null)
            {
                this.PaperWhite = message.PaperWhite;
            }
            foreach (var item in Items)
            {
                item.SetDensity(null);
            }
        }

        public async void DoMeasurement()
        {
            if (PaperWhite == null)
            {
                await DialogHelper.ShowInfoAsync(DisplayName, LS._("MeasurePaperWhite"));
                Shell.ToggleFlyout<MeasurePaperWhiteViewModel>();
                return;
            }
            //保证类型为实地
            if (this.SelectedItem != this.Items[0] && this.Items[0].GetDensity() == null)
            {
                await DialogHelper.ShowInfoAsync(DisplayName, LS._("PleaseMeasureSolidDensity"));
                SelectedItem = Items[0];
                return;
            }

            // A null sample leaves everything unchanged; otherwise the reading goes through the
            // handler as a PC-source result.
            var sample = await Shell.DoMeasurement(this.Shell);
            if (sample != null)
            {
                Handle(new MeasurementResultMessage(sample, MeasurementResultSource.PC));
            }
            return;
        }
    }

    /// <summary>
    /// One row of the list: icon, nominal percentage, current reading and its display text. At 100
    /// the row is the solid and shows density; other rows show the increase against a solid that
    /// the caller passes in.
    /// </summary>
    class ToneValueIncreaseItem : PropertyChangedBase
    {
        string _value;
        DensityModel _density;
        int _percentage;
        IShell _shell;

        public UIElement Icon { get; set; }
        /// <summary>
        /// Nominal percentage as a fraction, e.g. 50 gives 0.5.
        /// </summary>
        public double Percentage => this._percentage / 100.0;
        public Color.sRGB PseudoColor => this._density?.PseudoColor ?? new Color.sRGB();
        public string Label
        {
            get { return _label; }
            set
            {
                if (value == _label) return;
                _label = value;
                NotifyOfPropertyChange(() => Label);
            }
        }
        public string Value
        {
            get { return _value; }
            set
            {
                if (Equals(value, _value)) return;
                _value = value;
                NotifyOfPropertyChange(() => Value);
            }
        }

        ColorSetting ColorSetting => _shell.SystemConfig.GetFunctionSetting<ColorSetting>();

        string _label = LS._("TVI");
        public ToneValueIncreaseItem(IShell shell, UIElement icon, int percentage)
        {
            this._shell = shell;
            this.Icon = icon;
            this._percentage = percentage;
            Label = percentage == 100 ? Setting.DensityColor.ToLabelString() : LS._("TVI");
        }
        public DensityModel GetDensity() => _density;
        public void SetDensity(DensityModel density, DensityModel solid = null)
        {
            this._density = density;
            if (density != null)
            {
                var toneValueSetting = _shell.SystemConfig.GetFunctionSetting<ToneValueSetting>();
                // For a tint, the tone value comes from paper white, solid and this sample, using
                // the formula and Yule-Nielsen factors of the tone value function's setting, minus
                // the nominal fraction: computed 0.68 on a 50 patch gives 0.18, shown as about
                // 18.0%.
                Value = 
                    (_percentage == 100)
                    ? density.Density.ToString(ColorSetting.DensityPrecisionFormat)
                    : (DensityHelper.CalculateToneValue(ColorSetting, solid.PaperWhite, solid.Sample, density.Sample, Setting.DensityColor, toneValueSetting.ToneValueFormula, toneValueSetting.YuleNielsenFactors) - _percentage * 0.01).ToString("P1");
            }
            else
            {
                Value = null;
            }
            if(_percentage == 100)
            {
                this.Label = density?.DensityLabel ?? Setting.DensityColor.ToLabelString();
            }
            NotifyOfPropertyChange(null); //IconColorValueGrid通过一个Converter绑定到的ViewModel属性，需要发起通知
        }
        /// <summary>
        /// Recomputes with the stored reading after a colour or solid change; a row without a
        /// reading keeps its value, which SetDensity(null) has set to null.
        /// </summary>
        public void Refresh(DensityModel solid)
        {
            if(this._density != null)
            {
                var toneValueSetting = _shell.SystemConfig.GetFunctionSetting<ToneValueSetting>();
                Value =
                    (_percentage == 100)
                    ? _density.Density.ToString(ColorSetting.DensityPrecisionFormat)
                    : (DensityHelper.CalculateToneValue(ColorSetting, solid.PaperWhite, solid.Sample, _density.Sample, Setting.DensityColor, toneValueSetting.ToneValueFormula, toneValueSetting.YuleNielsenFactors) - _percentage * 0.01).ToString("P1");
            }
            if (_percentage == 100)
            {
                // With no density the label falls back to the configured colour, as in SetDensity.
                this.Label = _density?.DensityLabel ?? Setting.DensityColor.ToLabelString();
            }
        }

        /// <summary>
        /// Looked up on every access, so a changed density colour in the setting is seen at once.
        /// </summary>
        ToneValueIncreaseSetting Setting => (ToneValueIncreaseSetting)_shell.SystemConfig.GetFunctionSetting(typeof(ToneValueIncreaseSetting));
    }
}
