/*
 * Puts target, or this object when target is unset, on the "Walls" layer while this component is
 * enabled, and on "Default" while it is disabled.
 */
using UnityEngine;


public class SeeThroughObstacle : MonoBehaviour
{
	public GameObject target;

	public GameObject GetTarget()
	{
		if (target != null)
		    return target;
		return this.gameObject;
	}

	void SetOccluder(bool state)
	{
		GetTarget().SetLayerRecursively(state ? LayerMask.NameToLayer("Walls") : LayerMask.NameToLayer("Default"));
    }

	void OnEnable()
	{
		SetOccluder(true);

    }

    void OnDisable()
	{
		SetOccluder(false);
	}
}
