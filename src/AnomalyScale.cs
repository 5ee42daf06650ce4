/*
 * Holds a value that grows each tick by growSpeed times the elapsed time and is clamped between 0
 * and the settings' maximum. Every real change to Value notifies the game's progress tracker.
 */
using UnityEngine;

public class AnomalyScale : IUpdatable
{
	[SerializeField]
	private Balance.AnomalyScaleSettings settings;

	[SerializeField]
	private float value;

	[SerializeField]
	private float growSpeed;

	public AnomalyScale(Balance.AnomalyScaleSettings s)
	{
		settings = s;
		growSpeed = settings.growSpeed;
	}

	void IUpdatable.UpdateTime(double dt)
	{
		Value += growSpeed * (float)dt;
		// Clamping happens after the add, so one tick can notify progress twice. For example, with
		// maxValue 10, value 9.5 and a step of 1, Value is first set to 10.5 and then to 10.
		Value = Mathf.Clamp(Value, 0, settings.maxValue);
	}

	public float Value
	{
		get
		{
			return value;
		}
		set
		{
			if (this.value == value)
				return;

			this.value = value;

			R.game.progress.OnAnomalyChanged();
		}
	}

	public float GrowSpeed
	{
		get { return growSpeed; }
		set { growSpeed = value; }
	}

	public Balance.AnomalyScaleSettings Settings
	{
		get { return settings; }
	}
}
