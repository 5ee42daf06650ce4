/*
 * Holds one numeric stat with a type, a value and min/max bounds. Writes to value are clamped into
 * the bounds. When a write takes the value from below the maximum up to it, the owning entity runs
 * the restore action. The copy constructor takes the source's bounds, type, value and action, and
 * binds the copy to the given entity. The setter calls that entity in the maximum case, so the
 * entity must be set.
 */
using System;
using FullInspector;
using UnityEngine;

namespace Balance
{
	[Serializable]
	public class Stat
	{
		public Stat()
		{
			// Starts unbounded, so clamping has no effect until SetMinMax narrows the range.
			this.SetMinMax(double.MinValue, double.MaxValue);
		}

		public Stat(Stat stat, CharacterEntity entity)
		{
			this.SetMinMax(stat.minValue, stat.maxValue);
			this.type = stat.type;
			this._value = stat._value;
			this.entity = entity;
			this.onRestoreStat = stat.onRestoreStat;
		}

		public double maxValue
		{
			get
			{
				return this._maxValue;
			}
		}

		public double minValue
		{
			get
			{
				return this._minValue;
			}
		}

		/// <summary>
		/// Owner that runs onRestoreStat; it is hidden in the inspector.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private CharacterEntity entity;

		public StatType type;

		[SerializeField]
		private ICharacterModifyAction onRestoreStat;

		public void SetMinMax(double minValue, double maxValue)
		{
			this._minValue = minValue;
			this._maxValue = maxValue;
		}

		[SerializeField]
		protected double _value;

		[SerializeField]
		protected double _minValue;

		[SerializeField]
		protected double _maxValue;

		public double value
		{
			get
			{
				return this._value;
			}
			set
			{
				// Taken before clamping so the action fires only on reaching the maximum from
				// below: with max 100, 90 to 150 clamps to 100 and fires, but 100 to 100 does not.
				bool flag = this._value < this._maxValue;
				this._value = MathfExt.Clamp(value, this._minValue, this._maxValue);
				if (flag && this._value >= this._maxValue)
				{
					this.entity.HandleAction(this.onRestoreStat);
				}
			}
		}

		public double percent
		{
			get
			{
				// A zero-width range returns 0 instead of dividing by zero.
				if (this.maxValue - this.minValue == 0.0)
				{
					return 0.0;
				}
				return (this.value - this.minValue) / (this.maxValue - this.minValue);
			}
			set
			{
				// Writes the field directly, so no clamping and no restore action; percent 0.5 on
				// range 0..200 gives 100.
				this._value = this.minValue + (this.maxValue - this.minValue) * value;
			}
		}

		public override string ToString()
		{
			// Type first, then the value with two decimals, e.g. "[Health:42.50]".
			return string.Format("[{1}:{0,1:f2}]", this.value, this.type);
		}
	}
}
