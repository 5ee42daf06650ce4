/*
 * Brightness settings panel that maps a slider to the grey level of a preview background, lets
 * arrow keys nudge the slider, and writes the normalized value to PlayerProfile on close before
 * destroying itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BrightnessMenu : MonoBehaviour
{
	public GameObject brightOptions;
	public GameObject brightBack;
	public Slider brightness;
	public float brightColorMin = 0.3f;
	public float brightColorMax = 1.0f;
	public Action onClose;

	void Awake()
	{
		BrightnessUpdate();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			brightness.value -= 1;
			BrightnessChanged();
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			brightness.value += 1;
			BrightnessChanged();
		}
	}

	public void BrightnessChanged()
	{
		// value / maxValue is the fraction fed to Lerp; with the defaults and value 5 of max 10
		// the grey level is 0.3 + 0.5 × 0.7 = 0.65.
		var bright = Mathf.Lerp(brightColorMin, brightColorMax, brightness.value / brightness.maxValue);
		brightBack.GetComponent<Image>().color = new Color(bright, bright, bright, 1);
	}

	void BrightnessUpdate()
	{
		brightness.value = PlayerProfile.Brightness*brightness.maxValue;
		BrightnessChanged();
	}

	public void BrightnessApply()
	{
		PlayerProfile.Brightness = brightness.value/brightness.maxValue;
		
		if (onClose != null)
		{
			onClose();
		}
		
		Destroy(gameObject);
	}
	
	public void BrightnessCloseClicked()
	{
		BrightnessApply();
	}
}
