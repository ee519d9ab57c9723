using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Soldabex.ColorManager.Converters
{
    /// <summary>
    /// 複数の値に四則演算を適用するコンバータです。
    /// 
    /// ConverterParameter には演算子 ("+", "-", "*", "/", "%") を指定します。
    /// 各値の型を ConverterParameter の演算子で計算し、targetType に指定された型に変換します。
    /// なお、各値の型については以下を参考に演算が実施されるため、意図しない結果になることがあるため注意する必要があります。
    /// 
    /// byte, sbyte, short, ushort, int, uint, long, ulong, float, double
    /// byte          ... 演算時: Integer    変換対象: ×
    /// sbyte         ... 演算時: Integer    変換対象: ×
    /// short         ... 演算時: Integer    変換対象: ×
    /// ushort        ... 演算時: Integer    変換対象: ×
    /// int           ... 演算時: Integer    変換対象: ○
    /// uint          ... 演算時: Integer    変換対象: ×
    /// long          ... 演算時: Integer    変換対象: ○
    /// ulong         ... 演算時: Integer    変換対象: ×
    /// float         ... 演算時: Floating   変換対象: ○
    /// double        ... 演算時: Floating   変換対象: ○
    /// マニュアル: http://msdn.microsoft.com/ja-jp/library/9cxcxw6d(v=vs.110).aspx
    /// 
    /// 
    /// また、Double もしくは Int64 にキャストできる Bool や Char や decimal も値としては有効です。
    /// </summary>
    internal class SimpleArithmeticConverter : IMultiValueConverter
    {
        #region private fields
        /// <summary>
        /// Maps each target type to its System.Convert method name; other target types give a null
        /// result.
        /// </summary>
        private static readonly Dictionary<Type, string> FuncDict
           = new Dictionary<Type, string>()
    {{typeof(byte), "ToByte"}, {typeof(sbyte), "ToSByte"}, {typeof(short), "ToInt16"}, {typeof(ushort), "ToUInt16"}, {typeof(int), "ToInt32"}
    , {typeof(uint), "ToUInt32"}, {typeof(long), "ToInt64"}, {typeof(ulong), "ToUInt64"}, {typeof(float), "ToSingle"}, {typeof(double), "ToDouble"}, {typeof(string), "ToString"}}
    ;
        private static Dictionary<string, Func<double, double, double>> DoubleOperations
           = new Dictionary<string, Func<double, double, double>>()
    {{"+", (a, b) => a + b}, {"-", (a, b) => a - b}, {"*", (a, b) => a * b}, {"/", (a, b) => a / b}, {"%", (a, b) => a % b}}
    ;
        private static Dictionary<string, Func<long, long, long>> IntOperations
           = new Dictionary<string, Func<long, long, long>>()
    {{"+", (a, b) => a + b}, {"-", (a, b) => a - b}, {"*", (a, b) => a * b}, {"/", (a, b) => a / b}, {"%", (a, b) => a % b}}
    ;
        #endregion
        #region Methods
        /// <summary>
        /// Looks up the Convert overload for the exact runtime type of o; if none exists the result
        /// is null.
        /// </summary>
        private static object ConvertTo(object o, Type targetType)
        {
            if (FuncDict.ContainsKey(targetType))
            {
                var mi = typeof(System.Convert).GetMethod(FuncDict[targetType], new[] { o.GetType() });
                if (mi != null)
                    return mi.Invoke(null, new[] { o });
            }
            return null;
        }

        #endregion
        #region IMultiValueConverter members
        /// <summary>
        /// Any null input skips the update, so bindings that are still loading produce no output.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(a => a == null))
                return Binding.DoNothing;

            // The parameter must be a string; a missing or other-typed parameter throws before any
            // arithmetic.
            var op = (string)parameter;
            if (!DoubleOperations.ContainsKey(op))
                throw new NotImplementedException();

            // Floating arithmetic is used when any value is a double or float, or the target is one.
            if (values.Any(a => a is double || a is float) || targetType == typeof(double) || targetType == typeof(float))
            {
                var doubles = values.Select(a => System.Convert.ToDouble(a)).ToArray();
                var sum = 0.0;
                // "+" sums any number of values, while the other operators accept exactly two; a
                // single value throws an index error.
                if (op == "+")
                {
                    sum = doubles.Sum();
                }
                else
                {
                    if (doubles.Length > 2)
                        throw new NotImplementedException();
                    sum = DoubleOperations[op](doubles[0], doubles[1]);
                }
                return ConvertTo(sum, targetType);
            }
            else
            {
                // The integer path truncates division: 7 / 2 gives 3 and 7 % 2 gives 1; dividing
                // by zero throws.
                var ints = values.Select(a => System.Convert.ToInt64(a)).ToArray();
                var sum = 0L;
                if (op == "+")
                {
                    sum = ints.Sum();
                }
                else
                {
                    if (ints.Length > 2)
                        throw new NotImplementedException();
                    sum = IntOperations[op](ints[0], ints[1]);
                }
                return ConvertTo(sum, targetType);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
