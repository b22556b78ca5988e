/*
 * Converts a loosely typed value, such as a database field, to T. Null and DBNull give the
 * default, a Nullable<U> target converts to U, and other targets use Convert.ChangeType.
 */
using System;

namespace Core
{
    public static class ValueConverter
    {

        public static T ConvertValue<T>(object value, T DefaultValue = default(T))
        {
            if (value == DBNull.Value || value == null)
            {
                return DefaultValue;
            }
            Type type = typeof(T);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                Type underlyingType = Nullable.GetUnderlyingType(type);
                // ChangeType cannot target Nullable<U> itself, so it converts to U, and the boxed
                // result then casts to T.
                return (T)Convert.ChangeType(value, underlyingType);
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

}
