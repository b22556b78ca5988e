using System;

namespace Seldevel.Model
{
    /// <summary>A comment put on a trace at a time.</summary>
    public interface IComment
    {
        long CommentID { get; }
        string CommentValue { get; }
        DateTime DateTime { get; }
    }

    public enum CommentAction
    {
        Create = 0,
        Add,
        Update,
        Delete
    }

    /// <summary>A change to a collector's comments.</summary>
    public interface ICommentChangeArgs
    {
        IComment Comment { get; }
        CommentAction Action { get; }
        string CollectorID { get; }
    }
}
