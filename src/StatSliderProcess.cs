/*
 * Mirrors a stat onto a UI slider. The constructor copies the stat's range and value, and each
 * Update copies the value again, hides the fill at zero or below, and then calls the OnUpdate hook
 * that subclasses override.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class StatSliderProcess
{
    public readonly Slider slider;

    private readonly Balance.Stat stat;

    protected virtual void OnUpdate()
    {
    }

    public StatSliderProcess(Slider slider, Balance.Stat stat)
	{
		this.slider = slider;
		this.stat = stat;
		this.slider.minValue = (float)stat.minValue;
		this.slider.maxValue = (float)stat.maxValue;
		this.slider.value = (float)stat.value;
	}

    public bool IsShown
    {
        get => slider.isActiveAndEnabled;
	    set => slider.SetActive(value);
    }

    public void Update()
	{
		slider.value = (float)stat.value;
		slider.fillRect.gameObject.SetActive(slider.value > 0f);
		OnUpdate();
	}
}
