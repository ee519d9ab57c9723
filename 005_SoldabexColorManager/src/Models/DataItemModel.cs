using System;
using Caliburn.Micro;

namespace Soldabex.ColorManager.Models
{
    /// <summary>
    /// The item data model
    /// </summary>
    /// <typeparam name="TValue">Type of <see cref="Value"/> field.</typeparam>
    class DataItemModel<TValue>:PropertyChangedBase
    {
        private string _displayedName;
        private TValue _value;

        public string DisplayedName
        {
            // Falls back to Name until a display name is set. Setting null restores the fallback.
            get { return _displayedName ?? Name; }
            set
            {
                if (value == _displayedName) return;
                _displayedName = value;
                NotifyOfPropertyChange("DisplayedName");
            }
        }

        public string Name { get; set; }

        public TValue Value
        {
            get { return _value; }
            set
            {
                // Equals with two arguments handles a null value for reference types.
                // FormattedValue is also notified because it is derived from Value.
                if (Equals(value, _value)) return;
                _value = value;
                NotifyOfPropertyChange("Value");
                NotifyOfPropertyChange("FormattedValue");

            }
        }

        public string FormattedValue
        {
            get
            {
                // Without a Formatter, or when it returns null, this uses Value.ToString(); a null
                // Value gives null.
                return Formatter?.Invoke(Value) ?? Value?.ToString();}
        }

  
        public Func<TValue, string> Formatter { get; set; }
    }
}
