/*
 * A story choice with a localized description and an icon; selecting it takes the environment from
 * the story and applies each configured action to it in order.
 */
using UnityEngine;

namespace Balance
{
    public class StoryEventChoise
    {
        [SerializeField]
        protected string descriptionKey = string.Empty;
        [SerializeField]
        IStoryEventAction[] actions;

        public AssetRef<Sprite> icon;

        public string description { get { return LC.T(descriptionKey); } }

        public void Select(IStory story)
        {
            var env = (story as IGameSessionEnvironmentHolder).env;

            foreach(var action in actions)
                action.Apply(env);
        }
    }
}
