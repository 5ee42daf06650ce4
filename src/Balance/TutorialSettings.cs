/*
 * Balance asset listing tutorials, each paired with an enabled flag and edited through the
 * FullInspector inspector.
 */
using System;
using FullInspector;
using UnityEngine;

namespace Balance
{
	public class TutorialSettings : BalanceObject<TutorialSettings>
	{
		[Serializable]
		public class TutorialEnableSettings
		{
			public Tutorial tutorial;
			public bool enabled;
		}

		[InspectorOrder(0), InspectorButton]
		private void RefreshTutorList()
		{
		}

		public TutorialEnableSettings[] tutorials;
	}
}
