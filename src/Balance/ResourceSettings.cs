/*
 * Holds the asset references the game instantiates, grouped as prefabs and windows, plus a
 * serialized list of task icon entries keyed by TaskIconTag. Every icon getter goes through
 * GetTaskIconResource, which takes the first entry with the asked tag, then reads one of that
 * entry's sprites or builds an AnimatedTexture from it. A tag with no entry gives null from each
 * getter instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Balance
{
    /// <summary>
    /// Prefabs and windows the game instantiates, and the task icons by TaskIconTag.
    /// </summary>
    [Serializable]
    public class ResourceSettings
    {
        public Prefabs prefabs;

        public Windows windows;

        /// <summary>
        /// Private and serialized, so icons are read only through the tag getters below; entries
        /// are matched in list order.
        /// </summary>
        [SerializeField]
        private List<TaskIconResource> taskIcons = new List<TaskIconResource>();

        /// <summary>
        /// The icon entry of the tag, or null when there is none.
        /// </summary>
        public TaskIconResource GetTaskIconResource(TaskIconTag tag)
        {
            // List.Find stops at the first match, so a second entry with the same tag is never
            // used; it returns null when no entry has the tag.
            return this.taskIcons.Find(icon => icon.tag == tag);
        }

        public Sprite GetTaskIcon(TaskIconTag tag)
        {
            var resource = this.GetTaskIconResource(tag);
            // Only a missing entry is checked here; an entry whose icon reference is unset still
            // gets its asset read.
            return resource != null ? resource.icon.asset : null;
        }

        public Sprite GetTaskInvertedIcon(TaskIconTag tag)
        {
            var resource = this.GetTaskIconResource(tag);
            return resource != null ? resource.invertedIcon.asset : null;
        }

        public Sprite GetTaskDisabledIcon(TaskIconTag tag)
        {
            var resource = this.GetTaskIconResource(tag);
            return resource != null ? resource.disabledIcon.asset : null;
        }

        /// <summary>
        /// The icon as an animation, or null when the tag's icon is a still picture.
        /// </summary>
        public AnimatedTexture GetAnimatedButton(TaskIconTag tag)
        {
            var resource = this.GetTaskIconResource(tag);
            // Null covers both a missing tag and an entry whose animatedIcon is false, so callers
            // cannot tell the two apart.
            if (resource == null || !resource.animatedIcon)
            {
                return null;
            }
            // The sprite's whole texture serves as the sprite sheet, and each call builds a new
            // AnimatedTexture at the entry's framesPerSecond.
            return new AnimatedTexture { texture = resource.icon.asset.texture, framesPerSecond = resource.framesPerSecond };
        }

        /// <summary>
        /// The animation shown for an epic task, or null when the tag has none.
        /// </summary>
        public AnimatedTexture GetTaskEpicIcon(TaskIconTag tag)
        {
            var resource = this.GetTaskIconResource(tag);
            // Unlike GetAnimatedButton, this ignores animatedIcon and checks the reference and its
            // asset for null, so an entry with a still icon but an epicIcon set still yields an
            // epic animation.
            if (resource == null || resource.epicIcon == null || resource.epicIcon.asset == null)
            {
                return null;
            }
            return new AnimatedTexture { texture = resource.epicIcon.asset.texture, framesPerSecond = resource.epicFramesPerSecond };
        }

        /// <summary>
        /// The icons of one task icon tag. An animated icon is a sprite sheet played at framesPerSecond.
        /// </summary>
        [Serializable]
        public class TaskIconResource
        {
            public TaskIconTag tag;

            public AssetRef<Sprite> icon;

            public AssetRef<Sprite> invertedIcon;

            public AssetRef<Sprite> disabledIcon;

            public bool animatedIcon;

            /// <summary>
            /// Used only when animatedIcon is true; an entry left at the default plays its sheet at
            /// 16 frames a second.
            /// </summary>
            public float framesPerSecond = 16f;

            public AssetRef<Sprite> epicIcon;

            public float epicFramesPerSecond = 16f;
        }

        [Serializable]
        public class Prefabs
        {
            public AssetRef<GameObject> InFrameText;

            public AssetRef<GameObject> InFrameTextBig;

            public AssetRef<Button> HeroButton;

            public AssetRef<DialogTooltip> DialogTooltip;

            public AssetRef<DialogTooltipIcon> DialogTooltipInterface;

            public AssetRef<GlobalTextTooltip> GlobalTooltip;

            public AssetRef<PropsLabel> PropsLabelPrefab;

            public AssetRef<QTECoinWindow> QTECoinWindow;

            public AssetRef<QTEDialogWindow> QTEDialogWindow;

            public AssetRef<TutorialTooltip> TutorialTooltip;

            public AssetRef<TaskLocator> taskLocator;

            public AssetRef<TaskLocatorButton> taskLocatorButton;

            public AssetRef<TaskLocatorButton> taskLocatorButtonAnimated;

            public AssetRef<GameObject> ZoneTransitionBlizzard;
        }

        [Serializable]
        public class Windows
        {
            public AssetRef<GridLayoutGroup> IntercomButtons;

            public AssetRef<GameObject> RecipePrefab;

            public AssetRef<ControlModal> InGameMenu;

            public AssetRef<ControlModal> InventoryPrefab;

            public AssetRef<ControlModal> ToolsWindowPrefab;

            public AssetRef<ControlModal> ExchangePrefab;

            public AssetRef<ControlModal> MapPrefab;

            public AssetRef<ControlModal> BioWindowPrefab;

            public AssetRef<QuestChoiseWindow> questChoiseWindow;
        }
    }
}
