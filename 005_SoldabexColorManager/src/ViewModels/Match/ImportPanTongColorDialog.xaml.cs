/*
 * Lets the user map the columns and rows of an Excel workbook to color measurement fields, then
 * reads each data row into PanTongColor records. SetWorkbookPath loads the workbook with ClosedXML
 * and selects the first sheet. The selection handler then fills Columns and Rows and guesses the
 * Y, L, illuminant/observer remark, test date and spectrum columns from each column's first-row
 * header. Ok_Click validates the bound properties, builds a PanTongColorFileConfig through
 * GetPanTongColorFileConfig and stores the parsed list in PanTongColors. The static
 * ReadPanTongColorFromSheet overloads do the same parsing without the window, given only a config.
 */
using BestMatchFunction;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Soldabex;
using Soldabex.LanguageTrans;
using Soldabex.Color;
using Soldabex.ToastNotificationMsg;

namespace Soldabex.ColorManager.ViewModels.Match
{
	public partial class ImportPanTongColorDialog : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Path last given to SetWorkbookPath; it is copied into the config's FilePath.
		/// </summary>
		private string _filePath;
		/// <summary>
		/// Stays null until a file loads; the sheet selection handler returns early while it is
		/// null.
		/// </summary>
		private XLWorkbook _workbook = null;
		/// <summary>
		/// Worksheet last resolved by name, either by the selection handler or by Ok_Click.
		/// </summary>
		private IXLWorksheet sheet;

		private string _yxyStartColumn;
		private string _testDateTime;
		private string _illObsRemark;
		private string _labStartColumn;
		private string _waveStartColumn;
		private string _waveRange;
		/// <summary>
		/// Kept as text and parsed in GetPanTongColorFileConfig, where text that is not an integer
		/// becomes -1.
		/// </summary>
		private string _endRow;
		/// <summary>
		/// Zero means no start row is chosen; Ok_Click rejects anything below 1.
		/// </summary>
		private int _startRow;

		/// <summary>
		/// Letters of the current sheet's used columns, rebuilt on every sheet change for the
		/// column pickers.
		/// </summary>
		private ObservableCollection<string> _columns = new ObservableCollection<string>();
		private ObservableCollection<int> _rows = new ObservableCollection<int>();


		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// The collection instances never change, so bindings stay attached while their contents
		/// are replaced.
		/// </summary>
		public ObservableCollection<string> Columns => _columns;
		public ObservableCollection<int> Rows => _rows;

		public string YxyStartColumn
		{
			get
			{
				return _yxyStartColumn;
			}
			set
			{
				// Each setter raises PropertyChanged only when the value really changes, which
				// keeps the bound controls in step without redundant events.
				if (value != _yxyStartColumn)
				{
					_yxyStartColumn = value;
					NotifyPropertyChanged(nameof(YxyStartColumn));
				}
			}
		}

		public string TestDateTimeColumn
		{
			get
			{
				return _testDateTime;
			}
			set
			{
				if (value != _testDateTime)
				{
					_testDateTime = value;
					NotifyPropertyChanged(nameof(TestDateTimeColumn));
				}
			}
		}

		public string IllumObserRemarkColumn
		{
			get
			{
				return _illObsRemark;
			}
			set
			{
				if (value != _illObsRemark)
				{
					_illObsRemark = value;
					NotifyPropertyChanged(nameof(IllumObserRemarkColumn));
				}
			}
		}

		public string LabStartColumn
		{
			get
			{
				return _labStartColumn;
			}
			set
			{
				if (value != _labStartColumn)
				{
					_labStartColumn = value;
					NotifyPropertyChanged(nameof(LabStartColumn));
				}
			}
		}

        /// <summary>
        /// The name and remarks columns default to A and B, and a sheet change does not reset them.
        /// </summary>
        private string _sampleRemarksColumn = "B";
		public string SampleRemarksColumn
		{
			get
			{
				return _sampleRemarksColumn;
			}
			set
			{
				if (value != _sampleRemarksColumn)
				{
					_sampleRemarksColumn = value;
					NotifyPropertyChanged(nameof(SampleRemarksColumn));
				}
			}
		}

