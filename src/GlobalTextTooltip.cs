/*
 * Shows one global text tooltip at a time. Show wraps the text, removes any earlier tooltip, and
 * instantiates the prefab. Each instance records itself as active in Start, waits waitTime, then
 * fades all its child graphics out and destroys itself.
 */
using System.Collections;
using Balance;
using UnityEngine;
using UnityEngine.UI;

public class GlobalTextTooltip : MonoBehaviour
{
	[SerializeField] protected Text textDescription;
	[SerializeField] protected float waitTime;
	[SerializeField] protected float fadeDuration;

	/// <summary>
	/// Shared by all instances, so a new Show can find and replace the tooltip currently on screen.
	/// </summary>
	private static GlobalTextTooltip activeTooltip;

	void Awake()
	{
		ControlModal.SetCurrentUISortingLayer(GetComponent<Canvas>(), null);
	}

	void Start()
	{
		activeTooltip = this;
		// The fade starts only after waitTime has passed.
		this.StartCoroutineWithCompletion(waitTime, () => { StartCoroutine(DestroySelf()); });
	}

	IEnumerator DestroySelf()
	{
		// The fade also lasts waitTime, in unscaled time; with waitTime 2, alpha is 0.5 one second
		// into the fade.
		float timeToDestroy = waitTime;
		Graphic[] graphics = gameObject.GetComponentsInChildren<Graphic>();
		while (timeToDestroy > 0)
		{
			timeToDestroy -= Time.unscaledDeltaTime;
			foreach (Graphic image in graphics)
			{
				image.color = new Color(image.color.r, image.color.g, image.color.b, timeToDestroy / waitTime);
			}
			yield return null;
		}

		activeTooltip = null;
		Destroy(gameObject);
	}

	void OnSceneDisable()
	{
		Destroy(gameObject);
	}

	public static void ShowLocal(string text, bool isLocalOwning)
	{
		if (!isLocalOwning)
		{
			return;
		}

		Show(text);
	}

	public static void Show(string text)
	{
		text = text.WrapStringByLength(B.gameSettings.visual.tooltip.MaxCharsInTooltipString, false);
		
		// Unity's overloaded bool check is false for a destroyed object, so a tooltip that already
		// faded out is skipped.
		if (activeTooltip && activeTooltip.gameObject)
		{
			// Repeating the same text leaves the current tooltip and its timer untouched.
			if (activeTooltip.textDescription.text == text)
			{
				return;
			}
			Destroy(activeTooltip.gameObject);
		}

		AssetRef<GlobalTextTooltip> globalTooltipAssetRef = B.res.prefabs.GlobalTooltip;
		var tooltip =  Scene.Instantiate(globalTooltipAssetRef);
		tooltip.textDescription.text = text;
	}
}
