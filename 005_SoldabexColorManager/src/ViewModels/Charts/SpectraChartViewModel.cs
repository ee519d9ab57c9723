using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using Caliburn.Micro;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Definitions.Series;
using LiveCharts.Wpf;
using Soldabex.Color;

namespace Soldabex.ColorManager.ViewModels.Charts
{
    /// <summary>
    /// One spectral curve: its legend name, the spectrum and the object it stands for (a sample or
    /// standard), by which callers find it again.
    /// </summary>
    internal class SpectraChartItem
    {
        public SpectraChartItem(string name, ISpectralData spectralData, object tag)
        {
            Name = name;
            SpectralData = spectralData;
            Tag = tag;
        }

        public string Name { get; }

        public ISpectralData SpectralData { get; }

        public object Tag { get; }
    }

    /// <summary>
    /// Reflectance curves (percent over wavelength in nm): each item added to SpectralCollection gets a
    /// line series in SeriesCollection, and removing the item removes its line.
    /// </summary>
    internal class SpectraChartViewModel : PropertyChangedBase
    {
        private readonly Dictionary<SpectraChartItem, Series> _series = new Dictionary<SpectraChartItem, Series>();
        private LegendLocation _legendLocation;

        public SpectraChartViewModel()
        {
            SpectralCollection.CollectionChanged += OnSpectralCollectionChanged;
        }

        public ObservableCollection<SpectraChartItem> SpectralCollection { get; } =
            new ObservableCollection<SpectraChartItem>();

        public SeriesCollection SeriesCollection { get; } = new SeriesCollection();

        public LegendLocation LegendLocation
        {
            get { return _legendLocation; }
            set
            {
                if (value == _legendLocation) return;
                _legendLocation = value;
                NotifyOfPropertyChange(nameof(LegendLocation));
            }
        }

        /// <summary>
        /// The line of an item in SpectralCollection, or null.
        /// </summary>
        public ISeriesView FindSeries(SpectraChartItem item)
        {
            Series series;
            return _series.TryGetValue(item, out series) ? series : null;
        }

        private void OnSpectralCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.OldItems?.OfType<SpectraChartItem>() ?? Enumerable.Empty<SpectraChartItem>())
            {
                SeriesCollection.Remove(_series[item]);
                _series.Remove(item);
            }
            foreach (var item in e.NewItems?.OfType<SpectraChartItem>() ?? Enumerable.Empty<SpectraChartItem>())
            {
                var data = item.SpectralData;
                var points = new ChartValues<ScatterPoint>();
                for (var i = 0; i < data.Count; i++)
                {
                    var wavelength = data.WavelengthBegin + i * data.WavelengthInterval;
                    points.Add(new ScatterPoint(wavelength, data[wavelength] * 100));
                }
                _series[item] = new LineSeries
                {
                    Title = item.Name,
                    Values = points,
                    Fill = Brushes.Transparent,
                    PointGeometry = DefaultGeometries.None,
                };
                SeriesCollection.Add(_series[item]);
            }
        }
    }
}
