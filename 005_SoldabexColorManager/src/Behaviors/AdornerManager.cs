/*
 * Keeps at most one adorner, made by the given factory, on a fixed adorner layer. Update swaps it
 * when the adorned element changes, and Remove hides and detaches it.
 */
using System;
using System.Windows;
using System.Windows.Documents;

namespace Soldabex.ColorManager.Behaviors
{
    internal class AdornerManager
    {
        #region Fields
        private readonly AdornerLayer _adornerLayer;
        private readonly Func<UIElement, Adorner> _adornerFactory;
        private Adorner _adorner;
        #endregion
        #region Constructors

        public AdornerManager(AdornerLayer adornerLayer,Func<UIElement,Adorner> adornerFactory)
        {
            _adornerLayer = adornerLayer;
            _adornerFactory = adornerFactory;
        }
        #endregion
        #region Methods

        public void Update(UIElement adornedElement)
        {
            // Calling Update again for the same element does nothing, so repeated calls never
            // stack adorners.
            if (_adorner == null || !_adorner.AdornedElement.Equals(adornedElement))
            {
                Remove();
                _adorner = _adornerFactory(adornedElement);
                _adornerLayer.Add(_adorner);
                _adornerLayer.Update(adornedElement);
                _adorner.Visibility = Visibility.Visible;
            }
        }

        public void Remove()
        {
            if (_adorner != null)
            {
                _adorner.Visibility = Visibility.Hidden;
                _adornerLayer.Remove(_adorner);
                // Clearing the field lets the next Update create a fresh adorner.
                _adorner = null;
            }
        }
        #endregion
    }
}
