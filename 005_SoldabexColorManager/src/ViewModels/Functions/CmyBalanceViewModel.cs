/*
 * Compares a measured sample with a selected target on cyan, magenta and yellow density, showing
 * each difference on a chart plus an up or down arrow when it leaves the tolerance held in the
 * setting's Balance. OnInitialize builds the shortcut buttons, chart model and sample adapter, and
 * OnActivate copies in the work context's target before redrawing. Target messages and measurement
 * results each update the adapter and then call UpdateChartModel, the one place that writes chart
 * values and arrows. DoMeasurement only publishes a result message, so its result reaches the
 * chart through the same Handle path as any other published result.
 */
using System.Windows;
using Caliburn.Micro;
using MahApps.Metro.IconPacks;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Functions.ButtonModels;
using Soldabex.ColorManager.ViewModels.Options;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    [BriefView(typeof(CmyBalanceViewModel), null, "PackIconFontAwesome,BalanceScaleSolid")]
    [FunctionSetting(typeof(CmyBalanceSetting), typeof(CmyBalanceSettingViewModel))]
    internal class CmyBalanceViewModel : FunctionViewModel<CmyBalanceSetting>,
        IHandleMeasurement,
        IHandle<Flyouts.TargetChangedMessage>,
        IHandle<MeasurementResultMessage>,
        IHandle<Flyouts.TargetSelectChangedMessageTordaro>
    {
        public override string DisplayName
        {
            get
            {
                return LanguageTrans.S._("CmyBalanceViewModel");
            }
        }

        public CmyBalanceChartModel ChartModel { get; private set; }

        /// <summary>
        /// Balance is reapplied on every activation, so a tolerance changed while this view was
        /// inactive takes effect here. When the work context has no target, the adapter keeps
        /// whatever target it already had.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            if (WorkContext.Target != null)
            {
                Sample.Target = WorkContext.Target;
            }

            ChartModel.SetBalance(Setting.Balance);
            UpdateChartModel();
           
        }

        /// <summary>
        /// A result that arrives with no target is dropped and never stored in the adapter.
        /// </summary>
        public void Handle(MeasurementResultMessage message)
        {
            if (Sample.Target == null)
            {
                return;
            }

            Sample.Sample = message.Result;

            UpdateChartModel();
        }

        /// <summary>
        /// ChartModel and Sample are created here, so they exist before OnActivate or any handler
        /// reads them.
        /// </summary>
        protected override void OnInitialize()
        {

            Shortcuts = new IButtonModel[]
            {
                new SelectTargetButtonModel(Shell),
                  new MeasurePaperWhiteButtonModel(Shell)
             
                
            };

            ChartModel = new CmyBalanceChartModel();
            ChartModel.SetBalance(Setting.Balance);
            Sample = new SampleAdapter(ColorSetting);
            base.OnInitialize();
        }

        public SampleAdapter Sample
        {
            get;
            private set;
        }

        private UIElement _cBalanceIndicator;
        public UIElement CBalanceIndicator
        {
            get { return _cBalanceIndicator; }
            set
            {
                // Assigning the same element again, including null over null, raises no change
                // notification.
                if (Equals(value, _cBalanceIndicator)) return;
                _cBalanceIndicator = value;
                NotifyOfPropertyChange(() => CBalanceIndicator);
            }
        }
        private UIElement _mBalanceIndicator;
        public UIElement MBalanceIndicator
        {
            get { return _mBalanceIndicator; }
            set
            {
                if (Equals(value, _mBalanceIndicator)) return;
                _mBalanceIndicator = value;
                NotifyOfPropertyChange(() => MBalanceIndicator);
            }
        }
        private UIElement _yBalanceIndicator;
        public UIElement YBalanceIndicator
        {
            get { return _yBalanceIndicator; }
            set
            {
                if (Equals(value, _yBalanceIndicator)) return;
                _yBalanceIndicator = value;
                NotifyOfPropertyChange(() => YBalanceIndicator);
            }
        }

        private void UpdateChartModel()
        {
            // Both comparisons are strict. With Balance 0.05, a diff of 0.08 gives an up arrow,
            // -0.05 gives none and -0.06 gives a down arrow. NaN fails both comparisons, so it
            // gets no arrow.
            UIElement getIndicator(double diff)
            {
                if (diff > Setting.Balance) return new PackIconModern { Kind = PackIconModernKind.ArrowUp };
                if (diff < -Setting.Balance) return new PackIconModern { Kind = PackIconModernKind.ArrowDown };

                return null;
            }

            if (Sample.Target != null && Sample.Sample != null)
            {
                // GetValue returns a boxed double for these keys, or null when the sample or the
                // target has no density; that shows as NaN, with no arrow.
                var c = (double?)Sample.GetValue("DensityDiff_C") ?? double.NaN;
                var m = (double?)Sample.GetValue("DensityDiff_M") ?? double.NaN;
                var y = (double?)Sample.GetValue("DensityDiff_Y") ?? double.NaN;

                ChartModel.C.Value = c;
                ChartModel.M.Value = m;
                ChartModel.Y.Value = y;

                CBalanceIndicator = getIndicator(c);
                MBalanceIndicator = getIndicator(m);
                YBalanceIndicator = getIndicator(y);
            }
            else
            {
                // Without both a target and a sample, the bars go to zero and all three arrows are
                // cleared.
                ChartModel.C.Value = 0;
                ChartModel.M.Value = 0;
                ChartModel.Y.Value = 0;
                CBalanceIndicator = null;
                MBalanceIndicator = null;
                YBalanceIndicator = null;

            }
        }
        
        

        public async void DoMeasurement()
        {
            // Without a target, the user is prompted and no measurement starts.
            if (Sample.Target == null)
            {
                await DialogHelper.ShowInfoAsync(DisplayName, LanguageTrans.S._("s_PleaseMeasurementTarget"), null);
                return;
            }

            var sample = await Shell.DoMeasurement(Shell);

            // A null result publishes nothing and leaves the chart unchanged.
            if (sample != null)
            {
                EventAggregator.PublishOnUIThread(new MeasurementResultMessage(sample,MeasurementResultSource.PC));
            }


        }

        /// <summary>
        /// Both target messages set the target and redraw, so an already stored sample is compared
        /// at once against the new target.
        /// </summary>
        public void Handle(Flyouts.TargetChangedMessage message)
        {
            this.Sample.Target = message.Target;
            UpdateChartModel();
        }
        public void Handle(Flyouts.TargetSelectChangedMessageTordaro message)
        {
            this.Sample.Target = message.SelectTarget;
            UpdateChartModel();
        }
    }
}
