using System;

namespace C1.WPF
{
    /// <summary>
    /// Tests on types shared by the controls.
    /// </summary>
    internal static class TypeEx
    {
        /// <summary>
        /// True for the integral and floating-point types and decimal; nullable types are not
        /// numeric themselves (use <see cref="GetNonNullableType"/> first).
        /// </summary>
        public static bool IsNumeric(this Type type)
        {
            if (type == null || type.IsEnum)
                return false;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when <paramref name="type"/> is Nullable&lt;T&gt;.
        /// </summary>
        public static bool IsNullableType(this Type type)
        {
            return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// Returns T for Nullable&lt;T&gt;, and any other type unchanged.
        /// </summary>
        public static Type GetNonNullableType(this Type type)
        {
            return IsNullableType(type) ? Nullable.GetUnderlyingType(type) : type;
        }
    }
}
