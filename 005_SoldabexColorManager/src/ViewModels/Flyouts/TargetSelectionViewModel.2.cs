/*
 * Flyout showing the current target standard: its pseudo-colour swatch, colour data, density data
 * and colour and density tolerances. A target comes from a densitometer measurement, from a
 * colour-library dialog, or by index from the Tordaro target list. Each of these paths stores the
 * target in both Standard and WorkContext.Target and publishes a message through EventAggregator.
 * Assigning a different Standard runs UpdateDisplay, which rebuilds the child view models from
 * ColorSetting and the ToleranceSetting function setting. On activation the flyout reloads
 * WorkContext.Target without raising a Standard change.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using MahApps.Metro.Controls;
using Soldabex.ColorDb.Extensions;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Db;
using Soldabex.ColorManager.ViewModels.Widgets;
using Soldabex.Common;
using Soldabex.DataCore;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Flyouts
{
    internal sealed class TargetSelectionViewModel : FlyoutBaseViewModel
    {
        /// <summary>
        /// Backing field of Standard; OnActivate writes it directly, so no Standard change
        /// notification is raised there.
        /// </summary>
        private IStandard _standard;
        private ColorDataViewModel _colorDataViewModel;
        private DensityDataViewModel _densityDataViewModel;
        private ToleranceViewModel _toleranceViewModel;
        private ToleranceViewModel _densityToleranceViewModel;
        private Brush _pseudoColor;
        private ObservableList<string> _standardNameList;
        public override string DisplayName => S._("TargetSelectionViewModel");

        public TargetSelectionViewModel()
        {
            Position = Position.Right;
            // The illuminant/observer pair is locked for the user because UpdateDisplay sets it
            // from ColorSetting on every refresh.
            ColorDataViewModel = new ColorDataViewModel
            {
                CanUserChangeIlluminantObserver = false
            };
            // Measuring is enabled only while a densitometer exists and is open; the null check
            // comes first so a missing device does not throw.
            MeasureCommand = new RelayCommand(o => MeasureStandard(), o => Densitometer != null && Densitometer.IsOpen);
            // Its order has to match TargetListTordaro, because OnCurrentTargetSelectionChanged
            // maps a selected position in this list to an entry in that one.
            StandardNameList = WorkContext.TargetNameListTordaro;
        }
        public ColorLibrarySelectionFilter ColorLibraryFilter { get; set; }

        public ColorDataViewModel ColorDataViewModel
        {
            get { return _colorDataViewModel; }
            set
            {
                // Same guard as the other setters: assigning an equal value raises no
                // PropertyChanged.
                if (Equals(value, _colorDataViewModel))
                {
                    return;
                }

                _colorDataViewModel = value;

                NotifyOfPropertyChange(nameof(ColorDataViewModel));
            }
        }

        public DensityDataViewModel DensityDataViewModel
        {
            get { return _densityDataViewModel; }
            set
            {
                if (Equals(value, _densityDataViewModel))
                {
                    return;
                }

                _densityDataViewModel = value;

                NotifyOfPropertyChange(nameof(DensityDataViewModel));
            }
        }

        public ToleranceViewModel ToleranceViewModel
        {
            get { return _toleranceViewModel; }
            set
            {
                if (Equals(value, _toleranceViewModel))
                {
                    return;
                }

                _toleranceViewModel = value;

                NotifyOfPropertyChange(nameof(ToleranceViewModel));
            }
        }

        public ToleranceViewModel DensityToleranceViewModel
        {
            get { return _densityToleranceViewModel; }
            set
            {
                if (Equals(value, _densityToleranceViewModel))
                {
                    return;
                }

                _densityToleranceViewModel = value;

                NotifyOfPropertyChange(nameof(DensityToleranceViewModel));
            }
        }

        public IStandard Standard
        {
            get { return _standard; }
            set
            {
                if (Equals(value, _standard))
                {
                    return;
                }

                _standard = value;
                NotifyOfPropertyChange(() => Standard);
                // Only a value that differs from the current one reaches here, so assigning the
                // same standard again leaves the display unchanged.
                UpdateDisplay();
            }
        }
        public Brush PseudoColor
        {
            get { return _pseudoColor; }
            set
            {
                if (Equals(value, _pseudoColor))
                {
                    return;
                }

                _pseudoColor = value;

                NotifyOfPropertyChange(nameof(PseudoColor));
            }
        }
        public ICommand MeasureCommand { get; private set; }
        /// <summary>
        /// Runs as async void from MeasureCommand and is not awaited, so the steps after the
        /// measurement run whenever DoMeasurement completes.
        /// </summary>
        public async void MeasureStandard()
        {

            var sample = await DoMeasurement(false);

            // A null sample means nothing was measured; the target stays as it was and no message
            // is sent.
            if (sample == null)
            {
                return;
            }

            // One Standard instance is both the shown standard and WorkContext.Target.
            Standard = new Standard(sample);
            WorkContext.Target = Standard;
            // Only this measurement path adds the standard to the print list; picking from the
            // colour library does not.
            PrintReport.PrintItemsList.AddStdToPrintList(Standard as Standard);
            Console.WriteLine("Tordaro:  StandardMsg Received!!!!!!");

            // Publishing comes last, so subscribers read the already updated WorkContext.Target.
            EventAggregator.PublishOnUIThread(new TargetChangedMessage(WorkContext.Target));


        }

        public async void SelectFromColorLibrary()
        {
            var viewModel = new ColorSelectionViewModel(Shell.ColorDb);

            // Without a filter the dialog keeps its own default Filter.
            if (ColorLibraryFilter != null)
            {
                viewModel.Filter = ColorLibraryFilter;
            }

            var dialogResult = await DialogHelper.ShowDialogAsync(viewModel);

            // dialogResult is a nullable bool; false and null both leave the target unchanged.
            if (dialogResult == true)
            {
                // The chosen library colour is converted to a sample and used as the standard
                // directly, not wrapped in a new Standard as a measurement is.
                var sample = viewModel.SelectedColor.ToSample();
                Standard = sample;
                WorkContext.Target = Standard;

                EventAggregator.PublishOnUIThread(new TargetChangedMessage(WorkContext.Target));
            }
        }
        protected override void OnActivate()
        {
            base.OnActivate();

            _standard = WorkContext.Target;
            // The setter was bypassed, so the display is rebuilt explicitly, even when
            // WorkContext.Target is the same instance as before.
            UpdateDisplay();
        }
        private void UpdateDisplay()
        {
            // With no standard, the swatch, density and both tolerance view models are cleared and
            // nothing else is computed.
            if (_standard == null)
            {
                PseudoColor = null;
                DensityDataViewModel = null;
                ToleranceViewModel = null;
                DensityToleranceViewModel = null;
                return;
            }
            var colorData = _standard.GetColorData(ColorSetting.Channel);

            if (colorData != null)
            {
                var pseudoColor = colorData.PseudoColor;
                // FromRgb makes an opaque colour: for example, pseudo-colour (200, 30, 40) becomes
                // a brush with alpha 255.
                PseudoColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(pseudoColor.R, pseudoColor.G, pseudoColor.B));
            }
            else
            {
                PseudoColor = null;
            }

            ColorDataViewModel.IlluminantObserver = new IlluminantObserverPair(ColorSetting.Illuminant, ColorSetting.Observer);
            ColorDataViewModel.ColorData = colorData;
            // Density source order: stored density data first, then density derived from spectral
            // data with an editable spot wavelength, otherwise none.
            if (_standard.GetDensityData(ColorSetting.Channel) != null)
            {
                DensityDataViewModel = new DensityDataViewModel(ColorSetting)
                {
                    DensityData = _standard.GetDensityData(ColorSetting.Channel),

                };
            }
            else if (colorData?.SpectralData != null)
            {
                // The spectral data is read through ColorDataViewModel.ColorData, which was
                // assigned from colorData just above.
                DensityDataViewModel = new DensityDataViewModel(ColorSetting)
                {
                    SpectralData = ColorDataViewModel.ColorData.SpectralData,
                    CanUserChangeSpotWavelength = true
                };
            }
            else
            {
                DensityDataViewModel = null;
            }

            // Both tolerances use the same ToleranceSetting, read from SystemConfig on every
            // refresh; a null result removes that tolerance view.
            var toleranceSetting = SystemConfig.GetFunctionSetting<ToleranceSetting>();
            var colorTolerance = _standard.GetColorTolerance(ColorSetting, toleranceSetting);

            if (colorTolerance != null)
            {
                ToleranceViewModel = new ToleranceViewModel
                {
                    Tolerance = colorTolerance,
                };
            }
            else
            {
                ToleranceViewModel = null;
            }

            var densityTolerance = _standard.GetDensityTolerance(ColorSetting, toleranceSetting);
            if (densityTolerance != null)
            {
                DensityToleranceViewModel = new ToleranceViewModel
                {
                    Tolerance = densityTolerance,
                };
            }
            else
            {
                DensityToleranceViewModel = null;
            }
        }
        public ObservableList<string> StandardNameList
        {
            get { return _standardNameList; }
            // There is no equality check here: every assignment raises PropertyChanged, even with
            // the same list.
            set { _standardNameList = value; NotifyOfPropertyChange(nameof(StandardNameList)); }
        }


        /// <summary>
        /// idx is a boxed int and is used as a position in TargetListTordaro, so the name list
        /// must keep the same order. A non-int throws on the cast; an index outside the list throws
        /// in ElementAt.
        /// </summary>
        public void OnCurrentTargetSelectionChanged(object idx)
        {
            if (idx == null)
            {
                // A null index leaves the target and the display unchanged.
                return;
            }
            int idxInt = (int)idx;
            WorkContext.Target = WorkContext.TargetListTordaro.ElementAt(idxInt);
            Standard = WorkContext.Target;
            // The Standard setter refreshes only when the value differs, so this direct call also
            // refreshes the display when the current target is selected again.
            UpdateDisplay();
            // This path publishes TargetSelectChangedMessageTordaro, not TargetChangedMessage.
            EventAggregator?.PublishOnUIThread(new TargetSelectChangedMessageTordaro(Standard));
        }

    }
}