		private string _sampleNameColumn = "A";
		public string SampleNameColumn
		{
			get
			{
				return _sampleNameColumn;
			}
			set
			{
				if (value != _sampleNameColumn)
				{
					_sampleNameColumn = value;
					NotifyPropertyChanged(nameof(SampleNameColumn));
				}
			}
		}

		public string WaveStartColumn
		{
			get
			{
				return _waveStartColumn;
			}
			set
			{
				if (value != _waveStartColumn)
				{
					_waveStartColumn = value;
					NotifyPropertyChanged(nameof(WaveStartColumn));
				}
			}
		}

		/// <summary>
		/// Text of the form "start~end", either picked from the combo box or built by
		/// FindWavelengthRangeAndColumns; GetWavelengthRange splits it on '~'.
		/// </summary>
		public string WavelengthRange
		{
			get
			{
				return _waveRange;
			}
			set
			{
				if (value != _waveRange)
				{
					_waveRange = value;
					NotifyPropertyChanged(nameof(WavelengthRange));
				}
			}
		}

		public string EndRow
		{
			get
			{
				return _endRow;
			}
			set
			{
				if (value != _endRow)
				{
					_endRow = value;
					NotifyPropertyChanged(nameof(EndRow));
				}
			}
		}

		public int StartRow
		{
			get
			{
				return _startRow;
			}
			set
			{
				if (value != _startRow)
				{
					_startRow = value;
					NotifyPropertyChanged(nameof(StartRow));
				}
			}
		}

		public ImportPanTongColorDialog(string filePath)
		{
			InitializeComponent();

			// Binding to itself lets the XAML bind directly to the properties of this window.
			this.DataContext = this;

			waveRangeCmbBox.ItemsSource = new string[]
			{
				"400~700",
				"360~740",
				"380~740",
				"360~780",
				"380~780",
				"300~780"
			};

			// This runs after InitializeComponent, so the sheet combo box exists when
			// SetWorkbookPath fills it.
			if (filePath != null)
				SetWorkbookPath(filePath);

		}

		private void sheetNameComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The old columns, rows and guesses are cleared before the workbook check, so stale
			// values from a previous sheet never remain.
			_columns.Clear();
			_rows.Clear();
			StartRow = 0;
			YxyStartColumn = null;
			WavelengthRange = null;
			WaveStartColumn = null;
			if (_workbook == null)
				return;
			string sheetName = sheetNameComboBox.SelectedItem as string;
			sheet = GetSheetByName(sheetName);
			if (sheet == null)
			{
				Trace.TraceError("找不到表单{0}", sheetName);
				return;
			}
			IXLColumns usedColumns = sheet.ColumnsUsed();
			foreach (IXLColumn col in usedColumns)
				_columns.Add(col.ColumnLetter());
			IXLRows usedRows = sheet.RowsUsed();
			foreach (IXLRow row in usedRows)
				_rows.Add(row.RowNumber());

