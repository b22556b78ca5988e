/*
 * Reads one column from an IDataReader, by name or by zero-based position, and passes the raw
 * value to ValueConverter.ConvertValue. Null or DBNull becomes the supplied default, and anything
 * else is converted to T.
 */
using System.Data;

namespace Core
{
    public static class DataReaderExtensions
    {
        public static T GetByName<T>(this IDataReader reader, string columnName, T DefaultValue = default(T))
        {
            object value = reader[columnName];
            return ValueConverter.ConvertValue<T>(value, DefaultValue);
        }

        public static T GetByOrdinal<T>(this IDataReader reader, int columnIndex, T DefaultValue = default(T))
        {
            object value = reader.GetValue(columnIndex);
            return ValueConverter.ConvertValue<T>(value, DefaultValue);
        }
    }
}
