using System.Collections.Generic;
using System.Linq;
using Soldabex.DataCore;
using Soldabex.DataCore.Data;
using Soldabex.LanguageTrans;

namespace Soldabex.ColorManager.PrintReport
{
    /// <summary>
    /// What the report holds: the standards and samples in the order they were queued, and the paper white. A sample
    /// keeps its target, its paper-white base and the conditions in force when it was queued; a standard and the
    /// paper white are evaluated under the current conditions.
    /// </summary>
    public static class PrintItemsList
    {
        /// <summary>
        /// Each row: the property shown and its difference to the target (null where there is none).
        /// </summary>
        private static readonly string[][] _rows =
        {
            new[] { "Common_DateTime", null },
            new[] { "Color_Channel", null },
            new[] { "Color_IlluminantObserver", null },
            new[] { "Density_DensityStatus", null },
            new[] { "Color_CIELAB_L", "ColorDiff_CIELAB_L" },
            new[] { "Color_CIELAB_a", "ColorDiff_CIELAB_a" },
            new[] { "Color_CIELAB_b", "ColorDiff_CIELAB_b" },
            new[] { "Color_CIELCH_C", "ColorDiff_CIELCH_C" },
            new[] { "Color_CIELCH_h", "ColorDiff_CIELCH_H" },
            new[] { null, "ColorDiffFormula_DE1976" },
            new[] { null, "ColorDiffFormula_DE2000" },
            new[] { "Density_C", "DensityDiff_C" },
            new[] { "Density_M", "DensityDiff_M" },
            new[] { "Density_Y", "DensityDiff_Y" },
            new[] { "Density_K", "DensityDiff_K" },
        };

        public static List<PrintItem> Items { get; } = new List<PrintItem>();

        /// <summary>
        /// The paper white given with the latest sample, or null.
        /// </summary>
        public static ISample PaperWhite { get; private set; }

        /// <summary>
        /// Queues the standard unless it is queued already.
        /// </summary>
        public static void AddStdToPrintList(Standard standard)
        {
            if (standard != null && !Items.Any(x => x.Sample == standard))
                Items.Add(new PrintItem { Sample = standard });
        }

        /// <summary>
        /// Queues the sample after its target (when that is not queued yet); with the paper-white base its densities
        /// are relative to the paper white.
        /// </summary>
        public static void AddSamToPrintList(Sample sample, List<IStandard> targets, Standard target, ISample paperWhite, bool isPaperWhiteBase)
        {
            if (sample == null)
                return;
            AddStdToPrintList(target);
            PaperWhite = paperWhite ?? PaperWhite;
            Items.Add(new PrintItem { Sample = sample, Target = target, WhiteBase = isPaperWhiteBase ? paperWhite : null, Conditions = ParaSet.Copy() });
        }

        /// <summary>
        /// The report: a section for each queued item, then one for the paper white.
        /// </summary>
        internal static List<ReportSection> CreateReport()
        {
            var items = Items.ToList();
            if (PaperWhite != null)
                items.Add(new PrintItem { Sample = PaperWhite, IsPaperWhite = true });
            return items.Select(CreateSection).ToList();
        }

        private static ReportSection CreateSection(PrintItem item)
        {
            var kind = item.IsPaperWhite ? "PaperWhite" : item.Conditions == null ? "Standard" : "Sample";
            var section = new ReportSection { Heading = S._(kind) + ": " + item.Sample.Name };
            section.Rows.Add(new[] { string.Empty, S._("Value"), S._("Difference") });
            if (item.Target != null)
                section.Rows.Add(new[] { S._("Standard"), item.Target.Name, string.Empty });
            var conditions = item.Conditions ?? ParaSet.Copy();
            foreach (var row in _rows)
                section.Rows.Add(new[] { S._(row[0] ?? row[1]), Evaluate(row[0], item, conditions), Evaluate(row[1], item, conditions) });
            return section;
        }

        private static string Evaluate(string name, PrintItem item, ParaSet.Conditions conditions)
        {
            if (name == null)
                return string.Empty;
            var property = SampleProperties.GetPropertyInfo(name);
            var settings = new Dictionary<string, object>(property.PropertySettings) { ["ColorSetting"] = conditions, ["DensitySetting"] = conditions };
            return FormatHelper.GetStringFormatter(name, conditions)(property.Evaluate(settings, item.Sample, item.Target, item.WhiteBase));
        }
    }

    /// <summary>
    /// A queued standard, sample or paper white.
    /// </summary>
    public class PrintItem
    {
        public ISample Sample { get; set; }

        /// <summary>
        /// The standard a sample is compared with, or null.
        /// </summary>
        public IStandard Target { get; set; }

        /// <summary>
        /// The paper white a sample's densities are relative to, or null.
        /// </summary>
        public ISample WhiteBase { get; set; }

        public bool IsPaperWhite { get; set; }

        /// <summary>
        /// The conditions a sample was queued under; null for a standard.
        /// </summary>
        internal ParaSet.Conditions Conditions { get; set; }
    }

    /// <summary>
    /// One part of the report: a heading and rows of property, value and difference to the target.
    /// </summary>
    internal class ReportSection
    {
        public string Heading { get; set; }

        public List<string[]> Rows { get; } = new List<string[]>();
    }
}
