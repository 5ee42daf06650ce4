/*
 * Takes the enter, exit and inside actions either from its own fields or from a shared
 * PropsTouchEventAsset, depending on useAsset. Heroes that entered are tracked in a list. Each of
 * them receives the inside action once per second, starting at Start. Their exit action is applied
 * when they leave, or when the trigger is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Balance;
using FullInspector;

/// <summary>
/// Trigger for props that applies actions to heroes touching them
/// </summary>
public class PropsTouchEventTrigger : BaseBehavior
{
    [SerializeField]
    bool useAsset;
    [SerializeField]
    bool disableAfterEnter;

    #region not in asset

    [SerializeField,FullInspector.InspectorHideIf("useAsset")]
    ICharacterModifyAction enter;
	[SerializeField, FullInspector.InspectorHideIf("useAsset")]
	ICharacterModifyAction exit;

	[FullInspector.InspectorHideIf("useAsset")]
	[FullInspector.InspectorComment("Inside action will be executed every second")]
	[SerializeField]
	ICharacterModifyAction inside;
    #endregion

    #region useAsset

    [SerializeField, FullInspector.InspectorShowIf("useAsset")]
    BalanceRef<PropsTouchEventAsset> asset;
	#endregion

	List<Hero> heroes = new List<Hero>();
	

	ICharacterModifyAction Enter
	{
		get
		{
			return useAsset ? asset.balanceObject.enter : enter;
		}
	}

	ICharacterModifyAction Exit
	{
		get
		{
			return useAsset ? asset.balanceObject.exit : exit;
		}
	}

	ICharacterModifyAction Inside
	{
		get
		{
			return useAsset ? asset.balanceObject.inside : inside;
		}
	}

	void Start()
    {
		// A delay of 0 and a repeat of 1 run the first tick right away, then once per second.
		InvokeRepeating("OnInside",0,1);
	}

	void OnInside()
	{
		heroes.ForEach(h => h.Entity.HandleAction(Inside));
    }

    void OnTriggerEnter(Collider other)
    {
        // Without an enter action, a hero is never tracked, so it also never receives inside
        // ticks.
        if (Enter == null)
        {
            return;
        }
        var hero = other.gameObject.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }
	    if (hero.Entity == null)
	    {
		    return;
	    }
        hero.Entity.HandleAction(Enter);
        if (disableAfterEnter)
        {
            // Deactivating runs OnDisable, which applies the exit action to heroes already
            // tracked. The hero that just entered is not added to the list.
            gameObject.SetActive(false);
        }
		else
		{
			heroes.Add(hero);
		}
    }

    void OnTriggerExit(Collider other)
    {
        if (Exit == null)
        {
            return;
        }
        var hero = other.gameObject.GetComponent<Hero>();
        if (hero == null)
        {
            return;
        }
        hero.Entity.HandleAction(Exit);
        heroes.Remove(hero);
    }

    void OnDisable()
    {
        RemoveAllEffects();
    }

    public void RemoveAllEffects()
    {
        if (heroes == null)
	        return;
		
		foreach (var hero in heroes)
        {
            // Destroyed heroes compare equal to null in Unity and are skipped.
            if (hero == null)
                continue;
            hero.Entity.HandleAction(Exit);
        }
        heroes.Clear();
    }
}
