/*
 * Maps a runtime type to a matching TypeConverter for Boolean, the common integer and
 * floating-point types, Decimal and enums. Any other type gets null, so callers must check the
 * result.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Soldabex.Common.Helpers
{
    public static class Util
    {
        #region - GetNumberConverter -
        /// <summary>
        /// Each call creates a new converter instance; Byte, SByte, String and other types fall
        /// through to null.
        /// </summary>
        public static TypeConverter GetNumberConverter(System.Type type)
        {
            if (type == typeof(System.Boolean))
                return new BooleanConverter();
            if (type == typeof(System.Int32))
                return new Int32Converter();

            if (type == typeof(System.Double))
                return new DoubleConverter();
            if (type == typeof(System.Int16))
                return new Int16Converter();

            if (type == typeof(System.Single))
                return new SingleConverter();
            if (type == typeof(System.Int64))
                return new Int64Converter();

            if (type == typeof(System.Decimal))
                return new DecimalConverter();
            if(type == typeof(System.UInt32))
                    return new UInt32Converter();

            if (type == typeof(System.UInt16))
                return new UInt16Converter();
            if (type == typeof(System.UInt64))
                return new UInt64Converter();

            // Enum types never equal the primitive types tested above, so this check can come
            // last; the EnumConverter is bound to the given enum type.
            if (type.IsEnum)
                return new EnumConverter(type);

            // A null type passes the equality tests but throws a NullReferenceException at
            // type.IsEnum before reaching this line.
            return null;
        }
        #endregion
    }
}
