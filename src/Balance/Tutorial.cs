/*
 * Balance asset grouping a tutorial's trigger conditions, UI conditions and actions with a debug
 * flag. It has no logic of its own.
 */
using Balance.TutorialActions;
using Balance.TutorialUIConditions;
using UnityEngine;

namespace Balance
{
	public class Tutorial : BalanceObject<Tutorial>
	{
		public bool debug = false;

		public IConditionGetter[] triggerConditions;
		public TutorialUIConditionBase[] uiConditions;

		public TutorialActionBase[] actions;
	}
}
