/*
 * Presents an ITolerance for display by copying its key/value items and factors into new model
 * lists. Assigning Tolerance rebuilds both lists, and assigning null clears both; a tolerance
 * whose Factors is null leaves Factors null.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Soldabex.ColorManager.Models;
using Soldabex.DataCore;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class ToleranceViewModel : PropertyChangedBase
    {
        private ICollection<ToleranceItemModel> _toleranceItems;
        private ICollection<NumericModel> _factors;
        private ITolerance _tolerance;

        public ToleranceViewModel()
        {
        }

        public ITolerance Tolerance
        {
            get { return _tolerance; }
            set
            {
                // Stored before the null check, so the getter also returns null after the lists
                // are cleared.
                _tolerance = value;
                if (value == null)
                {
                    ToleranceItems = null;
                    Factors = null;
                    return;
                }
                // A new list is built on every assignment, so the Equals check in the
                // ToleranceItems setter always sees a change and notifies, even for the same
                // tolerance; Items must not be null.
                ToleranceItems = _tolerance.Items.Select(x => new ToleranceItemModel(x.Key, x.Value)).ToList();
                // A tolerance without factors clears the Factors list of the previous tolerance.
                Factors = _tolerance.Factors?.Select(x => new NumericModel(x.Key, x.Value, "F3")).ToList();
            }
        }

        public ICollection<ToleranceItemModel> ToleranceItems
        {
            get { return _toleranceItems; }
            set
            {
                if (Equals(value, _toleranceItems)) return;
                _toleranceItems = value;
                NotifyOfPropertyChange("ToleranceItems");
            }
        }

        public ICollection<NumericModel> Factors
        {
            get { return _factors; }
            set
            {
                if (Equals(value, _factors)) return;
                _factors = value;
                NotifyOfPropertyChange("Factors");
            }
        }
    }
}
