// Stand-in for the engine's EventSystem: the current system, the selected object and a pointer-over-UI test.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        private GameObject m_Selected;

        public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;
        public GameObject currentSelectedGameObject => m_Selected;

        public void SetSelectedGameObject(GameObject selected) => m_Selected = selected;

        /// <summary>
        /// Tests only UI graphics, unlike Unity, where hits from physics raycasters also count.
        /// </summary>
        public bool IsPointerOverGameObject() => Graphic.AnyRaycastTargetAt(Input.mousePosition);

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }
    }
}
