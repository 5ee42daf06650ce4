using System;
using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// The names each kind of Tag may take (item kinds, player stats, task animations...), in order.
    /// </summary>
    [Serializable]
    public class TagSettings
    {
        public List<TagNames> tags = new List<TagNames>();

        /// <summary>
        /// The task animation names, in the order the animator's taskAnimationEnum counts them.
        /// </summary>
        public string[] TaskAnimationTypes
        {
            get { return this.GetTags(new CharacterInteractionAnimationsType()); }
        }

        /// <summary>
        /// The names of the kind of tag given (its class), or none.
        /// </summary>
        public string[] GetTags(Tag tag)
        {
            var kind = tag.GetType().Name;
            var found = this.tags.Find(t => t.kind == kind);
            return found != null ? found.names : new string[0];
        }

        /// <summary>
        /// The names of one kind of tag; kind is the tag class name, e.g. "ItemKindTag".
        /// </summary>
        [Serializable]
        public class TagNames
        {
            public string kind;

            public string[] names = new string[0];
        }
    }
}
