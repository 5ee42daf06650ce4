/*
 * Lights task locators inside this object's trigger while the holding hero can see them. Entering
 * locators are lit if visible and otherwise wait in a second list. Each Update lights waiting ones
 * that became visible, drops destroyed ones, and moves lit ones that went out of sight back to
 * waiting. Leaving the trigger or disabling removes the lights and forgets the entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TaskLighter : MonoBehaviour
{
    public Hero Holder { get; set; }

	private List<ITaskLocatorHolder> highlightingObjects = new List<ITaskLocatorHolder>();
	private List<ITaskLocatorHolder> locatorsToLight = new List<ITaskLocatorHolder>();
	private void OnTriggerEnter(Collider other)
	{
		var locator = other.GetComponentInParent<ITaskLocatorHolder>();
		// Ignores colliders without a locator holder or a locator, and ignores the holder hero
		// itself.
		if (locator == null || locator.Locator == null || Holder == locator as Hero)
			return;

		if (Holder.Locator.IsVisible(locator.Holder))
		{
			locator.Locator.AddLights();
			highlightingObjects.Add(locator);
		}
		else
			locatorsToLight.Add(locator);
	}

	private void OnTriggerExit(Collider other)
	{
		var locator = other.GetComponentInParent<ITaskLocatorHolder>();
		if (locator == null || locator.Locator == null || Holder == locator as Hero)
			return;

		if (highlightingObjects.Contains(locator))
		{
			locator.Locator.RemoveLights();
			highlightingObjects.Remove(locator);
		}
		else if (locatorsToLight.Contains(locator))
			locatorsToLight.Remove(locator);
	}

	void OnDisable()
	{
		for (var i = 0; i < highlightingObjects.Count; i++)
			highlightingObjects[i].Locator.RemoveLights();

		highlightingObjects.Clear();
		locatorsToLight.Clear();
	}

	void Update()
	{
		for (var i = 0; i < locatorsToLight.Count; i++)
		{
			var obj = locatorsToLight[i];

			// Casting to MonoBehaviour uses Unity's overloaded null check, so destroyed objects
			// compare equal to null.
			if ((MonoBehaviour)obj != null && Holder.Locator.IsVisible(obj.Holder))
			{
				obj.Locator.AddLights();
				highlightingObjects.Add(obj);
			}
		}

		// Drops waiting entries that were destroyed or were just lit above.
		locatorsToLight.RemoveAll((ITaskLocatorHolder locator) => (MonoBehaviour)locator == null || highlightingObjects.Contains(locator));
		highlightingObjects.RemoveAll(delegate(ITaskLocatorHolder locator)
		{
			return (MonoBehaviour)locator == null || locator.Locator == null;
		});

		// Walks backward so that RemoveAt does not skip the following entry.
		for (var j = highlightingObjects.Count - 1; j >= 0; j--)
		{
			if (!Holder.Locator.IsVisible(highlightingObjects[j].Holder))
			{
				highlightingObjects[j].Locator.RemoveLights();
				locatorsToLight.Add(highlightingObjects[j]);
				highlightingObjects.RemoveAt(j);
			}
		}

		// Unity's Ignore Raycast layer keeps raycasts from hitting this trigger.
		gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}
}
