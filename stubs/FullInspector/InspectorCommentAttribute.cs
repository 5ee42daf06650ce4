// Stand-in for FullInspector's [InspectorComment] and CommentType: a comment box shown above a member.
using System;

namespace FullInspector
{
    public enum CommentType
    {
        None,
        Info,
        Warning,
        Error
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class InspectorCommentAttribute : Attribute
    {
        public string Comment;
        public CommentType Type;

        public InspectorCommentAttribute(string comment) : this(CommentType.Info, comment)
        {
        }

        public InspectorCommentAttribute(CommentType type, string comment)
        {
            Type = type;
            Comment = comment;
        }
    }
}
