/*
 * Tracks the selected hero and turns selection and target clicks into hero movement. Selection
 * changes go through the CurrentCharacter setter, which deselects the old hero, selects the new
 * one and raises OnChangeSelection. SetCharacterTarget checks whether the hero is busy or unable
 * to move, giving a tooltip and sound only when no hero was passed, and otherwise hands move data
 * to the current game regime. A coroutine can send a set of points to the selected hero or spread
 * them across the squad after a delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Balance;

public class CharacterMoveController : SceneObj<CharacterMoveController>
{
    private Hero currentCharacter;
    public event Action<Hero> OnChangeSelection;
    private List<Hero> characters = new List<Hero>();

    public Hero CurrentCharacter
    {
        get { return currentCharacter; }
        set
        {
            if (currentCharacter != null)
            {
                currentCharacter.RemoveSelection();
            }

            currentCharacter = value;

            if (currentCharacter != null)
            {
                currentCharacter.SelectCharacter();
            }

            if (OnChangeSelection != null)
            {
                OnChangeSelection(currentCharacter);
            }
        }
    }

    public void MoveToPoints(List<InteractionPoint> points, TaskInstance button, Hero hero)
    {
        hero.SetTargetPoints(points, button);
    }

    /// <summary>
    /// Orders points by straight-line distance from the hero, nearest first, before handing them
    /// over.
    /// </summary>
    public void SortAndMoveToNearestPoints(IEnumerable<InteractionPoint> points, TaskInstance button, Hero hero)
    {
        List<InteractionPoint> sortablePoints =
            points.OrderBy(point => Vector3.Distance(hero.transform.position, point.transform.position)).ToList();
        MoveToPoints(sortablePoints, button, hero);
    }

    public void SelectCharacter(Hero selection, bool withSound = true)
    {
        if (withSound)
        {
            SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.characterSelect);
        }

        CurrentCharacter = selection;
    }

    public void DeselectAnyCharacter()
    {
        if (CurrentCharacter != null)
        {
            CurrentCharacter.RemoveSelection();
            // Clears the field directly instead of using the setter, so OnChangeSelection is not
            // raised here.
            currentCharacter = null;
        }
    }

    public void Add(Hero selection)
    {
        characters.Add(selection);
    }

    public void Remove(Hero selection)
    {
        characters.Remove(selection);
    }

    public void SetCharacterTarget(Vector3 mousePos, Hero hero = null, Ray? ray = null)
    {
        // Feedback is shown only when the call targets the current character implicitly; calls
        // naming a hero fail silently.
        var showFeedback = hero == null;
        
        hero = hero ?? CurrentCharacter;
        
        var character = hero != null ? hero.Entity : null;
        
        // Under manual input control nothing happens at all.
        if (hero != null && !InputController.IsManualControl)
        {
            // A hero counts as busy while making a decision, while holding an active task, or
            // while the item task table has an entry for it.
            if (hero.MakingDecision != null || character.ActiveTask != null ||
                (character.Items.ItemTasks.ContainsKey(character) && character.ActiveTask == null))
            {
                if (showFeedback)
                {
                    GlobalTextTooltip.ShowLocal(LC.T("hero_busy_description"), hero.IsLocalPlayer);
                    SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.cantMoveToTargetClick);
                }      
                
                return;
            }

            // A hero that cannot move still proceeds when TakeFlashlight is true.
            if (!hero.CanMove && !hero.TakeFlashlight)
            {
                if (showFeedback)
                {
                    GlobalTextTooltip.ShowLocal(LC.T("hero_cant_move_description"), hero.IsLocalPlayer);
                    SoundManager.Instance.PlaySound(B.gameSettings.soundSettings.cantMoveToTargetClick);
                }                
                
                return;
            }
            
            var moveData = new MoveData
            {
                sourcePos = hero.transform.position, mousePos = mousePos, ray = ray ?? new Ray()
            };

            R.game.regime.SetTargetPoint(hero, moveData);
        }
    }

    public void SetDestinationWithDelay(Vector3[] points, float delay, bool selectedHero)
    {
        StartCoroutine(SetDestinationWithDelayCoroutine(points,delay,selectedHero));
    }

    IEnumerator<WaitForSeconds> SetDestinationWithDelayCoroutine(Vector3[] points, float delay, bool selectedHero)
    {
        yield return new WaitForSeconds(delay);
        
        var counter = 0;
        if (selectedHero)
        {
            // Passes no hero, so the current character is used and busy or blocked feedback can
            // appear.
            SetCharacterTarget(points[0]);
        }
        else
        {
            foreach (CharacterEntity hero in R.game.world.squad.Heroes)
            {
                // The result equals counter modulo the point count, so points wrap around: 3
                // points over 5 heroes gives indices 0, 1, 2, 0, 1. Points must not be empty.
                var index = (counter + points.Count()) % points.Count();
                SetCharacterTarget(points[index], (Hero) hero.Instance);
                counter++;
            }
        }      
    }
    

}
