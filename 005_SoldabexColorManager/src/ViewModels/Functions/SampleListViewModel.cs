/*
 * Keeps a table of measured samples in step with a spectral chart: every sample lives both in
 * SampleList and as a row of DataTable at the same index, and the index-based methods depend on
 * that pairing. Samples arrive through measurement results or through the current sample on
 * activation. Each one is added to the list and also gets a row built by the SampleValueEvaluator.
 * The evaluator holds the displayed properties, the target and the optional paper-white base. When
 * the target, white base or settings change, the whole table is rebuilt from SampleList. The chart
 * keeps the target's line and at most the one sample being viewed.
 */
using Caliburn.Micro;
using ClosedXML.Excel;
using LiveCharts;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Models;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.ColorManager.ViewModels.Charts;
using Soldabex.ColorManager.ViewModels.Flyouts;
using Soldabex.ColorManager.ViewModels.Functions.ButtonModels;
using Soldabex.ColorManager.ViewModels.Options;
using Soldabex.ColorManager.Converters;
using Soldabex.Common;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.Color;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Functions
{
    /// <summary>
    /// Row i of DataTable describes SampleList[i]. Any code that adds or removes a sample must
    /// change both collections at the same position.
    /// </summary>
    [BriefView(typeof(SampleListViewModel), null, "PackIconFontAwesome,ListSolid")]
    [FunctionSetting(typeof(SampleListSetting), typeof(DataItemSettingViewModel))]
    internal sealed class SampleListViewModel : WhiteBaseCustomizableFunctionViewModel<SampleListSetting>, IHandleMeasurement
        , IHandle<TargetChangedMessage>, IHandle<PaperWhiteBaseChangedMessage>, IHandle<MeasurementResultMessage>, IHandle<TargetSelectChangedMessageTordaro>
    {
        #region members
        /// <summary>
        /// Snapshot of the colour settings taken at the last activation. OnActivate compares
        /// against it to tell whether the rows must be recomputed.
        /// </summary>
        private ColorSetting _colorSettingCopy;
        private DataTable _dataTable;
        private ExportToExcelButtonModel _exportToExcelButton;
        private List<MenuItemModel> _contextMenuItems;
        private SpectraChartViewModel _spectraChartViewModel;
        /// <summary>
        /// Backing field for RowCountTordaro. It holds the index of the newest row, not a count.
        /// </summary>
        private int _rowCount;
        #endregion
        #region Properties
        public override string DisplayName
        {
            get
            {
                return S._("SampleListViewModel");
            }
        }
        public SpectraChartViewModel SpectraChartViewModel
        {
            get
            {
                return _spectraChartViewModel;
            }

            set
            {
                if (Equals(value, _spectraChartViewModel)) return;
                _spectraChartViewModel = value;
                NotifyOfPropertyChange(() => SpectraChartViewModel);
            }
        }
        public int RowCountTordaro
        {
            get
            {
                return _rowCount;
            }

            // Raises the notification on every set, even when the value is unchanged, so assigning
            // the same index again still notifies listeners.
            set
            {
                _rowCount = value;
                NotifyOfPropertyChange();
            }
        }
        public DataTable DataTable
        {
            get
            {
                return _dataTable;
            }
            private set
            {
                if (Equals(value, _dataTable))
                    return;

                _dataTable = value;
                NotifyOfPropertyChange(() => DataTable);
            }
        }

        public List<MenuItemModel> ContextMenuItems
        {
            get
            {
                return _contextMenuItems;
            }
            private set
            {
                if (Equals(value, _contextMenuItems))
                    return;

                _contextMenuItems = value;
                NotifyOfPropertyChange(() => ContextMenuItems);
            }
        }
        /// <summary>
        /// Starts with no properties, target or white base. It must be replaced by InitDataColumns
        /// before rows are created.
        /// </summary>
        private SampleValueEvaluator _sampleValueEvaluator = new SampleValueEvaluator(null, null, null);
        public ObservableList<ISample> SampleList { get; } = new ObservableList<ISample>();
        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
        #endregion
        public SampleListViewModel()
        {
        }
        private void InitContextMenu()
        {
            // Reads the command properties, so it must run after InitCommands. Otherwise the menu
            // items would hold null commands.
            ContextMenuItems = new List<MenuItemModel>()
            {
                new MenuItemModel(S._("s_Copy"), CopyCommand, "Ctrl+C"),
                new MenuItemModel(S._("s_Delete"), DeleteCommand, "Delete"),
                new MenuItemModel(),
                new MenuItemModel(S._("SetCurSamToBeStdTordaro"), SetCurrentSampleToStandardCommandTordaro, "Ctrl+M"),
                new MenuItemModel(),
                new MenuItemModel(S._("s_ExportSelectedItems"), ExportSelectedItemsCommand, null),
            };
        }
        private void InitCommands()
        {
            CopyCommand = new RelayCommand(ExecuteCopy, CanExecuteCopy);
            DeleteCommand = new RelayCommand(ExecuteDelete, CanExecuteDelete);
            SetCurrentSampleToStandardCommandTordaro = new RelayCommand(ExeSetCurSamToStd, CanSetStandard);
            ExportSelectedItemsCommand = new RelayCommand(ExecuteExportSelectedItems, CanExecuteExportSelectedItems);
        }
        /// <summary>
        /// A null grid, or a selection with no DataRowView items, yields false. That disables the
        /// Copy, Delete, Standard and Export-selected commands.
        /// </summary>
        private bool HasSelectedItems(DataGrid dataGrid)
        {
            IEnumerable<DataRowView> selectedItems = dataGrid?.SelectedItems.OfType<DataRowView>();
            if (selectedItems == null || !selectedItems.Any())
                return false;
            return true;
        }
        private Dictionary<DataColumn, Func<object, string>> GetStringFormatters()
        {
            Dictionary<DataColumn, Func<object, string>> ret = new Dictionary<DataColumn, Func<object, string>>();
            foreach (DataColumn column in DataTable.Columns)
            {
                ret[column] = FormatHelper.GetStringFormatter(column.ColumnName, null);
            }
            return ret;
        }
        private void InitDataColumns()
        {
            // PropertyInfos.
            List<SamplePropertyInfo> propertyInfos = new List<SamplePropertyInfo>();
            // Builds one property description per displayed item. Shared colour and
            // difference-formula settings go in first, then any user or default per-item settings
            // overwrite entries with the same key. If both lookups return null, only the shared
            // entries remain.
            foreach(var name in Setting.DisplayedItems)
            {
                var pi = SampleProperties.GetPropertyInfo(name);
                pi.PropertySettings = new Dictionary<string, object>
                {
                    ["ColorSetting"] = ColorSetting,
                    ["DensitySetting"] = ColorSetting,
                    ["CIEDE00Factors"] = ColorSetting.FactorsSetting.CIEDE00,
                    ["CIEDE94Factors"] = ColorSetting.FactorsSetting.CIEDE94,
                    ["CMCDEFactors"] = ColorSetting.FactorsSetting.CMCDE,
                };
                // user defined property settings.
                var propertySetting = Setting.GetPropertySetting(name) ?? SampleListSetting.GetDefaultPropertySetting(name, ColorSetting);
                if(propertySetting != null)
                {
                    foreach (var kv in propertySetting)
                    {
                        pi.PropertySettings[kv.Key] = kv.Value;
                    }
                }
                propertyInfos.Add(pi);
            }

            // SampleValueEvaluator.
            _sampleValueEvaluator = new SampleValueEvaluator(propertyInfos, WorkContext.Target, IsPaperWhiteBase ? WorkContext.PaperWhite : null);

            // DataTable.
            DataTable = _sampleValueEvaluator.CreateDataTable("Samples");

            // DataGridColumns.
            Columns.Clear();
            foreach (DataColumn column in DataTable.Columns)
            {
                // DataBinding
                Binding binding = new Binding(column.ColumnName);

                // Converter
                binding.Converter = new ValueConverter<object, string>(FormatHelper.GetStringFormatter(column.ColumnName, null));

                // Every column except the pseudo-colour one is shown as text through the column's
                // string formatter. The pseudo-colour column swaps that converter for
                // RgbToBrushConverter and draws a filled, bordered rectangle instead.
                if (column.ColumnName != "Color_PseudoColor")
                {
                    // Other columns.
                    Columns.Add(new DataGridTextColumn()
                    {
                        Header = StringTranslationConverter.Translate(column.ColumnName),
                        Binding = binding,
                    });
                }
                else
                {
                    // Pseudo color column.
                    binding.Converter = new RgbToBrushConverter();

                    // DataTemplate
                    DataTemplate dataTemplate = new DataTemplate();
                    FrameworkElementFactory rectangleElement = new FrameworkElementFactory(typeof(System.Windows.Shapes.Rectangle));
                    rectangleElement.Name = "rectangle";
                    rectangleElement.SetValue(System.Windows.Shapes.Shape.StrokeThicknessProperty, 1.0);
                    rectangleElement.SetValue(FrameworkElement.MarginProperty, new Thickness(1d));
                    rectangleElement.SetResourceReference(System.Windows.Shapes.Shape.StrokeProperty, "ControlBorderBrush");
                    rectangleElement.SetBinding(System.Windows.Shapes.Shape.FillProperty, binding);
                    rectangleElement.SetValue(FrameworkElement.HeightProperty, 24.0);
                    dataTemplate.VisualTree = rectangleElement;

                    // add to Columns
                    Columns.Add(new DataGridTemplateColumn()
                    {
                        Header = S._(column.ColumnName),
                        CellTemplate = dataTemplate,
                    });
                }
            }
        }
        /// <summary>
        /// Removes rows by descending index so that earlier removals do not shift later ones. For
        /// example, selected rows 1 and 3 are removed as 3 then 1. The same index is removed from
        /// SampleList to keep the pairing.
        /// </summary>
        public void DeleteSelectedSamples(IList selectedItems)
        {
            foreach(var index in selectedItems.OfType<DataRowView>().Select(x=>DataTable.Rows.IndexOf(x.Row)).OrderByDescending(t=>t))
            {
                DataTable.Rows.RemoveAt(index);
                SampleList.RemoveAt(index);
            }
        }
        private void ExportToExcel(IEnumerable<DataRowView> items)
        {
            // show dialog
            SaveFileDialog dlg = new SaveFileDialog()
            {
                Title = S._("ExportToExcel"),
                DefaultExt = "*.xlsx",
                Filter = S._("ExcelFileFilter"),
            };
            // A cancelled or closed dialog gives false, and nothing is written.
            if(!dlg.ShowDialog().GetValueOrDefault()) {
                return;
            }

            string fileName = dlg.FileName;

            try
            {
                using (var package = new XLWorkbook())
                {
                    var workSheet = package.AddWorksheet("data");
                    var row = workSheet.FirstRow();
                    var cell = row.FirstCell();
                    // The formatter for each column is looked up once while writing the header
                    // row, then reused for every data cell.
                    Dictionary<DataColumn, Func<object, string>> stringFormats = new Dictionary<DataColumn, Func<object, string>>();
                    foreach (DataColumn column in DataTable.Columns)
                    {
                        cell.SetValue(StringTranslationConverter.Translate(column.ColumnName));
                        cell = cell.CellRight();
                        stringFormats[column] = FormatHelper.GetStringFormatter(column.ColumnName, null);
                    }

                    row = row.RowBelow();
                    // Each item becomes one row under the header, with cells in DataTable column
                    // order holding the formatted strings rather than raw values.
                    foreach (var item in items)
                    {
                        cell = row.FirstCell();
                        foreach (DataColumn column in DataTable.Columns)
                        {
                            cell.Value = stringFormats[column].Invoke(item[column.ColumnName]);
                            cell = cell.CellRight();
                        }

                        row = row.RowBelow();
                    }

                    package.SaveAs(fileName);
                }
            }
            catch (Exception error)
            {
                // On failure the error is shown and the method returns before trying to open a
                // file that may not exist.
                Shell.ShowErrorAsync(S._("Error"), S._("ExportToExcelFailed$0$", error.Message), error);
                return;
            }

            try
            {
                // Opens the saved workbook with the system's default handler. Failures here are
                // ignored because the export itself has already succeeded.
                Process.Start(fileName);
            }
            catch (Exception)
            {
            }
        }
        #region Methods
        protected override void OnInitialize()
        {
            base.OnInitialize();
            _spectraChartViewModel = new SpectraChartViewModel()
            {
                LegendLocation = LegendLocation.Top,
            };
            // The first snapshot is taken here, so the first OnActivate sees no colour-setting
            // change unless the settings differ by then.
            _colorSettingCopy = new ColorSetting(ColorSetting);
            Shortcuts = new IButtonModel[]
            {
                new ExportToExcelButtonModel(
                    ()=>ExportToExcel(),
                    () => CanExportToExcel()),

                new SelectTargetButtonModel(Shell),

                new MeasurePaperWhiteButtonModel(Shell),
            };
            // Order matters: columns and the evaluator first, then the commands, then the context
            // menu that refers to those commands.
            InitDataColumns();
            InitCommands();
            InitContextMenu();
        }
        /// <summary>
        /// Clears the viewed sample's line, plots the current sample's spectrum if the chart
        /// channel has one, and appends that sample to the table only if it is not already listed.
        /// RowCountTordaro then points at the last row; with three samples it becomes 2.
        /// </summary>
        private void NewSamplePlotSpectraAndTableRowTordaro()
        {
            if (SpectraChartViewModel == null) return;
            if (WorkContext.CurrentSampleTordaro != null)
            {
                RemoveAllTrialSamplesFromSpectraChart();
                var currentSample = WorkContext.CurrentSampleTordaro;
                var cd = currentSample.GetColorData(ColorSetting.Channel);

                // The legend label falls back to the sample's timestamp when it has no name.
                if (cd?.SpectralData != null) SpectraChartViewModel.SpectralCollection.Add(new SpectraChartItem(string.IsNullOrEmpty(currentSample.Name) ? currentSample.DateTime.ToString() : currentSample.Name, cd.SpectralData, currentSample));

                if (!SampleList.Contains(WorkContext.CurrentSampleTordaro))
                {
                    SampleList.Add(WorkContext.CurrentSampleTordaro);
                    var dataRow = _sampleValueEvaluator.CreateDataRow(DataTable, WorkContext.CurrentSampleTordaro);
                    DataTable.Rows.Add(dataRow);
                    RowCountTordaro = SampleList.Count - 1;
                }
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // A changed function setting means the displayed items may differ, so columns and
            // evaluator are rebuilt and then filled from SampleList. Otherwise only a change in
            // the colour or density settings forces the rows to be recomputed.
            if (Setting.IsModified)
            {
                InitDataColumns();
                Setting.IsModified = false;
                UpdateDataTable();
            }
            else if (!_colorSettingCopy.IsColorSettingEqual(ColorSetting) ||
                !_colorSettingCopy.IsDensitySettingEqual(ColorSetting))
            {
                UpdateDataTable();
            }
            _colorSettingCopy = new ColorSetting(ColorSetting);
            NewSamplePlotSpectraAndTableRowTordaro();
        }

        public RelayCommand CopyCommand { get; set; }
        public RelayCommand DeleteCommand { get; set; }
        public RelayCommand SetCurrentSampleToStandardCommandTordaro { get; set; }
        public RelayCommand ExportSelectedItemsCommand { get; set; }
        #endregion
        private void ExportToExcel()
        {
            // Exports every row in the default view's order, which follows its sort and filter.
            ExportToExcel(DataTable.DefaultView.OfType<DataRowView>());
        }
        private bool CanExecuteExportSelectedItems(object obj)
        {
            return HasSelectedItems(obj as DataGrid);
        }
        private void ExecuteExportSelectedItems(object obj)
        {
            IEnumerable<DataRowView> selectedItems = (obj as DataGrid)?.SelectedItems.OfType<DataRowView>().ToArray();
            if (selectedItems == null || !selectedItems.Any())
                return;
            ExportToExcel(selectedItems);
        }
        private bool CanExecuteDelete(object obj)
        {
            return HasSelectedItems(obj as DataGrid);
        }
        private void ExecuteDelete(object obj)
        {
            IEnumerable<DataRowView> selectedItems = (obj as DataGrid)?.SelectedItems.OfType<DataRowView>().ToArray();
            if (selectedItems == null || !selectedItems.Any())
                return;
            // The rows are materialised first so that deleting from the table does not disturb the
            // selection being enumerated.
            DeleteSelectedSamples(selectedItems.ToArray());
        }

        private bool CanSetStandard(object obj)
        {
            return HasSelectedItems(obj as DataGrid);
        }

        /// <summary>
        /// Looks the sample up by the selected row's place in the table, which pairs with SampleList
        /// however the grid is sorted. The user must confirm before the standard is replaced.
        /// </summary>
        private void ExeSetCurSamToStd(object obj)
        {
            DataGrid dataGrid = obj as DataGrid;
            IEnumerable<DataRowView> selectedItems = dataGrid?.SelectedItems.OfType<DataRowView>().ToArray();
            if (selectedItems == null || !selectedItems.Any())
                return;
            var sample = SampleList.ElementAt(DataTable.Rows.IndexOf(selectedItems.First().Row));
            // The user's answer in the shell dialog decides whether the target changes. A refusal
            // leaves everything as it was.
            if (!((ShellViewModel)Shell).DialogSetToBeStandardEnsure(sample.Name)) return;
            WorkContext.Target = new Standard(sample, false);
            // The handler for this message clears the old target's line, plots the new one and
            // rebuilds the table against the new target.
            EventAggregator.PublishOnUIThread(new TargetChangedMessage(WorkContext.Target));
        }

        private bool CanExecuteCopy(object obj)
        {
            return HasSelectedItems(obj as DataGrid);
        }

        private void ExecuteCopy(object obj)
        {
            IEnumerable<DataRowView> selectedItems = (obj as DataGrid)?.SelectedItems.OfType<DataRowView>().ToArray();
            if (selectedItems == null || !selectedItems.Any())
                return;

            DataColumn[] columns = DataTable.Columns.OfType<DataColumn>().ToArray();
            var stringFormats = GetStringFormatters();
            var lines = new List<string>();
            foreach (var item in selectedItems)
            {
                // Each selected row becomes one tab-separated line, and rows are joined with
                // newlines. Empty formatted values are written as "--", so values "A" and "" give
                // "A\t--".
                lines.Add(string.Join("\t", columns.Select(col => {
                    var str = stringFormats[col].Invoke(item[col.ColumnName]);
                    if (!string.IsNullOrEmpty(str)) return str;
                    return "--";
                })));
            }

            Clipboard.SetText(string.Join("\n", lines));
        }

        private bool CanExportToExcel()
        {
            // The toolbar export is enabled once at least one sample exists, independent of any
            // grid selection.
            return SampleList.Count > 0;
        }

        private void UpdateDataTable()
        {
            // Recomputes every row from SampleList in order, so the index pairing with SampleList
            // holds after any target, white-base or setting change.
            DataTable = _sampleValueEvaluator.CreateDataTable(SampleList, "Samples");
        }

        private void ReplaceTargetSpectralLine(ISample originalTarget, ISample newTarget)
        {
            // The old line is found by reference to the sample stored as its Tag. The caller must
            // pass the evaluator's target before replacing it.
            if (originalTarget != null && SpectraChartViewModel != null)
            {
                var originalTargetLine = SpectraChartViewModel.SpectralCollection.FirstOrDefault(x => x.Tag == originalTarget);
                if (originalTargetLine != null)
                    SpectraChartViewModel.SpectralCollection.Remove(originalTargetLine);
            }
            if (newTarget != null && SpectraChartViewModel != null)
            {
                var spectra = newTarget.GetColorData(ColorSetting.Channel)?.SpectralData;
                if (spectra != null)
                {
                    // The target's line is labelled "Standard" when the sample has no name, and it
                    // is stroked blue to set it apart from sample lines.
                    var newTargetLine = new SpectraChartItem(string.IsNullOrWhiteSpace(newTarget.Name) ? S._("Standard") : newTarget.Name, spectra, newTarget);
                    SpectraChartViewModel.SpectralCollection.Add(newTargetLine);
                    ((LiveCharts.Wpf.Series)SpectraChartViewModel.FindSeries(newTargetLine)).Stroke = Brushes.Blue;
                }
            }
        }

        private void RemoveAllTrialSamplesFromSpectraChart()
        {
            if (SpectraChartViewModel == null) return;
            // Every line whose Tag is not the evaluator's current target is removed. The lines are
            // copied to an array first because the collection is changed during the loop.
            foreach (var trial in SpectraChartViewModel.SpectralCollection.Where(x => x.Tag != _sampleValueEvaluator.Target).ToArray())
                SpectraChartViewModel.SpectralCollection.Remove(trial);
        }
        #region Handlers
        public void Handle(PaperWhiteBaseChangedMessage message)
        {
            // Outside paper-white mode the white base is not used, so the message is ignored.
            if (IsPaperWhiteBase)
            {
                _sampleValueEvaluator.WhiteBase = message.PaperWhite;
                UpdateDataTable();
            }
        }
        public void Handle(TargetChangedMessage message)
        {
            // Must run before the evaluator's target is reassigned, because it reads the old
            // target to find the line to remove. Updating the target afterwards also lets
            // RemoveAllTrialSamplesFromSpectraChart keep the new target line.
            ReplaceTargetSpectralLine(_sampleValueEvaluator.Target, message.Target);
            _sampleValueEvaluator.Target = message.Target;
            UpdateDataTable();
        }
        public void Handle(TargetSelectChangedMessageTordaro message)
        {
            ReplaceTargetSpectralLine(_sampleValueEvaluator.Target, message.SelectTarget);
            _sampleValueEvaluator.Target = message.SelectTarget;
            UpdateDataTable();
        }
        public void Handle(MeasurementResultMessage message)
        {
            // The new sample is added to SampleList before its row is built, and its row is
            // appended last. This keeps both collections the same length.
            if (IsPaperWhiteBase && WorkContext.PaperWhite == null) return; // can not ABS measure without paper white base.

            SampleList.Add(message.Result);
            var dataRow = _sampleValueEvaluator.CreateDataRow(DataTable, message.Result);
            PrintReport.ParaSet.Channel = ColorSetting.Channel;
            PrintReport.ParaSet.Illum = ColorSetting.Illuminant;
            PrintReport.ParaSet.Obser = ColorSetting.Observer;
            PrintReport.ParaSet.Status = ColorSetting.DensityStatus;
            // The print settings are copied from the current colour settings before the sample is
            // queued for the print report with the present target list, standard and white base.
            PrintReport.PrintItemsList.AddSamToPrintList(message.Result as Sample, WorkContext.TargetListTordaro, (Standard)WorkContext.Target, WorkContext.PaperWhite, IsPaperWhiteBase);
                Console.WriteLine("Dev:  SampleMsg列表视图 Received!!!!!!");
            DataTable.Rows.Add(dataRow);
        }
        #endregion
        #region IHandleMeasurement
        public async void DoMeasurement()
        {
            // In paper-white mode a measurement needs the white base first, so the user is told
            // and the paper-white flyout is opened instead.
            if (IsPaperWhiteBase && WorkContext.PaperWhite == null)
            {
                await DialogHelper.ShowInfoAsync(S._("SampleListViewModel"), S._("PleaseMeasurePaper"), null);
                Shell.ToggleFlyout<MeasurePaperWhiteViewModel>();
                return;
            }
            // Call ShellViewModel.
            var measuredSample = await Shell.DoMeasurement(Shell);
            if(measuredSample != null)
            {
                WorkContext.CurrentSampleTordaro = measuredSample;          //测量得到这个原始样本
                // Reuses the message handler so that locally measured samples follow the same path
                // as received results. RowCountTordaro then points at the new last row.
                Handle(new MeasurementResultMessage(measuredSample, MeasurementResultSource.PC));
                RowCountTordaro = SampleList.Count - 1;
            }
        }
        public void OnSelectionChanged(IList selectedItems, DataRowView selectedItem)
        {
            if (SpectraChartViewModel == null) return;
            RemoveAllTrialSamplesFromSpectraChart();

            if (selectedItem != null)
            {
                // The row's position in the table, not its position in the sorted grid, selects
                // the matching sample in SampleList.
                int index = DataTable.Rows.IndexOf(selectedItem.Row);
                var sample = SampleList[index];
                // With no selected row, only the previous sample's line is cleared and the current
                // sample is left unchanged.
                var cd = sample.GetColorData(ColorSetting.Channel);

                if (cd?.SpectralData != null)
                    SpectraChartViewModel.SpectralCollection.Add(new SpectraChartItem(string.IsNullOrEmpty(sample.Name) ? sample.DateTime.ToString() : sample.Name, cd.SpectralData, sample));

                //根据选中行返回样本
                WorkContext.CurrentSampleTordaro = sample;
            }
        }
        #endregion
    }
}
