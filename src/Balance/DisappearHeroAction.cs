/*
 * Makes a character vanish over a set time, optionally destroying it, and returns no follow-up
 * actions. By default it acts on the holder of the context's active task, cast to CharacterEntity,
 * rather than on the context itself.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Balance
{
    [InspectorDropdownName("DisappearHeroAction")]
    public class DisappearHeroAction : ICharacterModifyAction
    {
        [SerializeField]
        private bool destroy;

        [SerializeField]
        private float disapperaranceTime = 1f;
			
        /// <summary>
        /// True by default, which requires the context to have an active task held by a character.
        /// </summary>
        [SerializeField]
        private bool applyOnHolder = true;
			
		public DisappearHeroAction(){}
		
		public DisappearHeroAction(float disappearanceTime, bool applyOnHolder, bool destroy){
			this.disapperaranceTime = disappearanceTime;
			this.applyOnHolder = applyOnHolder;
			this.destroy = destroy;
		}
			
			#region ICharacterModifyAction implementation

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            CharacterEntity entity = this.applyOnHolder ? (CharacterEntity)context.ActiveTask.TaskHolder : context;
            // A stop-moving call is made only for another character; the navigation agent is then
            // disabled for either target before Disappear starts.
            if (entity != context)
            {
                entity.Instance.StopMoving();
            }
            entity.Instance.Agent.enabled = false;
            entity.Instance.Disappear(this.disapperaranceTime, this.destroy);
            yield break;
        }

        #endregion
    }
}
