/*
 * Provides view-model support for the colour manager UI: a delegate-backed command, an adapter
 * that evaluates named sample properties, a model deriving colour and density values, a TVI item
 * holder and a validated tolerance row. SampleModel recomputes everything in EvaluateValues
 * whenever the sample, channel or a condition changes. Its density, HunterLab and Luv values are
 * lazy and computed on first read. BeginInit and EndInit suppress that work while several values
 * are set, then recompute once. SampleAdapter keeps a settings dictionary that SampleProperties
 * evaluators read together with the sample, target and paper white.
 */
namespace Soldabex.ColorManager.Models
{
    using Caliburn.Micro;
    using Color;
    using DataCore;
    using DataCore.Data;
    using Settings;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Utility;

    /// <summary>
    /// CanExecuteChanged forwards to CommandManager.RequerySuggested, so WPF re-queries CanExecute
    /// on its own input and focus triggers; the command cannot raise the event itself.
    /// </summary>
    internal class RelayCommand : ICommand
    {
        #region Private Fields
        private readonly Action<object> _execute;

        private readonly Predicate<object> _canExecute;
        #endregion

        #region Public Constructors
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        { }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null execute delegate is rejected at construction, while a null canExecute means
            // the command is always executable.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        #region ICommand Members
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion
    }

    /// <summary>
    /// Exposes one sample's computed values to bindings through a string indexer. Each change of
    /// sample, target, paper white or formula factors calls Refresh, which raises change
    /// notification for all properties, so indexer bindings read their values again.
    /// </summary>
    internal class SampleAdapter : PropertyChangedBase
    {
        private ColorSetting _colorSetting;

        private ISample _sample;

        private IStandard _target;

        private ISample _paperWhite;

        private ITolerance _tolerance;

        private IColorFormulaFactors _colorFormulaFactors;

        /// <summary>
        /// This dictionary is passed to every evaluation. It holds the colour setting under both
        /// "ColorSetting" and "DensitySetting", the current formula factors, and whatever
        /// SetPropertySetting adds.
        /// </summary>
        private Dictionary<string, object> _propertySetting = new Dictionary<string, object>();

        /// <summary>
        /// Both keys receive the same object, so evaluators that look up either name get this
        /// colour setting.
        /// </summary>
        public SampleAdapter(ColorSetting colorSetting)
        {
            this._colorSetting = colorSetting;
            this._propertySetting["ColorSetting"] = colorSetting;
            this._propertySetting["DensitySetting"] = colorSetting;
        }

        /// <summary>
        /// Replacing the setting updates both dictionary keys but calls no Refresh, so bound values
        /// change only at the next Refresh.
        /// </summary>
        public ColorSetting ColorSetting
        {
            get
            {
                return _colorSetting;
            }
            set
            {
                this._colorSetting = value;
                this._propertySetting["ColorSetting"] = this._colorSetting;
                this._propertySetting["DensitySetting"] = this._colorSetting;
            }
        }

        public IColorFormulaFactors ColorFormulaFactors
        {
            get
            {
                return _colorFormulaFactors;
            }
            // Keys of the old factors are removed before the new ones are added, so no stale
            // factor stays in the bag; an entry added earlier under the same key through
            // SetPropertySetting is removed as well. Setting null while factors are present
            // removes the old keys and then throws at value.ToDictionary().
            set
            {
                if (object.Equals(value, this._colorFormulaFactors))
                {
                    return;
                }
                if (this._colorFormulaFactors != null)
                {
                    foreach (var factor in this._colorFormulaFactors.ToDictionary())
                    {
                        this._propertySetting.Remove(factor.Key);
                    }
                }

                this._colorFormulaFactors = value;

                foreach (var factor in value.ToDictionary())
                {
                    this._propertySetting[factor.Key] = factor.Value;
                }

                this.Refresh();
            }
        }

        public Dictionary<string, object> PropertySetting
        {
            get { return this._propertySetting; }
        }

        /// <summary>
        /// Adds or overwrites entries without calling Refresh, so bindings see them only after a
        /// later setter refreshes.
        /// </summary>
        public void SetPropertySetting<T>(IDictionary<string, T> dictionary)
        {
            foreach (var property in dictionary)
            {
                this._propertySetting[property.Key] = property.Value;
            }
        }

