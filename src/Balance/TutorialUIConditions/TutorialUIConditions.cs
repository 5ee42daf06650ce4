/*
 * Tutorial UI conditions, each answering through its IsMet getter whether the interface is in a
 * given state: which modal control is open, which scene is active, whether a located button is
 * interactable or a located object is active in the hierarchy. ORUICondition combines other
 * conditions as alternatives of AND groups. Every check is evaluated fresh on each read and keeps
 * no state of its own, so conditions can be polled repeatedly.
 */
using Balance;
using Balance.TutorialActions;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;

namespace Balance.TutorialUIConditions
{
    public class ControlModalUICondition: TutorialUIConditionBase
    {
        public string controlModalName;

        public override bool IsMet
        {
            get
            {
                var modal = ControlModal.CurrentModalControl;

                // Unity's overloaded boolean test treats a destroyed modal as missing, so a modal
                // that was closed but not yet collected fails the check.
                if(!modal || !modal.gameObject)
                {
                    return false;
                }

                return modal.name == controlModalName;
            }
        }
    }

    public class NoActiveControlModalUICondition: TutorialUIConditionBase
    {
        public override bool IsMet
        {
            get
            {
                var modal = ControlModal.CurrentModalControl;
                // Met when there is no modal or it has been destroyed, whatever its name; the
                // exact negation of the first check in ControlModalUICondition.
                return !modal || !modal.gameObject;
            }
        }
    }

    public class NotSceneUICondition: TutorialUIConditionBase
    {
        public string sceneName;

        public override bool IsMet
        {
            get {
                var activeName = Scene.ActiveSceneName;

                // An empty active scene name makes this false, so the condition is not met while
                // no scene name is reported, even though empty differs from sceneName.
                return activeName != string.Empty && 
                    activeName != sceneName;
            }
        }
    }

    public class ORUICondition : TutorialUIConditionBase
    {
        /// <summary>
        /// The outer array holds alternatives and the inner arrays hold conditions that must all
        /// hold; {{A,B},{C}} is met when A and B are both met, or when C is met.
        /// </summary>
        public TutorialUIConditionBase[][] ORConditions;

        public override bool IsMet
        {
            get {
                if (ORConditions == null)
                {
                    // A null list counts as met, while an empty outer array falls through to false
                    // and an empty inner group counts as met.
                    return true;
                }

                foreach (var AndConditions in ORConditions)
                {
                    bool isMet = true;

                    foreach (var condition in AndConditions)
                    {
                        // Stops at the first failing condition, so later conditions in the group
                        // are not evaluated.
                        if (!condition.IsMet)
                        {
                            isMet = false;
                            break;
                        }
                    }

                    if (isMet)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }

    public class SceneUICondition: TutorialUIConditionBase
    {
        public string sceneName;

        public override bool IsMet
        {
            get {
                return Scene.ActiveSceneName == sceneName;
            }
        }
    }

    public class UIButtonInteractibleCondition: TutorialUIConditionBase
    {
        public UIButtonLocator buttonLocator;

        public override bool IsMet
        {
            get {
                var button = buttonLocator.Locate ();

                if (button == null) {
                    return false;
                }

                return button.button.interactable;
            }
        }
    }

    public class UIObjectActiveCondition: TutorialUIConditionBase
    {
        public GameObjectLocator objectLocator;

        public override bool IsMet
        {
            get {
                var btnGo = objectLocator.Locate (true);

                if (btnGo == null) {
                    return false;
                }

                return btnGo.activeInHierarchy;
            }
        }
    }

    public class NoUIObjectActiveCondition: TutorialUIConditionBase
    {
        public GameObjectLocator objectLocator;

        public override bool IsMet
        {
            get {
                var btnGo = objectLocator.Locate(true);

                // An object the locator cannot find counts as inactive, so the condition is met.
                if (btnGo == null) {
                    return true;
                }

                return !btnGo.activeInHierarchy;
            }
        }
    }
}
