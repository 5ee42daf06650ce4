/*
 * Changes a character's cooling rate modifier, either by a simple scaling factor or by an
 * arithmetic operation with a fixed value. The holder of the active task can be the target
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

namespace Balance
{
	[InspectorDropdownName("Change Cooling Rate Modifier Action")]
	public class ChangeCoolingRateModifierAction : ICharacterModifyAction
	{
		public ChangeCoolingRateModifierAction()
		{
		}

		private enum Operation
		{
			Plus,
			Minus,
			Multiple,
			Divide,
			Set
		}

		[InspectorHideIf("complex")]
		[SerializeField]
		private bool increase;

		[SerializeField]
		private bool complex;

		[InspectorShowIf("complex")]
		[SerializeField]
		private Operation operation;

		[SerializeField]
		[InspectorShowIf("complex")]
		private float value;

		[SerializeField]
		private bool applyOnHolder;

		/// <summary>
		/// Kept between 0.1 and 1, so division raises the rate and multiplication lowers it.
		/// </summary>
		[SerializeField]
		[InspectorHideIf("complex")]
		[InspectorRange(0.1f, 1)]
		private float coolingRateModifier = 1;

		public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
		{
			// The cast requires the active task's holder to be a CharacterEntity.
			context = this.applyOnHolder ? (CharacterEntity)context.ActiveTask.TaskHolder : context;
			var result = context.coolingRateModifier;

			// Complex mode applies the operation to the current value. For example, current 2 with
			// Minus and value 0.5 gives 1.5.
			if (this.complex)
			{
				switch(operation)
				{
					case Operation.Divide:
						result /= value;
						break;

					case Operation.Minus:
						result -= value;
						break;

					case Operation.Multiple:
						result *= value;
						break;

					case Operation.Plus:
						result += value;
						break;

					case Operation.Set:
						result = value;
						break;
				}
			}
			else
			{
				var lastModifier = context.coolingRateModifier;
				// Example: current 1 with modifier 0.5 gives 2 when increasing and 0.5 otherwise.
				// Repeated calls compound.
				result = increase ? lastModifier / coolingRateModifier : lastModifier * coolingRateModifier;
			}

			context.coolingRateModifier = result;

			yield break;
		}
	}
}
