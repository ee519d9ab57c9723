using System;
using System.Collections.Generic;
using System.Linq;
using BestMatchFunction;
using Caliburn.Micro;
using Soldabex.Color;
using Soldabex.ColorDb;
using Soldabex.ColorDb.Extensions;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Match
{
    /// <summary>
    /// Best matching: the colours closest to the current sample (else the latest measurement), nearest first, by
    /// the colour setting's ΔE under its channel, illuminant and observer. rd1 searches the colour database's
    /// libraries (all, or the one chosen in FilterComboBox), rd2 the colours imported from an Excel sheet.
    /// Colours without data in the channel are left out.
    /// </summary>
    internal class BestMatchV3ViewModel : Screen
    {
        private readonly IShell _shell;
        private List<ColorLibrary> _libraries = new List<ColorLibrary>();
        private IList<PanTongColor> _importedColors = new List<PanTongColor>();
        private bool _rd1 = true;
        private string _selectedFilter;

        public BestMatchV3ViewModel(IShell shell)
        {
            _shell = shell;
            DisplayName = S._("BestMatchV3ViewModel");
        }

        private ColorSetting ColorSetting => _shell.SystemConfig.GetFunctionSetting<ColorSetting>();

        /// <summary>Match against the colour database's libraries.</summary>
        public bool rd1
        {
            get { return _rd1; }
            set
            {
                if (value == _rd1)
                    return;
                _rd1 = value;
                NotifyOfPropertyChange(nameof(rd1));
                NotifyOfPropertyChange(nameof(rd2));
                UpdateResults();
            }
        }

        /// <summary>Match against the colours imported from an Excel sheet.</summary>
        public bool rd2
        {
            get { return !_rd1; }
            set { rd1 = !value; }
        }

        /// <summary>"All libraries", then each library's name.</summary>
        public BindableCollection<string> FilterComboBox { get; } = new BindableCollection<string>();

        public string SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                _selectedFilter = value;
                NotifyOfPropertyChange(nameof(SelectedFilter));
                UpdateResults();
            }
        }

        public IList<PanTongColor> ImportedColors
        {
            get { return _importedColors; }
            set
            {
                _importedColors = value;
                UpdateResults();
            }
        }

        public BindableCollection<MatchedColorItemV3> ResultsDataGrid { get; } = new BindableCollection<MatchedColorItemV3>();

        protected override void OnInitialize()
        {
            try
            {
                _libraries = _shell.ColorDb.ColorLibraries.ToList();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorAsync(S._("s_ConnectionToDatabase"), ex.Message, ex);
            }
            FilterComboBox.Add(S._("s_AllColorGroups"));
            FilterComboBox.AddRange(_libraries.Select(x => x.ColorLibraryName));
            SelectedFilter = FilterComboBox[0];
        }

        /// <summary>Picks an Excel workbook, reads its colours with the import dialog and matches against them.</summary>
        public void ImportFromExcel()
        {
            var fileDialog = new Microsoft.Win32.OpenFileDialog { Filter = S._("ExcelFileFilter") };
            if (fileDialog.ShowDialog() != true)
                return;
            var dialog = new ImportPanTongColorDialog(fileDialog.FileName);
            if (dialog.ShowDialog() != true || dialog.PanTongColors == null)
                return;
            ImportedColors = dialog.PanTongColors;
            rd2 = true;
        }

        private void UpdateResults()
        {
            var sample = WorkContext.Instance.CurrentSampleTordaro ?? WorkContext.Instance.LatestData.LastOrDefault();
            var candidates = rd1
                ? _libraries.Where(x => SelectedFilter == FilterComboBox.FirstOrDefault() || x.ColorLibraryName == SelectedFilter)
                    .SelectMany(x => x.LibrarySamples).Select(x => (ISample)x.ToSample())
                : ImportedColors.Select(ToSample);
            ResultsDataGrid.Clear();
            var lab = GetLab(sample);
            if (lab == null)
                return;
            ResultsDataGrid.AddRange(candidates
                .Select(x => new MatchedColorItemV3 { Name = x.Name, Sample = x, Lab = GetLab(x) })
                .Where(x => x.Lab != null)
                .Select(x => { x.Delta = GetDeltaE(lab, x.Lab); return x; })
                .OrderBy(x => x.Delta));
        }

        /// <summary>
        /// An imported colour as a sample with its data in the colour setting's channel: its spectrum, else its
        /// Lab, else its Yxy, under the illuminant/observer the sheet names, else the colour setting's.
        /// </summary>
        private ISample ToSample(PanTongColor color)
        {
            var data = color.Clr ?? color.Sci ?? color.Sce;
            var lab = color.ClrLab ?? color.SciLab ?? color.SceLab;
            var illuminant = color.StdIllum ?? ColorSetting.Illuminant;
            var observer = color.StdObser ?? ColorSetting.Observer;
            var spectrum = data?.Spectrum;
            IColorData colorData = spectrum != null
                ? new SpectralData(spectrum.Range.Start, spectrum.Range.Step, spectrum.Range.Count, spectrum.Data, false) { Illuminant = illuminant, Observer = observer }
                : lab != null ? new ColorCIELab(lab, illuminant, observer, false)
                : data?.Yxy != null ? (IColorData)new ColorCIEYxy(data.Yxy, illuminant, observer, false) : null;
            var sample = new Standard { Name = color.SampleNames, Remark = color.SampleRemarks };
            if (colorData != null)
                sample.SetColorData(ColorSetting.Channel, colorData);
            return sample;
        }

        /// <summary>The Lab in the colour setting's channel: a spectrum's under the setting's illuminant and observer.</summary>
        private CIELAB GetLab(ISample sample)
        {
            var data = sample?.GetColorData(ColorSetting.Channel);
            if (data?.SpectralData != null)
                return new Formula(ColorSetting.Illuminant, ColorSetting.Observer).CalculateLab(data.SpectralData);
            return data?.Lab;
        }

        /// <summary>The ΔE of the colour setting's method and factors from the candidate (the standard) to the sample.</summary>
        private double GetDeltaE(CIELAB sample, CIELAB candidate)
        {
            var factors = ColorSetting.FactorsSetting;
            switch (ColorSetting.DeltaEMethod)
            {
                case DeltaEMethod.CIEDE1994:
                    return new CIEDE1994(sample, candidate, factors.CIEDE94.L, factors.CIEDE94.C, factors.CIEDE94.H).dE;
                case DeltaEMethod.CIEDE2000:
                    return new CIEDE2000(sample, candidate, factors.CIEDE00.L, factors.CIEDE00.C, factors.CIEDE00.H).dE;
                case DeltaEMethod.CMCDE:
                    return new CMCDE(sample, candidate, factors.CMCDE.L, factors.CMCDE.C).dE;
                default:
                    return new CIEDE1976(sample, candidate).dE;
            }
        }
    }
}
