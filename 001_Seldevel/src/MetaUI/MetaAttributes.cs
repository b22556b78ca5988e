using System;

namespace MetaUI
{
    /// <summary>Keeps a property out of the settings that are shown and stored for an object.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MetaSettingIgnoreAttribute : Attribute
    {
    }

    /// <summary>Marks a property that is for the program, not for a user's template or form.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MetaUIVisibleAttribute : Attribute
    {
    }
}
