/*
 * Pairs a tutorial asset with a query on its actions. IsActionCompleted logs a note and returns
 * false.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Balance.TutorialActions;
using Balance.TutorialUIConditions;

public class TutorialInstance
{
	public Balance.Tutorial tutorial;

	public bool IsActionCompleted(TutorialActionBase action)
	{
		LogModule<LogModuleConfigs.Global>.TODO("Make IsActionCompleted");

		return false;
	}
}
