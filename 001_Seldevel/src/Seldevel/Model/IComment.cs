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

    /// <summary>A comment of a collector; ObjectID is its number at the hub.</summary>
    public class CollectorComment : IComment
    {
        public long CommentID { get; set; }
        public string CommentValue { get; set; }
        public DateTime DateTime { get; set; }
        public long ObjectID { get; set; }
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
