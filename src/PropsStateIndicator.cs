/*
 * Shows or hides groups of objects depending on whether a chosen state prop is in a named state.
 * Start resolves each indicator's entity once, either through a selector given this object's prop
 * entity or as the first world prop using the configured props. Update then toggles the objects
 * only when the match changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FullInspector;
using UnityEngine;

public class PropsStateIndicator : BaseBehavior
{
	public class IndicatorObject
	{
		public GameObject[] switchOn;
		public GameObject[] switchOff;

		public bool useSelector;
		[InspectorHideIf("useSelector")]
		public Balance.CommonProps props;
		[InspectorShowIf("useSelector")]
		public PropsByPropsSelector selector;

		public string state;

		[HideInInspector]
		public StatePropEntity entity;

		[HideInInspector]
		public bool? oldState;
	}

	public IndicatorObject[] indicatorObjects;

	void Start()
	{
		UpdateState();
	}

	public void UpdateState()
    {
		var prop = gameObject.GetComponent<IProps>();
		PropsEntity contextEntity = null;
		if (prop != null)
		{
			contextEntity = prop.BaseEntity;
		}
		foreach (var indicator in indicatorObjects)
		{
			// A per-iteration copy, so the Where lambda captures this indicator and not the shared
			// loop variable.
			var ind = indicator;
			IEnumerable<PropsEntity> entities;
			if (ind.useSelector)
			{
                entities = ind.selector.SelectBy(contextEntity);
			}
			else
			{
				entities = R.game.world.AllProps.Where(e => e.Props == ind.props);
			}
			var selectedEntity = entities.FirstOrDefault();
			if (selectedEntity == null)
			{
				Logger.w("Requested indicator prop {0} not found in zone", ind.props);
				continue;
			}
			ind.entity = selectedEntity as StatePropEntity;
			if (ind.entity == null)
			{
				Logger.w("Requested indicator prop {0} is not StatePropsEntity", ind.props);
			} 
		}
	}

	void Update () {
	    foreach (var indicator in indicatorObjects)
	    {
	        // An unresolved entity counts as not in the state, so its switchOff objects are shown.
	        var isState = indicator.entity != null && indicator.entity.CurrentState.Name == indicator.state;
	        // While oldState is still null the check never skips, so the first frame always
	        // applies the objects' initial active state.
	        if ((indicator.oldState != null) && (indicator.oldState.Value == isState))
	        {
	            continue;
	        }
	        indicator.oldState = isState;
			if (indicator.switchOn != null)
			{
				indicator.switchOn.ForEach(go => go.SetActive(isState));
			}

			if (indicator.switchOff != null)
			{
				indicator.switchOff.ForEach(go => go.SetActive(!isState));
			}
        }
	}
}
