/*
 * Groups character actions into one action. Inspector-set actions live in one array, and runtime
 * additions go to a separate hidden list. Handle returns both, array first, as follow-up actions
 * for the caller. Cancel gathers the cancel results of children that support cancelling.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UniLinq;

namespace Balance
{
	public class ComplexAction : ICharacterModifyAction, ICharacterModifyActionCancel
	{
		[SerializeField]
		private ICharacterModifyAction[] actions;

		/// <summary>
		/// Runtime additions from AddAction and AddActions, kept apart from the inspector-set
		/// array.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private List<ICharacterModifyAction> customActions;

		public ComplexAction()
		{
		}

		public ComplexAction(ICharacterModifyAction action)
		{
			if (this.actions == null) {
				this.actions = new ICharacterModifyAction[] { action };
			} else {
				Array.Resize(ref this.actions, this.actions.Length + 1);
				this.actions[this.actions.Length - 1] = action;
			}
		}

		/// <summary>
		/// newActions is enumerated twice, first to count and then to copy, so it must yield the
		/// same items both times.
		/// </summary>
		public ComplexAction(IEnumerable<ICharacterModifyAction> newActions)
		{
			var newLength = newActions.Count();
			var oldLength = this.actions != null ? this.actions.Length : 0;

			if (this.actions == null) {
				this.actions = new ICharacterModifyAction[newLength];
			} else {
				Array.Resize(ref this.actions, this.actions.Length + newLength);
			}

			foreach (var action in newActions) {
				// oldLength serves as the write index, starting just past any existing entries.
				this.actions[oldLength++] = action;
			}
		}

		/// <summary>
		/// Returns the array followed by the custom list. If only one exists, that one is returned;
		/// if neither exists, the result is null.
		/// </summary>
		private IEnumerable<ICharacterModifyAction> AllActions {
			get {
				if (this.customActions != null) {
					if (this.actions == null) {
						return this.customActions;
					}
					return this.actions.Concat(this.customActions);
				}
				return this.actions;
			}
		}

		public void AddAction(ICharacterModifyAction action)
		{
			if (this.customActions == null) {
				this.customActions = new List<ICharacterModifyAction>();
			}

			this.customActions.Add(action);
		}

		public void AddActions(IEnumerable<ICharacterModifyAction> actions)
		{
			foreach (var action in actions) {
				this.AddAction(action);
			}
		}

		public override string ToString()
		{
			var r = new StringBuilder();

			foreach (var a in this.AllActions) {
				if (a != null) {
					r.AppendLine(a.ToString());
				}
			}

			if (r.Length > 0) {
				// Removes the last character so the text doesn't end with the final line feed.
				r.Remove(r.Length - 1, 1);
			}

			return string.Format("[ComplexAction: {0}]", r.ToString());
		}

		public IEnumerable<ICharacterModifyAction> Actions { get { return this.actions; } }
		public IEnumerable<ICharacterModifyAction> CustomActions { get { return this.customActions; } }

		/// <summary>
		/// Not an iterator: the children are returned directly, and the caller handles them.
		/// </summary>
		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			return this.AllActions;
		}

		/// <summary>
		/// Children without ICharacterModifyActionCancel are skipped. Results are yielded in child
		/// order.
		/// </summary>
		public IEnumerable<ICharacterModifyAction> Cancel(CharacterEntity context)
		{
			IEnumerable<ICharacterModifyAction> allActions = null;

			if (this.customActions != null) {
				if (this.actions == null) {
					allActions = this.customActions;
				} else {
					allActions = this.actions.Concat(this.customActions);
				}
			} else {
				allActions = this.actions;
			}

			foreach (ICharacterModifyAction action in allActions) {
				var cancelableAction = action as ICharacterModifyActionCancel;
				if (cancelableAction != null) {
					foreach (var subAction in cancelableAction.Cancel(context)) {
						yield return subAction;
					}
				}
			}
		}
	}
}
