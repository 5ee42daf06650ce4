/*
 * Colours a zone marker on a map. SetState turns on only the images of the state entry matching
 * the given state and tints the label with that entry's colour. SetFinal toggles the final-zone
 * marker.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

public class ZonePointUI : BaseBehavior 
{
	[SerializeField] private ZoneState[] states;
	
	[SerializeField] private GameObject finalZoneGameObject;
	public Text text;

	class ZoneState
	{
		public Image[] images;
		public Color color;
		public ZoneMapState state;
	}
	
	public void SetFinal(bool isFinal)
	{
		finalZoneGameObject.SetActive(isFinal);
	}
	
	public void SetState(ZoneMapState state)
	{
		foreach (var st in this.states)
		{
			// If no entry matches, all images are hidden and the text colour stays as it was; if
			// several match, the last one sets the colour.
			var active = (state == st.state);
			Array.ForEach(st.images, r => r.SetActive(active));
			if (active)
			{
				text.color = st.color;
			}
		}
	}
}
