/*
 * Moves the renderers under target, or under this object when target is unset, to the "SeeThrough"
 * layer while enabled. On disable it moves them back to the layer this object had in Awake.
 */
using UnityEngine;

public class SeeThroughTrigger : MonoBehaviour
{
	public GameObject target;

	private int defaultLayer;

	GameObject GetTarget()
	{
		if (target != null)
		    return target;
		return gameObject;
	}

	void Awake()
	{
		// The layer is read from this object, not from target, so a target's renderers return to
		// this object's layer.
		defaultLayer = gameObject.layer;
	}

	void OnEnable()
	{
		SetEnabled(true);
	}

	void OnDisable()
	{
		SetEnabled(false);
	}

	void SetLayerForRenderRecursively(GameObject go, int layer)
	{
		for (int i = 0; i < go.transform.childCount; i++)
		{
			Transform child = go.transform.GetChild(i);
			SetLayerForRenderRecursively(child.gameObject, layer);
		}
		// Children are handled before this check, so objects without a Renderer keep their layer
		// while their descendants still move.
		if (go.GetComponent<Renderer>() == null)
			return;
		go.gameObject.layer = layer;
	}

	void SetEnabled(bool enable)
	{
		// Picks SeeThrough when enabling and defaultLayer when disabling, whether or not target is
		// set.
		int layer = target == null ? enable ? LayerMask.NameToLayer("SeeThrough") : defaultLayer : enable ? LayerMask.NameToLayer("SeeThrough") : defaultLayer;
		SetLayerForRenderRecursively(GetTarget(), layer);
	}
}
