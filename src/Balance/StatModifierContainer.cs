/*
 * Data-driven modifier holding three StatValue lists, applied to a Stats collection at the begin,
 * update and end hooks. Update entries receive the frame's dt, while begin and end entries use the
 * default factor of 1.
 */
using System;
using FullInspector;
using UnityEngine;

namespace Balance
{
	[Serializable]
	public class StatModifierContainer : StatModifier
	{
		public override bool HasUpdateChanges
		{
			get
			{
				return this.updateStatChanges.Length > 0;
			}
		}

		public override void OnBeginChange(Stats stats)
		{
		    foreach (StatValue statValue in beginStatChanges){
				statValue.ApplyToStat(stats);
            }
		}

		public override void OnUpdateChange(Stats stats, double dt)
		{
		    foreach (StatValue statValue in updateStatChanges)
		    {
		        statValue.ApplyToStat(stats, dt);
		    }
		}

		public override void OnEndChange(Stats stats)
		{
            foreach (StatValue statValue in endStatChanges)
            {
                statValue.ApplyToStat(stats);
            }
        }

		[SerializeField]
		private StatValue[] beginStatChanges;

		[SerializeField]
		private StatValue[] updateStatChanges;

		/// <summary>
		/// The end list is shown in the inspector only while HasUpdateChanges is true, that is
		/// while the update list has entries.
		/// </summary>
		[SerializeField]
		[InspectorShowIf("HasUpdateChanges", new object[]
		{
		})]
		private StatValue[] endStatChanges;
	}
}
