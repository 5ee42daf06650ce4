/*
 * Holds a story quest: trigger and regular condition getters, actions, and, shown while HasChoises
 * is true, localized caption and description keys, images, and the activation and normal choices.
 * The caption and description properties translate their keys each time they are read.
 */
using FullInspector;
using UnityEngine;

namespace Balance
{
    public class StoryQuest : BalanceObject<StoryQuest>
    {
        [InspectorShowIf("HasChoises")]
        public AssetRef<Sprite> icon;

        [InspectorShowIf("HasChoises")]
        public AssetRef<Sprite> image;

        [SerializeField]
        [InspectorShowIf("HasChoises")]
        protected string captionKey = string.Empty;

        [SerializeField]
        [InspectorShowIf("HasChoises")]
        protected string descriptionKey = string.Empty;

        [SerializeField]
        [InspectorShowIf("HasChoises")]
        protected string activationDescriptionKey = string.Empty;

        public IConditionGetter[] triggerCondtion;

        public IConditionGetter[] condtion;

        [InspectorShowIf("HasChoises")]
        public StoryEventChoise[] activationChoises;

        [InspectorShowIf("HasChoises")]
        public StoryEventChoise[] choises;

        public IStoryEventAction[] actions;

        public bool Infinite { get; private set; }

        public bool DontCheckOnStart { get; private set; }

        public virtual bool Hidden {get; private set; }

        public string caption { get { return LC.T(captionKey); } }

        public string description { get { return LC.T(descriptionKey); } }

        public string activationDescription { get { return LC.T(activationDescriptionKey); } }

        /// <summary>
        /// Always true here, so the fields tied to it stay visible; because it is virtual, a
        /// subclass can return false to hide them.
        /// </summary>
        public virtual bool HasChoises { get { return true; } }

        [SerializeField]
        public bool disableLogging = false;
    }
}
