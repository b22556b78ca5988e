/*
 * Exposes ValueConverter.ConvertValue as an extension on any object, with the same defaults.
 */
namespace Core
{
    public static class ObjectExtensions
    {
        public static T ConvertTo<T>(this object value, T defaultValue = default(T))
        {
            return ValueConverter.ConvertValue<T>(value, defaultValue);
        }
    }
}
