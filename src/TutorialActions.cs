/*
 * Plays tutorial actions. A sub-player runs one action or a sequence as a Coroutine and is handed
 * to its users through a setter. An ITutorialActionPlayer exposes a Type and plays one action as
 * an IEnumerator.
 */
using System;
using System.Collections;
using UnityEngine;

public interface ISubTutorialActionPlayerUser
{
    void SetSubTutorialActionPlayer(ISubTutorialActionPlayer player);
}

public interface ISubTutorialActionPlayer
{
    Coroutine Play(Balance.TutorialActions.TutorialActionBase action);
    Coroutine Play(System.Collections.Generic.IEnumerable<Balance.TutorialActions.TutorialActionBase> actions);
}

public interface ITutorialActionPlayer
{
    Type Type { get; }
    IEnumerator PlayAction(Balance.TutorialActions.TutorialActionBase action);
}
