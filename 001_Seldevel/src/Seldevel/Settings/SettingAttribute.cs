using System;
using Seldevel.Common;

namespace Seldevel.Settings
{
    /// <summary>
    /// Marks a settings property with its default value, the system it applies to, and whether it
    /// is kept between runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingAttribute : Attribute
    {
        public SettingAttribute(object defaultValue = null, ProductOS os = ProductOS.NotSpecified, bool persist = false)
        {
            DefaultValue = defaultValue;
            OS = os;
            Persist = persist;
        }

        public object DefaultValue { get; }
        public ProductOS OS { get; }
        public bool Persist { get; }
    }
}
