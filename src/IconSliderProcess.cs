/*
 * Tints an icon between the configured minimum and maximum stat colours by the slider's value over
 * its max. For example, 25 of 100 gives the colour a quarter of the way.
 */
using Balance;
using UnityEngine;
using UnityEngine.UI;

public class IconSliderProcess : StatSliderProcess
{
	private readonly Image icon;

	protected override void OnUpdate()
	{
		Color statMinColor = B.gameSettings.visual.selection.StatMinColor;
		Color statMaxColor = B.gameSettings.visual.selection.StatMaxColor;
		icon.color = Color.Lerp(statMinColor, statMaxColor, slider.value / slider.maxValue);
	}

	public IconSliderProcess(Slider slider, Balance.Stat stat, Image icon)
		: base(slider, stat)
	{
		this.icon = icon;
	}
}
