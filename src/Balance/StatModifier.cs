/*
 * Base stat modifier whose begin, update and end hooks do nothing and whose HasUpdateChanges is
 * false unless a subclass overrides them.
 */
using UnityEngine;

namespace Balance
{
	public abstract class StatModifier : IStatModifier
	{
		public virtual void OnBeginChange(Stats stats)
		{
		}

		public virtual void OnUpdateChange(Stats stats, double dt)
		{
		}

		public virtual void OnEndChange(Stats stats)
		{
		}

		public virtual bool HasUpdateChanges
		{
			get
			{
				return false;
			}
		}
	}
}
