using System.Collections.Generic;
using Soldabex.Common;
using Soldabex.DataCore;

namespace Soldabex.ColorManager
{
    /// <summary>
    /// What the functions share while the program runs: the latest measurements, the paper white, the current
    /// sample and the target with the list of targets used so far.
    /// </summary>
    internal sealed class WorkContext
    {
        private IStandard _target;

        public static WorkContext Instance { get; } = new WorkContext();

        public List<ISample> LatestData { get; } = new List<ISample>();

        public ISample PaperWhite { get; set; }

        public ISample CurrentSampleTordaro { get; set; }

        /// <summary>The current target; a new one is also added to the target list, its name to the name list.</summary>
        public IStandard Target
        {
            get => _target;
            set
            {
                _target = value;
                if (value != null && !TargetListTordaro.Contains(value))
                {
                    TargetListTordaro.Add(value);
                    TargetNameListTordaro.Add(value.Name);
                }
            }
        }

        /// <summary>The targets used so far, in the order of <see cref="TargetNameListTordaro"/>.</summary>
        public List<IStandard> TargetListTordaro { get; } = new List<IStandard>();

        public ObservableList<string> TargetNameListTordaro { get; } = new ObservableList<string>();
    }
}
