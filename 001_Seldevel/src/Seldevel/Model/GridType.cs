namespace Seldevel.Model
{
    /// <summary>The kind of grid a window shows: one trace, a summary of targets, or one target.</summary>
    public enum GridType
    {
        Trace = 0,
        Summary,
        SingleTarget
    }
}
