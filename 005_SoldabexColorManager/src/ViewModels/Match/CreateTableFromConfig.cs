/*
 * Builds a sample data table and matching WPF DataGrid columns from the items the system
 * configuration marks as displayed. Each item becomes a property descriptor carrying color and
 * difference-factor settings, overlaid by that item's own settings. A SampleValueEvaluator built
 * from these descriptors produces the table's schema. Each table column then becomes a formatted
 * text column, or a template column drawing a filled rectangle for the pseudo-color column.
 * UpdateDataTable refills the table from SampleList through the same evaluator, so InitDataColumns
 * must run first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using Soldabex.ColorManager.Converters;
using Soldabex.ColorManager.Core;
using Soldabex.ColorManager.Settings;
using Soldabex.ColorManager.Utility;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.ViewModels.Match
{
    class CreateTableFromConfig:ConfigFromPartOfSystemConfig
    {
        #region property

        /// <summary>
        /// Replaced on every InitDataColumns call; swapping it through the setter changes what
        /// UpdateDataTable produces.
        /// </summary>
        private SampleValueEvaluator _sampleValueEvaluator;

        public SampleValueEvaluator SampleValueEvaluator
        {
            get { return _sampleValueEvaluator; }
            set { _sampleValueEvaluator = value; }
        }

        private List<SamplePropertyInfo> properties;
        private ISample sample;

        private DataTable _dataTable;

        public DataTable DataTable
        {
            get { return _dataTable; }
            // Replaced by a new table on each rebuild, so code holding an earlier reference keeps
            // the old table.
            private set { _dataTable = value; }
        }

        public List<ISample> SampleList { get; set; }

        #endregion

        #region ctor

        public CreateTableFromConfig(IShell shell)
        {
            // Shell must be assigned before InitDataColumns, because Setting and ColorSetting read
            // through it.
            Shell = shell;
           SampleList = new List<ISample>();
            InitDataColumns();
        }

        #endregion

        #region method

        public void InitDataColumns()
        {
            properties = new List<SamplePropertyInfo>();

            foreach (var item in Setting.DisplayedItems)
            {
                var property = SampleProperties.GetPropertyInfo(item);
                // The DensitySetting key points to the same ColorSetting object as ColorSetting.
                property.PropertySettings = new Dictionary<string, object>
                {
                    {"ColorSetting", ColorSetting },
                    {"DensitySetting",  ColorSetting}, 
                    {"CIEDE00Factors",  ColorSetting.FactorsSetting.CIEDE00 }, 
                    {"CIEDE94Factors" , ColorSetting.FactorsSetting.CIEDE94 },
                    {"CMCDEFactors" ,  ColorSetting.FactorsSetting.CMCDE }
                };
                // Stored per-item settings win, and defaults are used only when none are stored;
                // any entry with a matching key overwrites one of the base keys above.
                var propertySetting = Setting.GetPropertySetting(item)??
                    SampleListSetting.GetDefaultPropertySetting(item, ColorSetting);
                if (propertySetting != null)
                {
                    foreach (var setting in propertySetting)
                    {
                        property.PropertySettings[setting.Key] = setting.Value;
                    }
                }
                properties.Add(property);
            }

            // Paper white is passed only when IsPaperWhiteBase is true; otherwise null is passed.
            _sampleValueEvaluator = new SampleValueEvaluator(properties,null, IsPaperWhiteBase?WorkContext.Instance.PaperWhite:null);

            DataTable = _sampleValueEvaluator.CreateDataTable("Samples");

            // Clearing first keeps repeated calls from stacking duplicate columns.
            Columns.Clear();

            foreach (DataColumn item in DataTable.Columns)
            {
                var binding = new Binding(item.ColumnName);
                binding.Converter = new ValueConverter<object,string>(FormatHelper.GetStringFormatter(item.ColumnName));
                // For this column, the text converter set just above is replaced by a brush
                // converter feeding the rectangle's fill.
                if (item.ColumnName == "Color_PseudoColor")
                {
                    binding.Converter = new RgbToBrushConverter();
                    var template = new DataTemplate();
                    var rectFactory = new FrameworkElementFactory(typeof(Rectangle));
                    rectFactory.Name = "rectangle";
                    rectFactory.SetValue(Shape.StrokeThicknessProperty, 1.0);
                    rectFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(1.0));
                    // A resource reference lets the border follow later changes to the
                    // ControlBorderBrush resource.
                    rectFactory.SetResourceReference(Shape.StrokeProperty, "ControlBorderBrush");
                    rectFactory.SetBinding(Shape.FillProperty, binding);
                    rectFactory.SetValue(FrameworkElement.HeightProperty, 24.0);
                    template.VisualTree = rectFactory;
                    Columns.Add(new DataGridTemplateColumn()
                    {
                        Header = item.ColumnName.@_(),
                        CellTemplate =template
                    });
                }
                else
                {
                    Columns.Add(new DataGridTextColumn()
                    {
                        Header =StringTranslationConverter.Translate(item.ColumnName),
                        Binding = binding
                    });
                }
            }
            // Writes each column's header and header template to console output.
            foreach (var item in Columns)
            {
                System.Console.WriteLine("{0} {1}",item.Header,item.HeaderTemplate);
            }
        }
        public void UpdateDataTable()
        {
            // Rows are taken from SampleList as it stands at call time.
            DataTable = _sampleValueEvaluator.CreateDataTable(SampleList, "Samples");
        }

        #endregion

        /// <summary>
        /// The same collection instance is kept and only its contents change, so views bound to it
        /// are notified of the rebuilt columns.
        /// </summary>
        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
    }
}