			try
			{
				int columncount = usedColumns.Count();
				int rowcount = usedRows.Count();
			}
			catch (Exception err)
			{
				ToastInfo.ShowToastInfo(err.Message);
				return;
			}
			// Each guess overwrites its property. The spectrum columns are only set when matching
			// headers are found; otherwise they stay null from the reset above.
			YxyStartColumn = FindYColumn(usedColumns);
			LabStartColumn = FindLColumn(usedColumns);
			IllumObserRemarkColumn = FindIllumObserRemarksColumn(usedColumns);
			TestDateTimeColumn = FindTestDateTimeColumn(usedColumns);
			FindWavelengthRangeAndColumns(usedColumns);
			// The first used row is taken as the header row, so the second used row becomes the
			// default start. For example, used rows 1, 2 and 3 give StartRow 2.
			if (Rows.Count >= 2)
				StartRow = Rows[1];
		}

		public IList<PanTongColor> PanTongColors { get; private set; }

		public bool SetWorkbookPath(string filePath)
		{
			// Results from an earlier file are cleared before loading. If the load fails, the
			// previous _workbook is left as it was.
			if (PanTongColors != null)
				PanTongColors.Clear();
			_filePath = filePath;
			try
			{
				// FileShare.ReadWrite allows a file that another program holds open for writing to
				// be read. The stream is disposed once the workbook has been built from it.
				using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					_workbook = new XLWorkbook(fileStream);
			}
			catch (Exception e)
			{
				Trace.TraceError(e.Message);
				MessageBox.Show(e.Message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			if (sheetNameComboBox != null)
			{
				sheetNameComboBox.ItemsSource = _workbook.Worksheets.Select(sheet => sheet.Name);
				// Selecting index 0 after replacing ItemsSource normally fires
				// sheetNameComboBox_SelectionChanged, which scans the new first sheet.
				sheetNameComboBox.SelectedIndex = 0;
			}
			return true;


		}

		/// <summary>
		/// Instance helper that parses with the settings currently shown in the window.
		/// </summary>
		void ReadPanTongColorFromSheet(IXLWorksheet sheet)
		{
			PanTongColors = ReadPanTongColorFromSheet(sheet, GetPanTongColorFileConfig());
		}


		private bool FindWavelengthRangeAndColumns(IXLColumns columns)
		{
			// Captures the first three-digit number from 300 to 799 in a header. For example,
			// "R400nm" gives 400.
			Regex rg = new Regex(@"[^\d]*([3-7]\d\d)[^\d]*");
			List<int> waves = new List<int>();
			List<IXLColumn> waveCols = new List<IXLColumn>();
			foreach (IXLColumn col in columns)
			{
				var cell = col.FirstCell();
				if (cell.DataType == XLDataType.Text)
				{
					string value = cell.GetString();
					var m = rg.Match(value);
					if (m.Success)
					{
						waves.Add(Int32.Parse(m.Groups[1].Value));
						waveCols.Add(col);
					}
				}
				else if (cell.DataType == XLDataType.Number)
				{
					int value = Convert.ToInt32(cell.Value);
					// A numeric header counts only from 360 to 780.
					if (value >= 360 && value <= 780)
					{
						waves.Add(value);
						waveCols.Add(col);
					}
				}

			}
			if (waves.Count > 0)
			{
				WaveStartColumn = waveCols[0].ColumnLetter();
				// The range uses the first and last matched columns in column order. Headers 400
				// through 700 give "400~700", and the start column is the one headed 400.
				WavelengthRange = $"{waves.First()}~{waves.Last()}";
				return true;
			}
			else
			{
				ToastInfo.ShowToastInfo(S._("NoPanTongColorDataTordaro"));
				return false;
			}

		}

		private string FindTestDateTimeColumn(IXLColumns columns)
		{
			// Returns the first used column whose trimmed first cell equals the fixed header text,
			// or null when none matches.
			var cols = columns.Where(col => col.FirstCell().GetString().Trim().Equals("测试日期")).Select(col => col.ColumnLetter());
			if (cols.Count() == 0)
				return null;
			else
				return cols.First();
		}

		private string FindIllumObserRemarksColumn(IXLColumns columns)
		{
			var cols = columns.Where(col => col.FirstCell().GetString().Trim().Equals("注释")).Select(col => col.ColumnLetter());
			if (cols.Count() == 0)
				return null;
			else
				return cols.First();
		}

		/// <summary>
		/// Returns the first column whose trimmed header is exactly "Y". The reader takes x and y
		/// from the two cells to its right.
		/// </summary>
		private string FindYColumn(IXLColumns columns)
		{
			foreach (IXLColumn col in columns)
			{
				var value = col.Cell(1).GetString();
				if (value is string)
					if (value.Trim() == "Y")
						return col.ColumnLetter();
					else
						continue;
				else
					continue;

			}
			return null;
		}
		/// <summary>
		/// Accepts "L" or "L*". The reader takes a and b from the two following cells.
		/// </summary>
		private string FindLColumn(IXLColumns columns)
		{
			foreach (IXLColumn col in columns)
			{
				var value = col.Cell(1).GetString();
				if (value is string)
					if (value.Trim() == "L" || value.Trim() == "L*")
						return col.ColumnLetter();
					else
						continue;
				else
					continue;

			}
			return null;
		}

		/// <summary>
		/// The match is exact and case-sensitive; no match returns null.
		/// </summary>
		private IXLWorksheet GetSheetByName(string sheetName)
		{
			foreach (IXLWorksheet sheet in _workbook.Worksheets)
			{
				if (sheet.Name == sheetName)
					return sheet;
			}
			return null;
		}

		public WavelengthRange GetWavelengthRange()
		{
			var values = WavelengthRange.Split(new[] { '~' });
			// "400~700" gives a start of 400, an end of 700 and a step of 10. Text without '~' or
			// with non-numeric parts throws.
			var range = new WavelengthRange(Int32.Parse(values[0]), Int32.Parse(values[1]), 10);
			return range;
		}

		public ScModeSetting GetScModeSetting()
		{
			if (scCmbBox != null)
			{
				// The combo index is cast straight to the enum, so the order of the items must
				// follow the enum values.
				return (ScModeSetting)scCmbBox.SelectedIndex;
			}
			return default(ScModeSetting);
		}

		/// <summary>
		/// Bijective base 26: "A" is 1, "Z" is 26, and "AD" is 1*26+4 = 30. Only upper-case letters
		/// map correctly.
		/// </summary>
		private static int ColumnLetterToNumber(string letter)
		{
			int addr = 0;
			foreach (char c in letter)
			{
				addr = addr * 26 + (c - 'A' + 1);
			}
			return addr;
		}

		/// <summary>
		/// Loads the file, always reads its first worksheet and writes that sheet's name back into
		/// config.SheetName. On any error it shows a message and returns null.
		/// </summary>
		public static List<PanTongColor> ReadPanTongColorFromSheet(PanTongColorFileConfig config)
		{
			try
			{
				XLWorkbook workbook;
				using (var fileStream = File.Open(config.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					workbook = new XLWorkbook(fileStream);
				config.SheetName = workbook.Worksheets.First().Name;
				return ReadPanTongColorFromSheet(workbook.Worksheet(config.SheetName), config);
			}
			catch (Exception e)
			{
				Trace.TraceError(e.Message);
				MessageBox.Show(e.Message, "", MessageBoxButton.OK, MessageBoxImage.Warning);
				return null;
			}

		}

		/// <summary>
		/// Fills StdIllum and StdObser from a remark cell such as "D65/10°" or "label:A/2". When
		/// there is a ':', the text after the first ':' is used. The illuminant is assigned before
		/// the observer is checked, so an unknown observer still leaves StdIllum set.
		/// </summary>
		private static bool ReadIllumObserFromSheet(IXLWorksheet sheet, int rowNumber, PanTongColorFileConfig config, ref PanTongColor std)
		{
			if (config.IllumObserRemarks == null)
			{
				return false;
			}
			if (rowNumber > sheet.RowCount())
			{
				return false;
			}
			var cell = sheet.Row(rowNumber).Cell(config.IllumObserRemarks);
			Regex rg = new Regex(@"[^/:]*/*[^/:]*:*[^/:]+/\S+");
            string remainstr = cell.GetString() as string;
			if (rg.Match(remainstr).Success)
			{
				string[] parts = cell.GetString().Split(new[] { ':' });
				string[] arrIllumObser = (parts.Length > 1 ? parts[1] : parts[0]).Split(new[] { '/' });
				if (arrIllumObser.Length < 2)
				{
					return false;
				}
				string Illum = arrIllumObser[0].Trim();
				string Obser = arrIllumObser[1].Trim();
				try
				{
					// Enum.Parse is case-sensitive and throws on an unknown name; the illuminant
					// is then left unset and the method returns false.
					StandardIlluminant illum = (StandardIlluminant)Enum.Parse(typeof(StandardIlluminant), Illum);
					std.StdIllum = illum;
				}
				catch (Exception)
				{
					return false;
				}

				if (Obser == "10°" || Obser == "10" || Obser == "10deg" || Obser == "10degree")
				{
					std.StdObser = StandardObserver.CIE1964;
				}
				else if (Obser == "2°" || Obser == "2" || Obser == "2deg" || Obser == "2degree")
				{
					std.StdObser = StandardObserver.CIE1931;
				}
				else
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Turns slashes into dashes, so "a/b/c" becomes "a-b-c". An empty cell yields an empty
		/// string and still returns true.
		/// </summary>
		private static bool ReadDateTimeFromSheet(IXLWorksheet sheet, int rowNumber, PanTongColorFileConfig config, ref PanTongColor std)
		{
			if (config.TestDateTimeColumn == null)
			{
				return false;
			}
			if (rowNumber > sheet.RowCount())
			{
				return false;
			}
            string remainstr = sheet.Row(rowNumber).Cell(config.TestDateTimeColumn).GetString() as string;
			var datatime = remainstr.Replace('/', '-');
			std.DateTimeStr = datatime;
			return true;
		}

		/// <summary>
		/// Works in two passes. The first collects names, remarks, measurements and Lab values per
		/// row into lists that share one index. The second groups those rows into PanTongColor
		/// records according to the SC mode.
		/// </summary>
		public static List<PanTongColor> ReadPanTongColorFromSheet(IXLWorksheet sheet, PanTongColorFileConfig config)
		{
			List<ColorData> data = new List<ColorData>();
			List<string> remarks = new List<string>();
			List<string> names = new List<string>();
			List<CIELAB> labs = new List<CIELAB>();

			// The end row is included: StartRow 2 and EndRow 5 read rows 2, 3, 4 and 5. An EndRow
			// below StartRow, such as the -1 from unparsable text, reads up to sheet.RowCount().
			int endRow = config.EndRow < config.StartRow ? sheet.RowCount() : config.EndRow;
			string nameColumn = config.SampleNameColumn;

			WavelengthRange range = config.WavelengthRange;
			var cols = sheet.Columns().Select(x => x.ColumnLetter());
			// A name column that is not among the sheet's column letters is dropped, so names are
			// simply left null.
			if (nameColumn != null && !cols.Contains(config.SampleNameColumn))
				nameColumn = null;
			for (int i = config.StartRow; i <= endRow; i++)
			{
				var row = sheet.Row(i);
				// Reading stops at the first empty row, even before endRow.
				if (row.IsEmpty())
					break;
				if (config.SampleRemarksColumn != null)
					remarks.Add(row.Cell(config.SampleRemarksColumn).GetString());
				if (nameColumn != null)
					names.Add(row.Cell(nameColumn).GetString());
				ColorData colorData = new ColorData();
				if (config.SpectraStartColumn != null)
				{
					Spectrum spectrum = new Spectrum(range);
					int col = ColumnLetterToNumber(config.SpectraStartColumn);
					for (int j = 0; j < range.Count; j++)
						spectrum.Data[j] = row.Cell(j+col).GetDouble() / 100.0;
					colorData.Spectrum = spectrum;
				}
				else if (config.YxyStartColumn != null)
				{
					var Yxycell = row.Cell(config.YxyStartColumn);
					var Y = Yxycell.GetDouble();
					var Yxycellx = Yxycell.CellRight();
					var x = Yxycellx.GetDouble();
					var Yxyceyy = Yxycellx.CellRight();
					var y = Yxyceyy.GetDouble();
					colorData.Yxy = new CIEYxy(Y, x, y);
				}
				if (config.LabStartColumn != null)
				{
					var Labcell = row.Cell(config.LabStartColumn);
					var L = Labcell.GetDouble();
					var Labcellx = Labcell.CellRight();
					var a = Labcellx.GetDouble();
					var Labceyy = Labcellx.CellRight();
					var b = Labceyy.GetDouble();
					labs.Add(new CIELAB(L, a, b));
				}
				else
					labs.Add(null);
				data.Add(colorData);
			}
			List<PanTongColor> colors = new List<PanTongColor>();
			// The index advances inside the branches. In SCI_SCE or SCE_SCI mode two consecutive
			// rows form one color, so five rows give three colors and the last one has only the
			// first component. Illuminant, date, name and remarks come from the first row of each
			// pair.
			for (int i = 0; i < data.Count;)
			{
				PanTongColor std = new PanTongColor();
				std.SampleRemarks = config.SampleRemarksColumn != null ? remarks[i] : null;
				std.SampleNames = nameColumn != null ? names[i] : null;
				ReadIllumObserFromSheet(sheet, config.StartRow + i, config, ref std);
				ReadDateTimeFromSheet(sheet, config.StartRow + i, config, ref std);
				if (config.IfNot45_0)
				{
					if (config.ScModeSetting == default(ScModeSetting) || config.ScModeSetting == ScModeSetting.SCI)
					{
						std.SciLab = labs[i];
						std.Sci = data[i];
						++i;
					}
					else if (config.ScModeSetting == ScModeSetting.SCE)
					{
						std.SceLab = labs[i];
						std.Sce = data[i];
						++i;
					}
					else if (config.ScModeSetting == ScModeSetting.SCI_SCE)
					{
						std.SciLab = labs[i];
						std.Sci = data[i];
						++i;
						if (i < data.Count)
						{
							std.SceLab = labs[i];
							std.Sce = data[i];
							++i;
						}
					}
					else if (config.ScModeSetting == ScModeSetting.SCE_SCI)
					{
						std.SceLab = labs[i];
						std.Sce = data[i];
						++i;
						if (i < data.Count)
						{
							std.SciLab = labs[i];
							std.Sci = data[i];
							++i;
						}
					}
				}
				else
				{
					std.ClrLab = labs[i];
					std.Clr = data[i];
					++i;
				}
				colors.Add(std);
			}
			return colors;
		}

		public PanTongColorFileConfig GetPanTongColorFileConfig()
		{
			// Returns null while the window's controls do not exist yet.
			if (sheetNameComboBox == null || scCmbBox == null)
				return null;
			int end;
			// -1 makes the reader run to the sheet's row count, as noted there.
			if (!int.TryParse(EndRow, out end))
				end = -1;
			return new PanTongColorFileConfig
			{
				FilePath = this._filePath,
				SheetName = sheetNameComboBox.SelectedItem as string,
				StartRow = StartRow,
				EndRow = end,
				SampleNameColumn = SampleNameColumn,
				SampleRemarksColumn = SampleRemarksColumn,
				LabStartColumn = LabStartColumn,
				YxyStartColumn = YxyStartColumn,
				SpectraStartColumn = WaveStartColumn,
				WavelengthRange = this.WavelengthRange == null ? null : GetWavelengthRange(),
				ScModeSetting = GetScModeSetting(),
				TestDateTimeColumn = TestDateTimeColumn,
				IllumObserRemarks = IllumObserRemarkColumn
			};
		}

		/// <summary>
		/// Checks the sheet, start row, at least one data column and the name column in that order.
		/// It then parses the data and sets DialogResult, which closes the dialog.
		/// </summary>
		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			string sheetName = sheetNameComboBox.SelectedItem as string;
			sheet = GetSheetByName(sheetName);
			if (sheet == null)
			{
				MessageBox.Show(S._("请选择表单"));
				sheetNameComboBox.Focus();
				return;
			}
			if (StartRow < 1)
			{
				MessageBox.Show(S._("请选择起始行"));
				return;
			}
			if (YxyStartColumn == null && WaveStartColumn == null && LabStartColumn == null)
			{
				MessageBox.Show(S._("请选择Yxy的起始列或反射率的起始列，抑或是Lab的起始列"));
				return;
			}
			if (SampleNameColumn == null)
			{
				MessageBox.Show(S._("请选择样品名称所在列"));
				return;
			}
			ReadPanTongColorFromSheet(sheet);
			this.DialogResult = true;
		}
	}
}
