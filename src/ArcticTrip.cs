/*
 * Each time the panel is enabled it shows the image of every completed achievement condition,
 * hides the others, and writes the counter as completed over total. Once all conditions are met,
 * the link and description switch to their win keys. Clicking the panel deactivates it.
 */
using System.Collections.Generic;
using static Achievement;
using FullInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArcticTrip : BaseBehavior, IPointerClickHandler
{
	[SerializeField]
	private string descriptionKey;

	[SerializeField]
	private string winKey;

	[SerializeField]
	private string linkDescKey;

	[SerializeField]
	private string linkWinKey;

	[SerializeField]
	private Dictionary<Image, IAchCondition> conditions;

	[SerializeField]
	private Text counter;

	[SerializeField]
	private Button link;

	[SerializeField]
	private TranslateText description;

	private int count;

	private void OnEnable()
	{
		count = 0;
		foreach (KeyValuePair<Image, IAchCondition> condition in conditions)
		{
			bool flag = condition.Value.IsCompleted(SDK.Instance);
			condition.Key.SetActive(flag);
			if (flag)
			{
				count++;
			}
		}
		counter.text = $"{count}/{conditions.Count}";
		string linkText = LC.T((count != conditions.Count) ? linkDescKey : linkWinKey);
		link.GetComponentInChildren<Text>().text = linkText;
		// OnEnable runs on every re-enable, so old listeners are cleared first. Without this, each
		// opening would add another OpenURL call.
		link.onClick.RemoveAllListeners();
		link.onClick.AddListener(delegate
		{
			// The same localized string is shown on the button and passed to OpenURL.
			Application.OpenURL(linkText);
		});
		description.LocalizationKey = ((count != conditions.Count) ? descriptionKey : winKey);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		this.SetActive(false);
	}
}
