/*
 * Base for function screens tied to one function-setting type. Setting fetches the object for that
 * type from SystemConfig each time it is read. The other properties raise change notifications for
 * the bound views. Status shows a line built from the global colour setting until a value is
 * assigned to it.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using Caliburn.Micro;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Core;
using Soldabex.DataCore;
using Soldabex.DataCore.Extensions;
using Soldabex.LanguageTrans;
using static Soldabex.LanguageTrans.S;

namespace Soldabex.ColorManager.ViewModels
{

    abstract class FunctionViewModel<TFunctionSetting> : BaseViewModel, IFunctionViewModel where TFunctionSetting : IFunctionSetting
    {
        private bool _isEnabled = true;
        private System.Collections.Generic.IEnumerable<IButtonModel> _shortcuts;
        private IEnumerable<Inline> _status;

        internal TFunctionSetting Setting
        {
            get
            {
                // The setting is looked up on every access, not cached, so the value comes from
                // the configuration as it stands at that moment.
                return (TFunctionSetting)(object)SystemConfig.GetFunctionSetting(typeof(TFunctionSetting));
            }
        }


        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value == _isEnabled) return;
                _isEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        public virtual bool SupportMeasurement => true;

        public virtual IEnumerable<IButtonModel> Shortcuts
        {
            get => _shortcuts;
            protected set
            {
                if (Equals(value, _shortcuts)) return;
                _shortcuts = value;
                NotifyOfPropertyChange(() => Shortcuts);
            }
        }

        public IEnumerable<Inline> Status
        {
            get
            {
                // While no status has been assigned, a new list is built on each read and is never
                // stored in _status, so it follows the current colour setting. Density status,
                // channel and observer are translated, the illuminant is shown as it is, and the
                // result reads "status, channel, illuminant/observer".
                if (_status == null && ColorSetting != null)
                {
                    List<Inline> status = new List<Inline>();

                    status.Add(new Run(string.Format("{0}, {1}, {2}/{3}",
                        _(this.ColorSetting.DensityStatus.ToString()),
                        _(this.ColorSetting.Channel),
                        this.ColorSetting.Illuminant,
                        _(this.ColorSetting.Observer.ToString())
                        )));

                    return status;
                }
                return _status;
            }
            set
            {
                // For these sequences Equals compares references, so assigning a new list that
                // holds the same inlines still raises a notification.
                if (Equals(value, _status)) return;
                _status = value;
                NotifyOfPropertyChange(nameof(Status));
            }
        }

        /// <summary>
        /// 获取或设置可以支持的目录名称。
        /// </summary>
        /// <value>目录名称。默认支持所有目录。</value>
        public virtual string CatalogName { get; set; } 


    }
}
