/*
 * Describes one tolerance kind: a name, optional named factor models, a density flag and the
 * tolerance items, with lookup by name.
 */
using System.Linq;
using Soldabex.ColorManager.Models;

namespace Soldabex.ColorManager.ViewModels.Widgets
{
    internal class ToleranceModel
    {
        public string Name { get; set; }

        public NumericModel[] Factors { get; set; }

        public bool IsDensityTolerance { get; set; }

        public ToleranceItemModel[] ToleranceItems { get; set; }

        public bool HasFactors
        {
            // False when there are no factors, whether null or empty.
            get { return Factors != null && Factors.Length > 0; }
        }

        /// <summary>
        /// Enumerable.First throws when ToleranceItems is null or when no item has the given name,
        /// so callers must pass an existing name.
        /// </summary>
        public ToleranceItemModel GetItem(string itemName)
        {
            return ToleranceItems.First(x => x.Name == itemName);
        }

        public double GetFactor(string factorName)
        {
            // Same lookup as GetFactorModel, returning only the matched model's Value.
            return Factors.First(x => x.Name == factorName).Value;
        }

        public NumericModel GetFactorModel(string factorName)
        {
            return Factors.First(x => x.Name == factorName);
        }
    }
}
