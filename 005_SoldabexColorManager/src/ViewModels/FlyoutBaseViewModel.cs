/*
 * Base for flyout panels whose open state drives activation. Opening a flyout calls OnActivate and
 * closing it calls OnDeactivate, so it is subscribed to events only while it is open.
 */
using MahApps.Metro.Controls;
using Soldabex.ColorManager.Core;

namespace Soldabex.ColorManager.ViewModels
{
    abstract class FlyoutBaseViewModel : BaseViewModel, IFlyoutViewModel
    {

        private bool _isOpen;
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                // This guard makes the activation hooks run only when the value actually changes,
                // not when the same value is set again.
                if (value == _isOpen) return;
                _isOpen = value;
                NotifyOfPropertyChange(() => IsOpen);
                if (value)
                    OnActivate();
                else
                    OnDeactivate(false);
            }
        }


        private Position _position;
        public Position Position
        {
            get => _position;
            set
            {
                if (value == _position) return;
                _position = value;
                NotifyOfPropertyChange(() => Position);
            }
        }

    }
}
