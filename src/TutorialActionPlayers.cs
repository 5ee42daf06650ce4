/*
 * Builds a type-to-player table from its children in Awake and runs each action as a coroutine on
 * this component that waits for its player's own coroutine. A sequence starts each action only
 * after the previous one finishes. Players that accept a sub-player get this object, so they can
 * play nested actions through the same table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Balance.TutorialActions;
using UnityEngine;

/// <summary>
/// Plays tutorial actions with the ITutorialActionPlayer components of its children, each chosen
/// by the action's type (or its nearest base type that has a player).
/// </summary>
public class TutorialActionPlayers : MonoBehaviour, ISubTutorialActionPlayer
{
    private class Log : LogModule<LogModuleConfigs.Tutorial>
    {
    }

    private readonly Dictionary<Type, ITutorialActionPlayer> players = new Dictionary<Type, ITutorialActionPlayer>();

    private void Awake()
    {
        // Passing true also registers players on inactive children.
        foreach (ITutorialActionPlayer player in this.GetComponentsInChildren<ITutorialActionPlayer>(true))
        {
            // With duplicate Types, the last player found wins.
            this.players[player.Type] = player;
            ISubTutorialActionPlayerUser user = player as ISubTutorialActionPlayerUser;
            if (user != null)
            {
                user.SetSubTutorialActionPlayer(this);
            }
        }
    }

    /// <summary>
    /// An action the tutorial has already completed is skipped.
    /// </summary>
    public IEnumerator Play(TutorialInstance tutorial, TutorialActionBase action)
    {
        // Only this overload checks completion; the other Play overloads run any action they get.
        if (tutorial.IsActionCompleted(action))
        {
            yield break;
        }
        yield return this.Play(action);
    }

    public Coroutine Play(TutorialActionBase action)
    {
        return this.StartCoroutine(this.PlayAction(action));
    }

    public Coroutine Play(IEnumerable<TutorialActionBase> actions)
    {
        return this.StartCoroutine(this.PlayActions(actions));
    }

    private IEnumerator PlayActions(IEnumerable<TutorialActionBase> actions)
    {
        foreach (TutorialActionBase action in actions)
        {
            yield return this.StartCoroutine(this.PlayAction(action));
        }
    }

    private IEnumerator PlayAction(TutorialActionBase action)
    {
        ITutorialActionPlayer player = null;
        // An action type without a player falls back to its nearest base type's player.
        for (Type type = action.GetType(); type != null && player == null; type = type.BaseType)
        {
            this.players.TryGetValue(type, out player);
        }
        if (player == null)
        {
            // Without a player the action just ends, and a sequence moves on to the next action.
            Log.e("No tutorial action player for {0}", action.GetType().Name);
            yield break;
        }
        yield return this.StartCoroutine(player.PlayAction(action));
    }
}
