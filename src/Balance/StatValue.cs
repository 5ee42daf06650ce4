/*
 * Describes one configured change to the stat of its type. The modify kind picks which of value,
 * minValue, maxValue, percent or multiplicator is used and whether dt scales it. ApplyToStat reads
 * the stat's current value and bounds and adjusts them. It writes the bounds before the value, so
 * the value is clamped to the new range and may trigger the stat's restore action.
 */
using System;
using FullInspector;
using UnityEngine;

namespace Balance
{
	[Serializable]
	public class StatValue
	{
		public StatType type { get; private set; }

		/// <summary>
		/// Only the Value and All kinds carry a plain value delta; every other kind reports 0.
		/// </summary>
		public double GetValue()
		{
			if (this.modify == StatValue.ModificationType.Value || this.modify == StatValue.ModificationType.All)
			{
				return this.value;
			}
			return 0.0;
		}

		public void ApplyToStat(Stats stats, double dt = 1.0)
		{
			Stat stat;
			// Stats without an entry of this type are left unchanged.
			if (!stats.TryGetValue(this.type, out stat))
			{
				return;
			}
			this.ApplyToStat(stat, dt);
		}

		public void ApplyToStat(Stat stat, double dt = 1.0)
		{
			// Guards direct calls made with a stat of another type.
			if (stat.type != this.type)
			{
				return;
			}
			double value = stat.value;
			double max = stat.maxValue;
			double min = stat.minValue;
			switch (this.modify)
			{
			case StatValue.ModificationType.Value:
				value += this.value * dt;
				break;
			case StatValue.ModificationType.Min:
				min += this.minValue * dt;
				break;
			case StatValue.ModificationType.Max:
				max += this.maxValue * dt;
				break;
			case StatValue.ModificationType.ValueAndMax:
				value += this.value;
				max += this.maxValue * dt;
				break;
			case StatValue.ModificationType.All:
				value += this.value * dt;
				min += this.minValue * dt;
				max += this.maxValue * dt;
				break;
			case StatValue.ModificationType.Percent:
				// Adds a share of the current range: min 0, max 200, percent 0.1 and dt 0.5 add
				// 10.
				value += (max - min) * this.percent * dt;
				break;
			case StatValue.ModificationType.MultiplyIgnoreTime:
				// Multiplies once, whatever dt is.
				value *= this.multiplicator;
				break;
			}
			// Bounds go in before the value so the setter clamps against the new range: lowering
			// max from 100 to 80 with value 90 leaves 80.
			stat.SetMinMax(min, max);
			stat.value = value;
		}

		public override string ToString()
		{
			switch (this.modify)
			{
			case StatValue.ModificationType.Value:
				// No separator follows the name, e.g. "HealthValue: 5".
				return this.type.name + "Value: " + this.value;
			case StatValue.ModificationType.Min:
				return this.type.name + "minValue: " + this.minValue;
			case StatValue.ModificationType.Max:
				return this.type.name + "maxValue: " + this.maxValue;
			case StatValue.ModificationType.ValueAndMax:
				return string.Concat(new object[]
				{
					this.type.name,
					"Value: ",
					this.value,
					"maxValue: ",
					this.maxValue
				});
			case StatValue.ModificationType.All:
				return string.Concat(new object[]
				{
					this.type.name,
					"Value: ",
					this.value,
					"minValue: ",
					this.minValue,
					"maxValue: ",
					this.maxValue
				});
			case StatValue.ModificationType.Percent:
				return this.type.name + "Percent: " + this.percent;
			case StatValue.ModificationType.MultiplyIgnoreTime:
				return this.type.name + "Multiplicator: " + this.multiplicator;
			default:
				return base.ToString();
			}
		}

		/// <summary>
		/// Decides which fields the inspector shows and which ones ApplyToStat reads.
		/// </summary>
		[SerializeField]
		private StatValue.ModificationType modify;

		[InspectorShowIf("modify", new object[]
		{
			StatValue.ModificationType.ValueAndMax,
			StatValue.ModificationType.Value,
			StatValue.ModificationType.All
		})]
		[SerializeField]
		private double value;

		[InspectorShowIf("modify", new object[]
		{
			StatValue.ModificationType.Min,
			StatValue.ModificationType.All
		})]
		[SerializeField]
		private double minValue;

		[SerializeField]
		[InspectorShowIf("modify", new object[]
		{
			StatValue.ModificationType.ValueAndMax,
			StatValue.ModificationType.Max,
			StatValue.ModificationType.All
		})]
		private double maxValue;

		[SerializeField]
		[InspectorShowIf("modify", new object[]
		{
			StatValue.ModificationType.Percent
		})]
		private double percent;

		[InspectorShowIf("modify", new object[]
		{
			StatValue.ModificationType.MultiplyIgnoreTime
		})]
		[SerializeField]
		private double multiplicator;

		public enum ModificationType
		{
			Value,
			Min,
			Max,
			ValueAndMax,
			All,
			Percent,
			MultiplyIgnoreTime
		}
	}
}
