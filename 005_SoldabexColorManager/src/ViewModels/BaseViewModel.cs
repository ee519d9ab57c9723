/*
 * Base for screen view models that reach shared services through an assigned IShell. The event
 * aggregator, configuration, colour setting and densitometer are read through Shell on every
 * access, so Shell must be set before activation. Activation subscribes the model to the
 * aggregator, and deactivation unsubscribes it. DoMeasurement runs a densitometer reading behind a
 * progress dialog and can record the result in the shared WorkContext.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using MahApps.Metro.Controls.Dialogs;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using Soldabex.DataCore;
using Soldabex.DataCore.Extensions;
using Soldabex.InstrumentCore;
using Soldabex.LanguageTrans;
using static Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels
{
    abstract class BaseViewModel : Screen
    {
        protected IEventAggregator EventAggregator => Shell.EventAggregator;

        public IShell Shell { get; set; }

        protected override void OnActivate()
        {
            base.OnActivate();
            // The ?. only covers a shell that has no aggregator, because the EventAggregator
            // property always dereferences Shell.
            EventAggregator?.Subscribe(this);
        }

        protected override void OnDeactivate(bool close)
        {
            EventAggregator?.Unsubscribe(this);
            base.OnDeactivate(close);
        }

        protected ColorSetting ColorSetting => Shell.SystemConfig.GetFunctionSetting<ColorSetting>();

        protected SystemConfig SystemConfig => Shell.SystemConfig;

        internal WorkContext WorkContext => WorkContext.Instance;

        /// <summary>
        /// 密度仪实例。使用Shell.Densitometer
        /// </summary>
        public IDensitometer Densitometer => Shell.Densitometer;

        /// <summary>
        /// 控制密度仪进行测量，测量期间显示进度对话框，可以指定是否将结果加入最近数据。
        /// </summary>
        /// <returns>测量结果</returns>
        protected async Task<ISample> DoMeasurement(bool addToLatestData = true, string message = null)
        {
            var progressController = await DialogCoordinator.Instance.ShowProgressAsync(Shell, message ?? _("ProgressInMeasuring"), null);
            ISample measureResult = null;
            try
            {
                // Measure runs on a thread-pool thread, so the UI and the progress dialog stay
                // responsive while the instrument reads.
                measureResult = await Task.Run(() =>
                {
                    return Densitometer.Measure();
                });
            }
            catch (System.Exception ex)
            {
                // When Measure throws, the progress dialog closes before the error is shown and
                // nothing is added to LatestData. The method then returns null, so callers must
                // check for it.
                await progressController.CloseAsync();
                await Utility.DialogHelper.ShowInfoAsync(_("Measurement"), _("MeasuringFailed$0$", ex.Message));
                return null;
            }
            if (addToLatestData)
                WorkContext.LatestData.Add(measureResult);
            await progressController.CloseAsync();
            return measureResult;
        }


    }
}
