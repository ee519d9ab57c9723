using Soldabex.Color;
using Soldabex.DataCore;

namespace Soldabex.ColorManager.ViewModels.Match
{
    /// <summary>
    /// One match result: a sample, its Lab colour and its colour difference Delta; lower Delta
    /// means a closer colour.
    /// </summary>
    public class MatchedColorItemV3
    {
        /// <summary>
        /// 颜色
        /// </summary>
        public CIELAB Lab { get; set; }
        /// <summary>
        /// 样本
        /// </summary>
        public ISample Sample { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 色差
        /// </summary>
        public double Delta { get; set; }
    }
}
