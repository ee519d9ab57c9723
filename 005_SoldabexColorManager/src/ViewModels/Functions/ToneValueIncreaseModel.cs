/*
 * Holds the display state for one density colour: a brush for the colour, the solid density, and a
 * cache of per-percentage view models keyed by film tone value. Key 100 maps to a solid colour
 * view built from the solid density, and other keys map to a TviViewModel. ViewModel exposes the
 * selected entry and falls back to the solid view. Setting a new solid empties the cache so that
 * the views are rebuilt from it.
 */
using Caliburn.Micro;
using Soldabex.Density;
using System.Windows;
using System.Windows.Media;
using Soldabex.Color;
using S = System;
using SCG = System.Collections.Generic;
using SD = System.Diagnostics;
using SDW = System.Windows;
using Soldabex.ColorManager.Models;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    class ToneValueIncreaseModel : PropertyChangedBase
    {
        DensityModel _solidDensity;
        DensityColor _densityColor;
        object _viewModel;
        public string Title => DensityColor.ToString();
        public DensityColor DensityColor
        {
            get { return _densityColor; }
            private set
            {
                _densityColor = value;
                // K uses gray; any colour other than C, M, Y or K fails the trace assertion and
                // leaves the brush unchanged.
                switch(_densityColor)
                {
                    case DensityColor.C:
                        ColorBrush = Brushes.Cyan;
                        break;
                    case DensityColor.M:
                        ColorBrush = Brushes.Magenta;
                        break;
                    case DensityColor.Y:
                        ColorBrush = Brushes.Yellow;
                        break;
                    case DensityColor.K:
                        ColorBrush = Brushes.Gray;
                        break;
                    default:
                        SD.Trace.Assert(false, string.Format("Invalid value: {0}", value));
                        break;
                }
            }
        }

        public Brush ColorBrush { get; private set; }
        #region 自定义列表
        SCG.Dictionary<int, object> _tviViewModels = new SCG.Dictionary<int, object>();
        /// <summary>
        /// Entries are created lazily and then reused; an entry stored by SetTviViewModel takes the
        /// place of one created here.
        /// </summary>
        public object GetTviViewModel(int filmToneValue)
        {
            if (!_tviViewModels.ContainsKey(filmToneValue))
            {
                if (filmToneValue == 100)
                {
                    // With no solid measured, the view receives a null density and a null pseudo
                    // colour.
                    _tviViewModels[100] = new SolidColorViewModel(DensityColor, SolidDensity?.Density, SolidDensity?.PseudoColor);
                }
                else
                {
                    _tviViewModels[filmToneValue] = new TviViewModel(filmToneValue);
                }
            }
            return _tviViewModels[filmToneValue];
        }
        public void SetTviViewModel(int filmToneValue, object viewModel)
        {
            _tviViewModels[filmToneValue] = viewModel;
            ViewModel = viewModel;
        }
        /// <summary>
        /// Resets the state without raising any property change notification.
        /// </summary>
        public void Clear()
        {
            _solidDensity = null;
            _viewModel = null;
            _tviViewModels.Clear();
        }
        #endregion
        public DensityModel SolidDensity
        {
            get { return _solidDensity; }
            set
            {
                if (Equals(value, _solidDensity))
                    return;
                // The solid must match this model's colour, which is why the constructor sets
                // DensityColor before SolidDensity.
                SD.Trace.Assert(value == null || value.DensityColor == DensityColor);
                _solidDensity = value;
                NotifyOfPropertyChange(nameof(SolidDensity));
                // Cached views were built from the old solid, so they are dropped and ViewModel
                // falls back to a fresh solid view.
                _tviViewModels.Clear();
                _viewModel = null;
                NotifyOfPropertyChange(nameof(ViewModel));
            }
        }

        public object ViewModel
        {
            get
            {
                return _viewModel ?? GetTviViewModel(100);
            }
            private set
            {
                if (_viewModel != value)
                {
                    _viewModel = value;
                    NotifyOfPropertyChange(nameof(ViewModel));
                }
            }
        }

        /// <summary>
        /// filmToneValues is only checked for null; GetTviViewModel creates entries on demand.
        /// </summary>
        public ToneValueIncreaseModel(DensityColor densityColor, int[] filmToneValues, DensityModel solidDensity = null)
        {
            SD.Trace.Assert(filmToneValues != null);
            DensityColor = densityColor;
            SolidDensity = solidDensity;
        }

        public void SetCurrentPercentage(int percentage)
        {
            ViewModel = GetTviViewModel(percentage);
        }
    }
}
