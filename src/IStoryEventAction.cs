/*
 * Base for story event actions. Its Apply optionally changes the current zone's Anomaly, either
 * setting it to newAnomaly or adding newAnomaly to it. Subclasses override Apply and choose
 * whether to call it.
 */
using FullInspector;
using UnityEngine;

public abstract class IStoryEventAction
{
	[SerializeField]
	private bool changeAnomaly;

	[SerializeField, InspectorShowIf("changeAnomaly")]
	private bool absolute;

	[InspectorShowIf("changeAnomaly"), SerializeField]
	private float newAnomaly;

	public virtual void Apply(IGameSessionEnvironment env)
	{
		if (changeAnomaly)
		{
			// With Anomaly 3 and newAnomaly 2, the result is 2 when absolute and 5 otherwise.
			env.world.CurrentZone.Anomaly.Value = absolute ? newAnomaly : env.world.CurrentZone.Anomaly.Value + newAnomaly;
		}
	}
}