        public ISample Sample
        {
            get
            {
                return this._sample;
            }
            // object.Equals stops assignments of the same or an equal sample, so they raise no
            // Refresh.
            set
            {
                if (object.Equals(value, this._sample))
                {
                    return;
                }

                this._sample = value;

                this.Refresh();
            }
        }


        public IStandard Target
        {
            get
            {
                return this._target;
            }
            set
            {
                if (object.Equals(value, this._target))
                {
                    return;
                }

                this._target = value;

                this.Refresh();
            }
        }

        public ISample PaperWhite
        {
            get
            {
                return this._paperWhite;
            }
            set
            {
                if (object.Equals(value, this._paperWhite))
                {
                    return;
                }

                this._paperWhite = value;

                this.Refresh();
            }
        }

        /// <summary>
        /// When the target has no name, its DateTime is formatted with the current culture instead.
        /// </summary>
        public string TargetName
        {
            get
            {
                if (this.Target == null) return null;
                var name = this.Target.Name;
                if (name == null)
                {
                    name = this.Target.DateTime.ToString();
                }
                return name;
            }
        }

        /// <summary>
        /// Returns null when there is no target or the target has no data for the setting's
        /// channel. Otherwise a new brush is built on each read from the pseudo-colour's RGB bytes.
        /// </summary>
        public Brush TargetPseudoColor
        {
            get
            {
                var colorData = this.Target?.GetColorData(ColorSetting.Channel);
                if (colorData == null)
                {
                    return null;
                }
                var color = colorData.PseudoColor;
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R, color.G, color.B));
            }
        }

        /// <summary>
        /// True only when the sample has colour data for the current setting's channel; with no
        /// sample it is false.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return this._sample?.GetColorData(ColorSetting.Channel) != null;
            }
        }

        /// <summary>
        /// Looks up the property descriptor by name, evaluates it with the settings bag and the
        /// sample, target and paper white, then formats the result with the formatter chosen for
        /// that property and colour setting. A null result stays null and is not formatted.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                var property = SampleProperties.GetPropertyInfo(propertyName);
                var value = property.Evaluate(this._propertySetting, this._sample, this._target, this._paperWhite);
                if (value == null)
                {
                    return null;
                }
                return FormatHelper.GetStringFormatter(property, this.ColorSetting)(value);
            }
        }

        /// <summary>
        /// Same evaluation as the indexer but returns the raw value, which suits sorting or export
        /// where text would lose precision.
        /// </summary>
        public object GetValue(string propertyName)
        {
            var property = SampleProperties.GetPropertyInfo(propertyName);
            var value = property.Evaluate(this._propertySetting, this._sample, this._target, this._paperWhite);
            return value;
        }
    }

    /// <summary>
    /// Lab, Xyz, Yxy, LCh and PseudoColor are copied eagerly from the channel's colour data.
    /// HunterLab, Luv, the CMYK densities and the spot density are deferred until read.
    /// </summary>
    internal class SampleModel : PropertyChangedBase
    {
        /// <summary>
        /// While true, setters only store their values: they neither notify nor recompute until
        /// EndInit.
        /// </summary>
        private bool _isInitializing;

        private string _channel;

        private StandardIlluminant _illuminant;

        private StandardObserver _observer;

        private Density.DensityColor _densityColor;

        private Density.DensityStatus _densityStatus;

        private IColorData _colorData;

        private IDensityData _densityData;

        /// <summary>
        /// Item1 is the auto-detected density colour and Item2 the densities, read by C, M, Y and K
        /// at indices 0 to 3.
        /// </summary>
        private Lazy<Tuple<Density.DensityColor, double[]>> _cmyk;

        /// <summary>
        /// Item1 is the wavelength where the spot density was found and Item2 the density there.
        /// </summary>
        private Lazy<Tuple<int, double>> _spotDensity;

        private Lazy<HunterLab> _hunterLab;

        private Lazy<CIELUV1976> _luv;

        private ISample _sample;

        private Formula _formula;

        /// <summary>
        /// The constructor evaluates with refresh false because nothing is bound yet. A null
        /// channel makes Channel fall back to the sample's first channel.
        /// </summary>
        public SampleModel(
            ISample sample = null,
            string channel = null,
            Density.DensityColor densityColor = Soldabex.Density.DensityColor.Auto,
            Density.DensityStatus densityStatus = Soldabex.Density.DensityStatus.T,
            StandardIlluminant illuminant = StandardIlluminant.D65,
            StandardObserver observer = StandardObserver.CIE1964)
        {
            this._sample = sample;
            this._channel = channel;
            this._densityColor = densityColor;
            this._densityStatus = densityStatus;
            this._illuminant = illuminant;
            this._observer = observer;
            this.EvaluateValues(false);
        }

        /// <summary>
        /// The channel is the measurement condition's name, so colour data is looked up under that
        /// string.
        /// </summary>
        public SampleModel(
            ISample sample,
            ColorSetting colorSetting,
            Density.DensityColor densityColor = Soldabex.Density.DensityColor.Auto)
            : this(sample, colorSetting.MeasurementCondition.ToString(), densityColor,
                colorSetting.DensityStatus, colorSetting.Illuminant, colorSetting.Observer)
        { }

        public IColorData ColorData
        {
            get
            {
                return _colorData;
            }
        }

        public IDensityData DensityData
        {
            get
            {
                return _densityData;
            }
        }

        public bool HasValues
        {
            get
            {
                return this._colorData != null;
            }
        }

        public ISample Sample
        {
            get
            {
                return this._sample;
            }
            // The reference comparison means that assigning the same instance does nothing. A new
            // sample is evaluated with refresh, which notifies every property at once.
            set
            {
                if (this._sample != value)
                {
                    this._sample = value;
                    if (!this._isInitializing)
                    {
                        this.EvaluateValues(true);
                    }
                }
            }
        }

        /// <summary>
        /// Sample must not be null for either accessor. The setter notifies only when the name
        /// really changes.
        /// </summary>
        public string Name
        {
            get
            {
                return this.Sample.Name;
            }
            set
            {
                if (this.Sample.Name != value)
                {
                    this.Sample.Name = value;
                    if (!this._isInitializing)
                    {
                        this.NotifyOfPropertyChange("Name");
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to the current time when there is no sample, so the value differs on each
        /// read. The setter needs a sample and notifies without comparing.
        /// </summary>
        public DateTime DateTime
        {
            get
            {
                return Sample?.DateTime ?? DateTime.Now;
            }
            set
            {
                this.Sample.DateTime = value;
                if (!this._isInitializing)
                {
                    this.NotifyOfPropertyChange("DateTime");
                }
            }
        }

        public string Channel
        {
            get
            {
                // Uses the explicit channel if set, otherwise the sample's first channel, and null
                // when there is neither.
                return this._channel ?? this._sample?.Channels[0];
            }
            set
            {
                if (value == this._channel)
                {
                    return;
                }
                // A new channel triggers a full evaluation, whose Refresh covers the notification
                // for Channel itself.
                this._channel = value;
                if (!this._isInitializing)
                {
                    this.EvaluateValues();
                }
            }
        }

        public StandardIlluminant Illuminant
        {
            get
            {
                return this._illuminant;
            }
            set
            {
                if (value == this._illuminant)
                {
                    return;
                }
                // Re-evaluation also rebuilds the Formula used for HunterLab and Luv, so these
                // follow the new illuminant.
                this._illuminant = value;
                if (!this._isInitializing)
                {
                    this.NotifyOfPropertyChange("Illuminant");
                    this.EvaluateValues();
                }
            }
        }

        public StandardObserver Observer
        {
            get
            {
                return this._observer;
            }
            set
            {
                if (value == this._observer)
                {
                    return;
                }
                // Like Illuminant, this rebuilds the Formula and the lazy values that depend on
                // it.
                this._observer = value;
                if (!this._isInitializing)
                {
                    this.NotifyOfPropertyChange("Observer");
                    this.EvaluateValues();
                }
            }
        }

        public CIEXYZ Xyz
        {
            get;
            private set;
        }

        public CIELAB Lab
        {
            get;
            private set;
        }

        /// <summary>
        /// Null when the sample has no colour data; otherwise computed on first read from Xyz under
        /// the current illuminant and observer.
        /// </summary>
        public HunterLab HunterLab
        {
            get
            {
                return _hunterLab?.Value;
            }
        }

        /// <summary>
        /// Computed in the same way as HunterLab, through the same Formula instance.
        /// </summary>
        public CIELUV1976 Luv
        {
            get
            {
                return _luv?.Value;
            }
        }

        public CIEYxy Yxy
        {
            get;
            private set;
        }

        public CIELCh LCh
        {
            get;
            private set;
        }

        public ISpectralData SpectralData
        {
            get
            {
                return this._colorData?.SpectralData;
            }
        }

        public sRGB PseudoColor
        {
            get;
            private set;
        }

        public bool IsAbsolute
        {
            get
            {
                return true;
            }
        }

        public MeasurementSpec MeasurementSpec
        {
            get { return this._colorData?.MeasurementSpec; }
        }

        /// <summary>
        /// The setter acts only when the colour data's runtime type has a settable
        /// TransmissionFlag, found through reflection; otherwise the assignment is ignored. No
        /// change notification is raised.
        /// </summary>
        public bool TransmissionFlag
        {
            get
            {
                return this.HasValues && this._sample.GetColorData(this._channel).TransmissionFlag;
            }
            set
            {
                if (this.HasValues)
                {
                    var colorData = this._sample.GetColorData(this._channel);
                    var propertyInfo = colorData.GetType().GetProperty("TransmissionFlag");
                    if (propertyInfo?.SetMethod != null)
                    {
                        propertyInfo.SetValue(colorData, value);
                    }
                }
            }
        }

        /// <summary>
        /// Reading this runs the CMYK calculation if it has not run yet. Auto is returned when no
        /// spectrum was available.
        /// </summary>
        public Density.DensityColor AutoColor
        {
            get
            {
                return this._cmyk?.Value.Item1 ?? Soldabex.Density.DensityColor.Auto;
            }
        }

        public Density.DensityStatus DensityStatus
        {
            get
            {
                return this._densityStatus;
            }
            set
            {
                if (value == this._densityStatus)
                {
                    return;
                }
                this._densityStatus = value;
                if (!this._isInitializing)
                {
                    this.NotifyOfPropertyChange("DensityStatus");
                    this.EvaluateValues();
                }
            }
        }

        public Density.DensityColor DensityColor
        {
            get
            {
                // An explicitly chosen colour wins; Auto means "use the colour detected from the
                // spectrum".
                if (this._densityColor != Soldabex.Density.DensityColor.Auto)
                {
                    return this._densityColor;
                }
                return AutoColor;
            }
            set
            {
                if (value == this._densityColor)
                {
                    return;
                }
                this._densityColor = value;
                if (!this._isInitializing)
                {
                    this.NotifyOfPropertyChange("DensityColor");
                    this.EvaluateValues();
                }
            }
        }

        /// <summary>
        /// Delegates to GetDensity, so it returns NaN when no spectrum is available.
        /// </summary>
        public double this[Density.DensityColor color]
        {
            get
            {
                return GetDensity(color);
            }
        }

        public double Density
        {
            get
            {
                return GetDensity(DensityColor);
            }
        }

        /// <summary>
        /// NaN when there is no CMYK calculation; the first read of C, M, Y or K runs it for all
        /// four.
        /// </summary>
        public double C
        {
            get
            {
                return _cmyk?.Value.Item2[0] ?? double.NaN;
            }
        }

        public double M
        {
            get
            {
                return _cmyk?.Value.Item2[1] ?? double.NaN;
            }
        }

        public double Y
        {
            get
            {
                return _cmyk?.Value.Item2[2] ?? double.NaN;
            }
        }

        public double K
        {
            get
            {
                return _cmyk?.Value.Item2[3] ?? double.NaN;
            }
        }

        /// <summary>
        /// NaN, and SpotWavelength -1, when the colour data has no spectrum.
        /// </summary>
        public double SpotDensity
        {
            get
            {
                return _spotDensity?.Value.Item2 ?? double.NaN;
            }
        }

        public int SpotWavelength
        {
            get
            {
                return _spotDensity?.Value.Item1 ?? -1;
            }
        }

        public string ColorFormula
        {
            get
            {
                return _sample?.ColorFormula;
            }
            // Without a sample the assignment is dropped. With one it is written through and
            // notified, even when the text is unchanged.
            set
            {
                if (_sample != null)
                {
                    _sample.ColorFormula = value;
                    if (!this._isInitializing)
                    {
                        this.NotifyOfPropertyChange("ColorFormula");
                    }
                }
            }
        }

        public string Remark
        {
            get
            {
                return _sample?.Remark;
            }
            set
            {
                if (_sample != null)
                {
                    _sample.Remark = value;
                    if (!this._isInitializing)
                    {
                        this.NotifyOfPropertyChange("Remark");
                    }
                }
            }
        }

        public string Material
        {
            get
            {
                return _sample?.Material;
            }
            set
            {
                if (_sample != null)
                {
                    _sample.Material = value;
                    if (!this._isInitializing)
                    {
                        this.NotifyOfPropertyChange("Material");
                    }
                }
            }
        }

        /// <summary>
        /// The Formula is rebuilt first so that the lazy HunterLab and Luv values use the current
        /// illuminant and observer. Colour and density data are fetched for Channel, which may be
        /// the fallback first channel. Each call replaces every lazy value, so earlier cached
        /// results are discarded.
        /// </summary>
        private void EvaluateValues(bool refresh = true)
        {
            this._formula = new Formula(_illuminant, _observer);
            _colorData = this.Sample?.GetColorData(this.Channel);
            _densityData = this.Sample?.GetDensityData(this.Channel);
            // When the sample stores no density data it is derived from the spectrum, in the
            // model's density status.
            if (_densityData == null)
            {
                if (_colorData?.SpectralData != null)
                    _densityData = new DensityData(
                        _colorData.SpectralData,
                        _densityColor,
                        _densityStatus);
            }
            // Without colour data every derived value is cleared; PseudoColor is reset to a
            // default sRGB and not to null.
            if (_colorData == null)
            {
                this._cmyk = null;
                this._spotDensity = null;
                this.Lab = null;
                this.Xyz = null;
                this.PseudoColor = new sRGB();
                this.LCh = null;
                this._luv = null;
                this._hunterLab = null;
                this.Yxy = null;
            }
            else
            {
                if (this.SpectralData != null)
                {
                    // Density results are deferred until a spot or CMYK value is read. Without a
                    // spectrum both stay null, so their getters return NaN or -1.
                    this._spotDensity = new Lazy<Tuple<int, double>>(() =>
                        {
                            if (this.SpectralData != null)
                            {
                                int wavelength;
                                var spotDensity = Soldabex.Density.Formula.CalculateSpotDensity(SpectralData, out wavelength);
                                return new Tuple<int, double>(wavelength, spotDensity);
                            }
                            return null;
                        });
                    this._cmyk = new Lazy<Tuple<Density.DensityColor, double[]>>(() =>
                        {
                            if (this.SpectralData != null)
                            {
                                // The device interface settings are applied to
                                // Soldabex.Density.Formula just before CalculateDensity. Because
                                // the calculation is lazy, the settings used are those current at
                                // the first read, not at evaluation time.
                                Soldabex.Density.Formula.SetIllumObserTordaro(DeviceMeasConfigInfo.InterfaceSetInfo.IllumTordaro, DeviceMeasConfigInfo.InterfaceSetInfo.ObserTordaro);
                                Density.DensityColor autoColor;
                                double[] densityValues;
                                Soldabex.Density.Formula.CalculateDensity(SpectralData, _densityStatus, _densityColor, out autoColor, out densityValues);
                                return new Tuple<Density.DensityColor, double[]>(autoColor, densityValues);
                            }
                            return null;
                        });
                }
                else
                {
                    this._spotDensity = null;
                    this._cmyk = null;
                }
                // Yxy is derived from Xyz and LCh from Lab, so both always match the stored colour
                // data.
                this.Lab = this._colorData.Lab;
                this.Xyz = this._colorData.Xyz;
                this.Yxy = this._colorData.Xyz.Yxy;
                this.LCh = this._colorData.Lab.ToLCh();
                this.PseudoColor = this._colorData.PseudoColor;
                this._hunterLab = new Lazy<HunterLab>(() =>
                {
                    return this._formula.XyzToHunterLab(this.Xyz);
                });
                this._luv = new Lazy<CIELUV1976>(() =>
                {
                    return this._formula.XyzToLuv1976(this.Xyz);
                });
            }
            // The constructor, EndInit and SetColorSetting pass false; the latter two call Refresh
            // themselves afterwards.
            if (refresh)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// A single flag with no nesting count, so the first EndInit ends the batch even after
        /// several BeginInit calls.
        /// </summary>
        public void BeginInit()
        {
            this._isInitializing = true;
        }

        public void EndInit()
        {
            this._isInitializing = false;
            this.EvaluateValues(false);
            this.Refresh();
        }

        /// <summary>
        /// Does nothing when illuminant, observer, density status and channel already match; the
        /// channel is compared through Channel, including its fallback. Otherwise the fields are
        /// written directly, bypassing the setters and their notifications. DensityColor is left as
        /// it is.
        /// </summary>
        public void SetColorSetting(ColorSetting colorSetting)
        {
            if (colorSetting.Illuminant == this._illuminant
                && colorSetting.Observer == this._observer
                && colorSetting.DensityStatus == this._densityStatus
                && colorSetting.MeasurementCondition.ToString() == this.Channel)
            { return; }

            this._illuminant = colorSetting.Illuminant;
            this._observer = colorSetting.Observer;
            this._channel = colorSetting.MeasurementCondition.ToString();
            this._densityStatus = colorSetting.DensityStatus;
            if (!this._isInitializing)
            {
                this.EvaluateValues(false);
                this.Refresh();
            }
        }

        /// <summary>
        /// Maps a density colour to one value of the CMYK calculation. For example, a colour whose
        /// enum value is 2 reads index 1, the value M also returns.
        /// </summary>
        public double GetDensity(Density.DensityColor densityColor)
        {
            if (this._cmyk == null) return double.NaN;
            if (densityColor == Soldabex.Density.DensityColor.Spot) return this.SpotDensity;
            // When densityColor is Auto the auto-detected colour from the CMYK calculation is used
            // instead. The enum value minus one indexes the density array, so the colours after
            // Auto are taken to map in order onto C, M, Y, K at indices 0 to 3; Spot is handled
            // above because it has no slot there.
            return this._cmyk.Value.Item2[(int)(densityColor == Soldabex.Density.DensityColor.Auto ? this._cmyk.Value.Item1 : densityColor) - 1];
        }

        /// <summary>
        /// Calculated afresh on every call for the requested wavelength, with no caching, and NaN
        /// when there is no spectrum.
        /// </summary>
        public double GetSpotDensity(int wavelength)
        {
            if (this.SpectralData == null)
                return double.NaN;
            return Soldabex.Density.Formula.CalculateSpecificSpotDensity(this.SpectralData, wavelength);
        }
    }

    /// <summary>
    /// A plain holder: its setters raise no notifications, and SetTvi only stores the samples. Tvi,
    /// PseudoColor, Label and Icon are filled in by the caller.
    /// </summary>
    internal class TviItemModel : PropertyChangedBase
    {
        public ColorSetting ColorSetting { get; set; }

        public ISample WhiteBase { get; set; }

        public ISample SolidColor { get; set; }

        public ISample TintColor { get; set; }

        public int Percentage { get; set; }

        public string Label { get; set; }

        public UIElement Icon { get; set; }

        public double? Tvi { get; set; }

        public Brush PseudoColor { get; set; }

        public TviItemModel() { }

        public TviItemModel(
            ColorSetting colorSetting, int percentage,
            ISample whiteBase, ISample solidColor, ISample tintColor)
        {
            this.SetTvi(whiteBase, solidColor, tintColor, percentage, colorSetting);
        }

        public void SetTvi(ISample whiteBase, ISample solidColor, ISample tintColor, int percentage, ColorSetting colorSetting)
        {
            this.ColorSetting = colorSetting;
            this.Percentage = percentage;
            this.SetTvi(whiteBase, solidColor, tintColor);
        }

        public void SetTvi(ISample whiteBase, ISample solidColor, ISample tintColor)
        {
            this.WhiteBase = whiteBase;
            this.SolidColor = solidColor;
            this.TintColor = tintColor;
        }
    }

    /// <summary>
    /// A limit of NaN means that side is disabled. With both limits enabled, lower must not exceed
    /// upper; with only one, lower must be below zero or upper above zero. For example, Lower -1
    /// with Upper NaN is valid, while Lower 0.5 with Upper NaN raises an error. Only one error is
    /// kept at a time, and each check replaces or clears it whichever property it belongs to.
    /// </summary>
    internal class ToleranceItemModel : PropertyChangedBase, INotifyDataErrorInfo
    {
		private double _lower;

		private double _upper;

        private Tuple<string, string> _error;

        private string _stringFormat;

        public string CategoryName { get; private set; }

        public string Name { get; private set; }

        public bool IsLowerEnabled { get { return !double.IsNaN(Lower); } }

        public bool IsUpperEnabled { get { return !double.IsNaN(Upper); } }

		public double Lower
		{
			get
			{
				return _lower;
			}
			set
			{
				// double.Equals treats NaN as equal to NaN, so disabling an already disabled limit
				// returns here without notifying.
				if (value.Equals(this._lower))
				{
					return;
				}
				this._lower = value;
				this.NotifyOfPropertyChange("Lower");
                if (IsLowerEnabled && IsUpperEnabled && value > _upper)
                {
                    SetError("Lower", LanguageTrans.S._("s_LowerLimitMustBeLessThanUpperLimit"));
                }
                else if (IsLowerEnabled && !IsUpperEnabled && value >= 0)
                {
                    SetError("Lower", LanguageTrans.S._("s_ToleranceMustBeLessThanZero"));
                }
                else
                {
                    ClearError();
                }
			}
		}

		public double Upper
		{
			get
			{
				return _upper;
			}
			set
			{
				// As in Lower, NaN equals NaN here, so repeated disabling is a no-op.
				if (value.Equals(this._upper))
				{
					return;
				}
				this._upper = value;
				this.NotifyOfPropertyChange("Upper");
                if (IsUpperEnabled && IsLowerEnabled && value < _lower)
                {
                    SetError("Upper", LanguageTrans.S._("s_UpperLimitMustBeGreaterThanLowerLimit"));
                }
                else if (IsUpperEnabled && !IsLowerEnabled && value <= 0)
                {
                    SetError("Upper", LanguageTrans.S._("s_ToleranceMustGreaterThanZero"));
                }
                else
                {
                    ClearError();
                }
			}
		}

        public string StringFormat
        {
            get
            {
                return _stringFormat;
            }
            set
            {
                if (value == _stringFormat)
                {
                    return;
                }
                _stringFormat = value;
                NotifyOfPropertyChange("StringFormat");
            }
        }

        /// <summary>
        /// Null limits become NaN, which means disabled. Lower is assigned before Upper, so the
        /// Upper check is the last to run.
        /// </summary>
        public ToleranceItemModel(string categoryName, string name, double? lower, double? upper)
        {
            this.CategoryName = categoryName;
			this.Name = name;
            this.Lower = lower ?? double.NaN;
            this.Upper = upper ?? double.NaN;
        }

        public ToleranceItemModel(string categoryName, string name, IToleranceItem toleranceItem)
        {
            this.CategoryName = categoryName;
            this.Name = name;
            this.Lower = toleranceItem.Lower;
            this.Upper = toleranceItem.Upper;
        }

        public ToleranceItemModel(string name, IToleranceItem toleranceItem) : this(null, name, toleranceItem)
        { }

        #region NotifyDataErrorInfo
        /// <summary>
        /// Returns the message only for the property that owns the current error, and null for
        /// every other property.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            if (this._error != null && this._error.Item1 == propertyName)
            {
                return new string[] { _error.Item2 };
            }
            return null;
        }

        public bool HasErrors
        {
            get { return _error != null; }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Clears first so that an error held by the other property raises ErrorsChanged for it
        /// before the new error is announced.
        /// </summary>
        private void SetError(string propertyName, string error)
        {
            ClearError();
            _error = new Tuple<string, string>(propertyName, error);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises ErrorsChanged for the property that held the error, so its binding drops the
        /// error display.
        /// </summary>
        private void ClearError()
        {
            if (this._error != null)
            {
                var propertyName = this._error.Item1;
                _error = null;
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
